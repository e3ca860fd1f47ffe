using FTB;
using UnityEngine;

public class GUILoginSelect : GUIEstadoBase
{
    /// <summary>
    /// Flag para saber si ya estamos cargando recursos de I/O
    /// </summary>
    private bool _entrando;

    /// <summary>
    /// Constructor vacio
    /// </summary>
    public GUILoginSelect() {}

    public override void BeginState()
    {
        base.BeginState();
        // Reset on every entry to this state, because OnFTBLogin and OnFacebookLogin set it before
        // leaving.
        _entrando = false;
        // Sentinel verificando que este disponible el campo de la imagen cacheable
        if (Config.DiccionarioImagenes != null && Config.DiccionarioImagenes.ContainsKey("fondocrearavatar"))
        {
            pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondocrearavatar"]);
        }
        else
        {
            Debug.Log("No tengo 'fondocrearavatar' en imagenesestaticas");
        }
    }

    /// <summary>
    /// Peticion de registro anonimo
    /// </summary>
    /// <param name="error"></param>
    /// <param name="ticket"></param>
    private void GetRegistro(ErrorRedBase error, UtilidadesRedRegistro.StatusLogin ticket)
    {
        // Cleared first, so any result lets the user try again.
        _entrando = false;
        if (error.codigo != ErrorJuego.NO_ERROR)
        {
            // Mensaje de error
            ColaMensajes.EncolarMensajeBasico("ERROR", error.mensaje);
        }
        else 
        {
            UtilidadesRedRegistro.TicketActual = ticket;
            // An anonymous registration always goes to the character creator.
            StateManager.Instance.LoadLevel("CreadorPersonaje");
        }
    }

    #region UI actions

    /// <summary>
    /// Quiere crear personaje
    /// </summary>
	private void OnCrearPersonaje()
	{
        if (!_entrando)
        {
            _entrando = true;
            StartCoroutine(
                UtilidadesRedRegistro.GetRegistro(GetRegistro));           
        }
	}

    /// <summary>
    /// Accion para ir a la pantalla de Classic Login
    /// </summary>
    private void OnFTBLogin()
    {
        if (!_entrando)
        {
            _entrando = true;
            StateManager.Instance.currentState = "GUILoginFTB";            
        }
    }

    /// <summary>
    /// Accion para ir a la pantalla de login con facebook
    /// </summary>
    private void OnFacebookLogin()
    {
        if (!_entrando)
        {
            _entrando = true;
            StateManager.Instance.currentState = "GUILoginFacebook";
        }
    }
    #endregion
}
