using System.Collections.Generic;
using UnityEngine;

/**
 * Clase para controlar el estado de la carrera.
 **/

public class GUICarrera : GUIEstadoBase 
{
	#region Inspector
	/**
	 * Camara del mapamundi
	 */
	public Camera CamaraMapamundi;
	
	/**
	 * Parent del mapamundi con las ciudades
	 */
	public GameObject MapaMundi;
	
	/**
	 * Prefab para los nodos del mapa con las ciudades
	 */
	public GameObject PrefabCiudad;
	
	/** 
	 * Parent del mapa 
	 */
	public GameObject CiudadesParent;
	
	/**
	 * Material a aplicar a un país activable si está completado
	 **/
	public Material MaterialCompleto;
	
	/**
	 * Material a aplicar a un país activable si no está completado.
	 **/
	public Material MaterialIncompleto;
	
	/**
	 * Material a aplicar a un país no activable.
	 **/
	public Material MaterialBloqueado;
	
	/**
	 * Material a aplicar a un país activable si el personaje está situado ahí.
	 **/
	public Material MaterialActivo;
	
	/**
	 * Ancla de posición cuando la cámara está cerca de las ciudades.
	 **/
	public Transform AnclaCamaraCerca;
	
	/**
	 * Ancla de posición cuando la cámara está alejada.
	 **/
	public Transform AnclaCamaraLejos;
	
	/**
	 * El panel de la carrera para hacer un drag del scroll.
	 **/
	public UIPanel PanelCiudades;
	
	/**
	 * El título cuando estás en zoom sobre un país.
	 **/
	public UILabel Titulo;
	
	/** 
	 * El padre de los elementos del mapamundi.
	 **/
	public GameObject ElementosCarrera;
	
	/**
	 * La ciudad a la que ya has llegado.
	 **/
	public DatosCiudadCarrera ciudadActual;
	
	/**
	 * El rango máximo de scroll.
	 **/
	public Vector2 Limites;
	
	/**
	 * El rango de scroll cuando está zoomeado sobre un país.
	 **/
	public Vector2 LimitesZoom;
	#endregion
	
	// Private	
	/**
	 * La posición de consigna del mapamundi
	 **/
	private Vector3 target3dPos = new Vector3();
	
	/**
	 * El desplazamiento pendiente del scroll
	 */
	private Vector2 _scroll = new Vector2();
	
	/**
	 * El país en el que se ha hecho zoom
	 **/
	private DatosPaisCarrera paisEnZoom = null;
	
	/// <summary>
	/// Stays false while the career is still downloading; Update then skips all input and movement
	/// until no requests are pending, and only then builds the map, so the nodes are built exactly
	/// once per load.
	/// </summary>
	private bool cargaInicialRealizada = false;
	
	// Opciones de usuario
	private float minPinchSpeed = 0.5f;
	/// <summary>
	/// Scroll speeds in world units per unit of drag delta; zoomed in is ten times slower, so the
	/// same swipe covers a tenth of the distance on the close-up map.
	/// </summary>
	private float _velocidadScrollConZoom = 0.000008f;
	private float _velocidadScrollSinZoom = 0.00008f;		
	

	public override void Awake()
	{
		base.Awake();
		
		NGUITools.SetActive(ElementosCarrera, false);
	}
	
	/// <summary>
	/// The scroll and target are reset here, so a map that was panned earlier does not resume
	/// moving when the state starts.
	/// </summary>
	public override void Start() 
	{
		base.Start();
		
		_scroll = new Vector2();
		target3dPos = new Vector3();
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		// Reseteamos el estado de los retos
		Retos.LimpiarDatos();
		Torneos.LimpiarDatos();
		
		// Posicionamos la cámara
		MapaMundi.transform.position = Vector3.zero;
		
		// The camera snaps straight to its anchor on entry, so it does not visibly glide from
		// wherever it was left; Update then only eases it.
		if(paisEnZoom != null)
		{
			CamaraMapamundi.transform.position = AnclaCamaraCerca.position;
			CamaraMapamundi.transform.rotation = AnclaCamaraCerca.rotation;
		}
		else
		{
			CamaraMapamundi.transform.position = AnclaCamaraLejos.position;
			CamaraMapamundi.transform.rotation = AnclaCamaraLejos.rotation;
		}
		
		// Comprobamos si hay carrera.
		if(DatosJugador.Jugador.carrera == null)
		{
			// No hay. Nos la bajamos de nuevo.
			cargaInicialRealizada = false;
			DatosJugador.ActualizarCarreraCompleta();	
		}
		else
		{
			// With the career already in memory, the map is built at once; otherwise Update builds
			// it after ActualizarCarreraCompleta's requests finish.
			cargaInicialRealizada = true;
			InicializarCiudadesYPaises();
		}
		
		// Lo mostramos todo
		NGUITools.SetActive(ElementosCarrera, true);
	}
	
	private void InicializarCiudadesYPaises()
	{
		// Borramos los hijos previos
		List<GameObject> hijosMapaMundi = new List<GameObject>();
		// Children are collected first and destroyed afterwards, because destroying while
		// iterating a Transform changes the children being enumerated.
		foreach(Transform child in CiudadesParent.transform)
		{
			hijosMapaMundi.Add(child.gameObject);
		}
		// DestroyImmediate rather than Destroy, so the old nodes are gone before new ones are
		// added under the same parents; ActivarPais walks PanelGUI's children and would otherwise
		// also reach stale nodes.
		hijosMapaMundi.ForEach(child => GameObject.DestroyImmediate(child));
		
		hijosMapaMundi = new List<GameObject>();
		foreach(Transform child in PanelGUI.transform)
		{
			hijosMapaMundi.Add(child.gameObject);
		}
		hijosMapaMundi.ForEach(child => GameObject.DestroyImmediate(child));
		
		// Calculamos cuál es la ciudad actual.
		RecalcularCiudadActual();
		
		// A medida que vamos iterando guardamos el último nodo de país y ciudad que hemos creado.
		NodoMapa ultimoNodoPais = null;
		// Nodes form one chain in data order: country, its cities, next country. The last city of
		// a country links to the next country, and a country also links to the next country's
		// first city, the path NodoMapa shows while that country is zoomed in.
		NodoMapa ultimaCiudad = null;
		
		// Iteramos por todos los países del mapamundi
		foreach(DatosPaisCarrera pais in DatosJugador.Jugador.carrera.paises)
		{
			GameObject nodoMapaPais = CrearNodoMapa(pais.coordenadas, pais.nombre);
			
			// Creamos el nuevo nodo añadiéndolo dentro del panel.
			GameObject goNodoMapaPais = NGUITools.AddChild(PanelGUI, PrefabCiudad);
			NodoMapa nmPais = goNodoMapaPais.GetComponent<NodoMapa>();
			
			// Buscamos la malla correspondiente al país
			// La encontramos instanciada en el resources corresponderrá a la que ha definido el server en el xml de la carrera.
			Transform t = MapaMundi.transform.FindChild(pais.clave.ToString());
			// Only logged: a country key with no matching child mesh gets its node without a mesh.
			if (t == null) Debug.Log ("No encuentro el nodo de pais dentro de la malla del mapa");
			
			GameObject pn = t != null ? t.gameObject : null;
			
			// Inicializamos el nodo con los datos estáticos
			nmPais.SetPais(pais, nodoMapaPais, pn, this, MaterialActivo, MaterialCompleto, MaterialIncompleto, MaterialBloqueado);
			
			// Enlazamos el nuevo nodo con los padres
			if(ultimoNodoPais != null) ultimoNodoPais.SetSiguienteNodoDesdePais(nmPais, true);
			// The boolean marks whether the next node in the chain is a country (true) or a city
			// (false).
			if(ultimaCiudad != null) ultimaCiudad.SetSiguienteNodoDesdeCiudad(nmPais,true);
			// Limpiamos el último nodo de ciudad, porque nos movemos de país.
			ultimaCiudad = null;
			
			// Hacemos lo mismo con las ciudades
			foreach(DatosCiudadCarrera ciudad in pais.ciudades)
			{
				// Creamos el nodo del mapamundi
				nodoMapaPais = CrearNodoMapa(ciudad.coordenadas, ciudad.nombre);
				
				// Creamos el nuevo nodo añadiéndolo dentro del panel
				GameObject goNodoMapaCiudad = NGUITools.AddChild(PanelGUI, PrefabCiudad);
				NodoMapa nmCiudad = goNodoMapaCiudad.GetComponent<NodoMapa>();
				
				// Inicializamos el nodo
				nmCiudad.SetCiudad(ciudad, nodoMapaPais, this);
				
				// Encadenamos con la lista correspondiente
				if(ultimaCiudad != null)
				{
					// Hay anterior ciudad
					ultimaCiudad.SetSiguienteNodoDesdeCiudad(nmCiudad, false);						
				}
				else if(ultimoNodoPais != null)
				{
					// Reached only for a country's first city, since ultimaCiudad is cleared each
					// time a new country starts.
					ultimoNodoPais.SetSiguienteNodoDesdePais(nmCiudad, false);
				}
				
				ultimaCiudad = nmCiudad;
			}
			
			// Guardamos el país como el último nodo de país
			ultimoNodoPais = nmPais;
		}
		
		// Centramos el mapamundi en la ciudad actual
		CentrarEnCiudadActual();
		
		// Activamos el país actual (si no lo está)
		ActivarPais(paisEnZoom);
	}
	
	private GameObject CrearNodoMapa(Coordenada coordenadas, string nombre)
	{
		// Creamos el nodo del mapamundi.
		Vector3 posición = coordenadas.CoordenadasToPosition();
		// A plain empty GameObject under CiudadesParent that only marks the node's map position;
		// it is placed with localPosition, so it follows the world map as it scrolls.
		GameObject nodo = new GameObject ();
		nodo.transform.parent = CiudadesParent.transform;
		nodo.transform.localPosition = posición;
		nodo.name = nombre;
		return nodo; 
	}
	
	private void RecalcularCiudadActual()
	{
		ciudadActual = DatosJugador.Jugador.carrera.GetCiudadActual();
	}
	
	private void CentrarEnCiudadActual()
	{
		// The world map is centred on the country of the current city rather than on the city
		// itself. The map position is not set here; Update eases it towards the target.
		target3dPos = ciudadActual.pais.coordenadas.CoordenadasToPosition();
		_scroll = new Vector2();
	}
	
	private void CentrarEnPais()
	{
		target3dPos = paisEnZoom.coordenadas.CoordenadasToPosition();
		// Unlike CentrarEnCiudadActual, this jumps the map straight to the country instead of
		// waiting for Update's lerp.
		MapaMundi.transform.localPosition = target3dPos;
		_scroll = new Vector2();
	}		
		
	#region Funcionalidad
	public void OnDrag(Vector2 delta)
	{
		// Stores only the latest drag delta; Update applies it once and clears it.
		_scroll = delta;
	}

	
	public override void Update()
	{
		base.Update();
		
		// Hasta que no esté cargado esto, no le dejamos hacer nada.
		if(!cargaInicialRealizada)
		{
			// Comprobamos si las peticiones están a cero 
			if(!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) 
			{
				cargaInicialRealizada = true;
				InicializarCiudadesYPaises();
			}
			else
			{
				// No hacemos nada
				return;
			}
		}
		
		// A second finger cancels the pending pan, so a pinch does not also scroll the map.
		if (Input.touchCount == 2)
		{
			_scroll = new Vector2();
		}
		
		// Activamos el zoom sobre el país de la ciudad actual
		if(Input.touchCount == 2)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				if(Input.GetTouch(1).phase == TouchPhase.Moved)
				{
					// Calculamos las distancias en los dos momentos
					Vector3 touchesPrevPos = new Vector3(Input.GetTouch(0).position.x - Input.GetTouch(1).position.x,Input.GetTouch(0).position.y - Input.GetTouch(1).position.y,0);
					// The finger spacing on the previous frame, found by taking each touch's
					// deltaPosition off its current position.
					Vector3 touchesManoPrevPos = new Vector3((Input.GetTouch(0).position.x - Input.GetTouch(0).deltaPosition.x) - (Input.GetTouch(1).position.x - Input.GetTouch(1).deltaPosition.x),(Input.GetTouch(0).position.y - Input.GetTouch(0).deltaPosition.y) - (Input.GetTouch(1).position.y - Input.GetTouch(1).deltaPosition.y),0);
					Vector2 normVector = UtilidadesGUI.GetCoordenadasNormalizadas(new Vector2(touchesPrevPos.x,touchesPrevPos.y));
					Vector2 normManoVector = UtilidadesGUI.GetCoordenadasNormalizadas(new Vector2(touchesManoPrevPos.x,touchesManoPrevPos.y));
					                                        
					// Rate of change of the normalised finger spacing per second; e.g. spacing
					// going from 0.30 to 0.32 over 0.02 s gives 1.0, above minPinchSpeed, so it
					// zooms in.
					float zoom = (normVector.magnitude - normManoVector.magnitude)/Input.GetTouch(0).deltaTime;
					
					// Si han juntado los dedos, sale del zoom.
					if(zoom < -minPinchSpeed)
					{
						// Salimos del zoom.
						ActivarPais(null);
					}
					
					// Si han separado los dedos, entra en zoom
					if(zoom > minPinchSpeed)
					{
						// Entramos en zoom
						ActivarPais(ciudadActual.pais);
					}
				}
			}
		}
		
		// Hacemos el scroll
		if(_scroll != Vector2.zero)
		{
			// The drag x moves the map along world x and the drag y along world z, because the map
			// lies on the XZ plane (see CoordenadasToPosition).
			target3dPos += new Vector3(_scroll.x * (paisEnZoom != null ? _velocidadScrollConZoom : _velocidadScrollSinZoom),0,_scroll.y * (paisEnZoom != null ? _velocidadScrollConZoom : _velocidadScrollSinZoom));
			
			// Limitamos el target3dPos
			Vector2 lim = paisEnZoom != null ? LimitesZoom : Limites;
			// Keeps the target within ±Limites (or ±LimitesZoom); e.g. with lim.x = 5, a target x
			// of 7 becomes 5.
			target3dPos.x = Mathf.Min(Mathf.Max(target3dPos.x, -lim.x), lim.x);
			target3dPos.z = Mathf.Min(Mathf.Max(target3dPos.z, -lim.y), lim.y);
			_scroll = new Vector2();
		}
		
		// Movemos el objeto a la posición correspondiente
		MapaMundi.transform.localPosition = Vector3.Lerp(MapaMundi.transform.localPosition,target3dPos,0.2f);
		
		// Movemos la cámara al ancla correspondiente
		if(paisEnZoom != null)
		{
			// Lerping by 0.1 each frame covers 10% of the remaining gap, so the camera eases in
			// and only approaches the anchor asymptotically, at a speed that depends on frame
			// rate.
			CamaraMapamundi.transform.position = Vector3.Lerp(CamaraMapamundi.transform.position,AnclaCamaraCerca.position,0.1f);
			CamaraMapamundi.transform.rotation = Quaternion.Lerp(CamaraMapamundi.transform.rotation, AnclaCamaraCerca.rotation, 0.1f);
		}
		else
		{
			CamaraMapamundi.transform.position = Vector3.Lerp(CamaraMapamundi.transform.position,AnclaCamaraLejos.position,0.1f);
			CamaraMapamundi.transform.rotation = Quaternion.Lerp(CamaraMapamundi.transform.rotation, AnclaCamaraLejos.rotation, 0.1f);
		}
	}

	
	/**
	 * Cuando se pulse un país sobre el mapa del mundo. 
 	**/
	public void ActivarPais(DatosPaisCarrera pais)
	{
		// Passing null leaves zoom: nodes are minimised and the title is cleared, but the map is
		// not moved.
		paisEnZoom = pais;
		
		// Activamos los elementos del mapa
		foreach(Transform child in PanelGUI.transform)
		{
			// Assumes every child of PanelGUI has a NodoMapa, which holds because
			// InicializarCiudadesYPaises clears PanelGUI before adding nodes.
			NodoMapa script = child.gameObject.GetComponent<NodoMapa>();
			
			if(paisEnZoom != null)
			{
				script.OnMaximizarPais(paisEnZoom);
			}
			else
			{
				script.OnMinimizarPaises();
			}
		}		
		
		// Movemos el mapamundi en consecuencia
		if(paisEnZoom != null)
		{
			CentrarEnPais();
		}			
		
		// Cambiamos el título
		Titulo.text = paisEnZoom != null ? paisEnZoom.nombre.ToUpper() : string.Empty;
	}
	
	/**
	 * Cuando se maximiza la ciudad.
	 **/
	public void MaximizarCiudad (DatosCiudadCarrera ciudad)
	{
		// Maximizamos la ciudad en los nodos que salen
		foreach(Transform child in PanelGUI.transform)
		{
			NodoMapa script = child.gameObject.GetComponent<NodoMapa>();
			script.OnMaximizarCiudad(ciudad);
		}
	}

	/**
	 * Cuando se minimiza la ciudad.
	 **/
	public void MinimizarCiudad ()
	{
		// With no country zoomed in there is no view to go back to, so the nodes are left as they
		// are.
		if(paisEnZoom == null) return;
		
		// Volvemos a maximizar el país en los nodos que salen
		foreach(Transform child in PanelGUI.transform)
		{
			NodoMapa script = child.gameObject.GetComponent<NodoMapa>();
			script.OnMaximizarPais(paisEnZoom);
		}
	}
	
	/**
	 * Cuando se pulse sobre un país activable, se activa la ciudad que lo representa.
	 **/
	public void ActivarCiudad(DatosCiudadCarrera ciudad)
	{
		// Activamos la ciudad en los nodos que salen
		foreach(Transform child in PanelGUI.transform)
		{
			NodoMapa script = child.gameObject.GetComponent<NodoMapa>();
			script.OnActivarCiudad(ciudad);
		}
		
		// Activamos el estado correspondiente a la ciudad
		GUICiudad script_ciudad = (GUICiudad)StateManager.Instance.GetStateObject("GUICiudad");
		// The target city must be set before currentState changes, since GUICiudad.BeginState
		// reads it.
		script_ciudad.ciudadActual = ciudad;
		
		StateManager.Instance.currentState = "GUICiudad";
	}
	

	#endregion
	public override void EndState()
	{
		base.EndState();
		
		// Escondemos todo 
		NGUITools.SetActive(ElementosCarrera, false);
	}
	
	// DEBUG
	public void DebugPrintPosiciones()
	{
		string cad = string.Empty;
		
		foreach(Transform child in PanelGUI.transform)
		{
			NodoMapa script = child.GetComponent<NodoMapa>();
			cad = cad + script.GetNombre() + "->";
			cad = cad + script.GetCoordenadasNodoMapa() + "\n";
		}
		
		Debug.Log (cad);
	}
}

/// <summary>
/// Maps a 2D map coordinate onto the XZ ground plane with y = 0; e.g. (3, 4) gives (3, 0, 4).
/// </summary>
public static class CoordenadasExtension { 
	public static Vector3 CoordenadasToPosition(this Coordenada coord)
	{
		return new Vector3(coord.x,0,coord.y);
	}
}
