using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Clase que representa el controlador de las secciones de Mi Cuenta.
/// </summary>
public class GUIMiCuenta : GUIEstadoBase

{
    /// <summary>
    /// Etiqueta que contiene el nombre del usuario (nombre del personaje).
    /// </summary>
    public UILabel lbNombre = null;

    /// <summary>
    /// Etiqueta que contiene el id del usuario (hash).
    /// </summary>
    public UILabel lbId = null;

    /// <summary>
    /// Etiqueta que contiene el codigo del socio (HASH).
    /// </summary>
    public UILabel lbCodigo = null;

    /// <summary>
    /// Etiqueta que contiene el número de dorsal y posición del jugador.
    /// </summary>
    public UILabel lbDorsalPosicion = null;

    /// <summary>
    /// Etiqueta que contiene el país al que pertenece el jugador.
    /// </summary>
    public UILabel lbPais = null;

    /// <summary>
    /// Etiqueta que contiene la edad del jugador.
    /// </summary>
    public UILabel lbEdad = null;

    /// <summary>
    /// Etiqueta que contiene el email asociado a la cuenta.
    /// </summary>
    public UILabel lbMail = null;

    /// <summary>
    /// Etiqueta que contiene el idioma asociadoa a la cuenta.
    /// </summary>
    public UILabel lbIdioma = null;

    /// <summary>
    /// Etiqueta que contiene el texto para cerrar sesión.
    /// </summary>
    public UILabel lbCerrarSesion = null;

    /// <summary>
    /// Lanza la configuración de componentes de pantalla al comienzo de la pantalla.
    /// </summary>
    public override void BeginState()
    {
        base.BeginState();
        ConfigurarComponentes();
    }

    /// <summary>
    /// Configura los componentes del formulario con los valores actuales.
    /// </summary>
    private void ConfigurarComponentes()
    {
        this.lbNombre.text = Config.ConfigActual.cuenta.nombreusuario;
        this.lbId.text = Config.ConfigActual.cuenta.idusuario;
        this.lbCodigo.text = Config.ConfigActual.cuenta.codigosocio;
        this.lbDorsalPosicion.text = Config.ConfigActual.cuenta.posiciondorsal;
        this.lbPais.text = Config.ConfigActual.cuenta.paispersonaje;
        this.lbEdad.text = Config.ConfigActual.cuenta.edadpersonaje;
        this.lbMail.text = Config.ConfigActual.cuenta.emailregistrado;
        this.lbIdioma.text = I18N.ObtenerI18N().idiomaActual.ToString();

        // Anonymous accounts are labelled "delete account" and registered accounts "close
        // session"; OnLogout asks for confirmation only in the anonymous case.
        this.lbCerrarSesion.text = I18N.GetString( Config.ConfigActual.cuenta.cuentaanonima? "settings_borrarcuenta": "settings_cerrarsesion" ).ToUpper();
    }

    #region Eventos de botones de control

    /// <summary>
    /// Evento que se lanza al pulsar el botón de volver.
    /// </summary>
    public void OnVolver()
    {
        StateManager.Instance.currentState = "GUIOpciones";
    }

    /// <summary>
    /// Función que se lanza al querer hacer el logout de la cuenta.
    /// </summary>
    public void OnLogout()
    {
        // Only anonymous accounts get a confirmation dialog, using the delete-account message;
        // other accounts log out at once.
        if( Config.ConfigActual.cuenta.cuentaanonima )
        {
            ColaMensajes.EncolarMensajeBasicoServerConfirmacion(
                Config.ConfigActual.config.GetMensaje("settings_borrarcuenta")
                ,new MensajeGUI.CallBackMensajeConfirmacion(OnRealmenteLogout)
                );
        }
        else
        {
            OnRealmenteLogout( true );
        }
    }

    /// <summary>
    /// Función que realmente ejecuta el servicio de Log Out del jugador de la cuenta. Si el parámetro  
    /// es falso, no se hará el logout, sino que se cerrará el diálogo. 
    /// </summary>
    /// <param name="aceptar">Si se quiere o no hacer el LogOut del jugador.</param>
    public void OnRealmenteLogout( bool aceptar )
    {
        // A cancelled confirmation returns here without touching the session.
        if( !aceptar )
        {
            return;
        }
		FacebookManager.Logout();
		// The server logout runs as a coroutine; local session data is cleared only in LogOut once
		// the server answers.
		StartCoroutine( UtilidadesRedRegistro.LogOut( this.LogOut ) );
        // This flag is written right away, before the server logout has finished; LogOut drops it
        // if that logout then fails.
        PlayerPrefs.SetInt("BeALegend_Logout",1);
    }

    /// <summary>
    /// Función que se lanza al querer borrar la caché.
    /// </summary>
    public void OnBorrarCache()
    {
        // DeleteAll removes every PlayerPrefs key, including the logout flag and any stored
        // initial state, not just cached data.
        PlayerPrefs.DeleteAll();
        Caching.CleanCache();
        ImageManager.Instance.ClearCache( true );
    }

	/// <summary>
	/// Función que se lanza al realizar el cierre de sesión.
	/// </summary>
	/// <param name="error">Posible error al realizar el cierre de sesión.</param>
	/// <param name="nouse">Variable no usada, mantenida por compatibilidad.</param>
	public void LogOut( ErrorRedBase error, string nouse )
	{
		// On a failed server logout nothing is cleared: the player sees the error and stays on this
		// screen still signed in, so the logout flag goes too.
		if( !error.isOK )
		{
			ColaMensajes.EncolarMensajeBasicoServer( error );
			PlayerPrefs.DeleteKey( "BeALegend_Logout" );
			return;
		}

		// The ticket and player data are cleared before loading the Login level, so nothing from
		// the old session reaches the next scene.
		UtilidadesRedRegistro.TicketActual	= null;
		DatosJugador.ClearDatosJugador();
		StateManager.Instance.LoadLevel( "Login" );
	}

    /// <summary>
    /// Función que se lanza al querer cambiar el idioma.
    /// </summary>
    public void OnAbrirSelectorIdiomas()
    {
        // The selector takes a list of object, so each Idioma is boxed into a new list;
        // OnIdiomaChange casts it back.
        List<System.Object> opciones = new List<object>();
        I18N.ObtenerI18N().idiomasDisponibles.listado.ForEach(
            delegate( Idioma idioma )
        {
            opciones.Add( idioma );
        }
        );
        ColaMensajes.EncolarMensajeSelector( opciones, I18N.ObtenerI18N().idiomaActual , new MensajeGUISelector.CallBackMensajeSelector(OnIdiomaChange) );
    }

    /// <summary>
    /// Función que se lanza al decidir cambiar el idioma a Inglés.
    /// </summary>
    public void OnCambiarIdiomaIngles()
    {
        StartCoroutine( UtilidadesRedConfig.CambiarIdioma( "en", OnCambiadoIdioma ) );
    }

    /// <summary>
    /// Función que se lanza al decidir cambiar el idioma a Español.
    /// </summary>
    public void OnCambiarIdiomaEspa()
    {
        StartCoroutine( UtilidadesRedConfig.CambiarIdioma( "es", OnCambiadoIdioma ) );
    }
  
    /// <summary>
    /// Función que se lanza cuando ha finalizado el cambio de idioma.
    /// </summary>
    /// <param name="error">Error durante el cambio de idioma.</param>
    /// <param name="dummy">String no utilizado.</param>
    public void OnCambiadoIdioma( ErrorRedBase error, string dummy )
    {
        // The server message is shown whether the change succeeded or failed.
        ColaMensajes.EncolarMensajeBasico( error.mensaje );
        ConfigurarComponentes();
    }

    /// <summary>
    /// Función que se lanza cuando se cambia el idioma a través del selector de idioma.
    /// </summary>
    public void OnIdiomaChange( System.Object seleccionado )
    {
        // The cast relies on the selector handing back one of the Idioma objects added in
        // OnAbrirSelectorIdiomas.
        Idioma idioma = (Idioma)seleccionado;
        StartCoroutine( UtilidadesRedConfig.CambiarIdioma( idioma.locale, OnCambiadoIdioma ) );
    }

    #endregion
}
