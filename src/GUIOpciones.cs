using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Clase que representa el controlador de las secciones de Opciones de la Aplicación.
/// </summary>
public class GUIOpciones : GUIEstadoBase
{
    /// <summary>
    /// Contenedor que contiene el Aviso Legal.
    /// </summary>
    public GameObject AvisoLegal = null;

    /// <summary>
    /// Contenedor que contiene la ayuda de la aplicación.
    /// </summary>
    public GameObject Ayuda = null;

    /// <summary>
    /// Contenedor que contiene la política de privacidad.
    /// </summary>
    public GameObject PoliticaPrivacidad = null;

    /// <summary>
    /// Contenedor que contiene la base de los premios.
    /// </summary>
    public GameObject BasePremios = null;

    /// <summary>
    /// Tabla que contiene la información del aviso legal.
    /// </summary>
    public UITable grAvisoLegal = null;

    /// <summary>
    /// Tabla que contiene la información de la ayuda del aplicativo.
    /// </summary>
    public UITable grAyuda = null;

    /// <summary>
    /// Tabla que contiene la información de la política de privacidad.
    /// </summary>
    public UITable grPoliticaPrivacidad = null;

    /// <summary>
    /// Tabla que contiene la información de la base de premios.
    /// </summary>
    public UITable grBasePremios = null;

    /// <summary>
    /// Contenedor que contiene la sección principal.
    /// </summary>
    public GameObject Principal = null;

    /// <summary>
    /// Botón de acceso a la sección de fans
    /// </summary>
    public GameObject btnFans;

    /// <summary>
    /// Botón de acceso a la sección de news
    /// </summary>
    public GameObject btnNews;

    /// <summary>
    /// Referencias a los formatos estéticos a usar en los formatos de texto.
    /// </summary>
    public List<ReferenciasFormato> refFormatos = null;

    /// <summary>
    /// URL directa a la página de aviso legal.
    /// </summary>
    private string avisoLegalURL = null;

    /// <summary>
    /// URL directa a a página de ayuda.
    /// </summary>
    private string ayudaURL = null;

    /// <summary>
    /// URL directa a la página de política.
    /// </summary>
    private string politicaURL = null;

    /// <summary>
    /// Lanza la configuración de componentes de pantalla al comienzo de la pantalla.
    /// </summary>
    public override void BeginState()
    {
        base.BeginState();

        // Lanzamos la obtención de los datos
        StartCoroutine( ComunRed.GetDatos( "opciones", "getPrivacidad",ComunRed.GetJSONCallback<TextoFormateado>( this.GetTextosPrivacidad ) ) );
        StartCoroutine( ComunRed.GetDatos( "opciones", "getBasePremios",ComunRed.GetJSONCallback<TextoFormateado>( this.GetTextosBasePremios ) ) );
        StartCoroutine( ComunRed.GetDatos( "opciones", "getAvisoLegal",ComunRed.GetJSONCallback<TextoFormateado>( this.GetTextosAvisoLegal ) ) );
        StartCoroutine( ComunRed.GetDatos( "opciones", "getAyuda",ComunRed.GetJSONCallback<TextoFormateado>( this.GetTextosAyuda ) ) );

        // Ocultamos todas las pantallas que pueden estar abiertas
        OcultarTodos();

        // OcultarTodos also hides Principal, so it is shown again here.
        NGUITools.SetActive( this.Principal, true );

        // The fans and news buttons are shown only when their sub-section is allowed; this check
        // is repeated in OnVolver.
        NGUITools.SetActive( this.btnFans.gameObject, BloqueoSubsecciones.CheckPermitido( "SCENE_Opciones_SUB_Fans" ) );
        NGUITools.SetActive( this.btnNews.gameObject, BloqueoSubsecciones.CheckPermitido( "SCENE_Opciones_SUB_News" ) );

        // Fondo
        if( Config.DiccionarioImagenes != null && Config.DiccionarioImagenes.ContainsKey( "fondocrearavatar" ) )
        {
            // The background is shown only when the image dictionary exists and holds this key;
            // otherwise the current background stays.
            this.pnFullScreen.MostrarFondo( Config.DiccionarioImagenes[ "fondocrearavatar" ] );
        }
    }

    /// <summary>
    /// Oculta todas los elementos (paneles) que puedan estar abiertos.
    /// </summary>
    public void OcultarTodos()
    {
        NGUITools.SetActive( this.AvisoLegal.gameObject, false );
        NGUITools.SetActive( this.PoliticaPrivacidad.gameObject, false );
        NGUITools.SetActive( this.BasePremios.gameObject, false );
        NGUITools.SetActive( this.Ayuda.gameObject, false );
        NGUITools.SetActive( this.Principal, false );
    }

    #region Callbacks de petición de contenido

    /// <summary>
    /// Each URL field holds three states: null means not loaded or failed, empty means the text was
    /// put into the table, and any other value is an external page to open.
    /// </summary>
    private void GetTextosPrivacidad( ErrorRedBase error, TextoFormateado texto )
    {
        if( error.isOK )
        {
            if( string.IsNullOrEmpty( texto.url ) )
            {
                RellenarTablas( this.grPoliticaPrivacidad, texto );
                // Empty marks the text as shown in place; the button handlers treat empty and null
                // differently.
                this.politicaURL = string.Empty;
            }
            else
            {
                this.politicaURL = texto.url;
            }
        }
        else
        {
            // On error the URL stays null, so the matching button does nothing.
            ColaMensajes.EncolarMensajeBasicoServer( error );
        }
    }

    /// <summary>
    /// The prize rules text has no URL case, so OnBasePemios always opens its panel, even before
    /// the text has arrived.
    /// </summary>
    private void GetTextosBasePremios( ErrorRedBase error, TextoFormateado texto )
    {
        if( error.isOK )
        {
            RellenarTablas( this.grBasePremios, texto );
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer( error );
        }
    }

    private void GetTextosAvisoLegal( ErrorRedBase error, TextoFormateado texto )
    {
        if( error.isOK )
        {
            if( string.IsNullOrEmpty( texto.url ) )
            {
                RellenarTablas( this.grAvisoLegal, texto );
                this.avisoLegalURL = string.Empty;
            }
            else
            {
                this.avisoLegalURL = texto.url;
            }
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer( error );
        }
    }

    private void GetTextosAyuda( ErrorRedBase error, TextoFormateado texto )
    {
        if( error.isOK )
        {
            if( string.IsNullOrEmpty( texto.url ) )
            {
                RellenarTablas( this.grAyuda, texto );
                this.ayudaURL = string.Empty;
            }
            else
            {
                this.ayudaURL = texto.url;
            }
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer( error );
        }
    }

    private void RellenarTablas( UITable tabla, TextoFormateado texto )
    {
        // The formatting references tell the formatted text which styles to apply while it fills
        // the table.
        texto.CargarTabla( tabla, refFormatos );
    }

    #endregion

    #region Eventos de botones de control

    /// <summary>
    /// Evento que se lanza al pulsar el botón de cerrar.
    /// </summary>
    public void OnCerrar()
    {
		// Closing loads the Home level instead of changing state inside this scene.
		StateManager.Instance.LoadLevel( "Home" );
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de volver.
    /// </summary>
    public void OnVolver()
    {
        OcultarTodos();
        NGUITools.SetActive( this.Principal, true );
        NGUITools.SetActive( this.btnFans.gameObject, BloqueoSubsecciones.CheckPermitido( "SCENE_Opciones_SUB_Fans" ) );
        NGUITools.SetActive( this.btnNews.gameObject, BloqueoSubsecciones.CheckPermitido( "SCENE_Opciones_SUB_News" ) );
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de Mi Cuenta.
    /// </summary>
    public void OnMiCuenta()
    {
        StateManager.Instance.currentState = "GUIMiCuenta";
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de Soporte.
    /// </summary>
    public void OnSoporte()
    {
        StateManager.Instance.currentState = "GUISoporte";
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de Fans.
    /// </summary>
    public void OnFans()
    {
        StateManager.Instance.currentState = "GUIFans";
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de News.
    /// </summary>
    public void OnNews()
    {
        StateManager.Instance.currentState = "GUINews";
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de ver Aviso Legal.
    /// </summary>
    public void OnAvisoLegal()
    {
        // Si no se ha cargado el elemento no se hace nada.
        if( this.avisoLegalURL != null )
        {
            // An empty URL means the content was put into the table, so the local panel is shown;
            // any other value asks before opening a browser.
            if( this.avisoLegalURL == string.Empty )
            {
                OcultarTodos();
                NGUITools.SetActive( this.AvisoLegal.gameObject, true );
            }
            else
            {
                ColaMensajes.EncolarMensajeBasicoServerConfirmacion(
                    Config.ConfigActual.config.GetMensaje( "confirmacion_iraaviso" )
                    ,new MensajeGUI.CallBackMensajeConfirmacion( this.OnRealmenteAvisoLegal )
                    );
            }
        }
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de ver Política.
    /// </summary>
    public void OnPolitica()
    {
        // Si no se ha cargado el elemento no se hace nada.
        if( this.politicaURL != null )
        {
            if( this.politicaURL == string.Empty )
            {
                OcultarTodos();
                NGUITools.SetActive( this.PoliticaPrivacidad.gameObject, true );
            }
            else
            {
                ColaMensajes.EncolarMensajeBasicoServerConfirmacion(
                    Config.ConfigActual.config.GetMensaje("confirmacion_irapolitica")
                    ,new MensajeGUI.CallBackMensajeConfirmacion(this.OnRealmentePolitica)
                    );
            }
        }
        
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de ver Base de Premios.
    /// </summary>
    public void OnBasePemios()
    {
        OcultarTodos();

        NGUITools.SetActive( this.BasePremios.gameObject, true );
    }

    /// <summary>
    /// Evento que se lanza al pulsar el botón de ver Ayuda.
    /// </summary>
    public void OnAyuda()
    {
        // Si no se ha cargado el elemento no se hace nada.
        if( this.ayudaURL != null )
        {
            if( this.ayudaURL == string.Empty )
            {
                OcultarTodos();
                NGUITools.SetActive( this.Ayuda.gameObject, true );
            }
            else
            {
                ColaMensajes.EncolarMensajeBasicoServerConfirmacion(
                    Config.ConfigActual.config.GetMensaje("confirmacion_iraayuda")
                    ,new MensajeGUI.CallBackMensajeConfirmacion(this.OnRealmenteAyuda)
                    );
            }
        }
    }

    /// <summary>
    /// Función que navega por si se quiere navegar realmente a la ayuda.
    /// </summary>
    public void OnRealmenteAyuda( bool aceptado )
    {
        if( aceptado )
        {
            Application.OpenURL( this.ayudaURL );
        }
    }

    /// <summary>
    /// Función que navega por si se quiere navegar realmente a la política de privacidad.
    /// </summary>
    public void OnRealmentePolitica( bool aceptado )
    {
        if( aceptado )
        {
            Application.OpenURL( this.politicaURL );
        }
    }

    /// <summary>
    /// Función que navega a por si realmente se quiere navegar a la página de aviso legal.
    /// </summary>
    public void OnRealmenteAvisoLegal( bool aceptado )
    {
        if( aceptado )
        {
            Application.OpenURL( this.avisoLegalURL );
           
        }
    }
   
    #endregion
}
