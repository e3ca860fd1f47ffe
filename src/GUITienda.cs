/*
 * Shop hub: on entry it sets the character's rotation to 180 at the general zoom and shows
 * btnSobres once the player's level is known. OnItems and OnObjetos switch to the two shop
 * sections.
 */
using UnityEngine;
using System.Collections;

public class GUITienda : GUIEstadoBase
{
    public GameObject btnSobres;
    public ControlesJugador ControlesJugador;

    public GUITienda() {}

    public override void BeginState()
    {
        base.BeginState();

        this.ControlesJugador.SetRotacion(180);
        this.ControlesJugador.CambiarZoom(EPosicionesCamaraJugador.General, true);
        StartCoroutine(OcultarBotonesBloqueados());
    }

    public override void Start()
    {
        base.Start();
        if (Config.ConfigActual != null)
        {
            pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondotienda"]);
        }
    }

    IEnumerator OcultarBotonesBloqueados()
    {
        // Polls every second while the level is still 0, then shows btnSobres only if the
        // subsection is unlocked.
        while (DatosJugador.Jugador.recursos.nivel == 0)
        {
            yield return new WaitForSeconds(1);
        }
        NGUITools.SetActive(btnSobres, BloqueoSubsecciones.CheckPermitido("SCENE_Tienda_SUB_Materiales"));
        
    }

    public void OnItems()
    {
        StateManager.Instance.currentState = "GUITiendaItems";
    }

    public void OnObjetos()
    {
        StateManager.Instance.currentState = "GUITiendaObjetos";
    }
}
