/*
 * Runs the results sequence after a career job: rewards, then optionally a completed-job stamp,
 * city unlock, country unlock and level-up, ending on the character upgrade view before returning
 * to GUICiudad. BeginState resolves the job and resets to EsperaInicial. Update waits for
 * DatosJugador to finish pending requests, loads the results, calls Init and moves to Recompensas,
 * possibly through EsperaHabilidades. Init sets the completion, level-up and next-city flags that
 * OnContinuar reads to pick each following screen, and the matching AjustarWidgets method then
 * rebuilds the panels.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Scene references that the results screen switches between its screens; Serializable lets Unity
/// assign them in the inspector.
/// </summary>
[System.Serializable]
public class WidetsResultadoTrabajo
{
	public GameObject vtNormal;
	public GameObject vtMejora;
	public GameObject plDesbloqueos;
	public GameObject plSubidaNivel;
	public GameObject btnSiguiente;
	public UIRemoteTexture spIconoDesbloqueo;
	public UILabel lbSubtitulo;
	public UILabel lbElementosDesbloqueado;
}

public class GUIResultadosTrabajo : GUIEstadoBase 
{
	public TrabajoCarrera trabajoActual;
	public Texture2D txDesbloqueos;
	public GameObject spAdornos;
	public GameObject goJugador;
	public WidetsResultadoTrabajo widgets;
	public GameObject RecompensasPrefab;
	/// <summary>
	/// Rewards prefab instance created by AjustarWidgetsRecompensas; OcultarTodo and every other
	/// screen setup destroy it and set this back to null.
	/// </summary>
	RecompensasControl recompensasActuales;

	public UITweener AnimSello;

	public UILabel lbNivelSubido;
	public GameObject twDestelloNivel;
	public GameObject twLbNivel;

	/// <summary>
	/// Current screen of the sequence; Update advances it through the waiting states and
	/// OnContinuar through the visible ones.
	/// </summary>
	private EPantallasResultadoTrabajo estadoActual;

	private ResolucionTrabajo _resultados;





	/// <summary>
	/// Next city to unlock, set by Init only for a finished job that is its city's last non-boss
	/// job; null skips both unlock screens.
	/// </summary>
	private DatosCiudadCarrera _ciudadSiguiente;
	private bool _TrabajoTerminado;
	private bool _SubidoNivel;
	
	
	
	public override void BeginState() {
		base.BeginState();

		// With no job assigned but a job id left in Retos, every country, city and job is
		// searched. On a match the results are copied from Retos before it is cleared, and
		// GUICiudad is pointed at the job's city so that closing returns there.
		if(trabajoActual == null && Retos.IdTrabajo >= 0 )
		{
			foreach(DatosPaisCarrera pais in DatosJugador.Jugador.carrera.paises)
			{
				foreach(DatosCiudadCarrera ciudad in pais.ciudades)
				{
					foreach(TrabajoCarrera trabajo in ciudad.trabajos)
					{
						if(trabajo.idtrabajo == Retos.IdTrabajo)
						{
							trabajoActual = trabajo;
							_resultados = Retos.ResultadoPartido;
							Retos.LimpiarDatos();

							GUICiudad miCiudad = (GUICiudad)StateManager.Instance.GetStateObject("GUICiudad");
							miCiudad.ciudadActual= trabajo.ciudad;
							
							break;
						}
					}
					// The inner break only leaves the job loop; these checks stop the city and
					// country loops once a match is found.
					if(trabajoActual != null) break;
				}
				if(trabajoActual != null) break;
			}
		}
		
		// A job without a rival is passed to DatosJugador.RealizarTrabajo; Update then waits for
		// pending requests and reads ultimaResolucion.
		if(trabajoActual.rival == null) DatosJugador.RealizarTrabajo (trabajoActual);
		
		estadoActual = EPantallasResultadoTrabajo.EsperaInicial;
		NGUITools.SetActive(spAdornos, false);
		

		OcultarTodo();
	}

	public override void EndState ()
	{
		base.EndState ();
		
		pnFullScreen.OcultarFondo();
		pnFullScreen.ActivarDestello(false);

		NGUITools.SetActive(spAdornos, true);
		NGUITools.SetActive(goJugador, false);
	}

	/// <summary>
	/// Handles the continue action. The first switch picks the next screen from the current one and
	/// the flags set by Init; the second builds that screen's widgets. Closing from Recompensas or
	/// MejorasPersonaje changes state and leaves the widgets as they are.
	/// </summary>
	void OnContinuar(){
		switch (estadoActual) 
		{
			case EPantallasResultadoTrabajo.Recompensas:
				// Example: a finished job that also levelled up goes Recompensas, FinTrabajo, an
				// unlock or SubidaNivel, then MejorasPersonaje; with neither flag set, the screen
				// closes right after rewards.
				if (_TrabajoTerminado) 
				{
					estadoActual = EPantallasResultadoTrabajo.FinTrabajo;
				}
				else if(_SubidoNivel)
				{
					estadoActual = EPantallasResultadoTrabajo.SubidaNivel;
				}
				else
				{
					OnCerrar();
				}
				break;

			case EPantallasResultadoTrabajo.FinTrabajo:
				OcultarSello();
				
				if (_ciudadSiguiente != null && _ciudadSiguiente.pais.idpais != trabajoActual.ciudad.pais.idpais) 
				{
					estadoActual = EPantallasResultadoTrabajo.DesbloqueoPais;
				}
				
				// A next city always leads to DesbloqueoCiudad from here; the country unlock is
				// reached from that screen when the next city lies in another country.
				if (_ciudadSiguiente != null) 
				{
					estadoActual = EPantallasResultadoTrabajo.DesbloqueoCiudad;
				}
				else if(_SubidoNivel)
				{
					estadoActual = EPantallasResultadoTrabajo.SubidaNivel;
				}
				else
				{
					estadoActual = EPantallasResultadoTrabajo.MejorasPersonaje;
				}
				break;

			case EPantallasResultadoTrabajo.DesbloqueoCiudad:
				if (_ciudadSiguiente != null && _ciudadSiguiente.pais.idpais != trabajoActual.ciudad.pais.idpais) 
				{
					estadoActual = EPantallasResultadoTrabajo.DesbloqueoPais;
				}
				else if(_SubidoNivel)
				{
					estadoActual = EPantallasResultadoTrabajo.SubidaNivel;
				}
				else
				{
					estadoActual = EPantallasResultadoTrabajo.MejorasPersonaje;
				}
				break;
				
			case EPantallasResultadoTrabajo.DesbloqueoPais:
				if(_SubidoNivel)
				{
					estadoActual = EPantallasResultadoTrabajo.SubidaNivel;
				}
				else
				{
					estadoActual = EPantallasResultadoTrabajo.MejorasPersonaje;
				}
				break;

			case EPantallasResultadoTrabajo.SubidaNivel:
				estadoActual = EPantallasResultadoTrabajo.MejorasPersonaje;
				break;

			case EPantallasResultadoTrabajo.MejorasPersonaje:
				OnCerrar();
				break;
		}

		switch (estadoActual) 
		{
			case EPantallasResultadoTrabajo.DesbloqueoCiudad:
				AjustarWidgetsDesbloqueoCiudad(_ciudadSiguiente.nombre);
				break;
			case EPantallasResultadoTrabajo.DesbloqueoPais:
				AjustarWidgetsDesbloqueoPais(_ciudadSiguiente.pais.nombre);
				break;
			case EPantallasResultadoTrabajo.FinTrabajo:
				AjustarWidgetsFinTrabajo();
				break;
			case EPantallasResultadoTrabajo.SubidaNivel:
				AjustarWidgetsSubidaNivel();
				break;
			case EPantallasResultadoTrabajo.MejorasPersonaje:
				AjustarWidgetsHabilidades();
				break;
		}
	}

	void OnCerrar(){
		StateManager.Instance.currentState = "GUICiudad";
	}

	/// <summary>
	/// Must run after trabajoActual and _resultados are set; it builds the rewards view before
	/// computing the flags. A job counts as finished only when the result reaches the total and
	/// exceeds the attempts recorded before: intentosrealizados 2, intactual 3, inttotal 3 gives
	/// true; intactual 3, inttotal 5 gives false.
	/// </summary>
	public void Init() {


		DatosJugador.ActualizarRecursos();
		AjustarWidgetsRecompensas();

		_TrabajoTerminado = trabajoActual.intentosrealizados < _resultados.intactual && _resultados.intactual == _resultados.inttotal;
		_SubidoNivel = _resultados.nivel > 0;
		_ciudadSiguiente = !_TrabajoTerminado || !trabajoActual.UltimoTrabajoCiudadNoBoss()? null :  trabajoActual.ciudad.pais.GetSiguienteCiudad(trabajoActual.ciudad);
	}

	public override void Update ()
	{
		base.Update ();

		switch (estadoActual) 
		{
			case EPantallasResultadoTrabajo.EsperaInicial:
				if(!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
				{
					trabajoActual.enDetalle = false;

					// A job without a rival takes its results from the career data and leaves for
					// GUICiudad if there are none. With a rival, the results came from Retos in
					// BeginState; the city state is requested and Init still runs.
					if(trabajoActual.rival == null)
					{
						_resultados = DatosJugador.Jugador.carrera.ultimaResolucion;
						if(_resultados ==null)
						{
							StateManager.Instance.currentState = "GUICiudad";
							return;
						}
					}
					else
					{
						StateManager.Instance.currentState = "GUICiudad";
					}

					Init();

					
					// Completion or a level-up refreshes skills and waits in EsperaHabilidades for
					// that request before the rewards are shown.
					if(_SubidoNivel || _TrabajoTerminado)
					{
						DatosJugador.ActualizarHabilidades();
						estadoActual = EPantallasResultadoTrabajo.EsperaHabilidades;
					}
					else
					{
						estadoActual = EPantallasResultadoTrabajo.Recompensas;
					}
				}
				break;
			case EPantallasResultadoTrabajo.EsperaHabilidades:
				if(!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
				{
					estadoActual = EPantallasResultadoTrabajo.Recompensas;
				}
				else return;
				break;
				
		}
	}

	

	/// <summary>
	/// Hides every panel, the background, the flash and the player model, and disposes of the
	/// rewards instance; BeginState calls it so the screen opens empty.
	/// </summary>
	public void OcultarTodo(){
		NGUITools.SetActive(widgets.vtNormal, false);
		NGUITools.SetActive(widgets.vtMejora, false);
		if(recompensasActuales != null) GameObject.DestroyImmediate(recompensasActuales.gameObject);
		recompensasActuales = null;
		NGUITools.SetActive(widgets.plDesbloqueos, false);
		NGUITools.SetActive(widgets.plSubidaNivel, false);

		pnFullScreen.OcultarFondo();
		pnFullScreen.ActivarDestello(false);

		NGUITools.SetActive(goJugador, false);

	}

	public void LanzarSello(){
		AnimSello.enabled = true;
	}

	/// <summary>
	/// Rewinds the stamp tween and collapses it to zero scale so it stays invisible until
	/// LanzarSello enables it again.
	/// </summary>
	public void OcultarSello(){
		AnimSello.Reset();
		AnimSello.enabled = false;
		AnimSello.gameObject.transform.localScale = new Vector3(0, 0, 1);
	}

	/// <summary>
	/// First visible screen: parents a fresh rewards prefab under vtNormal and hands it the job,
	/// the results and the next button.
	/// </summary>
	public void AjustarWidgetsRecompensas(){
		NGUITools.SetActive(widgets.vtNormal, true);
		NGUITools.SetActive(widgets.vtMejora, false);
		NGUITools.SetActive(widgets.plDesbloqueos, false);
		NGUITools.SetActive(widgets.plSubidaNivel, false);
		GameObject recom = NGUITools.AddChild(widgets.vtNormal, RecompensasPrefab);
		recompensasActuales = recom.GetComponent<RecompensasControl>();
		recompensasActuales.Init(trabajoActual, _resultados, widgets.btnSiguiente);

		pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondotrabajorealizado"]);
		pnFullScreen.ActivarDestello(false);
		NGUITools.SetActive(goJugador, false);
	}

	/// <summary>
	/// Both unlock screens share the plDesbloqueos panel, the flash and the unlock background, and
	/// differ only in subtitle key, name and icon. The icon is loaded from Config.CDN only when the
	/// results carry an image path.
	/// </summary>
	public void AjustarWidgetsDesbloqueoCiudad(string nombreCiudad){
		NGUITools.SetActive(widgets.vtNormal, true);
		NGUITools.SetActive(widgets.vtMejora, false);
		if(recompensasActuales != null) GameObject.DestroyImmediate(recompensasActuales.gameObject);
		recompensasActuales = null;
		NGUITools.SetActive(widgets.plDesbloqueos, true);
		NGUITools.SetActive(widgets.plSubidaNivel, false);

		pnFullScreen.MostrarFondo(txDesbloqueos);
		pnFullScreen.ActivarDestello(true);
		NGUITools.SetActive(goJugador, false);

		widgets.lbSubtitulo.text = I18N.GetString("carrera_ciudaddesbloqueada");
		widgets.lbElementosDesbloqueado.text = nombreCiudad;

		if(_resultados.imagenciudaddesbloqueada != null)
		{
			widgets.spIconoDesbloqueo.LoadTexture(Config.CDN, _resultados.imagenciudaddesbloqueada);
		}
	}

	public void AjustarWidgetsDesbloqueoPais(string nombrePais){
		NGUITools.SetActive(widgets.vtNormal, true);
		NGUITools.SetActive(widgets.vtMejora, false);
		if(recompensasActuales != null) GameObject.DestroyImmediate(recompensasActuales.gameObject);
		recompensasActuales = null;
		NGUITools.SetActive(widgets.plDesbloqueos, true);
		NGUITools.SetActive(widgets.plSubidaNivel, false);

		pnFullScreen.MostrarFondo(txDesbloqueos);
		pnFullScreen.ActivarDestello(true);
		NGUITools.SetActive(goJugador, false);

		widgets.lbSubtitulo.text = I18N.GetString("carrera_paisdesbloqueado");
		widgets.lbElementosDesbloqueado.text = nombrePais;

		if(_resultados.imagenpais != null)
		{
			widgets.spIconoDesbloqueo.LoadTexture(Config.CDN, _resultados.imagenpais);
		}
	}

	/// <summary>
	/// Reuses the unlock panel for the completed job with its title and image, then plays the
	/// stamp, which OnContinuar hides on leaving.
	/// </summary>
	public void AjustarWidgetsFinTrabajo(){
		NGUITools.SetActive(widgets.vtNormal, true);
		NGUITools.SetActive(widgets.vtMejora, false);
		if(recompensasActuales != null) GameObject.DestroyImmediate(recompensasActuales.gameObject);
		recompensasActuales = null;
		NGUITools.SetActive(widgets.plDesbloqueos, true);
		NGUITools.SetActive(widgets.plSubidaNivel, false);

		pnFullScreen.MostrarFondo(txDesbloqueos);
		pnFullScreen.ActivarDestello(true);
		NGUITools.SetActive(goJugador, false);

		widgets.lbSubtitulo.text = I18N.GetString("carrera_trabajocompletado");
		widgets.lbElementosDesbloqueado.text = trabajoActual.titulo;

		if(trabajoActual.imagen != null)
		{
			widgets.spIconoDesbloqueo.LoadTexture(Config.CDN, trabajoActual.imagen);
		}
		LanzarSello();
	}

	public void AjustarWidgetsSubidaNivel(){
		NGUITools.SetActive(widgets.vtNormal, true);
		NGUITools.SetActive(widgets.vtMejora, false);
		if(recompensasActuales != null) GameObject.DestroyImmediate(recompensasActuales.gameObject);
		recompensasActuales = null;
		NGUITools.SetActive(widgets.plDesbloqueos, false);
		NGUITools.SetActive(widgets.plSubidaNivel, true);

		pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondosubidanivel"]);
		pnFullScreen.ActivarDestello(false);
		NGUITools.SetActive(goJugador, false);

		StartCoroutine(AnimarNivel());
	}
	
	/// <summary>
	/// Shows the previous level first, starts the flash after 0.1 s, then after another 0.4 s plays
	/// the label tween and switches to the new value: nivel 5 reads 4, then 5.
	/// </summary>
	IEnumerator AnimarNivel()
	{
		lbNivelSubido.text = I18N.GetString("Nivel").ToUpper() + " " + (_resultados.nivel - 1).ToString();
		yield return new WaitForSeconds(0.1f);
		UtilidadesNGUI.PlayAllTweens(twDestelloNivel, true, true);
		yield return new WaitForSeconds(0.4f);
		UtilidadesNGUI.PlayAllTweens(twLbNivel, true, true);
		lbNivelSubido.text = I18N.GetString("Nivel").ToUpper() + " " + _resultados.nivel.ToString();
	}

	/// <summary>
	/// Final screen: hides vtNormal, sends Reactivar to the upgrade view, darkens the background
	/// and shows the player model, restarting its idle animation if a Character component is found.
	/// </summary>
	public void AjustarWidgetsHabilidades(){
		NGUITools.SetActive(widgets.vtNormal, false);
		NGUITools.SetActive(widgets.vtMejora, true);
		widgets.vtMejora.BroadcastMessage("Reactivar");
		if(recompensasActuales != null) GameObject.DestroyImmediate(recompensasActuales.gameObject);
		recompensasActuales = null;
		NGUITools.SetActive(widgets.plDesbloqueos, false);
		NGUITools.SetActive(widgets.plSubidaNivel, false);

		pnFullScreen.MostrarFondoNegroAlpha();
		pnFullScreen.ActivarDestello(false);
		NGUITools.SetActive(goJugador, true);

		Character characterSR = goJugador.GetComponentInChildren<Character>();
		if(characterSR != null) 
		{
			characterSR.StopIdle();
			characterSR.GoIdle();
		}

	}



	
}
