using FTB;
using UnityEngine;

/// <summary>
/// FTB Login controller
/// </summary>
public class GUILoginFTB : GUIEstadoBase
{
    /// <summary>
    /// Flag used when busy with requests
    /// </summary>
    private bool _entrando;

    private string _user;

    private string _pass;

    /// <summary>
    /// Constructor vacio
    /// </summary>
    public GUILoginFTB() {}

    public override void BeginState()
    {
        base.BeginState();
        // The image may be missing from the config, as on the login choice screen
        ImagenCacheable fondo;
        if (Config.DiccionarioImagenes != null && Config.DiccionarioImagenes.TryGetValue("fondocrearavatar", out fondo))
        {
            pnFullScreen.MostrarFondo(fondo);
        }
    }

    /// <summary>
    /// Recibe el resultado del login del servidor desde FTB
    /// </summary>
    /// <param name="error"></param>
    /// <param name="ticket"></param>
    private void RecibirLogin(ErrorRedBase error, UtilidadesRedRegistro.StatusLogin ticket)
    {
        // Assumes error is never null.
        if (error.codigo != ErrorJuego.NO_ERROR)
        {
            // Mensaje de error
			ColaMensajes.EncolarMensajeBasico("ERROR", error.mensaje);
        }
        else
        {
            // Entrar
            UtilidadesRedRegistro.TicketActual = ticket;
            if (ticket.alta)
            {
                //Iniciar flujo de obtencion de datos e de registro de villano
                StateManager.Instance.LoadLevel("CreadorPersonaje");
            }
            else
            {
                StateManager.Instance.LoadLevel("Home");
            }
        }
        // Reset whether or not the login worked, so the user can try again.
        _entrando = false;
    }

    /// <summary>
    /// Accion de clic en entrar
    /// </summary>
    private void OnLogin()
    {
        // Ignored while a request is in progress or when the user or password is empty.
        if(!_entrando && !string.IsNullOrEmpty(_user) && !string.IsNullOrEmpty(_pass))
        {
            _entrando = true;
            StartCoroutine(
                UtilidadesRedRegistro.GetLogin(_user,_pass,string.Empty,RecibirLogin));
        }
    }

    /// <summary>
    /// Accion de clic en crear cuenta
    /// </summary>
    private void OnCrearCuenta()
    {
        if (!_entrando)
        {
            if(Config.ConfigActual != null)
            {
                var url_base = Config.ConfigActual.config.URL_FTBACCOUNT_CREATE;
                // The query parameter name is kept exactly as the server expects it.
                var url = string.Format("{0}?identidficador={1}", url_base, Config.ConfigActual.config.identificador);
                Debug.Log("OnCrearCuenta. La URL es "+ url);
                Application.OpenURL(url);
                StateManager.Instance.currentState = "GUILoginSelect";
            }
            else
            {
                Debug.LogWarning("OnCreaCuenta: No hay config actual");
            }
        }
    }

    /// <summary>
    /// Accion de clic en salir
    /// </summary>
    private void OnSalir()
    {
        if (!_entrando)
        {
            StateManager.Instance.currentState = "GUILoginSelect";
        }
    }

    /// <summary>
    /// Accion cuando se detecta teclearon la entrada de usuario
    /// </summary>
    /// <param name="texto"></param>
    private void OnUser(string texto)
    {
        Debug.Log("Recibido usuario");
        _user = texto;
    }

    /// <summary>
    /// Accion cuando se detecta teclearon la entrada de password
    /// </summary>
    /// <param name="texto"></param>
    private void OnPass(string texto)
    {
        Debug.Log("Recibido pass");
        _pass = texto;
    }
}
