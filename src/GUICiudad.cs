using System.Collections.Generic;
using UnityEngine;

public class GUICiudad : GUIEstadoBase 
{
	/**
	 * La ciudad que queremos mostrar
	 **/
	public DatosCiudadCarrera ciudadActual = null;
	
	/**
	 * La etiqueta que contiene el título de la ciudad.
	 **/
	public UILabel Titulo;

	/**
	 * Los elementos del slider con el progreso de los trabajos.
	 **/
	public UISlider slProgreso;
	public UIFilledSprite spProgreso;
	public UILabel lbProgreso;
	public UITweener VentanaAnimada;
	
	/** 
	 * Prefab de los trabajos
	 **/	
	public GameObject PrefabTrabajo;
	
	/** 
	 * El grid
	 **/
	public UIGrid grListaTrabajos;
	
	// Privado *********************
	private Vector2 scrollPosition;
	private Vector2 deltaPositionPrevio;
	private bool CargaRealizada = false;
	
	private bool _solicitandoRival;
	
	private bool resolviendoConflictoInventario = false;
	
	public GUICiudad ()
	{
	}
	
	public override void BeginState()
	{
		base.BeginState();
		
		// Comprobamos si hay que saltar a una ciudad concreta (una que tiene el id del trabajo)
		bool debeCargarTrabajos = false;		
		// A job id of zero or more means we are coming back from a challenge; its city replaces
		// any city set before, so the search starts with none.
		if(Retos.IdTrabajo >= 0)
		{
			ciudadActual = null;
			foreach(DatosPaisCarrera pais in DatosJugador.Jugador.carrera.paises)
			{
				foreach(DatosCiudadCarrera ciudad in pais.ciudades)
				{
					foreach(TrabajoCarrera trabajo in ciudad.trabajos)
					{
						if(trabajo.idtrabajo == Retos.IdTrabajo)
						{
							ciudadActual = ciudad;
							// This break only leaves the jobs loop; the checks after each loop
							// carry the exit outwards.
							break;
						}
					}
					
					if(ciudadActual != null) break;
				}
				
				if(ciudadActual != null) break;
			}
		}

		// ciudadActual must be set by now, either by GUICarrera.ActivarCiudad or by the job search
		// above.
		foreach(TrabajoCarrera trabajoCarrera in ciudadActual.trabajos)
		{
			if(trabajoCarrera.enDetalle == false) 
			{
				debeCargarTrabajos = true;
				break;
			}
		}
		
		if(debeCargarTrabajos)
		{
			DatosJugador.ActualizarDetallesTrabajos(ciudadActual);
			// The cache is cleared so progress values are recomputed from the refreshed job
			// details.
			ciudadActual.InvalidarCache();
		}
		
		CargaRealizada = false;

		//Eliminamos los hijos del grid
		List<GameObject> hijosGrid = new List<GameObject>();
		foreach(Transform hijosGridTransform in grListaTrabajos.gameObject.transform)
		{
			hijosGrid.Add(hijosGridTransform.gameObject);
		}
		hijosGrid.ForEach(child => GameObject.DestroyImmediate(child));

		pnFullScreen.MostrarFondoNegroAlpha();	
		// Once loading settles, Update checks once for items that did not fit into the inventory.
		resolviendoConflictoInventario = true;
	}
	
	/**
	 * Inicializa la vista de los trabajos y redibuja el progreso en el slider
	 **/
	private void Init()
	{
		// Redimensionamos los elementos
		Titulo.text = ciudadActual.nombre.ToUpper();
		// GetPorcentaje is on a 0–100 scale; the slider wants 0–1, e.g. 45 gives 0.45.
		slProgreso.sliderValue = ciudadActual.GetPorcentaje() / 100.0f;
		// The sprite names are NGUI atlas entries and must match the atlas exactly.
		spProgreso.spriteName = ciudadActual.IsCompletada() ? "barra-completado-big-bocadillo" : "barra-encurso-big-bocadillo";
		lbProgreso.text = (((int)ciudadActual.GetPorcentaje()).ToString()) + "%";
		
		CalcularTrabajosPendientes();
		
		// Generamos una lista a partir de los trabajos.
		int numHijo = 0;
		foreach(TrabajoCarrera trabajo in trabajosOrdenados)
		{
			GameObject go = NGUITools.AddChild(grListaTrabajos.gameObject,PrefabTrabajo);
			go.name = (numHijo++).ToString();
			UITrabajoCiudad t = go.GetComponent<UITrabajoCiudad>();
			t.trabajo = trabajo;
			t.Controlador = this;
			t.Init();
		}
		
		// Realineamos el grid
		grListaTrabajos.Reposition();
		
		// Reseteamos la vista del panel de drag
		PanelGUI.GetComponentInChildren<UIDraggablePanel>().ResetPosition();
	}
	
	/**
	 * Cuando llegamos al final del path del trabajo de la ciudad, entonces calculamos los últimos trabajos válidos.
	 * El resto no los mostramos, porque no se deberían poder elegir.
	 **/
	private List<TrabajoCarrera> trabajosOrdenados;
	/// <summary>
	/// Keeps finished jobs plus the first unfinished one, then reverses the list so the newest
	/// comes first. For example, with jobs [done, done, pending, pending] the result is [pending,
	/// done, done]. If every job is finished, all are kept.
	/// </summary>
	private void CalcularTrabajosPendientes()
	{
		// Generamos una lista temporal
		trabajosOrdenados = new List<TrabajoCarrera>(ciudadActual.trabajos);
		
		// Comprobamos el último que se ha hecho.
		int maximo = 0;
		for(int i =0; i < trabajosOrdenados.Count;i++)
		{
			maximo = i;
			if(!trabajosOrdenados[i].Acabado()) 
			{
				break;
			}
		}
		
		// Si hay más de los que realmente tenemos que pintar, los eliminamos
		if(maximo < trabajosOrdenados.Count-1)
		{
			trabajosOrdenados.RemoveRange(maximo+1,trabajosOrdenados.Count-(maximo+1)); // Eliminamos todos los que quedan, excluído el que tenemos que mostrar aun estando acabado.
		}
		
		// Damos la vuelta a la lista
		trabajosOrdenados.Reverse();
	}
	
	/*
	 * Callback de GetTrabajoFinal con el partido obtenido.
	 */
	private void GetPartidoFinal(ErrorRedBase error, Retos.StatusGetPartido partido){
		// Cleared before checking the result, so a failed request still lets the player try
		// another job.
		_solicitandoRival = false;
		if(error.isOK)
		{
			Retos.PartidoJugado = partido;
			// The Retos scene reads this key to choose which state it starts in.
			PlayerPrefs.SetString("StateManager_InitialState","GUISeleccionarRival");
			StateManager.Instance.LoadLevel("Retos");			
		}
		else
		{
			ColaMensajes.EncolarMensajeBasicoServer(error);
		}
	}
	
	/**
	 * Cuando seleccionamos un trabajo para entrar en el combate y pelear, que nos lleve a la escena con el combate dentro y establezca los parámetros pertinentes para que se cree el combate.
	 **/
	public void Trabajar (TrabajoCarrera trabajo)
	{
		// Comprobamos el tipo de trabajo.
		if(trabajo.rival == null)
		{
			// Activamos el estado para el resultado del último trabajo realizado.
			GUIResultadosTrabajo script_trabajo = (GUIResultadosTrabajo)StateManager.Instance.GetStateObject("GUIResultadosTrabajo");
			
			// Pasamos el trabajo 
			script_trabajo.trabajoActual = trabajo;			
			
			// Pasamos al estado 
			StateManager.Instance.currentState = "GUIResultadosTrabajo";
			
		}
		else
		{
			// Ignores repeated taps while a rival request is still running.
			if(_solicitandoRival)
			{
				return;
			}
			
			Retos.LimpiarDatos();
			Retos.IdTrabajo = trabajo.idtrabajo;
			Retos.RivalSeleccionado = trabajo.rival;
			
			_solicitandoRival = true;
			StartCoroutine(UtilidadesRedCarrera.GetTrabajoFinal(Retos.IdTrabajo, GetPartidoFinal));
		}
	}
	
	/**
	 * Cuando se cierra la ventana, hacemos la animación de salida del panel de anuncios y desactivamos el estado.
	 **/
	private void OnCerrar()
	{
		StateManager.Instance.currentState = "GUICarrera";
	
		VentanaAnimada.Toggle();
		VentanaAnimada.eventReceiver = null;
	}

	public override void Update ()
	{
		base.Update ();
		
		// Hasta que no esté cargado esto, no le dejamos hacer nada.
		if(!CargaRealizada)
		{
			// Also draws while a rival is being requested, so the pending request does not hold
			// back the job list.
			if(!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones || _solicitandoRival) // Hemos descargado datos del turno y no hemos hecho el pintado aún.
			{
				CargaRealizada = true;
				Init();
			}
			else
			{
				// No hacemos nada
				return;
			}
		}
		
		// The prompt waits until requests, the full-screen message and the message queue are all
		// idle, so it is never shown on top of another message.
		if(resolviendoConflictoInventario 
			&& !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones 
			&& !pnFullScreen.IsMostrandoMensaje()
			&& !ColaMensajes.TieneMensajesPendientes())
		{
			resolviendoConflictoInventario = false;
			if(DatosJugador.Jugador.ItemsNoCaben != null && 
				DatosJugador.Jugador.ItemsNoCaben.Count > 0)
			{
				ColaMensajes.EncolarMensajeInventario(DatosJugador.Jugador.inventario.escudosAumento,new MensajeGUI.CallBackMensajeConfirmacion(OnRespuestaMensajeInventarioLleno));
			}
		}
	}
	
	public override void EndState()
	{
		base.EndState();
		
		pnFullScreen.OcultarFondo();
	}
	
	public void OnRespuestaMensajeInventarioLleno(bool respuesta)
	{
		if(respuesta)
		{
			// Vamos a la compra de materiales comprarslots y slotsavanzados
			DatosJugador.ComprarSlotsInventarioYGuardarMateriales();
			// Buying slots is followed by another check, so leftover items are offered again once
			// the requests finish.
			resolviendoConflictoInventario = true;
		}
		else
		{
			StateManager.Instance.currentState = "GUIGestionInventario";
		}
	}
}
