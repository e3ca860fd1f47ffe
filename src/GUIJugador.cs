/*
 * Opens the player window. BeginState sets the general camera zoom, asks DatosJugador to refresh
 * skills and equipment, and starts two coroutines. One shows a spinner until the requests finish
 * and then shows the equipped ball on the character; the other waits for equipo before updating
 * the skills summary. EndState turns off the popup camera and hides the ball part.
 * OnPosibilidadConflictoInventario arms a flag that Update uses to offer buying slots for items
 * that didn't fit, once nothing else is pending.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class GUIJugador : GUIEstadoBase
{
	public Camera CamaraJugadorPopup;
    public GameObject Jugador;

    public GameObject SpinnerEquipando;
    public GameObject TexturaJugador;


    public UITweener AnimacionVentana;
    public ResumenHabilidades resumenHabilidades;

    Character _characterJugador;


    /// <summary>
    /// Set by OnPosibilidadConflictoInventario; Update clears it on the first free frame whether or
    /// not any items are left over.
    /// </summary>
    private bool resolviendoConflictoInventario = false;


    IEnumerator MostrarBalon()
    {
        NGUITools.SetActive(SpinnerEquipando, true);
        NGUITools.SetActive(TexturaJugador, false);
            
        // Waits one frame at a time, so the ball is shown from the equipment the refresh requests
        // return.
        while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            yield return new WaitForEndOfFrame();
        }

        if (Jugador != null)
        {
			Character perso_jugador = Jugador.GetComponentInChildren<Character> ();
			if (perso_jugador != null)
			{
				Equipo equipo_jugador = DatosJugador.Jugador.equipo;
				perso_jugador.ShowItem(equipo_jugador.balon, "balon");	
			}        }

        NGUITools.SetActive(SpinnerEquipando, false);
        NGUITools.SetActive(TexturaJugador, true);
    }

    public override void BeginState()
    {
        base.BeginState();

        NGUITools.SetActive(SpinnerEquipando, false);
        NGUITools.SetActive(TexturaJugador, true);

        UtilidadesGUI.RecalcularDimensiones();

        ControlesJugador ctlJugador = (ControlesJugador)Jugador.GetComponent(typeof(ControlesJugador));
        ctlJugador.CambiarZoom(EPosicionesCamaraJugador.General, true);

		DatosJugador.ActualizarHabilidades ();
		DatosJugador.ActualizarEquipoYEquipamiento ();
		
		_characterJugador = Jugador.GetComponentInChildren<Character>();
        StartCoroutine(MostrarBalon());
        
        CamaraJugadorPopup.enabled = true;

        // When the key is present, the equipment tab is made the default just for the Reactivar
        // broadcast, and the key is deleted right after so later openings are unaffected.
        if (PlayerPrefs.HasKey("ultimo_item_manipulado"))
        {
            PlayerPrefs.SetString("NGUITabControl_Defaulttab", "tab_equipo");
        }
        this.PanelGUI.BroadcastMessage("Reactivar");
        PlayerPrefs.DeleteKey("NGUITabControl_Defaulttab");

        StartCoroutine(InicializarResumenHabilidades());
    }

    public override void EndState()
    {
        base.EndState();

		CamaraJugadorPopup.enabled = false;
        if (Jugador != null)
        {
			Character perso_jugador = Jugador.GetComponentInChildren<Character> ();
			if (perso_jugador) 
			{
				perso_jugador.HidePartType("balon");        		
            }

        }
    }

    public override void Update()
    {
        base.Update();

        // All four must hold in the same frame, so the inventory prompt waits until no request,
        // full-screen message or queued message is still pending.
        if (resolviendoConflictoInventario && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones && !pnFullScreen.IsMostrandoMensaje() && !ColaMensajes.TieneMensajesPendientes())
        {
            resolviendoConflictoInventario = false;
            if (DatosJugador.Jugador.ItemsNoCaben != null && DatosJugador.Jugador.ItemsNoCaben.Count > 0)
            {
                // The slot-purchase cost is shown in the prompt; the answer arrives in
                // OnRespuestaMensajeInventarioLleno.
                ColaMensajes.EncolarMensajeInventario(DatosJugador.Jugador.inventario.escudosAumento, OnRespuestaMensajeInventarioLleno);
            }
        }
    }

    IEnumerator InicializarResumenHabilidades()
    {
        while (DatosJugador.Jugador.equipo == null)
        {
            yield return new WaitForEndOfFrame();
        }

        resumenHabilidades.Actualizar();
    }

    public void OnCerrar()
    {
        StateManager.Instance.currentState = "GUIPrincipal";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }


    public void OnRespuestaMensajeInventarioLleno(bool respuesta)
    {
        if (respuesta)
        {
            DatosJugador.ComprarSlotsInventarioYGuardarMateriales();
        }
        else
        {
            // Declining sends the player to inventory management instead of buying space.
            StateManager.Instance.currentState = "GUIGestionInventario";
        }
    }

    public void OnPosibilidadConflictoInventario(bool sino)
    {
        resolviendoConflictoInventario = sino;
    }

}
