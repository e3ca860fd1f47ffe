/*
 * Shows the crafting screen's background when the state begins. It then waits in a coroutine until
 * the player's level is no longer 0 before showing or hiding the objects and materials buttons by
 * subsection permission. The two button handlers switch the state manager to another state by
 * name.
 */
using System.Collections;
using JsonFx.Json;
using UnityEngine;
using System.Collections.Generic;

public class GUICraft : GUIEstadoBase
{
    public GameObject btnObjetos;

    public GameObject btnMateriales;


    public override void BeginState()
    {
        base.BeginState();

        pnFullScreen.MostrarFondo ( Config.DiccionarioImagenes["fondocrafting"]);
        StartCoroutine(OcultarBotonesBloqueados());
    }

    /// <summary>
    /// Polls once per second. While the level stays 0, both buttons keep whatever active state they
    /// already had.
    /// </summary>
    IEnumerator OcultarBotonesBloqueados()
    {
        while (DatosJugador.Jugador.recursos.nivel == 0) yield return new WaitForSeconds(1);
        
        NGUITools.SetActive(btnObjetos, BloqueoSubsecciones.CheckPermitido("SCENE_Crafting_SUB_Objetos"));
        NGUITools.SetActive(btnMateriales, BloqueoSubsecciones.CheckPermitido("SCENE_Crafting_SUB_Materiales"));
    }

    public void OnMateriales()
    {
        StateManager.Instance.currentState = "GUIMateriales";
    }

    public void OnObjetos()
    {
        StateManager.Instance.currentState = "GUIObjetos";
    }
}
