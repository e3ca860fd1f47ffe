using System.Collections;
using UnityEngine;

/// <summary>
/// Clase que representa el controlador de las secciones de Soporte de la Aplicación(Ayuda) para el General.
/// </summary>
public class GUISoporte : GUIEstadoBase
{

    /// <summary>
    /// Listado de opciones de categoría de soporte.
    /// </summary>
    public enum ECategoriasSoporte
    {
        Ingame	= 0,
        Cuenta	= 1,
        Pagos	= 2,
        Otros	= 3
    }

    /// <summary>
    /// Lista desplegable que contiene las categorías de soporte.
    /// </summary>
    public UIPopupList plCategoria = null;

    /// <summary>
    /// Campo de entrada de texto para el email asociado a la consulta de soporte.
    /// </summary>
    public UIInput inEmail = null;

    /// <summary>
    /// Campo de entrada de texto para el asunto de la consulta de soporte.
    /// </summary>
    public UIInput inAsunto = null;

    /// <summary>
    /// Campo de entrada de texto para la descripción de la consulta de soporte.
    /// </summary>
    public UIInput inDescripcion = null;

    /// <summary>
    /// Lanza la configuración de componentes de pantalla al comienzo de la pantalla.
    /// </summary>
    public override void BeginState()
    {
        base.BeginState();
        ConfigurarComponentes();
    }

    /// <summary>
    /// Configura los componentes del formulario Soporde a sus valores iniciales.
    /// </summary>
    private void ConfigurarComponentes()
    {
        plCategoria.items.Clear();
        // Categories come from the enum names in declaration order, so adding or reordering
        // members changes the list and the translation keys, which take the form
        // "settings_soporte_" plus the name.
        string[] lista = System.Enum.GetNames(typeof(GUISoporte.ECategoriasSoporte));
        foreach( string nombreCategoria in lista )
        {
            plCategoria.items.Add( I18N.GetString( "settings_soporte_" + nombreCategoria).ToUpper() );
        }

        // Relies on the enum having at least one member, so that items[0] exists.
        plCategoria.selection 	= plCategoria.items[0];
        inEmail.text		 	= string.Empty;
        inAsunto.text			= string.Empty;
        inDescripcion.text 	    = string.Empty;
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
    /// Evento que se lanza al pulsar el botón de enviar.
    /// </summary>
    public void OnAceptar()
    {
        // The flag is always true, so the request is sent with whatever the fields hold, including
        // empty values.
        bool sePuedeEnviar = true;
        if( sePuedeEnviar )
        {
            StartCoroutine( 
                    EnviarSoporte( 
                        inEmail.text
                        ,plCategoria.selection
                        ,inAsunto.text
                        ,inDescripcion.text
                        ,SoporteResuelto
                    )
                );
        }            
    }

    #endregion

    public static IEnumerator EnviarSoporte(
        string contacto
        ,string incidencia
        ,string asunto
        ,string mensaje
        , ComunRed.CallbackGen<string> callback
    )
    {

        WWWForm formBuilder = ComunRed.GenerarPeticionBase();
        formBuilder.AddField( "seccion" ,"opciones" );
        formBuilder.AddField( "task" ,"setSoporte" );
        formBuilder.AddField( "contacto", contacto );
        formBuilder.AddField( "incidencia", incidencia );
        formBuilder.AddField( "asunto", asunto );
        formBuilder.AddField( "mensaje",mensaje );

        // Returns the network coroutine without running it; the caller must pass it to
        // StartCoroutine.
        return ComunRed.GetDatos( formBuilder, ComunRed.GetJSONCallback<System.String>( callback ) );
    }

    /// <summary>
    /// Función que se lanza al resolver la petición de Soporte.
    /// </summary>
    /// <param name="error">Error al resolver.</param>
    /// <param name="dummy">String no utilizado.</param>
    public void SoporteResuelto( ErrorRedBase error ,string dummy )
    {
        if( error.isOK )
        {
            // Si ha ido todo bien volvemos a la pantalla principal
            OnVolver();
        }
        // The server message is shown on success and on failure; on success the screen has already
        // gone back to options.
        ColaMensajes.EncolarMensajeBasico( error.mensaje );
    }

}
