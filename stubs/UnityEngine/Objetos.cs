// Sustituye al motor Unity (UnityEngine): Object, GameObject, Component, Transform, Behaviour y
// MonoBehaviour, con la jerarquía, la activación, el ciclo de vida, la destrucción, la clonación y
// los mensajes por reflexión del motor.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		/// <summary>
		/// Only the one-type constructor exists here, so m_Type1 and m_Type2 always stay null and
		/// AddComponent adds at most one required type per attribute; Unity also has constructors
		/// that take two or three types.
		/// </summary>
		public RequireComponent(Type t) { m_Type0 = t; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	/// <summary>Base de todo lo que el motor gestiona. Un objeto destruido se compara igual a null.</summary>
	public class Object
	{
		internal bool destruido;
		string nombre = "";

		public virtual string name { get { return nombre; } set { nombre = value; } }

		internal static bool Vivo(Object o) { return (object)o != null && !o.destruido; }
		public static bool operator ==(Object a, Object b)
		{
			bool va = Vivo(a), vb = Vivo(b);
			if (!va || !vb) return !va && !vb;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return Vivo(o); }
		public override bool Equals(object o) { return (o == null || o is Object) && this == (o as Object); }
		public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		/// <summary>Destruye al final del fotograma (componentes y GameObjects); el resto, en el acto.</summary>
		public static void Destroy(Object o)
		{
			if (!Vivo(o)) return;
			if (o is GameObject || o is Component) Motor.DestruirAlFinal(o);
			else o.destruido = true;
		}
		public static void DestroyImmediate(Object o)
		{
			if (!Vivo(o)) return;
			if (o is GameObject g) g.DestruirYa();
			else if (o is Component c) c.DestruirComponente();
			else o.destruido = true;
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o as GameObject ?? (o as Component)?.gameObject;
			if (Vivo(g)) g.transform.root.gameObject.noDestruir = true;
		}

		public static Object Instantiate(Object original)
		{
			if (!Vivo(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			if (original is GameObject g) return Clonacion.Clonar(g);
			if (original is Component c)
			{
				GameObject copia = Clonacion.Clonar(c.gameObject, out Dictionary<object, object> mapa);
				return (Object)mapa[c];
			}
			Object o = (Object)original.MemberwiseClone();
			o.name = original.name + "(Clone)";
			return o;
		}

		public static Object[] FindObjectsOfType(Type tipo)
		{
			List<Object> r = new List<Object>();
			foreach (GameObject g in Motor.objetos.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (tipo.IsInstanceOfType(g)) r.Add(g);
				foreach (Component c in g.componentes) if (!c.destruido && tipo.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type tipo) { return FindObjectsOfType(tipo).FirstOrDefault(); }
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
	}

	public class Component : Object
	{
		internal GameObject go;
		internal bool despierto, avisadoHabilitado, iniciado;

		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go?.transform; } }
		public override string name { get { return go?.name; } set { if (go != null) go.name = value; } }
		public bool CompareTag(string t) { return go.CompareTag(t); }

		public T GetComponent<T>() { return go.GetComponent<T>(); }
		public T[] GetComponents<T>() { return go.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
		public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }

		public void SendMessage(string m) { go.SendMessage(m); }
		public void SendMessage(string m, object v, SendMessageOptions o) { go.SendMessage(m, v, o); }
		public void BroadcastMessage(string m, SendMessageOptions o) { go.BroadcastMessage(m, o); }

		public Renderer renderer { get { return go.renderer; } }
		public Camera camera { get { return go.camera; } }

		/// <summary>Quita el componente en el acto, con OnDisable y OnDestroy si llegó a despertar.</summary>
		internal void DestruirComponente()
		{
			if (destruido) return;
			if (this is Transform) { Debug.LogError("Can't destroy Transform component of '" + name + "'."); return; }
			if (avisadoHabilitado) { avisadoHabilitado = false; Mensajes.Llamar(this, "OnDisable"); }
			if (despierto) Mensajes.Llamar(this, "OnDestroy");
			(this as MonoBehaviour)?.StopAllCoroutines();
			destruido = true;
			go.componentes.RemoveAll(x => ReferenceEquals(x, this));
		}
	}

	public class Behaviour : Component
	{
		internal bool habilitado = true;
		/// <summary>Al cambiar en un objeto activo llama a OnEnable/OnDisable; sin él no hay Start/Update.</summary>
		public bool enabled
		{
			get { return habilitado; }
			set { if (habilitado == value) return; habilitado = value; Motor.ActualizarHabilitado(this); }
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal readonly List<Coroutine> rutinas = new List<Coroutine>();

		public MonoBehaviour() { }

		public Coroutine StartCoroutine(IEnumerator rutina) { return Motor.IniciarRutina(this, rutina, null); }
		/// <summary>Arranca por nombre un método IEnumerator sin parámetros (privado también).</summary>
		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo m = Mensajes.Buscar(GetType(), methodName).FirstOrDefault(x => x.GetParameters().Length == 0 && typeof(IEnumerator).IsAssignableFrom(x.ReturnType));
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Motor.IniciarRutina(this, (IEnumerator)m.Invoke(this, null), methodName);
		}
		public void StopCoroutine(string methodName)
		{
			foreach (Coroutine c in rutinas.ToArray()) if (c.nombre == methodName) Motor.TerminarRutina(c);
		}
		public void StopAllCoroutines()
		{
			foreach (Coroutine c in rutinas.ToArray()) Motor.TerminarRutina(c);
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> componentes = new List<Component>();
		readonly Transform t;
		internal bool activoPropio = true;
		internal bool noDestruir;
		/// <summary>Un recurso (prefab de un bundle o de Resources) vive fuera de la escena.</summary>
		internal bool recurso;
		string etiqueta = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool recurso)
		{
			this.name = name;
			this.recurso = recurso;
			t = new Transform { go = this, despierto = true };
			componentes.Add(t);
			if (!recurso) Motor.objetos.Add(this);
		}

		public Transform transform { get { return t; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any string is accepted here and null becomes "Untagged"; Unity throws when the tag is
		/// not defined in the tag manager.
		/// </summary>
		public string tag { get { return etiqueta; } set { etiqueta = value ?? "Untagged"; } }
		/// <summary>
		/// Only compares strings, so a tag that is not defined simply gives false here; Unity logs
		/// an error for an undefined tag.
		/// </summary>
		public bool CompareTag(string tag) { return etiqueta == tag; }
		/// <summary>
		/// Stores any integer here; Unity only accepts layers 0 to 31 and logs an error for
		/// anything else.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf { get { return activoPropio; } }
		public bool activeInHierarchy
		{
			get { return !destruido && !recurso && activoPropio && (t.padre == null || t.padre.go.activeInHierarchy); }
		}
		/// <summary>El nombre viejo de Unity 3: lee activeInHierarchy y escribe como SetActive.</summary>
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (activoPropio == value || destruido) return;
			CambiarActivacion(this, () => activoPropio = value);
		}
		public void SetActiveRecursively(bool state)
		{
			if (destruido) return;
			CambiarActivacion(this, () => { foreach (GameObject g in Subarbol(this)) g.activoPropio = state; });
		}

		/// <summary>Aplica un cambio y avisa (Awake/OnEnable u OnDisable) a quien cambió de activo en la jerarquía.</summary>
		internal static void CambiarActivacion(GameObject raiz, Action cambio)
		{
			List<GameObject> sub = Subarbol(raiz);
			bool[] antes = sub.Select(g => g.activeInHierarchy).ToArray();
			cambio();
			for (int i = 0; i < sub.Count; i++)
			{
				bool ahora = sub[i].activeInHierarchy;
				if (ahora == antes[i]) continue;
				if (ahora) sub[i].AlActivarse(); else sub[i].AlDesactivarse();
			}
		}
		internal void AlActivarse()
		{
			if (Motor.construyendo) return;
			foreach (Component c in componentes.ToArray())
			{
				if (!activeInHierarchy) return;
				if (c.destruido) continue;
				if (!c.despierto) { c.despierto = true; Mensajes.Llamar(c, "Awake"); }
				Motor.ActualizarHabilitado(c);
			}
		}
		void AlDesactivarse()
		{
			foreach (Component c in componentes.ToArray())
			{
				Motor.ActualizarHabilitado(c);
				(c as MonoBehaviour)?.StopAllCoroutines();
			}
		}

		/// <summary>El objeto y sus descendientes, en preorden.</summary>
		internal static List<GameObject> Subarbol(GameObject raiz)
		{
			List<GameObject> r = new List<GameObject>();
			void Recorrer(Transform x) { r.Add(x.go); foreach (Transform h in x.hijos.ToArray()) Recorrer(h); }
			Recorrer(raiz.t);
			return r;
		}

		internal void DestruirYa()
		{
			if (destruido) return;
			List<GameObject> sub = Subarbol(this);
			foreach (GameObject g in sub)
				foreach (Component c in g.componentes.ToArray())
				{
					if (c.avisadoHabilitado) { c.avisadoHabilitado = false; Mensajes.Llamar(c, "OnDisable"); }
					(c as MonoBehaviour)?.StopAllCoroutines();
				}
			foreach (GameObject g in sub)
				foreach (Component c in g.componentes.ToArray())
					if (c.despierto && !c.destruido) Mensajes.Llamar(c, "OnDestroy");
			foreach (GameObject g in sub)
			{
				foreach (Component c in g.componentes) { c.destruido = true; (c as MonoBehaviour)?.StopAllCoroutines(); }
				g.destruido = true;
				Motor.objetos.RemoveAll(x => ReferenceEquals(x, g));
			}
			if (t.padre != null) { t.padre.hijos.RemoveAll(x => ReferenceEquals(x, t)); t.padre = null; }
		}

		// ---- Componentes ----
		public Component GetComponent(Type tipo)
		{
			foreach (Component c in componentes) if (!c.destruido && tipo.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return componentes.Where(c => !c.destruido && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			foreach (GameObject g in Descendientes(includeInactive))
			{
				Component c = g.GetComponent(typeof(T));
				if (c != null) return (T)(object)c;
			}
			return default;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			return Descendientes(includeInactive).SelectMany(g => g.GetComponents<T>()).ToArray();
		}
		/// <summary>Preorden; sin includeInactive se salta las ramas inactivas, como Unity 4.</summary>
		IEnumerable<GameObject> Descendientes(bool incluirInactivos)
		{
			List<GameObject> r = new List<GameObject>();
			void Recorrer(GameObject g)
			{
				if (!incluirInactivos && !g.activeInHierarchy) return;
				r.Add(g);
				foreach (Transform h in g.t.hijos) Recorrer(h.go);
			}
			Recorrer(this);
			return r;
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		/// <summary>Añade los RequireComponent que falten; Awake y OnEnable en el acto si el objeto está activo.</summary>
		public Component AddComponent(Type tipo)
		{
			if (tipo == typeof(Transform)) return null;
			foreach (RequireComponent rc in tipo.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (req != null && !req.IsAbstract && req != tipo && GetComponent(req) == null) AddComponent(req);
			if (tipo.IsAbstract || !typeof(Component).IsAssignableFrom(tipo))
			{
				Debug.LogError("AddComponent: '" + tipo.Name + "' can't be added to '" + name + "'.");
				return null;
			}
			Component c = (Component)Activator.CreateInstance(tipo, true);
			c.go = this;
			componentes.Add(c);
			if (activeInHierarchy && !Motor.construyendo)
			{
				c.despierto = true;
				Mensajes.Llamar(c, "Awake");
				Motor.ActualizarHabilitado(c);
			}
			return c;
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		// ---- Mensajes ----
		public void SendMessage(string m) { SendMessage(m, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string m, object v) { SendMessage(m, v, SendMessageOptions.RequireReceiver); }
		/// <summary>Llama al método de ese nombre en cada script del objeto (si está activo).</summary>
		public void SendMessage(string m, object v, SendMessageOptions o)
		{
			bool recibido = activeInHierarchy && Mensajes.Enviar(this, m, v);
			if (!recibido && o == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + m + " has no receiver!");
		}
		public void BroadcastMessage(string m) { BroadcastMessage(m, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string m, SendMessageOptions o) { BroadcastMessage(m, null, o); }
		/// <summary>Como SendMessage, en el objeto y en todos sus descendientes activos.</summary>
		public void BroadcastMessage(string m, object v, SendMessageOptions o)
		{
			bool recibido = false;
			foreach (GameObject g in Descendientes(false))
				if (g.activeInHierarchy && Mensajes.Enviar(g, m, v)) recibido = true;
			if (!recibido && o == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + m + " has no receiver!");
		}

		// ---- Búsquedas ----
		public static GameObject FindGameObjectWithTag(string tag)
		{
			// A tag that is not defined gives null here, unlike Unity, which throws a
			// UnityException.
			return Motor.objetos.FirstOrDefault(g => g.etiqueta == tag && g.activeInHierarchy);
		}
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			// A tag that is not defined gives an empty array here, unlike Unity, which throws a
			// UnityException.
			return Motor.objetos.Where(g => g.etiqueta == tag && g.activeInHierarchy).ToArray();
		}
	}

	/// <summary>Posición, rotación y escala locales, y la jerarquía. foreach recorre los hijos.</summary>
	public class Transform : Component, IEnumerable
	{
		internal Transform padre;
		internal readonly List<Transform> hijos = new List<Transform>();
		Vector3 posLocal;
		Quaternion rotLocal = Quaternion.identity;
		Vector3 escLocal = Vector3.one;

		internal Transform() { }

		public Vector3 localPosition { get { return posLocal; } set { posLocal = value; } }
		public Quaternion localRotation { get { return rotLocal; } set { rotLocal = value; } }
		public Vector3 localScale { get { return escLocal; } set { escLocal = value; } }
		public Vector3 position
		{
			get { return padre == null ? posLocal : padre.TransformPoint(posLocal); }
			set { posLocal = padre == null ? value : padre.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return padre == null ? rotLocal : padre.rotation * rotLocal; }
			set { rotLocal = padre == null ? value : Quaternion.Inverse(padre.rotation) * value; }
		}
		public Vector3 lossyScale { get { return padre == null ? escLocal : Vector3.Scale(padre.lossyScale, escLocal); } }
		public Matrix4x4 localToWorldMatrix
		{
			get
			{
				Matrix4x4 m = Matrix4x4.TRS(posLocal, rotLocal, escLocal);
				return padre == null ? m : padre.localToWorldMatrix * m;
			}
		}

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 q = posLocal + rotLocal * Vector3.Scale(escLocal, p);
			return padre == null ? q : padre.TransformPoint(q);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (padre != null) p = padre.InverseTransformPoint(p);
			Vector3 q = Quaternion.Inverse(rotLocal) * (p - posLocal);
			return new Vector3(Dividir(q.x, escLocal.x), Dividir(q.y, escLocal.y), Dividir(q.z, escLocal.z));
		}
		static float Dividir(float a, float b) { return b == 0 ? 0 : a / b; }

		/// <summary>API de Unity 3: gira sobre un eje local, en radianes.</summary>
		public void RotateAroundLocal(Vector3 axis, float angle)
		{
			rotLocal = rotLocal * Quaternion.AngleAxis(angle * Mathf.Rad2Deg, axis);
		}

		/// <summary>Cambia de padre conservando la posición, rotación y escala en el mundo.</summary>
		public Transform parent
		{
			get { return padre; }
			set
			{
				if (ReferenceEquals(value, padre) || destruido) return;
				if (value != null && value.IsChildOf(this))
				{
					Debug.LogError("Can't parent '" + name + "' under its own descendant '" + value.name + "'.");
					return;
				}
				Vector3 pos = position, esc = lossyScale;
				Quaternion rot = rotation;
				GameObject.CambiarActivacion(go, () =>
				{
					padre?.hijos.RemoveAll(x => ReferenceEquals(x, this));
					padre = value;
					value?.hijos.Add(this);
					position = pos;
					rotation = rot;
					if (value != null)
					{
						Vector3 e = value.lossyScale;
						escLocal = new Vector3(Dividir(esc.x, e.x), Dividir(esc.y, e.y), Dividir(esc.z, e.z));
					}
					else escLocal = esc;
				});
			}
		}
		public Transform root { get { Transform x = this; while (x.padre != null) x = x.padre; return x; } }
		public int childCount { get { return hijos.Count; } }
		/// <summary>
		/// An index outside 0 to childCount - 1 throws the List's ArgumentOutOfRangeException here;
		/// Unity throws a UnityException for a child index out of bounds.
		/// </summary>
		public Transform GetChild(int index) { return hijos[index]; }
		public bool IsChildOf(Transform p) { for (Transform x = this; x != null; x = x.padre) if (ReferenceEquals(x, p)) return true; return false; }
		/// <summary>Un hijo directo por nombre, o una ruta "hijo/nieto".</summary>
		public Transform Find(string name)
		{
			Transform x = this;
			foreach (string parte in name.Split('/'))
			{
				x = x.hijos.FirstOrDefault(h => h.go.name == parte);
				if (x == null) return null;
			}
			return x;
		}
		public Transform FindChild(string name) { return Find(name); }
		public void DetachChildren() { foreach (Transform h in hijos.ToArray()) h.parent = null; }
		public IEnumerator GetEnumerator() { return hijos.ToArray().GetEnumerator(); }

		internal void CopiarLocal(Transform o) { posLocal = o.posLocal; rotLocal = o.rotLocal; escLocal = o.escLocal; }
	}

	/// <summary>Busca y llama a los mensajes por nombre en el tipo más derivado (privados y heredados).</summary>
	internal static class Mensajes
	{
		static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();
		const BindingFlags Banderas = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Los métodos de ese nombre, del más derivado al más base, sin los del propio motor.</summary>
		internal static MethodInfo[] Buscar(Type tipo, string nombre)
		{
			lock (cache)
			{
				if (cache.TryGetValue((tipo, nombre), out MethodInfo[] r)) return r;
				List<MethodInfo> l = new List<MethodInfo>();
				for (Type x = tipo; x != null && x.Assembly != typeof(Object).Assembly; x = x.BaseType)
					foreach (MethodInfo m in x.GetMethods(Banderas))
						if (m.Name == nombre && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1
							&& !l.Any(y => MismosParametros(y, m)))
							l.Add(m);
				return cache[(tipo, nombre)] = l.ToArray();
			}
		}
		static bool MismosParametros(MethodInfo a, MethodInfo b)
		{
			return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
		}

		/// <summary>Un mensaje del ciclo de vida (sin parámetros). Un Start que es IEnumerator arranca como rutina.</summary>
		internal static bool Llamar(Component c, string nombre)
		{
			MethodInfo m = Buscar(c.GetType(), nombre).FirstOrDefault(x => x.GetParameters().Length == 0);
			if (m == null) return false;
			object r = Invocar(m, c, null);
			if (r is IEnumerator e && c is MonoBehaviour mb) mb.StartCoroutine(e);
			return true;
		}

		/// <summary>SendMessage en un objeto: cada script con un método de ese nombre que acepte el valor.</summary>
		internal static bool Enviar(GameObject g, string nombre, object valor)
		{
			bool recibido = false;
			foreach (Component c in g.componentes.ToArray())
			{
				if (c.destruido || !(c is MonoBehaviour)) continue;
				MethodInfo[] ms = Buscar(c.GetType(), nombre);
				MethodInfo con = ms.FirstOrDefault(x => x.GetParameters().Length == 1 && Acepta(x.GetParameters()[0].ParameterType, valor));
				MethodInfo sin = ms.FirstOrDefault(x => x.GetParameters().Length == 0);
				if (valor != null && con != null) Invocar(con, c, new[] { valor });
				else if (sin != null) Invocar(sin, c, null);
				else if (con != null) Invocar(con, c, new[] { valor });
				else if (ms.Length > 0)
				{
					Debug.LogError("Failed to call function " + nombre + " of class " + c.GetType().Name + ": wrong parameter.");
					recibido = true;
					continue;
				}
				else continue;
				recibido = true;
			}
			return recibido;
		}
		static bool Acepta(Type t, object v)
		{
			return v == null ? (!t.IsValueType || Nullable.GetUnderlyingType(t) != null) : t.IsInstanceOfType(v);
		}

		/// <summary>Como Unity: una excepción de un script se registra y el motor sigue.</summary>
		internal static object Invocar(MethodInfo m, object destino, object[] args)
		{
			try { return m.Invoke(destino, args); }
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); return null; }
		}
	}

	/// <summary>Instantiate: copia un GameObject con sus hijos y componentes y reapunta las referencias internas.</summary>
	internal static class Clonacion
	{
		const BindingFlags Campos = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly HashSet<Type> internos = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform) };

		internal static GameObject Clonar(GameObject original) { return Clonar(original, out _); }
		internal static GameObject Clonar(GameObject original, out Dictionary<object, object> mapa)
		{
			mapa = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<(Component, Component)> pares = new List<(Component, Component)>();
			GameObject raiz = CrearObjetos(original, null, mapa, pares);
			raiz.name = original.name + "(Clone)";
			raiz.transform.position = original.transform.position;
			raiz.transform.rotation = original.transform.rotation;
			foreach ((Component o, Component c) in pares)
			{
				if (o is Behaviour bo) ((Behaviour)c).habilitado = bo.habilitado;
				for (Type x = o.GetType(); x != null && !internos.Contains(x); x = x.BaseType)
					foreach (FieldInfo f in x.GetFields(Campos))
						f.SetValue(c, Traducir(f.GetValue(o), mapa));
			}
			if (raiz.activoPropio)
				foreach (GameObject g in GameObject.Subarbol(raiz))
					if (g.activeInHierarchy) g.AlActivarse();
			return raiz;
		}

		static GameObject CrearObjetos(GameObject o, Transform padre, Dictionary<object, object> mapa, List<(Component, Component)> pares)
		{
			GameObject g = new GameObject(o.name) { tag = o.tag, layer = o.layer };
			g.activoPropio = o.activoPropio;
			g.transform.CopiarLocal(o.transform);
			if (padre != null) { g.transform.padre = padre; padre.hijos.Add(g.transform); }
			mapa[o] = g;
			mapa[o.transform] = g.transform;
			foreach (Component c in o.componentes)
			{
				if (c is Transform || c.destruido) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.go = g;
				g.componentes.Add(n);
				mapa[c] = n;
				pares.Add((c, n));
			}
			foreach (Transform h in o.transform.hijos) CrearObjetos(h.go, g.transform, mapa, pares);
			return g;
		}

		/// <summary>Objetos de la jerarquía clonada: su copia. Listas, arrays y diccionarios: nuevos.
		/// Clases [Serializable] del juego: copia por valor, como las serializa Unity. El resto se comparte.</summary>
		static object Traducir(object v, Dictionary<object, object> mapa)
		{
			if (v == null) return null;
			if (v is Object uo) return mapa.TryGetValue(uo, out object c) ? c : v;
			if (mapa.TryGetValue(v, out object ya)) return ya;
			Type t = v.GetType();
			if (t.IsValueType || v is string || v is Delegate || v is Type) return v;
			if (v is Array a)
			{
				Array n = Array.CreateInstance(t.GetElementType(), a.Length);
				mapa[v] = n;
				for (int i = 0; i < a.Length; i++) n.SetValue(Traducir(a.GetValue(i), mapa), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList n = (IList)Activator.CreateInstance(t);
				mapa[v] = n;
				foreach (object e in (IList)v) n.Add(Traducir(e, mapa));
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>))
			{
				IDictionary n = (IDictionary)Activator.CreateInstance(t);
				mapa[v] = n;
				foreach (DictionaryEntry e in (IDictionary)v) n[Traducir(e.Key, mapa)] = Traducir(e.Value, mapa);
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) && !t.Assembly.GetName().Name.StartsWith("System") && t.Assembly != typeof(object).Assembly)
			{
				object n = RuntimeHelpers.GetUninitializedObject(t);
				mapa[v] = n;
				for (Type x = t; x != null && x != typeof(object); x = x.BaseType)
					foreach (FieldInfo f in x.GetFields(Campos)) f.SetValue(n, Traducir(f.GetValue(v), mapa));
				return n;
			}
			return v;
		}
	}
}
