/*
 * Builds short animated field scenes. Awake indexes scene prefabs by category and scene name, and
 * player prefabs by lowercase name. LoadEscena clears the previous scene, instantiates the chosen
 * prefab under one of nine anchor Transforms, and then walks its child nodes. Each node name is
 * parsed as model-variant@pose to decide what goes there: the persistent Jugador or Oponente
 * character (swapped when defensa is set), a camera mount, the ball, or a pooled player model.
 * Pooled models live in a fixed 100-slot array and are deactivated and detached rather than
 * destroyed when a scene is cleared. Finally a random camera mount from the scene takes the shared
 * Camara.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class RetosPlayer : MonoBehaviour
{
	public GameObject[] PrefabsEscena;
	public GameObject[] PrefabsJugadores;
	public Transform Jugador;
	public Transform Oponente;
	public GameObject PrefabBalon;
	public GameObject PrefabSombraJugador;
	public GameObject PrefabSombraBalon;
	public GameObject PrefabSombraJugadorDinamica;
	public float DefaultAnimDuration = 3.5f;
	public float DefaultCameraFOV = 45;

	public bool UsarEquipoOficial;

	public Transform Camara;

	public Transform CentroCampoJuego;
	public Transform BandaDerecha;
	public Transform BandaIzquierda;
	public Transform AreaLocal;
	public Transform AreaLocalDerecha;
	public Transform AreaLocalIzquierda;
	public Transform AreaVisit;
	public Transform AreaVisitDerecha;
	public Transform AreaVisitIzquierda;

	/// <summary>
	/// Once set, the dynamic shadow is never attached again to that character across scenes;
	/// nothing here resets these flags.
	/// </summary>
	bool _sombraAJugador;
	bool _sombraAOponente;

	GameObject _escenaActual = null;

	/// <summary>
	/// Keys are compared against the model name that GetFromPool receives, which is lowercased from
	/// the node name. Override keys must therefore be lowercase to ever match.
	/// </summary>
	Dictionary<string, Texture2D> _textureOverride;

	/// <summary>
	/// Replaces any existing entry. The texture is applied only when a pool slot is first filled,
	/// so instances already in the pool keep their old texture.
	/// </summary>
	public void SetTextureOverride(string prefab, Texture2D tex)
	{
		if (_textureOverride == null)
		{
			_textureOverride = new Dictionary<string, Texture2D>();
		}
		if (_textureOverride.ContainsKey(prefab))
		{
			_textureOverride.Remove(prefab);
		}

		_textureOverride.Add(prefab, tex);
	}

	/// <summary>
	/// Returns null when no override was registered for the name.
	/// </summary>
	public Texture2D GetTextureOverride(string prefab)
	{
		if (_textureOverride == null)
		{
			_textureOverride = new Dictionary<string, Texture2D>();
		}
		Texture2D result = null;
		_textureOverride.TryGetValue(prefab, out result);	
		return result;
	}

	/// <summary>
	/// TOTAL_ANCLAS is the count of real anchors (9). It serves as the exclusive upper bound in
	/// GetAnclaRandom, and GetAncla returns null for it.
	/// </summary>
	public enum AnclasJugada : int
	{
		LOCAL_DERECHA = 0,
		LOCAL,
		LOCAL_IZQUIERDA,
		DERECHA,
		CENTRO,
		IZQUIERDA,
		VISIT_DERECHA,
		VISIT,
		VISIT_IZQUIERDA,

		TOTAL_ANCLAS
	}

	public class EscenaReto
	{
		public string categoria;
		public string escena;
	}

	/// <summary>
	/// Splits on '-' after lowercasing. For example, "Centro-Remate" gives categoria "centro" and
	/// escena "remate". "a-b-c" gives "a" and "b", and "c" is dropped. A name with no dash gets an
	/// empty categoria.
	/// </summary>
	public static EscenaReto GetEscenaReto(string nombre)
	{
		EscenaReto result = new EscenaReto();

		string[] partes = nombre.ToLower().Split('-');

		if (partes.Length > 1)
		{
			result.escena = partes[1];
			result.categoria = partes[0];
		}
		else
		{
			result.escena = partes[0];
			result.categoria = string.Empty;
		}

		return result;
	}
	
	private class EntradaPrefab
	{
		public string modelo;
		public string pose;
		public string variant;
	}

	/// <summary>
	/// For example, "low2-rojo@correr" gives modelo "low2", variant "rojo" and pose "correr". Text
	/// after a second '@' is dropped.
	/// </summary>
	EntradaPrefab GetEntradaPrefab(string nombre)
	{
		EntradaPrefab result = new EntradaPrefab();
		
		// Anatomia: prefab-variant@pose
		string [] variados = nombre.ToLower().Split('@');
		string [] partes = variados[0].Split('-');
		
		result.modelo = partes[0];
		
		// Si hay pose, cogemos el segundo
		result.pose = variados.Length > 1 ? variados[1] : string.Empty;
		
		// El modelo a veces tiene una variante
		result.variant = partes.Length > 1 ? partes[1] : string.Empty;
		
		return result;
	}

	public class CatalogoEscenas
	{
		public Dictionary<string, GameObject> escenas;

		public CatalogoEscenas()
		{
			escenas = new Dictionary<string, GameObject>();
		}
	}

	private Dictionary<string, CatalogoEscenas> _categoriasEscena;
	private Dictionary<string, GameObject> _diccionarioJugadores;
	
	/// <summary>
	/// Returns null if either key is missing. Keys are stored lowercase, so callers must lowercase
	/// first, as LoadEscena does.
	/// </summary>
	GameObject GetPrefabEscena(string categoria, string escena)
	{
		 CatalogoEscenas entrada = null;
		 
		 if (_categoriasEscena.TryGetValue(categoria, out entrada))
		 {
			GameObject result = null;

			if (entrada.escenas.TryGetValue(escena, out result))
			{
				return result;
			}
		 }
		 
		 return null;
	}
	
	/// <summary>
	/// Dictionary.Add throws if two prefabs map to the same category and scene after lowercasing,
	/// so those pairs must be unique.
	/// </summary>
	void AnyadirEscenaCatalogo(GameObject obj)
	{
		if (obj != null)
		{
			EscenaReto entrada = RetosPlayer.GetEscenaReto(obj.name);

			 CatalogoEscenas cat = null;
			
			if (!_categoriasEscena.TryGetValue(entrada.categoria, out cat))
			{
				cat = new CatalogoEscenas();
				_categoriasEscena.Add(entrada.categoria, cat);
			}
			
			cat.escenas.Add(entrada.escena, obj);
		}
	}

	/// <summary>
	/// Parents a new shadow instance under the first descendant whose name equals nombrehueso.
	/// Nothing happens if personaje is null or no descendant matches.
	/// </summary>
	private void AcoplarSombraAHueso(GameObject sombra, GameObject personaje, string nombrehueso)
	{
		if (personaje != null )
		{
			Transform[] all = personaje.gameObject.GetComponentsInChildren<Transform>();

			foreach (Transform j in all)
			{
				if (j.name == nombrehueso)
				{
					this.AcoplarSombra(this.PrefabSombraJugadorDinamica, j.gameObject);
					break;
				}
			}
		}
	}

	/// <summary>
	/// These collections must exist before any scene loads. Duplicate lowercase names in
	/// PrefabsJugadores make Add throw here.
	/// </summary>
	void Awake()
	{
		_camarasEscenaActual = new List<EntradaCamara>();
		_categoriasEscena = new Dictionary<string, CatalogoEscenas>();
		_diccionarioJugadores = new Dictionary<string, GameObject>();

		for (int i = 0; i < PrefabsJugadores.Length; ++i)
		{
			GameObject p = PrefabsJugadores[i];
			_diccionarioJugadores.Add(p.name.ToLower(), p);
		}

		for (int i = 0; i < PrefabsEscena.Length; ++i)
		{
			AnyadirEscenaCatalogo(PrefabsEscena[i]);
		}
	}
	
	/// <summary>
	/// Case-insensitive lookup by lowercasing. Returns null for unknown names.
	/// </summary>
	GameObject GetPrefabJugador(string jugador)
	{
		
		GameObject result = null;

		_diccionarioJugadores.TryGetValue(jugador.ToLower(), out result);

		return result;
	}
	
	/// <summary>
	/// Characters, pooled models and the camera are detached first so DestroyImmediate does not
	/// destroy them along with the scene's children. Unity's null check treats the destroyed object
	/// as null, so a second call does nothing.
	/// </summary>
	public void LimpiarEscenaActual()
	{
		if (_escenaActual != null)
		{
			DesacoplarPersonajesYCamara();
			_camarasEscenaActual.Clear();
			GameObject.DestroyImmediate(_escenaActual);
		}
	}

	private Transform GetAncla(AnclasJugada ancla)
	{
		switch (ancla)
		{
			case AnclasJugada.CENTRO:
				return this.CentroCampoJuego;
			case AnclasJugada.DERECHA:
				return this.BandaDerecha;
			case AnclasJugada.IZQUIERDA:
				return this.BandaIzquierda;
			case AnclasJugada.LOCAL:
				return this.AreaLocal;
			case AnclasJugada.LOCAL_DERECHA:
				return this.AreaLocalDerecha;
			case AnclasJugada.LOCAL_IZQUIERDA:
				return this.AreaLocalIzquierda;
			case AnclasJugada.VISIT:
				return this.AreaVisit;
			case AnclasJugada.VISIT_DERECHA:
				return this.AreaVisitDerecha;
			case AnclasJugada.VISIT_IZQUIERDA:
				return this.AreaVisitIzquierda;
		}

		return null;
	}

	/// <summary>
	/// The log shows the anchor as 1-based. Note that the previous scene is cleared even when the
	/// anchor or scene lookup then fails, which leaves nothing loaded.
	/// </summary>
	public void LoadEscena(string categoria, string nombreEscena, AnclasJugada ancla, bool defensa, bool invertir, float duracion, bool randomStart)
	{

		Debug.Log(string.Format("Cargando escena {0}-{1} en el ancla {2}:{3} con defensa {4} invertir {5}", categoria, nombreEscena, ancla, (int)ancla + 1, defensa, invertir));
		
		LimpiarEscenaActual();
		
		GameObject escenaCacheada = GetPrefabEscena(categoria.ToLower(), nombreEscena.ToLower());
		Transform anclaTransform = this.GetAncla(ancla);
		
		float playOffset = 0;
		// playOffset is a fraction in [0,1]. Every animation state is started at that fraction of
		// its length, and the clip loops instead of playing once.
		if (randomStart)
		{
			playOffset = UnityEngine.Random.Range(0, 1f);
		}

		if (anclaTransform == null)
		{
			Debug.LogWarning("LoadEscena: No pude encontrar Transform para el ancla " + ancla);
			return;
		}

		if (escenaCacheada != null)
		{
			_escenaActual = (GameObject)GameObject.Instantiate(escenaCacheada);
			float animationSpeedup = 1;

			if (_escenaActual.animation != null)
			{
				AnimationClip clip =  _escenaActual.animation.clip;

				if (clip != null)
				{
					if (randomStart)
					{
						clip.wrapMode = WrapMode.Loop;
					}
					else
					{
						clip.wrapMode = WrapMode.Once;
					}
				
					foreach(AnimationState state in _escenaActual.animation)
					{
				    	state.time = state.length * playOffset;
					}
				}
			}

			_escenaActual.transform.parent = anclaTransform;
			// Keeps the prefab's own height offset but centres it on the anchor in x and z.
			// invertir turns the scene 180 degrees about Y.
			_escenaActual.transform.localPosition = new Vector3(0, escenaCacheada.transform.localPosition.y, 0);
			_escenaActual.transform.localRotation = Quaternion.Euler(new Vector3(0, invertir ? 180 : 0, 0));
			_escenaActual.transform.localScale = Vector3.one;
			PoblarEscena(_escenaActual, defensa, invertir, animationSpeedup, playOffset);
			// With no camera mounts in the scene, Range(0,0) returns 0, and CambiarCamara rejects
			// index 0 because it is not below the count.
			this.CambiarCamara(UnityEngine.Random.Range(0, this._camarasEscenaActual.Count));
		}
		else
		{
			Debug.LogWarning("LoadEscena: No pude encontrar escena Actual " + nombreEscena);
		}
	}

	/// <summary>
	/// The keys are compared as given, without lowercasing, unlike LoadEscena.
	/// </summary>
	public bool ExisteEscena(string cat, string escena)
	{
		if (this._categoriasEscena.ContainsKey(cat))
		{
			return this._categoriasEscena[cat].escenas.ContainsKey(escena);
		}

		return false;
	}

	/// <summary>
	/// Does nothing for an unknown category. The chosen scene plays once from its start.
	/// </summary>
	public void LoadEscenaRandom(string categoria, AnclasJugada ancla)
	{
		CatalogoEscenas entrada = null;
		string name;
		
		if (_categoriasEscena.TryGetValue(categoria, out entrada))
		{
			List<string> keys = new List<string>( entrada.escenas.Keys );
			name = keys[ UnityEngine.Random.Range(0, keys.Count) ];
			LoadEscena(categoria, name, ancla, false, false, DefaultAnimDuration, false);
		}
	}
	
	/// <summary>
	/// Same as the overload above, but it forwards defensa and invertir.
	/// </summary>
	public void LoadEscenaRandom(string categoria, AnclasJugada ancla, bool defensa, bool invertir, float SegundosEscena)
	{
		CatalogoEscenas entrada = null;
		string name;
		
		if (_categoriasEscena.TryGetValue(categoria, out entrada))
		{
			List<string> keys = new List<string>( entrada.escenas.Keys );
			name = keys[ UnityEngine.Random.Range(0, keys.Count) ];
			LoadEscena(categoria, name, ancla, defensa, invertir, DefaultAnimDuration, false);
		}
	}

	public AnclasJugada GetAnclaRandom()
	{
		return (AnclasJugada)UnityEngine.Random.Range(0, (int)AnclasJugada.TOTAL_ANCLAS);
	}
	
	/// <summary>
	/// With an empty catalogue, Range(0,0) returns 0 and indexing the empty list throws.
	/// </summary>
	public void LoadEscenaRandom(AnclasJugada ancla)
	{
		List<string> cats = new List<string>( _categoriasEscena.Keys );
		
		string cat = cats[ UnityEngine.Random.Range(0, cats.Count) ];
		
		LoadEscenaRandom(cat, ancla);
	}
	
	struct PoolEntry
	{
		public int hashcode;
		public GameObject obj;
	}
	
	/// <summary>
	/// Slots fill from index 0 upward and are never emptied, so all occupied slots sit before the
	/// first empty one.
	/// </summary>
	PoolEntry[] _prefabPool = new PoolEntry[100];

	/// <summary>
	/// Scans slots in order and reactivates the first inactive instance whose name hash matches. At
	/// the first empty slot it instantiates a new one. Because of the fill order, reaching an empty
	/// slot means every occupied slot was already checked. Returns null when the name has no prefab
	/// or every slot is full and in use.
	/// </summary>
	GameObject GetFromPool(string name)
	{
		GameObject result = null;
		int hash = name.GetHashCode();
		for (int i = 0; i < _prefabPool.Length; ++i)
		{
			// reuse an inactive pooled item of the same model
			if (_prefabPool[i].obj != null)
			{
				result = _prefabPool[i].obj;
				if (_prefabPool[i].hashcode == hash && !result.active)
				{
					result.SetActiveRecursively(true);
					return result;
				}
			}
			// on an empty slot, creates and configures one
			else
			{
				GameObject res = GetPrefabJugador(name);
				if (res != null)
				{
					result = (GameObject)GameObject.Instantiate(res);
					// The shadow is attached only once, at creation, so reusing an instance does
					// not stack extra shadows.
					AcoplarSombraAHueso(PrefabSombraJugador, result, "Bip001");
					_prefabPool[i].hashcode = hash;
					_prefabPool[i].obj = result;
					result.SetActiveRecursively(true);
					Texture2D tex = this.GetTextureOverride(name);
					if (tex != null)
					{
						SkinnedMeshRenderer smr = result.GetComponentInChildren<SkinnedMeshRenderer>();
						if (smr != null)
						{
							smr.material.mainTexture = tex;
						}
					}
					return result;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// In defence the paired team models swap; for example, "low" becomes "low2" and "lowportero"
	/// becomes "low2portero". Any other name passes through unchanged.
	/// </summary>
	string GetNombreModeloJugador(string modelo, bool defensa)
	{
		if (defensa)
		{
			switch (modelo)
			{
				case "low":
					return "low2";
				case "low2":
					return "low";
				case "low2portero":
					return "lowportero";
				case "lowportero":
					return "low2portero";
				case "jugador":
					return "oponente";
				case "oponente":
					return "jugador";
			}
		}
		return modelo;
	}
	
	/// <summary>
	/// With instantiate false the given object itself is reparented, which is how pooled models are
	/// placed. The instance is returned even when the pose is missing.
	/// </summary>
	GameObject Acoplar(Transform root, GameObject prefab, string pose, float animationSpeedup, float animationStart, bool instantiate)
	{
		// Saneamos la pose para asegurarnos de no encontrar SM_FS_CaraA_Neutra [262/208] y similares
		pose = pose.Split(new char[]{' '})[0];

		if (prefab != null)
		{
			GameObject newInstance = null;

			if (instantiate)
				newInstance = (GameObject)GameObject.Instantiate(prefab);
			else
				newInstance = prefab;

			newInstance.transform.parent = root;
			newInstance.transform.localPosition = Vector3.zero;
			newInstance.transform.localRotation = Quaternion.identity;
			SombraJugador sombra = newInstance.GetComponentInChildren<SombraJugador>();

			if (sombra != null)
			{
				sombra.ActualizarPos();
			}

			var anim = newInstance.GetComponentInChildren<Animation>();

			if (!string.IsNullOrEmpty(pose) && anim != null)
			{

				anim.enabled = true;
				var a = anim.GetClip(pose);

				if (a != null)
				{
					anim.Stop();
					// A positive start fraction loops the clip, while a zero start holds its last
					// frame with ClampForever.
					if (animationStart > 0)
					{
						a.wrapMode = WrapMode.Loop;
					}
					else
					{
						a.wrapMode = WrapMode.ClampForever;
					}
					
					anim.CrossFade(pose, 0.01f, PlayMode.StopAll);
					
					// Times are set after CrossFade so every state starts at the same fraction of
					// its length.
					foreach (AnimationState state in anim)
					{
				    	state.time = state.length * animationStart;
					}
				}
				else
				{
					Debug.Log("Pose " + pose + " not found for prefab " + prefab.name);
				}
			}
			else
			{
				Debug.Log("No hay animacion disponible para " + prefab.name);
			}

			return newInstance;

		}
		else
		{
			Debug.Log("Prefab not found for transform " + root.name);
		}

		return null;
	}

	/// <summary>
	/// Unlike Acoplar, the animation goes through the Character component, and the start fraction
	/// is not applied.
	/// </summary>
	void AcoplarPersonaje(Transform root, Transform perso, string pose, float animationSpeedup)
	{
		perso.parent = root;
		perso.localPosition = Vector3.zero;
		perso.localRotation = Quaternion.identity;
		perso.gameObject.SetActiveRecursively(true);

		Character player = perso.GetComponentInChildren<Character>();
		
		if (player)
		{
			player.PlayAnimation(pose, false, 0.2f, animationSpeedup, false);
		}
		else
		{
			Debug.LogWarning("AcoplarPersonaje: No pude encontrar script Character para el personaje " + perso.name);
		}
    }

	/// <summary>
	/// DetachChildren unparents every child of the node, not just the pooled object. Jugador and
	/// Oponente are deactivated only when they currently have a parent, and the Camara is detached
	/// but stays active.
	/// </summary>
	void DesacoplarPersonajesYCamara()
	{
		for (int i = 0; i < _prefabPool.Length; ++i)
		{
			GameObject pooled = _prefabPool[i].obj;
			if (pooled != null)
			{
				pooled.SetActiveRecursively(false);
				if (pooled.transform.parent != null)
				{
					pooled.transform.parent.DetachChildren();
				}
			}
		}
		
		if (Jugador.parent != null)
		{
			Jugador.parent.DetachChildren();
			this.Jugador.gameObject.SetActiveRecursively(false);
		}

		if (Oponente.parent != null)
		{
			Oponente.parent.DetachChildren();
			this.Oponente.gameObject.SetActiveRecursively(false);
		}

		if (Camara.parent != null)
		{
			Camara.parent.DetachChildren();
		}
	}
	
	private class EntradaCamara
	{
		public Transform tr;
		public float fov;
	}

	List<EntradaCamara> _camarasEscenaActual;

	/// <summary>
	/// Ignored when no scene is loaded or the index is out of range. The camera copies the mount's
	/// fov and faces opposite the mount's forward.
	/// </summary>
	void CambiarCamara(int i)
	{
		Debug.Log("Cambiando camara a " + i);
		if (_escenaActual != null && i >= 0 && i < _camarasEscenaActual.Count)
		{
			Transform t = this._camarasEscenaActual[i].tr;
			this.Camara.camera.fov = this._camarasEscenaActual[i].fov;
			this.Camara.transform.parent = t;
			this.Camara.transform.localPosition = Vector3.zero;
			this.Camara.transform.localRotation = Quaternion.Euler(0, 180, 0);
		}
	}

	/// <summary>
	/// The fov comes from the pose part of the node name, so "camara@35" gives 35. An empty or
	/// non-numeric pose falls back to DefaultCameraFOV.
	/// </summary>
	void AnyadirCamara(Transform tr, string fov, float animationSpeedup)
	{
		EntradaCamara tre = new EntradaCamara();
		tre.tr = tr;
		if (!float.TryParse(fov, out tre.fov))
		{
			tre.fov = DefaultCameraFOV;
		}

		_camarasEscenaActual.Add(tre);

	}

	/// <summary>
	/// Does nothing when prefab is null.
	/// </summary>
	void AcoplarSombra(GameObject prefab, GameObject parent)
	{
		if (prefab != null)
		{
			GameObject newInstance = (GameObject)GameObject.Instantiate(prefab);
			newInstance.transform.parent = parent.transform;
		}
	}

	/// <summary>
	/// The descendant list is captured before anything is attached, so instances added during the
	/// loop are not themselves visited. The root is skipped.
	/// </summary>
	void PoblarEscena(GameObject root, bool defensa, bool invertir, float animationSpeedup, float animationStart)
	{		
		Transform[] allchilds = root.GetComponentsInChildren<Transform>();
		int length = allchilds.Length;
		
		for (int i = 0; i < length; ++i)
		{
			Transform t = allchilds[i];
			GameObject instancia = null;
			
			if (t != root.transform)
			{
				EntradaPrefab ep = GetEntradaPrefab(t.name.ToLower());
				
				switch (ep.modelo)
				{
				// With defensa set, the roles swap, so a "jugador" node receives Oponente and an
				// "oponente" node receives Jugador.
				case "jugador":
					{
						if (!defensa)
						{
							NGUITools.SetActive(this.Jugador.gameObject, true);
							if (!_sombraAJugador)
							{
								this.AcoplarSombraAHueso(this.PrefabSombraJugadorDinamica, this.Jugador.gameObject, "Bip001");
								_sombraAJugador = true;
							}
							AcoplarPersonaje(t, this.Jugador, ep.pose, animationSpeedup);
						}
						else
						{
							NGUITools.SetActive(this.Oponente.gameObject, true);
							if (!_sombraAOponente)
							{
								this.AcoplarSombraAHueso(this.PrefabSombraJugadorDinamica, this.Oponente.gameObject, "Bip001");
								_sombraAOponente = true;
							}
							AcoplarPersonaje(t, Oponente, ep.pose, animationSpeedup);
						}
						break;
					}
				case "oponente":
					{
						if (!defensa)
						{
							NGUITools.SetActive(this.Oponente.gameObject, true);
							if (!_sombraAOponente)
							{
								this.AcoplarSombraAHueso(this.PrefabSombraJugadorDinamica, this.Oponente.gameObject, "Bip001");
								_sombraAOponente = true;
							}
							AcoplarPersonaje(t, Oponente, ep.pose, animationSpeedup);
						}
						else
						{
							if (!_sombraAJugador)
							{
								this.AcoplarSombraAHueso(this.PrefabSombraJugadorDinamica, this.Jugador.gameObject, "Bip001");
								_sombraAJugador = true;
							}
							AcoplarPersonaje(t, this.Jugador, ep.pose, animationSpeedup);
						}
						break;
					}
				case "camara":
					AnyadirCamara(t, ep.pose, animationSpeedup);
					break;
				case "balon":
					// The ball gets no pose, so no clip plays. Its shadow is parented to the node,
					// not to the ball.
					instancia = Acoplar(t, PrefabBalon, string.Empty, animationSpeedup, animationStart, true);
					if (instancia != null)
						AcoplarSombra(PrefabSombraBalon, instancia.transform.parent.gameObject);
					break;
				
				default: // jugador normal
					{
						// Nodes whose model matches no player prefab, such as plain grouping
						// nodes, get nothing because GetFromPool returns null.
						GameObject prefab = GetFromPool(GetNombreModeloJugador(ep.modelo, defensa));
						if (prefab != null)
						{
							instancia = Acoplar(t, prefab, ep.pose, animationSpeedup, animationStart, false);
						}
						break;
					}
				}
			}
		}
	}
}
