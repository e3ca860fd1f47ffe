/*
 * First login state. BeginState shows the background and runs a coroutine that tries to reuse an
 * existing session. Unless a logout flag is stored in PlayerPrefs, it requests a ticket, and
 * RecibirTicketInicial loads character creation or Home. When the flag is set or the ticket fails,
 * it installs ServerStCallback as the global server-status handler and moves to the login choice
 * state. ServerStCallback sends fatal statuses back to the preload scene and session problems back
 * to the login scene.
 */
using System.Collections;
using FTB;
using UnityEngine;

public class GUILogin : GUIEstadoBase
{
    public GUILogin() {}

    /// <summary>
    /// Dispatcher of server messages
    /// </summary>
    /// <param name="open"></param>
    /// <param name="status"></param>
    /// <param name="error"></param>
    public static void ServerStCallback(
        int open, ComunRed.ServerStatusCode status, ErrorRedBase error)
    {
        // Statuses are grouped by where the player must restart. Version, block, cheat, closed
        // game and disconnection go to the Preloader scene. Missing login, no section, closed
        // session, device mismatch and unknown user go to the Login scene. Any other status leaves
        // the current scene alone.
        var level = string.Empty;
        switch (status)
        {
            case ComunRed.ServerStatusCode.OBSOLETE_VERSION:
            case ComunRed.ServerStatusCode.USER_BLOCKED:
            case ComunRed.ServerStatusCode.USER_IS_CHEATER:
            case ComunRed.ServerStatusCode.CLOSED_GAME:
            case ComunRed.ServerStatusCode.DISCONNECTED:
                level = "Preloader";
                break;
            case ComunRed.ServerStatusCode.NEEDS_LOGIN:
            case ComunRed.ServerStatusCode.NO_SECTION:
            case ComunRed.ServerStatusCode.SESSION_CLOSED:
            case ComunRed.ServerStatusCode.DEVICE_UID_MISMATCH:
            case ComunRed.ServerStatusCode.USER_NOT_EXISTS:
                level = "Login";
                break;
            default:
                level = string.Empty;
                break;
        }
        if (!string.IsNullOrEmpty(level))
        {
            // Cached images and player data are cleared before the scene change, so the next scene
            // starts without the old session's state.
            ImageManager.ClearGameObject();
            DatosJugador.ClearDatosJugador();
            Application.LoadLevel(level);
        }
    }

    public override void Awake()
    {
        base.Awake();
        // Entering this scene drops any previous ticket and status handler, so a stale callback
        // cannot move the player while the new session is set up.
        UtilidadesRedRegistro.TicketActual = null;
        ComunRed.ServerStatusCallback = null;
    }

    private IEnumerator RequestTokenAndGetTicket()
    {
        if (PushMsgManager.Available)
        {
            PushMsgManager.Init();
        }
        // se debe intentar obtener un ticket
        int loggedout = PlayerPrefs.GetInt("BeALegend_Logout", 0);
        // A value of 0, which is also the default when the key is absent, means no explicit
        // logout, so an automatic ticket request is attempted.
        if (loggedout == 0)
        {
            StartCoroutine(
                UtilidadesRedRegistro.GetTicket(RecibirTicketInicial));
        }
        else
        {
            // Waits for the end of the frame before switching state. The status handler is
            // installed only on this path and on a failed ticket.
            yield return new WaitForEndOfFrame();
            ComunRed.ServerStatusCallback = ServerStCallback;
            StateManager.Instance.currentState = "GUILoginSelect";
        }
        // The logout flag is removed on both paths, so it affects only one start of this screen.
        PlayerPrefs.DeleteKey("BeALegend_Logout"); 
        yield break;
    }

    private IEnumerator GoLogin()
    {
        yield return new WaitForSeconds(0.1f);
        StateManager.Instance.currentState = "GUILoginSelect";
    }

    #region Private functions

    /// <summary>
    /// Funcion invocada cuando ya se puede crear la ruta de entrada sin sesion active
    /// </summary>
    /// <param name="error"></param>
    /// <param name="ticket"></param>
    private void RecibirTicketInicial(ErrorRedBase error, UtilidadesRedRegistro.StatusLogin ticket)
    {
        if (error != null)
        {
            // Both branches need a non-null error object; with a null error the response is
            // ignored.
            if(error.codigo != ErrorJuego.NO_ERROR)
            {
                Debug.Log("No pude obtener ticket, activando datos del login ");
                ComunRed.ServerStatusCallback = ServerStCallback;
                StateManager.Instance.currentState = "GUILoginSelect";
            }
            else
            {
                UtilidadesRedRegistro.TicketActual = ticket;
                StateManager.Instance.currentState = "GUILoginSelect";
                // The state is set to the login choice first, then the ticket's alta flag picks
                // the character creator when set and Home otherwise.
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
        }
    }

    #endregion

    public override void BeginState()
    {
        base.BeginState();
        pnFullScreen.MostrarFondo();
        StartCoroutine("RequestTokenAndGetTicket");
    }
}
