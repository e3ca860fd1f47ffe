// Sustituye al motor Unity (UnityEngine): el bucle que mueve un anfitrión (Motor), Time simulado,
// las rutinas y sus instrucciones yield, y la carga de escenas (Application.LoadLevel*).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Lo que el anfitrión (pruebas, ejemplo) usa para mover el motor: fotogramas, escenas, registro y teclas.</summary>
	public static class Motor
	{
		/// <summary>El motor pide al anfitrión crear los objetos de la escena con ese nombre; false si no sabe.</summary>
		public static Func<string, bool> ConstruirEscena;
		/// <summary>Orden de compilación: índice de nivel ↔ nombre de escena.</summary>
		public static List<string> NivelesEnOrden;
		/// <summary>La primera escena que el anfitrión no supo construir (null si ninguna).</summary>
		public static string EscenaNoConstruida;
		/// <summary>Tras cargar un nivel (no aditivo).</summary>
		public static event Action<string> NivelCargado;
		/// <summary>Segundos simulados por fotograma.</summary>
		public static float Delta = 1f / 30f;
		/// <summary>Líneas de Debug.Log/LogWarning/LogError, en orden.</summary>
		public static List<string> Registro = new List<string>();
		/// <summary>Teclas pulsadas durante el próximo fotograma (se vacía tras él).</summary>
		public static HashSet<KeyCode> TeclasPulsadas = new HashSet<KeyCode>();
		/// <summary>Direcciones pasadas a Application.OpenURL.</summary>
		public static List<string> UrlsAbiertas = new List<string>();
		/// <summary>Quien escribe en un TouchScreenKeyboard: recibe el texto de ayuda y devuelve lo tecleado
		/// (null: nadie escribe y el teclado sigue abierto).</summary>
		public static Func<string, string> Teclado;

		/// <summary>Convierte un objeto creado por el anfitrión en un prefab: un recurso fuera de la escena
		/// que no recibe mensajes ni se encuentra, y del que Instantiate saca copias vivas.</summary>
		public static GameObject ComoPrefab(GameObject go) { go.recurso = true; return go; }

		internal static bool construyendo;
		internal static readonly List<GameObject> objetos = new List<GameObject>();
		static readonly List<Coroutine> rutinas = new List<Coroutine>();
		static readonly List<Object> porDestruir = new List<Object>();
		static readonly List<AsyncOperation> aditivas = new List<AsyncOperation>();
		static readonly List<WWW> descargas = new List<WWW>();
		static (string nombre, int indice)? cargaPendiente;
		static bool enFotograma;
		internal static double tiempo;
		internal static int fotograma;

		/// <summary>Un fotograma: nivel pedido, escenas aditivas pedidas, Start, Update, rutinas, LateUpdate,
		/// fin de fotograma, destrucciones; espera las descargas en curso y avanza el tiempo.</summary>
		public static void Fotograma()
		{
			if (enFotograma) throw new InvalidOperationException("Motor.Fotograma dentro de un fotograma");
			enFotograma = true;
			fotograma++;
			try
			{
				// El nivel pedido en el fotograma anterior se carga antes de que nada vuelva a correr
				if (cargaPendiente != null) AplicarCarga(cargaPendiente.Value.nombre, cargaPendiente.Value.indice);
				foreach (AsyncOperation op in aditivas.ToArray())
				{
					aditivas.Remove(op);
					Construir(op.escena);
					op.isDone = true;
					op.progress = 1f;
				}
				List<Component> activos = objetos.ToArray().Where(g => g.activeInHierarchy)
					.SelectMany(g => g.componentes.ToArray()).Where(c => c is MonoBehaviour).ToList();
				foreach (Component c in activos)
					if (c.avisadoHabilitado && !c.destruido && !c.iniciado) { c.iniciado = true; Mensajes.Llamar(c, "Start"); }
				foreach (Component c in activos)
					if (c.avisadoHabilitado && !c.destruido && c.iniciado) Mensajes.Llamar(c, "Update");
				ReanudarRutinas(false);
				foreach (Component c in activos)
					if (c.avisadoHabilitado && !c.destruido && c.iniciado) Mensajes.Llamar(c, "LateUpdate");
				ReanudarRutinas(true);
				foreach (Object o in porDestruir.ToArray()) Object.DestroyImmediate(o);
				porDestruir.Clear();
				EsperarDescargas();
			}
			finally
			{
				TeclasPulsadas.Clear();
				tiempo += Delta;
				enFotograma = false;
			}
		}

		/// <summary>Fotogramas hasta que cond se cumpla (true) o pasen maxSegundos simulados (false).</summary>
		public static bool EjecutarHasta(Func<bool> cond, float maxSegundos = 60f)
		{
			double fin = tiempo + maxSegundos;
			while (!cond())
			{
				if (tiempo >= fin) return false;
				Fotograma();
			}
			return true;
		}

		/// <summary>Destruye todo (también lo DontDestroyOnLoad), para las rutinas, vacía PlayerPrefs,
		/// registro, URLs y teclas, tiempo 0 y ningún nivel cargado.</summary>
		public static void Reiniciar()
		{
			// Otra vuelta por lo que creen los OnDestroy (un singleton pedido de nuevo, como ImageManager)
			for (GameObject[] raices; (raices = objetos.Where(g => !g.destruido && g.transform.parent == null).ToArray()).Length > 0; )
				foreach (GameObject g in raices) g.DestruirYa();
			objetos.Clear();
			foreach (Coroutine c in rutinas.ToArray()) TerminarRutina(c);
			rutinas.Clear();
			porDestruir.Clear();
			aditivas.Clear();
			lock (descargas) descargas.Clear();
			cargaPendiente = null;
			PlayerPrefs.DeleteAll();
			tiempo = 0;
			fotograma = 0;
			Application.nivel = -1;
			Application.nombreNivel = "";
			EscenaNoConstruida = null;
			lock (Registro) Registro.Clear();
			UrlsAbiertas.Clear();
			TeclasPulsadas.Clear();
		}

		internal static void Escribir(string linea)
		{
			lock (Registro) Registro.Add(linea);
		}

		/// <summary>OnEnable/OnDisable cuando cambia si el componente cuenta como habilitado
		/// (despierto, activo en la jerarquía y, si es Behaviour, enabled).</summary>
		internal static void ActualizarHabilitado(Component c)
		{
			bool debe = !c.destruido && c.despierto && c.go.activeInHierarchy && (!(c is Behaviour b) || b.habilitado);
			if (debe == c.avisadoHabilitado) return;
			c.avisadoHabilitado = debe;
			Mensajes.Llamar(c, debe ? "OnEnable" : "OnDisable");
		}

		internal static void DestruirAlFinal(Object o) { if (!porDestruir.Any(x => ReferenceEquals(x, o))) porDestruir.Add(o); }

		// ---- Rutinas ----
		/// <summary>Corre la rutina hasta su primer yield, como Unity, y la deja esperando.</summary>
		internal static Coroutine IniciarRutina(MonoBehaviour mb, IEnumerator e, string nombre)
		{
			if (e == null) return null;
			if (!mb.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { dueno = mb, nombre = nombre };
			c.pila.Push(e);
			mb.rutinas.Add(c);
			rutinas.Add(c);
			Paso(c);
			return c;
		}

		internal static void TerminarRutina(Coroutine c)
		{
			c.terminada = true;
			c.dueno.rutinas.Remove(c);
		}

		static void Paso(Coroutine c)
		{
			while (!c.terminada)
			{
				IEnumerator arriba = c.pila.Peek();
				bool sigue;
				try { sigue = arriba.MoveNext(); }
				catch (Exception ex) { Debug.LogException(ex); TerminarRutina(c); return; }
				if (c.terminada) return;
				if (!sigue)
				{
					c.pila.Pop();
					if (c.pila.Count > 0) continue;
					TerminarRutina(c);
					// Quien esperaba a esta rutina sigue en el acto, como en Unity
					foreach (Coroutine padre in rutinas.ToArray())
						if (!padre.terminada && ReferenceEquals(padre.espera, c)) Paso(padre);
					return;
				}
				object y = arriba.Current;
				if (y is IEnumerator anidada) { c.pila.Push(anidada); continue; }
				c.espera = y;
				c.desdeFotograma = fotograma;
				if (y is WaitForSeconds w) c.hasta = tiempo + w.segundos;
				return;
			}
		}

		static bool Lista(Coroutine c, bool finDeFotograma)
		{
			if (c.terminada) return false;
			object y = c.espera;
			if (finDeFotograma) return y is WaitForEndOfFrame;
			if (y is WaitForEndOfFrame || c.desdeFotograma >= fotograma) return false;
			switch (y)
			{
				case WaitForSeconds _: return tiempo >= c.hasta;
				case AsyncOperation op: return op.isDone;
				case WWW w: return w.isDone;
				case Coroutine otra: return otra.terminada;
				default: return true;
			}
		}

		static void ReanudarRutinas(bool finDeFotograma)
		{
			foreach (Coroutine c in rutinas.ToArray()) if (Lista(c, finDeFotograma)) Paso(c);
			rutinas.RemoveAll(c => c.terminada);
		}

		// ---- Escenas ----
		/// <summary>Dentro de un fotograma se aplica al final de él; fuera, en el acto.</summary>
		internal static void PedirCarga(string nombre, int indice)
		{
			if (enFotograma) cargaPendiente = (nombre, indice);
			else AplicarCarga(nombre, indice);
		}

		static void AplicarCarga(string nombre, int indice)
		{
			cargaPendiente = null;
			foreach (GameObject g in objetos.ToArray())
				if (!g.destruido && g.transform.parent == null && !g.noDestruir) g.DestruirYa();
			porDestruir.RemoveAll(o => !o);
			Application.nivel = indice;
			Application.nombreNivel = nombre;
			Construir(nombre);
			NivelCargado?.Invoke(nombre);
		}

		/// <summary>Como Unity al cargar una escena: los objetos que crea el anfitrión reciben Awake y
		/// OnEnable cuando la escena entera está hecha, con sus campos ya rellenos.</summary>
		static void Construir(string nombre)
		{
			bool hecho = false;
			HashSet<GameObject> previos = new HashSet<GameObject>(objetos);
			construyendo = true;
			try { hecho = ConstruirEscena != null && ConstruirEscena(nombre); }
			catch (Exception ex) { Debug.LogException(ex); }
			finally { construyendo = false; }
			foreach (GameObject g in objetos.ToArray())
				if (!previos.Contains(g) && g.activeInHierarchy) g.AlActivarse();
			if (!hecho && EscenaNoConstruida == null) EscenaNoConstruida = nombre;
		}

		internal static AsyncOperation PedirAditiva(string nombre)
		{
			AsyncOperation op = new AsyncOperation { escena = nombre };
			aditivas.Add(op);
			return op;
		}

		// ---- Descargas ----
		internal static void RegistrarDescarga(WWW w) { lock (descargas) descargas.Add(w); }

		/// <summary>Antes de avanzar el tiempo, espera (tiempo real, hasta 30 s) a las descargas en curso,
		/// para que una respuesta llegue siempre "dentro de un fotograma".</summary>
		static void EsperarDescargas()
		{
			Task[] tareas;
			lock (descargas)
			{
				descargas.RemoveAll(w => w.isDone);
				tareas = descargas.Select(w => w.tarea).ToArray();
			}
			if (tareas.Length > 0) Task.WaitAll(tareas, TimeSpan.FromSeconds(30));
		}
	}

	public static class Time
	{
		public static float time { get { return (float)Motor.tiempo; } }
		public static float deltaTime { get { return Motor.Delta; } }
		/// <summary>También simulado, para que las pruebas sean deterministas.</summary>
		public static float realtimeSinceStartup { get { return (float)Motor.tiempo; } }
	}

	public class YieldInstruction { }

	/// <summary>Una rutina en marcha: su pila de IEnumerator anidados y lo que espera.</summary>
	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour dueno;
		internal string nombre;
		internal readonly Stack<IEnumerator> pila = new Stack<IEnumerator>();
		internal object espera;
		internal int desdeFotograma;
		internal double hasta;
		internal bool terminada;
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float segundos;
		public WaitForSeconds(float seconds) { segundos = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public class AsyncOperation : YieldInstruction
	{
		internal string escena;
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
	}

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4,
		WindowsWebPlayer = 5, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13
	}

	public static class Application
	{
		internal static int nivel = -1;
		internal static string nombreNivel = "";

		public static int loadedLevel { get { return nivel; } }
		public static string loadedLevelName { get { return nombreNivel; } }

		public static void LoadLevel(int index)
		{
			List<string> niveles = Motor.NivelesEnOrden;
			if (niveles == null || index < 0 || index >= niveles.Count)
			{
				Debug.LogError("Level " + index + " couldn't be loaded because it is not in Motor.NivelesEnOrden");
				return;
			}
			Motor.PedirCarga(niveles[index], index);
		}
		public static void LoadLevel(string name)
		{
			Motor.PedirCarga(name, Motor.NivelesEnOrden?.IndexOf(name) ?? -1);
		}
		/// <summary>La escena se construye (sin destruir nada) al empezar el siguiente fotograma.</summary>
		public static AsyncOperation LoadLevelAdditiveAsync(string levelName) { return Motor.PedirAditiva(levelName); }

		public static void OpenURL(string url) { Motor.UrlsAbiertas.Add(url); }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}
	}
}
