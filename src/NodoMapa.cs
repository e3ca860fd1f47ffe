/*
 * A map marker that stands for either one city or one country; SetCiudad or SetPais picks which
 * and clears the other. AsignarControles turns the state flags into sprites, labels and the choice
 * between the minimized and maximized button. Maximizar forwards clicks to the GUICarrera
 * controller. The On... methods recompute _oculto and _maximizado from the country or city passed
 * in, and then refresh. The SetSiguienteNodo... methods must run after SetCiudad or SetPais,
 * because they read that data. They build chains of SegmentoCamino toward the next node, which
 * Update shows, hides and re-aims every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class NodoMapa : MonoBehaviour 
{
	public GameObject btnMinimizado;
	public UISprite spIcono;
	public UILabel lbNombreIcono;
	
	public GameObject btnMaximizado;
	public UISlider slProgreso;
	public UIFilledSprite spProgreso;
	public UILabel lbProgreso;
	public UILabel lbNombre;
	public UISprite spProgresoIcono;
	public UIFont fuentePaises;
	
	private List<SegmentoCamino> segmentosCaminoCiudad;
	private List<SegmentoCamino> segmentosCaminoPais;
	public GUICarrera Controlador;

	private GameObject paisMesh;

	
	public GameObject segmentoCiudadCaminoCarreraPrefab;
	public GameObject segmentoPaisCaminoCarreraPrefab;

	private TweenPosition posiciones;

	/// <summary>
	/// Vertical amount by which a maximized country's mesh is tweened up.
	/// </summary>
	private float _derivaContinental=0.0007f;

	/// <summary>
	/// Static, so the indices are shared by every NodoMapa instance: successive countries step
	/// through the palettes and wrap back to 0 after the fifth colour.
	/// </summary>
	static int indiceColorIncompleto=0;
	static int indiceColorCompleto=0;
	static Color[] coloresIncompletos = {new Color(0.816f, 0.582f, 0.074f),
										 new Color(0.843f, 0.636f, 0.125f),
										 new Color(0.855f, 0.664f, 0.191f),
										 new Color(0.863f, 0.691f, 0.265f),
								      new Color(0.886f, 0.714f, 0.289f),
								     };
	static Color[] coloresCompletos = {new Color (0.300f, 0.472f, 0.101f),
									   new Color(0.347f, 0.519f, 0.152f),
									   new Color(0.394f, 0.542f, 0.222f),
									   new Color(0.421f, 0.570f, 0.250f),
									   new Color(0.445f, 0.593f, 0.277f),
	                                   };


	//INFORMACIÓN DE CIUDAD O PAÍS
	DatosCiudadCarrera ciudad;
	/// <summary>
	/// After SetCiudad or SetPais exactly one of ciudad and pais is non-null, and most methods
	/// branch on which.
	/// </summary>
	DatosPaisCarrera pais;
	//ESTADO DEL CONTROL
	private bool _maximizado;
	private bool _oculto;
	private bool _activo;
	private bool _bloqueado;
	/// <summary>
	/// Update does nothing while both next nodes are null.
	/// </summary>
	private NodoMapa siguienteNodoPais;
	private NodoMapa siguienteNodoCiudad;

	/// <summary>
	/// Binds this marker to a city and anchors it, through the UnitHUD component it must carry, to
	/// the world node's transform.
	/// </summary>
	public void SetCiudad(DatosCiudadCarrera _ciudad, GameObject nodo, GUICarrera controller)
	{
		Controlador = controller;
		ciudad = _ciudad;
		pais = null;
		this.gameObject.name = ciudad.nombre;
		// Cities after the current one are locked. For example, with the current city at index 3,
		// a city at index 5 is blocked and Maximizar ignores it.
		_bloqueado = ciudad.indice>Controlador.ciudadActual.indice;
		AsignarControles();
		UnitHUD posicion = this.gameObject.GetComponent<UnitHUD>();
		posicion.target = nodo.transform;
	
		
	}
	public void SetPais(DatosPaisCarrera _pais, GameObject nodo, GameObject _paisMesh, GUICarrera controller, Material mActivo, Material mCompleto, Material mIncompleto, Material mBloqueado)
	{
		// A missing mesh is only logged, and the node is still set up.
		if(_paisMesh == null)
		{
			Debug.Log("No se encontró el nodo de pais para el pais " + _pais.clave);
		}
		else
		{
			paisMesh = _paisMesh;

		}
		Controlador = controller;
		ciudad = null;
		pais = _pais;
		this.gameObject.name = pais.clave.ToUpper();
		// Countries after the current city's country are locked, and the current one is marked
		// active.
		_bloqueado =pais.indice>Controlador.ciudadActual.pais.indice;
		_activo = pais.idpais == Controlador.ciudadActual.pais.idpais;
		AsignarControles();
		UnitHUD posicion = this.gameObject.GetComponent<UnitHUD>();
		posicion.target = nodo.transform;
		// Without a mesh the country keeps no material and no tween.
		if(paisMesh == null) return;

		// Priority is active, then blocked, then completed, then incomplete.
		paisMesh.renderer.material = _activo?mActivo:(_bloqueado?mBloqueado:(pais.IsCompletada()?mCompleto:mIncompleto));
		// Only countries that are neither active nor blocked get a palette colour, so each one's
		// shade depends on the order SetPais is called.
		if(!_activo && !_bloqueado && pais.IsCompletada())SetNextColorCompleto();
		if(!_activo && !_bloqueado && !pais.IsCompletada())SetNextColorIncompleto();
		// An existing tween on the mesh is reused; otherwise one is added with bounce settings and
		// left disabled until a maximize change plays it.
		posiciones = paisMesh.GetComponent<TweenPosition>();

		if (posiciones == null){
				posiciones = paisMesh.AddComponent<TweenPosition>();
				posiciones.method = UITweener.Method.BounceIn;
				posiciones.duration = 0.3f;
				posiciones.delay=0.2f;
				posiciones.enabled=false;
		}

		
	}
	
	/// <summary>
	/// Builds one segment at the city plus one per waypoint in ciudad.camino, chained end to end,
	/// with the last one ending at the next node. It replaces the city segment list and nulls the
	/// country list.
	/// </summary>
	public void SetSiguienteNodoDesdeCiudad(NodoMapa _nodo, bool SiguienteEsPais)
	{
		UnitHUD posicion = this.gameObject.GetComponent<UnitHUD>();

		segmentosCaminoCiudad = new List<SegmentoCamino>();
		segmentosCaminoPais=null;

		if(SiguienteEsPais){siguienteNodoPais = _nodo;}
		else{siguienteNodoCiudad=_nodo;}

		// For example, two waypoints give cuenta 3: segment 0 sits at the city, and segments 1 and
		// 2 sit at the two waypoint offsets.
		int cuenta = 1;
		cuenta+=(ciudad.camino!=null)?ciudad.camino.Count:0;
		
		SegmentoCamino anteriorSegmento = null;
		Coordenada _punto = ciudad.coordenadas;
		for(int i=0; i<cuenta;++i)
		{
				GameObject ob = NGUITools.AddChild(this.gameObject, SiguienteEsPais?segmentoPaisCaminoCarreraPrefab:segmentoCiudadCaminoCarreraPrefab);
				ob.name = "Segmento " + this.gameObject.name + " " + i.ToString();
				SegmentoCamino segmento = ob.GetComponent<SegmentoCamino>();
			segmentosCaminoCiudad.Add(segmento);
				if(i==0){
					// The first segment starts exactly at the node, with no offset.
					segmento.SetReferenciasOrigen(posicion.target, Vector3.zero);
				}
				else
				{
					Coordenada _vecponto = ciudad.camino[i-1];
					// The offset is the city coordinate minus the waypoint coordinate, converted
					// to a position relative to the node's target.
					_vecponto = _punto-_vecponto;
					segmento.SetReferenciasOrigen(posicion.target, _vecponto.CoordenadasToPosition());
				}
				if(anteriorSegmento!=null)
				{
					// Each segment points at the start of the following one, with no local
					// reference to subtract.
					anteriorSegmento.SetReferenciasDestino(segmento.transform, null);
				}
				anteriorSegmento = segmento;
		}
		// The last segment points at the next node. This marker's transform is passed as the local
		// reference, whose local position ActualizarCoordenadas subtracts from the end point.
		if(anteriorSegmento!=null)anteriorSegmento.SetReferenciasDestino(SiguienteEsPais?siguienteNodoPais.transform:siguienteNodoCiudad.transform,this.transform);
	}

	/// <summary>
	/// Same chaining as for a city, but a country can hold two chains at once, one toward the next
	/// country and one toward a city. SiguienteEsPais picks which list is rebuilt, and the country
	/// prefab is always used.
	/// </summary>
	public void SetSiguienteNodoDesdePais(NodoMapa _nodo, bool SiguienteEsPais)
	{
		UnitHUD posicion = this.gameObject.GetComponent<UnitHUD>();
				
		if(SiguienteEsPais){
			segmentosCaminoPais = new List<SegmentoCamino>();
		}else{
			segmentosCaminoCiudad=new List<SegmentoCamino>();
		}
		if(SiguienteEsPais){siguienteNodoPais = _nodo;}
		else{siguienteNodoCiudad=_nodo;}
		int cuenta = 1;
		// The waypoint list is chosen the same way: caminopais toward a country, caminociudad
		// toward a city.
		cuenta+=(SiguienteEsPais?((pais.caminopais!=null)?pais.caminopais.Count:0):
			   ((pais.caminociudad!=null)?pais.caminociudad.Count:0));
		
		SegmentoCamino anteriorSegmento = null;
		Coordenada _punto = pais.coordenadas;
		for(int i=0; i<cuenta;++i)
		{
			GameObject ob = NGUITools.AddChild(this.gameObject, segmentoPaisCaminoCarreraPrefab);
			ob.name = "Segmento"+(SiguienteEsPais?"aPais":"aCiudad") + " " + this.gameObject.name + " " + i.ToString();
			SegmentoCamino segmento = ob.GetComponent<SegmentoCamino>();
			if(SiguienteEsPais){
				segmentosCaminoPais.Add(segmento);
			}
			else{
				segmentosCaminoCiudad.Add(segmento);
			}
			if(i==0){
				segmento.SetReferenciasOrigen(posicion.target, Vector3.zero);
			}
			else
			{
				Coordenada _vecponto = SiguienteEsPais? pais.caminopais[i-1] : pais.caminociudad[i-1];
				_vecponto = _punto-_vecponto;
				segmento.SetReferenciasOrigen(posicion.target, _vecponto.CoordenadasToPosition());
				
			}
			if(anteriorSegmento!=null)
			{
				anteriorSegmento.SetReferenciasDestino(segmento.transform, null);
			}
			anteriorSegmento = segmento;
		}
		if(anteriorSegmento!=null)anteriorSegmento.SetReferenciasDestino(SiguienteEsPais?siguienteNodoPais.transform:siguienteNodoCiudad.transform,this.transform);

	}


	void Update () 
	{
		if(siguienteNodoPais==null&&siguienteNodoCiudad==null)return;
	
		if(pais!=null)
		{
			// A country shows its city path only when it is neither hidden nor maximized, both
			// next nodes exist and the next country is maximized.
			bool mostrarCaminoCiudad = !_oculto && !_maximizado && siguienteNodoCiudad!=null && siguienteNodoPais!=null && siguienteNodoPais._maximizado;

			// The country path is the alternative, so the two never show together. It also needs
			// the next country to be visible.
			bool mostrarCaminoPais = !mostrarCaminoCiudad && !_oculto && !_maximizado && siguienteNodoPais!=null && !siguienteNodoPais._oculto;
			MostrarCaminosCiudad(mostrarCaminoCiudad);
			
			// Only visible segments are re-aimed each frame.
			if(segmentosCaminoCiudad!=null && mostrarCaminoCiudad)foreach(SegmentoCamino cc in segmentosCaminoCiudad){cc.ActualizarCoordenadas();}
			
			MostrarCaminosPais(mostrarCaminoPais);
			if(segmentosCaminoPais!=null && mostrarCaminoPais){ foreach(SegmentoCamino cp in segmentosCaminoPais)cp.ActualizarCoordenadas();}
		}
		else
		{
			// A city shows its path whenever it is not hidden. This relies on
			// SetSiguienteNodoDesdeCiudad having created segmentosCaminoCiudad.
			MostrarCaminosCiudad(!_oculto);
				foreach(SegmentoCamino cc in segmentosCaminoCiudad)	cc.ActualizarCoordenadas();
		}
	}
	/// <summary>
	/// Refreshes the visuals from the data and flags. The icon sprite priority is current, then
	/// blocked, then completed, then in progress.
	/// </summary>
	void AsignarControles()
	{
		if(ciudad!=null)
		{
			spIcono.spriteName = (Controlador.ciudadActual.idciudad == ciudad.idciudad) ? "mini-bocadillo-actual"
								: (_bloqueado ? "mini-bocadillo-bloqueado"
								: ((ciudad.IsCompletada()) ? "mini-bocadillo-completado"
								: "mini-bocadillo-encurso"));
			// GetPorcentaje is on a 0–100 scale. For example, 45 gives slider 0.45 and the label
			// "45%".
			slProgreso.sliderValue = ciudad.GetPorcentaje()/100f;
			spProgreso.spriteName = (ciudad.IsCompletada()) ? "barra-completado-big-bocadillo":
								 "barra-encurso-big-bocadillo";
			lbProgreso.text = ((int)ciudad.GetPorcentaje()).ToString() + "%";
			spProgresoIcono.spriteName = (ciudad.IsCompletada()) ? "icon-completado-big-bocadillo":
				"icon-encurso-big-bocadillo";
			lbNombre.text =  ciudad.nombre.ToUpper();
			lbNombreIcono.text =ciudad.nombre ;
		}
		else if(pais!=null)
		{
			spIcono.spriteName =(Controlador.ciudadActual.pais.idpais == pais.idpais) ? "mini-bocadillo-actual"
				: (_bloqueado ? "mini-bocadillo-bloqueado"
				: (pais.IsCompletada()) ? "mini-bocadillo-completado"
								: "mini-bocadillo-encurso");
			lbNombreIcono.text = pais.nombre.ToUpper() ;
			// Countries only set the icon and the name, drawn in the country font.
			lbNombreIcono.font=fuentePaises;
		}

		// At most one of the two buttons is active, and neither is while hidden.
		NGUITools.SetActive(btnMinimizado, !_oculto && !_maximizado);
		NGUITools.SetActive(btnMaximizado,!_oculto && _maximizado);
	}

	/// <summary>
	/// Blocked nodes ignore clicks. A country asks the controller to activate it. A city asks to be
	/// maximized on the first click and activated once it is maximized.
	/// </summary>
	public void Maximizar()
	{
		if (_bloqueado) 
					return;

		if(pais!=null)
		{
			Controlador.ActivarPais(pais);
		}

		if(ciudad!=null)
		{
			if(_maximizado) Controlador.ActivarCiudad(ciudad);
					else Controlador.MaximizarCiudad(ciudad);
		}
	}
	
	/// <summary>
	/// A country is maximized only if it is the one passed in. It is hidden if it is that country
	/// or lies more than one index past the current country: with the current country at index 2,
	/// index 3 stays visible and index 4 is hidden.
	/// </summary>
	public void OnMaximizarPais(DatosPaisCarrera _pais)
	{
		if(pais!=null)
		{
			bool esMaximizacion = _maximizado;
			_maximizado = (_pais.idpais==pais.idpais);
			_oculto = ((_pais.idpais==pais.idpais)|| pais.indice>Controlador.ciudadActual.pais.indice+1);

			// The mesh is tweened only when the maximized state actually changed and a tween
			// exists.
			if ( esMaximizacion != _maximizado && posiciones != null)
			{
				if(_maximizado)
				{
					// Rises from the current local position, flattened to y = 0, up by the drift.
					posiciones.from = paisMesh.transform.localPosition;
					posiciones.from.y = 0;
					posiciones.to = posiciones.from+new Vector3(0f, _derivaContinental);
					posiciones.Reset();
					posiciones.enabled = true;
					posiciones.Play(true);
				}
				else
				{
					posiciones.to = paisMesh.transform.localPosition;
					posiciones.to.y = 0;
					// The start becomes the stored start plus the drift, which equals the end of
					// the previous rise when that rise came from this method.
					posiciones.from = posiciones.from + new Vector3(0f, _derivaContinental);
					posiciones.enabled = true;
					posiciones.Reset();
					posiciones.Play (true);
				}
			}
		}

		if(ciudad!=null)
		{
			// Cities show only inside the maximized country, and always minimized.
			_oculto = !(ciudad.pais.idpais==_pais.idpais);
			_maximizado=false; 
		}
		
		AsignarControles();
	}

	/// <summary>
	/// Minimizes every country and hides those more than one index past the current country; city
	/// markers are all hidden.
	/// </summary>
	public void OnMinimizarPaises()
	{
		if(pais!=null)
		{
			
			bool esMaximizacion = _maximizado;
			_maximizado = false;
			_oculto = pais.indice>Controlador.ciudadActual.pais.indice+1;

			// Fetches the tween again through a local variable that shadows the field.
			TweenPosition posiciones = paisMesh != null ? paisMesh.GetComponent<TweenPosition>() : null;

			// Because _maximizado was just set to false, this runs only for a country that was
			// maximized before the call.
			if ( esMaximizacion != _maximizado && posiciones != null)
			{
				if(_maximizado)
				{
					posiciones.from = paisMesh.transform.localPosition;
					posiciones.to = paisMesh.transform.localPosition + new Vector3(0f, 0.0007f);
					posiciones.Reset();
					posiciones.enabled = true;
					posiciones.Play(true);
				}
				else
				{
					posiciones.to = new Vector3(0f, 0.01f);
					posiciones.to = paisMesh.transform.localPosition - new Vector3(0f, 0.0007f);
					// Tweens from the current position down by the drift.
					posiciones.from = paisMesh.transform.localPosition;
					posiciones.enabled = true;
					posiciones.Reset();
					posiciones.Play (true);
				}
			}
		}
		if(ciudad!=null)
		{
			_oculto=true;
			_maximizado=false;
		}
		
		AsignarControles();
	}
	

	/// <summary>
	/// A country hides when it contains the chosen city or lies too far ahead. A city shows when it
	/// shares the chosen city's country, and is maximized only if it is that city.
	/// </summary>
	public void OnMaximizarCiudad(DatosCiudadCarrera _ciudad)
	{
		if(pais!=null)
		{
			_oculto = (_ciudad.pais.idpais==pais.idpais || pais.indice>Controlador.ciudadActual.pais.indice+1);
			
		}

		if(ciudad!=null)
		{
			_oculto = !(ciudad.pais.idpais==_ciudad.pais.idpais);
			_maximizado=(ciudad.idciudad==_ciudad.idciudad); 
		}
		
		AsignarControles();
	}

	/// <summary>
	/// Hides and minimizes this marker whichever city is passed.
	/// </summary>
	public void OnActivarCiudad(DatosCiudadCarrera ciudad)
	{
		_oculto = true;
		_maximizado = false;
		AsignarControles();
	}
	public void MostrarCaminosCiudad(bool mostrar)
	{
		if(segmentosCaminoCiudad!=null)foreach(SegmentoCamino camino in segmentosCaminoCiudad)NGUITools.SetActive(camino.gameObject, mostrar);
	}
	public void MostrarCaminosPais(bool mostrar)
	{
		if(segmentosCaminoPais!=null)foreach(SegmentoCamino camino in segmentosCaminoPais)NGUITools.SetActive(camino.gameObject, mostrar);
	}

	public Coordenada GetCoordenadasNodoMapa()
	{
		UnitHUD posicion = this.gameObject.GetComponent<UnitHUD>();
		// Takes x and z of the target's local position, so the map plane is XZ.
		return new Coordenada(posicion.target.localPosition.x,posicion.target.localPosition.z);
	}

	public string GetNombre()
	{
		// Uses whichever of pais and ciudad is set.
		return ((pais!=null)?pais.nombre:ciudad.nombre);
	}

	/// <summary>
	/// Uses the current shared index and then advances it. For example, index 4 gives the fifth
	/// colour and then wraps to 0.
	/// </summary>
	void SetNextColorCompleto()
	{
		paisMesh.renderer.material.color= coloresCompletos[indiceColorCompleto++];
		if(indiceColorCompleto>=coloresCompletos.Length) indiceColorCompleto = 0;
	}
	

	void SetNextColorIncompleto()
	{
		paisMesh.renderer.material.color = coloresIncompletos[indiceColorIncompleto++];
		if(indiceColorIncompleto>=coloresIncompletos.Length) indiceColorIncompleto = 0;
	}
}
