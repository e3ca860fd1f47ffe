/*
 * Lists purchasable packs. After BeginState refreshes shop data, Update draws one
 * SobreComprableTienda per pack once no requests are pending. Separately, it waits for a quiet
 * moment to offer extra inventory space when items did not fit. Buying asks for confirmation, then
 * starts the purchase and switches to GUIResultadosSobre, which shows the contents once the
 * purchase request is done.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUITiendaItems : GUIEstadoBase
{
    public UITweener AnimacionVentana;

    public UITable ListadoItems;
    public GameObject PrefabSobre;

    bool cargandoDatos = false;
    /// <summary>
    /// Set on entry and after buying slots. It is cleared once Update has checked ItemsNoCaben with
    /// no requests pending and no message shown or queued, so the prompt is not queued while
    /// another message is open or waiting.
    /// </summary>
    bool resolviendoConflictoInventario = false;


    Sobre comprando;

    public override void BeginState()
    {
        base.BeginState();
        DatosJugador.ActualizarDatosTiendaItems();
        cargandoDatos = true;
        resolviendoConflictoInventario = true;


        pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondotienda"]);

    }

    public void OnCerrar()
    {
        StateManager.Instance.currentState = "GUITienda";

        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    public override void Update()
    {
        base.Update();

        //Dibujado de la ventana cuando recibimos la isntruccion del server
        if (cargandoDatos && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            cargandoDatos = false;
            MostrarItemsTienda();
        }


        //Esperando el estado sin peticiones pendientes,
        // --- aun sin abrir ningun mensaje, y sin ninguno en cola.
        if (resolviendoConflictoInventario && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones && !pnFullScreen.IsMostrandoMensaje() && !ColaMensajes.TieneMensajesPendientes())
        {
            resolviendoConflictoInventario = false;

            if (DatosJugador.Jugador.ItemsNoCaben != null && DatosJugador.Jugador.ItemsNoCaben.Count > 0)
            {
                ColaMensajes.EncolarMensajeInventario(DatosJugador.Jugador.inventario.escudosAumento, OnRespuestaMensajeInventarioLleno);
            }
        }
    }

    public void MostrarItemsTienda()
    {
        // Children are copied out before they are destroyed, because the transform must not change
        // while it is being enumerated.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in ListadoItems.gameObject.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => GameObject.DestroyImmediate(child));
        
        ListadoItems.repositionNow = true;

        foreach (Sobre act in DatosJugador.Jugador.tienda.sobres)
        {
            GameObject goSobre = NGUITools.AddChild(ListadoItems.gameObject, PrefabSobre);
            goSobre.name = act.nombre;

            SobreComprableTienda wid = goSobre.GetComponent<SobreComprableTienda>();
            wid.Controlador = this;
            wid.ActualizarComponenteSlot(act);
        }

        ListadoItems.repositionNow = true;

    }

    public void ComprarSobre(Sobre aComprar)
    {
        // Kept for the confirmation callback, which receives only a yes/no answer.
        comprando = aComprar;

        // The configured confirmation text gets the pack name in its title and body through
        // string.Format placeholders.
        ErrorRedBase mensaje = Config.ConfigActual.config.GetMensaje("tienda_confirmacioncompra");
        mensaje.titulo = string.Format(mensaje.titulo, comprando.nombre);
        mensaje.mensaje = string.Format(mensaje.mensaje, comprando.nombre);
        mensaje.imagen = comprando.imagen;
        ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, ComprarSobreConfirmado);
    }

    public void ComprarSobreConfirmado(bool aceptar)
    {
        if (!aceptar)
            return;

        DatosJugador.ComprarSobre(comprando.id);
        // sobreActual must be set before the switch, since GUIResultadosSobre uses it for its
        // title once the purchase request finishes.
        GUIResultadosSobre estado = (GUIResultadosSobre)StateManager.Instance.GetStateObject("GUIResultadosSobre");
        estado.sobreActual = comprando;
        StateManager.Instance.currentState = "GUIResultadosSobre";
    }


    public void OnObtenerEscudos()
    {
        ColaMensajes.EncolarMensajeTiendaEscudos();
    }



    public void OnRespuestaMensajeInventarioLleno(bool respuesta)
    {
        if (respuesta == true)
        {
            //El usuario ha aceptado pagar el sobre
            DatosJugador.ComprarSlotsInventarioYGuardarMateriales();
            // Re-arms the check, so Update offers space again if items still do not fit after the
            // slot purchase.
            resolviendoConflictoInventario = true;
        }
        else
        {
            //Ha dicho que no quiere comprar.
            StateManager.Instance.currentState = "GUIGestionInventario";
        }
    }
}
