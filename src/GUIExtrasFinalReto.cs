/*
 * Runs the screens shown after a challenge match. BeginState finds the career job whose id matches
 * Retos.IdTrabajo and decides whether the match was won and whether a level was gained. From that
 * it picks the first screen: city completed, level up, tournament update, or an immediate close.
 * OnContinuar steps from city completed to level up (only after a level gain), then to character
 * upgrades, then closes. Each Ajustar method switches which widget groups, background, flash and
 * character model are visible. OnCerrar stores the next initial state in PlayerPrefs and loads
 * either the Retos or the Carrera level.
 */
using System.Collections;
using UnityEngine;

public class GUIExtrasFinalReto : GUIEstadoBase
{
	public TrabajoCarrera trabajoActual = null;
	public Texture2D txDesbloqueos;
	public GameObject goJugador = null;
	public Camera CamaraJugador1 = null;
	public UITweener AnimSello = null;
	public WidetsResultadoTrabajo widgets;
	public GameObject plCambiosTorneo;
	public UILabel lbNombreTorneo;
	public UILabel lbDebesMejorar;
	public UILabel lbEnhorabuena;
	public UILabel lbNuevosPuntos;
	public UILabel lbPuntosadquiridos;
	public UILabel lbNuevaPosicion;
	public UILabel lbNivelSubido;
	public GameObject twDestelloNivel;
	public GameObject twLbNivel;

	private EPantallasExtraFinalReto estadoActual = EPantallasExtraFinalReto.CompletadaCiudad;
	private ResolucionTrabajo _resultados = null;
	private bool _SubidoNivel = false;
	private bool _partidoGanado = false;
	
	public override void BeginState ()
	{
		base.BeginState ();
		
		OcultarTodo ();
		
		_resultados = Retos.ResultadoPartido;
		
		// A negative IdTrabajo leaves trabajoActual null, so the city-completed screen can never
		// be chosen.
		if (Retos.IdTrabajo >= 0) {
			// Obtener el trabajo en cuestión
			foreach(DatosPaisCarrera _pais in DatosJugador.Jugador.carrera.paises) {
				foreach(DatosCiudadCarrera _ciudad in _pais.ciudades) {
					foreach(TrabajoCarrera _trab in _ciudad.trabajos) {
						if (_trab.idtrabajo == Retos.IdTrabajo) {
							this.trabajoActual = _trab;
							trabajoActual.enDetalle = false;
							// break only leaves the innermost loop; the null checks below end the
							// two outer loops once a match is found.
							break;
						}
					}
					if (this.trabajoActual != null) {
						break;
					}
				}
				if (this.trabajoActual != null) {
					break;
				}
			}
		} else {
			this.trabajoActual = null;
		}
		
		if(Retos.HistorialPartido!=null) {
			// Won means strictly more wins than losses; a tie such as 2 and 2 counts as not won.
			this._partidoGanado = Retos.HistorialPartido.perdidas < Retos.HistorialPartido.ganadas;
		} else {
			this._partidoGanado = false;
		}
		
		this._SubidoNivel = _resultados!=null && _resultados.nivel>0;

		// Priority: a won job first, then a level gain, then a selected tournament. With none of
		// these, CierrePrematuro makes Update close the state on its next frame.
		if ((trabajoActual != null) && _partidoGanado) {
			this.estadoActual = EPantallasExtraFinalReto.CompletadaCiudad;
			AjustarWidgetsCompletadaCiudad(trabajoActual.ciudad.nombre);
			
			// Adaptarlo a la estructura del juego
			trabajoActual.intentosrealizados = trabajoActual.intentosnecesarios;
			DatosJugador.Jugador.carrera.ActualizarTrabajo(trabajoActual);
		}else if(_SubidoNivel) {
			this.estadoActual = EPantallasExtraFinalReto.SubidaNivel;
			AjustarWidgetsSubidaNivel();
		}else if(Torneos.TorneoSeleccionado!=null) {
			this.estadoActual = EPantallasExtraFinalReto.ActualizacionTorneo;
			AjustarWidgetsTorneo();
		}else {
			this.estadoActual = EPantallasExtraFinalReto.CierrePrematuro;
		}
	}
	
	public override void EndState ()
	{
		base.EndState ();
		
		pnFullScreen.OcultarFondo();
		pnFullScreen.ActivarDestello(false);
		
		NGUITools.SetActive(this.goJugador, false);
	}
	
	private void OnContinuar ()
	{
		// Picks the next screen. A match that starts on SubidaNivel skips the city screen and goes
		// straight to MejorasPersonaje.
		switch (this.estadoActual) {
		case EPantallasExtraFinalReto.CompletadaCiudad:
			if(_SubidoNivel) {
				this.estadoActual = EPantallasExtraFinalReto.SubidaNivel;
			}else {
				this.estadoActual = EPantallasExtraFinalReto.MejorasPersonaje;
			}
			break;
			
		case EPantallasExtraFinalReto.SubidaNivel:		
			this.estadoActual = EPantallasExtraFinalReto.MejorasPersonaje;
			break;
		case EPantallasExtraFinalReto.MejorasPersonaje:
			OnCerrar();
			// Returns at once because closing loads another level, so no widgets need adjusting.
			return;
		case EPantallasExtraFinalReto.ActualizacionTorneo:
			OnCerrar();
			break;
		}
		
		// Refreshes widgets for the new screen; ActualizacionTorneo matches no case here, so the
		// tournament path only closes.
		switch (this.estadoActual) {
		case EPantallasExtraFinalReto.SubidaNivel:
			AjustarWidgetsSubidaNivel();
			break;
		case EPantallasExtraFinalReto.MejorasPersonaje:
			AjustarWidgetsHabilidades();
			break;
		}
	}
	
	/// <summary>
	/// Jobs with a negative id clear the challenge data and load Retos, with GUISeleccionarTorneo
	/// as the initial state when a tournament is selected. Career jobs load Carrera, starting at
	/// GUICarrera after a win or GUIResultadosTrabajo otherwise.
	/// </summary>
	private void OnCerrar ()
	{
		// Cerrar este estado
		if (Retos.IdTrabajo < 0) {
			Retos.LimpiarDatos();
			if(Torneos.TorneoSeleccionado!=null) {
				PlayerPrefs.SetString("StateManager_InitialState", "GUISeleccionarTorneo");
			}
			
			StateManager.Instance.LoadLevel("Retos");
		} else {
			// Si es un jugador ganador volvemos a la carrera
			if (_partidoGanado)
				PlayerPrefs.SetString("StateManager_InitialState", "GUICarrera");
			else
				PlayerPrefs.SetString("StateManager_InitialState", "GUIResultadosTrabajo");
			
			StateManager.Instance.LoadLevel("Carrera");
		}
	}
	
	public override void Update ()
	{
		base.Update ();
		
		// Checked every frame, so a state with nothing to show closes on the first Update after
		// BeginState.
		if (estadoActual == EPantallasExtraFinalReto.CierrePrematuro) {
			this.OnCerrar();
		}
	}
	
	/// <summary>
	/// Blank starting point: every widget group, the background, the flash, the character model and
	/// its camera are turned off.
	/// </summary>
	public void OcultarTodo()
	{
		NGUITools.SetActive(widgets.vtNormal, false);
		NGUITools.SetActive(widgets.vtMejora, false);
		NGUITools.SetActive(widgets.plDesbloqueos, false);
		NGUITools.SetActive(widgets.plSubidaNivel, false);
		NGUITools.SetActive(this.plCambiosTorneo, false);
		
		pnFullScreen.OcultarFondo();
		pnFullScreen.ActivarDestello(false);
		
		NGUITools.SetActive(goJugador, false);
		CamaraJugador1.enabled = false;
	}
	
	public void AjustarWidgetsCompletadaCiudad (string nombreCiudad)
	{
		NGUITools.SetActive (widgets.vtNormal, true);
		NGUITools.SetActive (widgets.vtMejora, false);
		NGUITools.SetActive (widgets.plDesbloqueos, true);
		NGUITools.SetActive (widgets.plSubidaNivel, false);
		NGUITools.SetActive (this.plCambiosTorneo, false);
		
		pnFullScreen.MostrarFondo (this.txDesbloqueos);
		pnFullScreen.ActivarDestello (true);
		
		NGUITools.SetActive (goJugador, false);
		
		widgets.lbSubtitulo.text = I18N.GetString("retos_ciudadcompletada").ToUpper();
		widgets.lbElementosDesbloqueado.text = nombreCiudad;
		// The city image is loaded from the CDN only when the results name one; this screen
		// expects _resultados to be set.
		if (_resultados.imagenciudadcompletada != null) {
			widgets.spIconoDesbloqueo.LoadTexture (Config.CDN, _resultados.imagenciudadcompletada);
		}
	}

	public void LanzarSello()
	{
		this.AnimSello.enabled = true;
	}
	
	public void AjustarWidgetsSubidaNivel ()
	{
		NGUITools.SetActive (widgets.vtNormal, true);
		NGUITools.SetActive (widgets.vtMejora, false);
		NGUITools.SetActive (widgets.plDesbloqueos, false);
		NGUITools.SetActive (widgets.plSubidaNivel, true);
		NGUITools.SetActive (this.plCambiosTorneo, false);
		
		pnFullScreen.MostrarFondo (Config.DiccionarioImagenes["fondosubidanivel"]);
		pnFullScreen.ActivarDestello (false);
		
		NGUITools.SetActive (goJugador, false);
		
		
		StartCoroutine(AnimarNivel());
	}
	
	IEnumerator AnimarNivel()
	{
		// The label first shows the previous level, e.g. 4 for nivel 5. After 0.1 s the flash
		// tweens start, and after another 0.4 s the label tweens start and the text switches to
		// the new level.
		lbNivelSubido.text = I18N.GetString("Nivel").ToUpper() + " " + (_resultados.nivel-1).ToString();
		yield return new WaitForSeconds(0.1f);
		UtilidadesNGUI.PlayAllTweens (twDestelloNivel, true, true);
		yield return new WaitForSeconds(0.4f);
		UtilidadesNGUI.PlayAllTweens (twLbNivel, true, true);
		lbNivelSubido.text = I18N.GetString("Nivel").ToUpper() + " " + _resultados.nivel.ToString();
	}
	
	public void AjustarWidgetsHabilidades ()
	{
		NGUITools.SetActive (widgets.vtNormal, false);
		NGUITools.SetActive (widgets.vtMejora, true);
		
		// Sent after vtMejora is activated, so its children get Reactivar.
		widgets.vtMejora.BroadcastMessage("Reactivar");
		
		NGUITools.SetActive (widgets.plDesbloqueos, false);
		NGUITools.SetActive (widgets.plSubidaNivel, false);
		NGUITools.SetActive (this.plCambiosTorneo, false);
		
		pnFullScreen.MostrarFondoNegroAlpha();
		pnFullScreen.ActivarDestello (false);
		
		NGUITools.SetActive (goJugador, true);
		Character _chMini = goJugador.GetComponentInChildren<Character>();
		if (_chMini != null) {
			// Stopping and then starting idle restarts the character's idle state whenever this
			// screen opens.
			_chMini.StopIdle();
			_chMini.GoIdle();
		}
		CamaraJugador1.enabled = true;
	}
	
	public void AjustarWidgetsTorneo()
	{
		NGUITools.SetActive (widgets.vtNormal, true);
		NGUITools.SetActive (widgets.vtMejora, false);
		NGUITools.SetActive (widgets.plDesbloqueos, false);
		NGUITools.SetActive (widgets.plSubidaNivel, false);
		NGUITools.SetActive (this.plCambiosTorneo, true);
		
		pnFullScreen.MostrarFondo (this.txDesbloqueos);
		pnFullScreen.ActivarDestello (false);
		
		NGUITools.SetActive (goJugador, false);
		
		this.lbNombreTorneo.text = Torneos.TorneoSeleccionado.nombre;
		
		// Counts as an improvement only when the new position is lower and GetNextRango gives a
		// different next rank. For example, old 1200 and new 900 with next ranks 1000 and 500
		// gives mejora true and shows lbEnhorabuena.
		int? _rangoSiguiente = Torneos.TorneoSeleccionado.GetNextRango(_resultados.newposicion);
		int? _rangoAntes = Torneos.TorneoSeleccionado.GetNextRango(_resultados.oldposicion);
		bool _mejora = _resultados.newposicion < _resultados.oldposicion && 
				(_rangoSiguiente!=_rangoAntes || (_rangoSiguiente.HasValue ^ _rangoAntes.HasValue));
		
		// With no next rank, the label shows the no-improvement-possible text instead of the
		// formatted target rank.
		this.lbDebesMejorar.text = (_rangoSiguiente.HasValue)? string.Format(I18N.GetString("torneos_debesmejorar"), _rangoSiguiente.Value.ToString("N0")):
				I18N.GetString("torneos_resultados_nomejoraposible");
		
		// Exactly one of the two labels is visible: congratulations on improvement, the target
		// rank otherwise.
		NGUITools.SetActive(this.lbEnhorabuena.gameObject, _mejora);
		NGUITools.SetActive(this.lbDebesMejorar.gameObject, !_mejora);
		
		StartCoroutine(AnimarCambioPosicion(_resultados.oldposicion, _resultados.newposicion));
		
		this.lbPuntosadquiridos.text = "+" + _resultados.puntostorneo.total.ToString("N0");
		this.lbNuevosPuntos.text = _resultados.puntostorneo.totalacumulado.ToString("N0");
	}
	
	IEnumerator AnimarCambioPosicion(int oldpos, int newpos)
	{
		this.lbNuevaPosicion.text = oldpos.ToString("N0");
		// Shows the old position and waits for the time that playing the label's tweens with
		// argument 0 returns before counting.
		yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(lbNuevaPosicion.gameObject, true, true, 0));
		
		float _curr = (float)oldpos;
		float _lrp = 0f;
		float _step = 0.5f;
		
		while(_lrp<1f)
		{
			_curr = Mathf.Lerp ((float)oldpos, (float)newpos, _lrp);
			this.lbNuevaPosicion.text = _curr.ToString("N0");
			// _lrp grows by 0.5 per second of frame time, so the count takes about two seconds at
			// any frame rate; from 1200 to 900 it shows about 1050 after one second.
			_lrp += _step * Time.deltaTime;
			
			yield return new WaitForEndOfFrame();
		}
		// Sets newpos exactly, since the loop ends on the last interpolated value before _lrp
		// reaches 1.
		this.lbNuevaPosicion.text = newpos.ToString("N0");
		UtilidadesNGUI.PlayAllTweens(lbNuevaPosicion.gameObject, true, true, 1);
	}
}
