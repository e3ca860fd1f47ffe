/*
 * Runs the contract-signing screen that ends character creation. BeginState shows the last
 * screenshot as a portrait, hides the signature and sign button, plays the panel's entry tweens
 * and fills the labels. OnAceptar plays the signature animation and starts AnimacionFirma. That
 * coroutine reads the look from GUICreadorPersonajes and the personal data from GUIDatosPersonaje
 * and sends them with SetPersonaje. It then waits for PersonajeCreado to clear _datosPedidos,
 * waits out _waitTimeout, saves name, country, number and position to the account, and loads Home.
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIFirmaContrato : GUIEstadoBase
{
	public UILabel LabelNombreJugador = null;
	public UILabel LabelEdadJugador = null;
	public UILabel LabelDorsalJugador = null;
	public UILabel LabelPosicionJugador = null;
	public UILabel LabelNacionalidad = null;
	public UILabel LabelDineroInicial = null;
	public UILabel LabelEscudosInicial = null;
	public UILabel LabelAtaque = null;
	public UILabel LabelDefensa = null;
	public UILabel LabelMoral = null;
	public UILabel LabelTecnica = null;
	public UILabel LabelVelocidad = null;
	public UILabel LabelEnergia = null;
	public GameObject BotonFirmar = null;
	public GameObject FirmaJugador = null;
	public GameObject PanelFirma = null;
	public ScreenshotCamera CamaraScreenShots = null;
	public UITexture TexturaRetrato = null;
	public float FirmaTimeout = 0.5F;
	
	/// <summary>
	/// Zero means no signing in progress; otherwise it holds the seconds to wait after the server
	/// replies.
	/// </summary>
	private float _waitTimeout = 0;
	/// <summary>
	/// True while the SetPersonaje request is awaiting its callback.
	/// </summary>
	private bool _datosPedidos = false;
	
	public override void BeginState()
	{
		base.BeginState();
		
		this.TexturaRetrato.mainTexture = CamaraScreenShots.LastScreenShot;

		// Inicializar los botones y texturas
		NGUITools.SetActive(this.FirmaJugador, false);
		NGUITools.SetActive(this.BotonFirmar, false);
		
		// Lanzar toda la animación de entrada
		UtilidadesNGUI.PlayAllTweens(this.PanelFirma, true, true);
		
		ActualizarDatos();
	}

	/// <summary>
	/// Clears the pending flag on every reply. A failed one stops the coroutine before it stores
	/// anything or goes to Home, and lets the player sign again.
	/// </summary>
	private void PersonajeCreado (ErrorRedBase error, string ignore)
	{
		// A null error logs nothing and stops nothing; the wait still ends and the coroutine goes
		// on to save and load Home.
		if (error != null) {
			if (error.isOK) {
				Debug.Log("Personaje creado con éxito !");
			} else {
				ColaMensajes.EncolarMensajeBasicoServer(error);
				// Stopping by name works because OnAceptar starts the coroutine by its name
				// string.
				StopCoroutine("AnimacionFirma");
				_waitTimeout = 0;
			}
		}
		
		_datosPedidos = false;
	}

	private IEnumerator AnimacionFirma()
	{
		// Crear al jugador en nuestra cuenta
		
		GUICreadorPersonajes creador = StateManager.Instance.GetComponentInChildren<GUICreadorPersonajes>();
		GUIDatosPersonaje datos = StateManager.Instance.GetComponentInChildren<GUIDatosPersonaje>();
		
		if (creador != null && datos != null) {
			// PELO
			int cabeza = creador.CabezaSeleccionada;
			int piel = creador.PielSeleccionada;
			int pelo = creador.PeloSeleccionado;
			int colorpelo = creador.ColorPeloSeleccionado;
			int barba = creador.VelloSeleccionado;
			int equipo = creador.RopaSeleccionada;
			
			// DATOS
			int edad = datos.EdadJugador;
			int posicion = (int)datos.PosicionJugador;
			int dorsal = datos.DorsalJugador;
			string pais = datos.IdPaisJugador.ToString();
			// An empty name falls back to JUGADOR, and that fallback is also what gets saved to
			// the account.
			string nombre = (string.IsNullOrEmpty(datos.NombreJugador))?"JUGADOR":datos.NombreJugador;
			
			// Comunicar con el servidor
			_datosPedidos = true;
			StartCoroutine(UtilidadesRedJugador.SetPersonaje
				(cabeza, piel, pelo, colorpelo, barba, edad, posicion, pais, dorsal, nombre, equipo + 1, this.PersonajeCreado));
			
			// Polls once per frame until the callback clears _datosPedidos.
			while(_datosPedidos)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// Waits the full _waitTimeout after the reply, e.g. 1.2 s of tweens plus FirmaTimeout
			// 0.5 gives 1.7 s.
			yield return new WaitForSeconds(_waitTimeout);
			
			// Guardar los datos
			if (Config.ConfigActual != null && Config.ConfigActual.cuenta != null) {
				Config.ConfigActual.cuenta.nombreusuario = nombre;
				Config.ConfigActual.cuenta.paispersonaje = pais;
				Config.ConfigActual.cuenta.dorsal = dorsal;
				Config.ConfigActual.cuenta.idposicion = posicion;
			}

			StateManager.Instance.LoadLevel("Home");
		} else {
			// _waitTimeout is left as OnAceptar set it, so the coroutine is not restarted by
			// further presses while it stays non-zero.
			Debug.Log("No pude obtener los datos del personaje ni sus características físicas");
		}
	}

	public void OnAceptar()
	{
		// Only the first press starts the signature, because _waitTimeout stays non-zero
		// afterwards, unless the server refuses the character.
		if(this._waitTimeout == 0) {
			// Activar animación 
			NGUITools.SetActive(this.FirmaJugador, true);
			// The sum acts both as the wait after the server replies and as the flag that blocks
			// repeated presses.
			this._waitTimeout = UtilidadesNGUI.PlayAllTweens(this.FirmaJugador, true, true) + this.FirmaTimeout;
			
			// Envio los datos y cambio de escena
			StopCoroutine("AnimacionFirma");
			StartCoroutine("AnimacionFirma");
		}
	}

	public void OnAtras()
	{
		StateManager.Instance.currentState = "GUICreadorPersonajes";
	}
	
	
	private void ActivarBotonFirma()
	{
		// Reveals the sign button that BeginState hides.
		NGUITools.SetActive(this.BotonFirmar, true);
	}

	void ActualizarDatos()
	{
		GUIDatosPersonaje datos = StateManager.Instance.GetComponentInChildren<GUIDatosPersonaje>();
		
		if (datos != null) {
			// Skills and resources come from the current player data, not from GUIDatosPersonaje.
			// Money is formatted with thousands separators, and each skill is shown with a leading
			// plus sign.
			Jugador_Habilidades habilidades = DatosJugador.Jugador.habilidades;
			Jugador_Recursos recursos = DatosJugador.Jugador.recursos;
			
			this.LabelNombreJugador.text = datos.LabelNombreJugadorInput.text;
			this.LabelEdadJugador.text = datos.LabelEdadJugadorInput.text;
			this.LabelPosicionJugador.text = datos.GetNombrePosicionBreve().ToUpper();
			this.LabelDorsalJugador.text = datos.LabelDorsalJugador.text;
			this.LabelNacionalidad.text = string.Format("{0} {1}", I18N.GetString("NACIONALIDAD").ToUpper(), datos.PaisJugador.ToUpper());
			this.LabelDineroInicial.text = string.Format("{0:N0}", recursos.dinero);
			this.LabelEscudosInicial.text = string.Format("{0}", recursos.escudos);
			this.LabelAtaque.text = string.Format("+{0} {1}", habilidades.ataque, I18N.GetString("ATAQUE").ToUpper());
			this.LabelDefensa.text = string.Format("+{0} {1}", habilidades.defensa, I18N.GetString("DEFENSA").ToUpper());
			this.LabelMoral.text = string.Format("+{0} {1}", habilidades.moral, I18N.GetString("MORAL").ToUpper());
			this.LabelVelocidad.text = string.Format("+{0} {1}", habilidades.velocidad, I18N.GetString("VELOCIDAD").ToUpper());
			this.LabelTecnica.text = string.Format("+{0} {1}", habilidades.tecnica, I18N.GetString("TECNICA").ToUpper());
			this.LabelEnergia.text = string.Format("+{0} {1}", habilidades.energia, I18N.GetString("ENERGIA").ToUpper());
		}
	}

}
