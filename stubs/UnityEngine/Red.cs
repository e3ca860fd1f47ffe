// Sustituye al motor Unity (UnityEngine): WWW (HTTP real con HttpClient, asíncrono) y WWWForm
// (campos en orden y partes binarias).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		/// <summary>Una parte binaria del formulario.</summary>
		public sealed class ParteBinaria
		{
			public string Campo { get; internal set; }
			public byte[] Datos { get; internal set; }
			public string NombreArchivo { get; internal set; }
			public string TipoMime { get; internal set; }
		}

		readonly List<KeyValuePair<string, string>> campos = new List<KeyValuePair<string, string>>();
		readonly List<ParteBinaria> partes = new List<ParteBinaria>();

		public void AddField(string fieldName, string value) { campos.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
		public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null)
		{
			partes.Add(new ParteBinaria
			{
				Campo = fieldName,
				Datos = contents ?? new byte[0],
				NombreArchivo = fileName ?? "file.dat",
				TipoMime = mimeType ?? "application/octet-stream"
			});
		}

		/// <summary>urlencoded sin partes binarias; multipart/form-data con ellas, como Unity.</summary>
		internal HttpContent Contenido()
		{
			if (partes.Count == 0) return new FormUrlEncodedContent(campos);
			MultipartFormDataContent m = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> c in campos) m.Add(new StringContent(c.Value, Encoding.UTF8), c.Key);
			foreach (ParteBinaria p in partes)
			{
				ByteArrayContent b = new ByteArrayContent(p.Datos);
				b.Headers.ContentType = new MediaTypeHeaderValue(p.TipoMime);
				m.Add(b, p.Campo, p.NombreArchivo);
			}
			return m;
		}
	}

	/// <summary>Una petición HTTP real en segundo plano: GET sin formulario, POST con él.
	/// El bucle del motor espera a las que están en curso antes de avanzar el tiempo.</summary>
	public class WWW : IDisposable
	{
		static readonly HttpClient cliente = new HttpClient { Timeout = TimeSpan.FromSeconds(100) };

		readonly CancellationTokenSource cancelar = new CancellationTokenSource();
		internal readonly Task tarea;
		volatile bool hecho;
		byte[] datos;
		string fallo;
		AssetBundle bundle;

		public string url { get; }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			this.url = url;
			HttpContent contenido = form?.Contenido();
			tarea = Task.Run(() => Descargar(contenido));
			Motor.RegistrarDescarga(this);
		}

		async Task Descargar(HttpContent contenido)
		{
			try
			{
				using HttpResponseMessage r = contenido == null
					? await cliente.GetAsync(url, cancelar.Token)
					: await cliente.PostAsync(url, contenido, cancelar.Token);
				datos = await r.Content.ReadAsByteArrayAsync(cancelar.Token);
				if (!r.IsSuccessStatusCode) fallo = (int)r.StatusCode + " " + r.ReasonPhrase;
			}
			catch (OperationCanceledException) when (cancelar.IsCancellationRequested) { fallo = "aborted"; }
			catch (Exception ex) { fallo = ex.InnerException?.Message ?? ex.Message; }
			finally { hecho = true; }
		}

		public bool isDone { get { return hecho; } }
		public float progress { get { return hecho ? 1f : 0f; } }
		/// <summary>null si la respuesta llegó con un estado 2xx.</summary>
		public string error { get { return hecho ? fallo : null; } }
		public byte[] bytes { get { return hecho && datos != null ? datos : new byte[0]; } }
		public string text
		{
			get
			{
				byte[] b = bytes;
				int bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(b, bom, b.Length - bom);
			}
		}
		/// <summary>Una textura nueva en cada lectura, del tamaño que dice la cabecera PNG/JPEG.</summary>
		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(8, 8);
				t.LoadImage(bytes);
				t.name = Archivo();
				return t;
			}
		}
		/// <summary>El bundle (nombrado por el archivo de la URL) si llegaron bytes.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (bundle == null && hecho && fallo == null && datos != null && datos.Length > 0)
				{
					bundle = new AssetBundle { name = Archivo() };
				}
				return bundle;
			}
		}

		string Archivo()
		{
			return Path.GetFileNameWithoutExtension(Uri.TryCreate(url, UriKind.Absolute, out Uri u) ? u.AbsolutePath : url);
		}

		public void Dispose() { if (!hecho) cancelar.Cancel(); }
	}
}
