// Sustituye al motor Unity (UnityEngine): lo que solo pinta o suena, guardado como datos —texturas
// (tamaño y bytes; EncodeToPNG escribe un PNG real), materiales, mallas, renderers, cámaras,
// animación, clips de audio— y las fuentes de recursos (AssetBundle, Resources, Caching), que dan
// marcadores en blanco del tipo pedido, como el arte ausente.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		byte[] imagen;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		/// <summary>
		/// The format and mipmap arguments are ignored and no pixel storage is made, whereas Unity
		/// allocates pixels of that format.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

		/// <summary>Lee el tamaño de la cabecera PNG o JPEG y guarda los bytes; false si no es una imagen.</summary>
		public bool LoadImage(byte[] data)
		{
			// Unlike Unity, no pixels are decoded. Only the width and height are read from the PNG
			// or JPEG header, and the bytes are kept for EncodeToPNG.
			if (!LeerTamano(data, out int w, out int h)) return false;
			width = w;
			height = h;
			imagen = (byte[])data.Clone();
			return true;
		}

		static bool LeerTamano(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null) return false;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return true;
			}
			if (d.Length < 4 || d[0] != 0xFF || d[1] != 0xD8) return false;
			int i = 2;
			while (i + 9 < d.Length)
			{
				if (d[i] != 0xFF) { i++; continue; }
				byte marca = d[i + 1];
				if (marca == 0xFF) { i++; continue; }
				if (marca == 0xD8 || marca == 0x01 || (marca >= 0xD0 && marca <= 0xD7)) { i += 2; continue; }
				int largo = (d[i + 2] << 8) | d[i + 3];
				if (marca >= 0xC0 && marca <= 0xCF && marca != 0xC4 && marca != 0xC8 && marca != 0xCC)
				{
					h = (d[i + 5] << 8) | d[i + 6];
					w = (d[i + 7] << 8) | d[i + 8];
					return true;
				}
				i += 2 + largo;
			}
			return false;
		}

		/// <summary>El motor no pinta: la pantalla leída deja la textura en blanco.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// Does nothing here, whereas Unity uploads the changed pixels to the graphics card.
		/// </summary>
		public void Apply() { }

		/// <summary>Los bytes PNG cargados; si no, un PNG válido del tamaño de la textura, en blanco transparente.</summary>
		public byte[] EncodeToPNG()
		{
			// A loaded PNG comes back byte for byte, and a loaded JPEG gives a blank PNG of its
			// size, where Unity would encode the decoded pixels.
			if (imagen != null && imagen.Length > 8 && imagen[0] == 0x89 && imagen[1] == 'P') return (byte[])imagen.Clone();
			int w = Math.Max(width, 1), h = Math.Max(height, 1);
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A });
			byte[] cabecera = new byte[13];
			EscribirBE(cabecera, 0, w);
			EscribirBE(cabecera, 4, h);
			cabecera[8] = 8;
			cabecera[9] = 6;
			Trozo(png, "IHDR", cabecera);
			MemoryStream comprimido = new MemoryStream();
			using (ZLibStream z = new ZLibStream(comprimido, CompressionLevel.Optimal, true))
			{
				byte[] fila = new byte[1 + w * 4];
				for (int y = 0; y < h; y++) z.Write(fila);
			}
			Trozo(png, "IDAT", comprimido.ToArray());
			Trozo(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void EscribirBE(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }
		static void Trozo(Stream s, string tipo, byte[] datos)
		{
			byte[] b = new byte[4];
			EscribirBE(b, 0, datos.Length);
			s.Write(b);
			byte[] cuerpo = System.Text.Encoding.ASCII.GetBytes(tipo).Concat(datos).ToArray();
			s.Write(cuerpo);
			EscribirBE(b, 0, (int)Crc32(cuerpo));
			s.Write(b);
		}
		static uint Crc32(byte[] d)
		{
			uint c = 0xFFFFFFFF;
			foreach (byte x in d)
			{
				c ^= x;
				for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
			}
			return c ^ 0xFFFFFFFF;
		}
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12 }

	public class TextAsset : Object
	{
		readonly byte[] contenido;
		public TextAsset() : this("") { }
		public TextAsset(string text) { contenido = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
		public string text { get { return System.Text.Encoding.UTF8.GetString(contenido); } }
	}

	public class RenderTexture : Texture
	{
		public int depth;
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; this.depth = depth; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Always gives a new shader with that name, while Unity returns null when no shader has
		/// that name.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public class Renderer : Component
	{
		Material[] mats = new Material[0];
		public bool enabled = true;
		/// <summary>Nunca null: sin material se crea uno en blanco, como hace Unity al pedirlo.</summary>
		public Material material
		{
			// Hands back the stored material itself, where Unity gives the renderer its own copy
			// of the shared material when this is read.
			get { if (mats.Length == 0 || mats[0] == null) Material(new Material(Shader.Find("Diffuse"))); return mats[0]; }
			set { Material(value); }
		}
		public Material[] materials { get { return (Material[])mats.Clone(); } set { mats = value == null ? new Material[0] : (Material[])value.Clone(); } }
		void Material(Material m) { if (mats.Length == 0) mats = new Material[1]; mats[0] = m; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Mesh : Object
	{
		public int subMeshCount { get; set; } = 1;
		/// <summary>Sin vértices que unir, queda el número de submallas que resultaría.</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			subMeshCount = mergeSubMeshes ? 1 : Math.Max(combine.Length, 1);
		}
		/// <summary>
		/// RecalculateBounds and RecalculateNormals do nothing here, unlike Unity, which computes
		/// them from the vertices.
		/// </summary>
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		Mesh malla;
		public Mesh sharedMesh { get { return malla; } set { malla = value; } }
		public Mesh mesh { get { return malla ??= new Mesh(); } set { malla = value; } }
	}

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	/// <summary>Proyección en perspectiva real para pasar entre mundo y viewport.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		/// <summary>El nombre de Unity 3 para fieldOfView.</summary>
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		/// <summary>
		/// This is read-only and taken from the fixed Screen size, whereas in Unity aspect can be
		/// set and follows the camera's own viewport.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 l = transform.InverseTransformPoint(p);
			Vector2 m = Medio(l.z);
			return new Vector3(0.5f + l.x / (2 * m.x), 0.5f + l.y / (2 * m.y), l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 m = Medio(v.z);
			return transform.TransformPoint(new Vector3((v.x - 0.5f) * 2 * m.x, (v.y - 0.5f) * 2 * m.y, v.z));
		}
		/// <summary>Medio ancho y medio alto visibles a esa distancia.</summary>
		Vector2 Medio(float z)
		{
			float alto = Math.Max(Math.Abs(z), 1E-06f) * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);
			return new Vector2(alto * aspect, alto);
		}
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AnimationPlayMode { Stop = 0, Queue = 1, Mix = 2 }

	public class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	[Serializable]
	public class AnimationState
	{
		internal float inicio;
		internal bool reproduciendo;
		internal float fin;
		public string name { get; internal set; }
		public AnimationClip clip { get; internal set; }
		public float speed { get; set; } = 1f;
		public WrapMode wrapMode { get; set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		/// <summary>Segundos reproducidos (en tiempo simulado).</summary>
		public float time
		{
			get { return reproduciendo ? (Time.time - inicio) * speed : 0f; }
			set { inicio = Time.time - (speed != 0 ? value / speed : 0f); }
		}
		internal bool Sonando
		{
			get
			{
				if (!reproduciendo) return false;
				WrapMode m = wrapMode != WrapMode.Default ? wrapMode : clip?.wrapMode ?? WrapMode.Default;
				if (m == WrapMode.Loop || m == WrapMode.PingPong || m == WrapMode.ClampForever) return true;
				return Time.time < fin;
			}
		}
	}

	/// <summary>Las reproducciones solo llevan la cuenta del tiempo: isPlaying pasa a false al acabar
	/// el clip (o un segundo si no dura nada), o al fotograma siguiente si no hay clip con ese nombre.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		const float DuracionPorDefecto = 1f;
		List<AnimationState> estados = new List<AnimationState>();
		int finSinClip = -1;
		string sinClip;

		public AnimationClip clip;

		public bool isPlaying { get { return estados.Any(s => s.Sonando) || Motor.fotograma < finSinClip; } }
		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null ? s.Sonando : name == sinClip && Motor.fotograma < finSinClip;
		}
		public AnimationState this[string name] { get { return estados.FirstOrDefault(s => s.name == name); } }
		public AnimationClip GetClip(string name) { return this[name]?.clip; }
		public void AddClip(AnimationClip clip, string newName)
		{
			estados.RemoveAll(s => s.name == newName);
			estados.Add(new AnimationState { name = newName, clip = clip });
		}

		public bool Play(string animation, AnimationPlayMode mode) { return Play(animation, PlayMode.StopAll); }
		public bool Play(string animation, PlayMode mode)
		{
			Stop();
			AnimationState s = this[animation];
			if (s == null)
			{
				sinClip = animation;
				finSinClip = Motor.fotograma + 1;
				return false;
			}
			s.reproduciendo = true;
			s.inicio = Time.time;
			float dura = s.length > 0 ? s.length : DuracionPorDefecto;
			s.fin = Time.time + (s.speed != 0 ? dura / Math.Abs(s.speed) : dura);
			return true;
		}
		/// <summary>
		/// fadeLength is ignored, so the clip starts at once with no fade over time as in Unity.
		/// </summary>
		public void CrossFade(string animation, float fadeLength, PlayMode mode) { Play(animation, mode); }
		public void Stop()
		{
			foreach (AnimationState s in estados) s.reproduciendo = false;
			finSinClip = -1;
		}
		public void Stop(string name)
		{
			AnimationState s = this[name];
			if (s != null) s.reproduciendo = false;
			if (name == sinClip) finSinClip = -1;
		}
		public IEnumerator GetEnumerator() { return estados.ToArray().GetEnumerator(); }
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour { }

	public class AssetBundle : Object
	{
		readonly Dictionary<(string, Type), Object> cargados = new Dictionary<(string, Type), Object>();
		bool descargado;

		/// <summary>Un marcador en blanco del tipo pedido (el mismo en cada petición del mismo nombre).</summary>
		public Object Load(string name, Type type)
		{
			if (descargado) { Debug.LogError("AssetBundle '" + this.name + "' was unloaded."); return null; }
			if (!cargados.TryGetValue((name, type), out Object o)) cargados[(name, type)] = o = Marcador.Crear(type, name);
			return o;
		}
		public void Unload(bool unloadAllLoadedObjects)
		{
			descargado = true;
			if (unloadAllLoadedObjects) foreach (Object o in cargados.Values) if (o is GameObject g) g.destruido = true; else if (o != null) o.destruido = true;
			cargados.Clear();
		}
	}

	public static class Resources
	{
		static readonly Dictionary<(string, Type), Object> cargados = new Dictionary<(string, Type), Object>();

		public static Object Load(string path, Type systemTypeInstance)
		{
			// A placeholder is made for any path, where Unity returns null for a missing asset. A
			// cached entry is remade once it tests false.
			if (!cargados.TryGetValue((path, systemTypeInstance), out Object o) || !o)
				cargados[(path, systemTypeInstance)] = o = Marcador.Crear(systemTypeInstance, Path.GetFileName(path));
			return o;
		}
		/// <summary>
		/// Unloads nothing and reports itself done at once.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }
	}

	public static class Caching
	{
		/// <summary>Los bundles no se guardan en disco: no hay caché que vaciar.</summary>
		public static bool CleanCache() { return true; }
	}

	/// <summary>Los recursos que faltan: un objeto en blanco del tipo pedido, o null si el tipo no tiene sentido.</summary>
	internal static class Marcador
	{
		internal static Object Crear(Type tipo, string nombre)
		{
			if (tipo == null || tipo == typeof(Object) || tipo == typeof(GameObject)) return new GameObject(nombre, true);
			Object o;
			if (tipo == typeof(Texture) || tipo == typeof(Texture2D)) o = new Texture2D(8, 8);
			else if (tipo == typeof(Material)) o = new Material(Shader.Find("Diffuse"));
			else if (typeof(Component).IsAssignableFrom(tipo))
			{
				if (tipo.IsAbstract) return null;
				GameObject g = new GameObject(nombre, true);
				return g.GetComponent(tipo) ?? g.AddComponent(tipo);
			}
			else if (typeof(Object).IsAssignableFrom(tipo) && !tipo.IsAbstract
				&& tipo.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				o = (Object)Activator.CreateInstance(tipo, true);
			else return null;
			o.name = nombre;
			return o;
		}
	}
}
