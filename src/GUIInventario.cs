/*
 * Shows the player's materials as a grid with one cell per material, empty cells up to the total
 * capacity, and the cost of buying more slots. BeginState draws the grid from the current data,
 * calls DatosJugador.ActualizarInventario and sets cargaProcesandose. Update then redraws once
 * DatosJugador no longer reports ResolviendoPeticiones, and clears the flag. Buying slots and a
 * confirmed deletion set the same flag, so the grid follows each request. Cells call back through
 * Controlador, and the material being deleted waits in materialActual between OnBorrar and
 * OnBorrarConfirmado.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;


public class GUIInventario : GUIInventarioInterface
{
	public UITweener AnimacionVentana;
    public UILabel lbCosteCompraSlots;

    public UITable grListaItems;
    public UITable grTablaGeneral;

    public GameObject PrefabItem;
    public GameObject PrefabSloVacio;

    public UIRemoteTexture spEscudo;
    public GameObject btnIrACrafting;

    /// <summary>
    /// True while a redraw is owed once the pending player-data requests finish; cleared by Update
    /// after that redraw.
    /// </summary>
    bool cargaProcesandose;
    /// <summary>
    /// Material awaiting delete confirmation; a second OnBorrar before the answer replaces it.
    /// </summary>
    MaterialInventario materialActual;



    public override void BeginState()
    {
        base.BeginState();

        ActualizarInterfaz();
        
        cargaProcesandose = true; 
        DatosJugador.ActualizarInventario();

        spEscudo.LoadTexture(Config.CDN, Config.Imagenes.iconoescudo);
    }

    public override void Update()
    {
        base.Update();

        // Polled every frame, so the grid is rebuilt on the first frame the requests are done, and
        // only once per time the flag is set.
        if (cargaProcesandose && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            ActualizarInterfaz();
            cargaProcesandose = false;
        }
    }

    public void ActualizarInterfaz()
    {
        // Children are gathered into a list before any is destroyed, so the transform is not
        // changed while it is being enumerated.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in grListaItems.gameObject.transform)
        {
            children.Add(child.gameObject);
        }
        // DestroyImmediate removes the old cells at once, so they are gone before the new cells
        // are added and repositioned.
        children.ForEach(child => GameObject.DestroyImmediate(child));

        grListaItems.repositionNow = true;
        grTablaGeneral.repositionNow = true;

        if (DatosJugador.Jugador.inventario != null)
        {
            Inventario inventario = DatosJugador.Jugador.inventario;

            foreach (MaterialInventario item in inventario.items)
            {
                GameObject child = NGUITools.AddChild(grListaItems.gameObject, PrefabItem);
                child.name = item.nombre;

                ItemInventarioController itemController = child.GetComponent<ItemInventarioController>();
                itemController.CargarDatos(item);
                itemController.Controlador = this;
            }
            // Empty cells fill the rest of the capacity: with total 20 and 14 items, 6 empty slots
            // are added; a negative difference adds none.
            int tamañoLibre = inventario.total - inventario.items.Count;
            for (int i = 0; i < tamañoLibre; i++)
            {
                GameObject child = NGUITools.AddChild(grListaItems.gameObject, PrefabSloVacio);
                child.name = "slot vacio";

                ItemInventarioController itemController = child.GetComponent<ItemInventarioController>();
                itemController.SetVacio();
                itemController.Controlador = this;
            }


            grListaItems.Reposition();
            grListaItems.repositionNow = true;
            grTablaGeneral.repositionNow = true;

            lbCosteCompraSlots.text = inventario.escudosAumento.ToString();
        }

        // Runs on every redraw; it waits in one-second steps while the player's level is still 0,
        // then shows the crafting button only if that scene is allowed.
        StartCoroutine(OcultarCrafting());
    }

    IEnumerator OcultarCrafting()
    {
        while (DatosJugador.Jugador.recursos.nivel == 0)
            yield return new WaitForSeconds(1f);

        NGUITools.SetActive(btnIrACrafting, BloqueoSubsecciones.CheckPermitido("SCENE_Crafting"));
    }

    public void OnCerrar()
    {
        StateManager.Instance.currentState = "GUIPrincipal";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    public void OnIrACrafting()
    {
        StateManager.Instance.LoadLevel("Crafting");
    }

    public void OnComprarSlots()
    {
        DatosJugador.ComprarSlotsInventario();
        cargaProcesandose = true;
    }

    public override void OnBorrar(MaterialInventario item)
    {
        materialActual = item;
        ErrorRedBase msg = Config.ConfigActual.config.GetMensaje("inventario_confirmacionborrado");
        // The configured text takes the item name as {0} and the quantity as {1}, in both title
        // and body.
        msg.titulo = string.Format(msg.titulo, item.nombre, item.cantidad);
        msg.mensaje = string.Format(msg.mensaje, item.nombre, item.cantidad);

        ColaMensajes.EncolarMensajeBasicoServerConfirmacion(msg, OnBorrarConfirmado);
    }
    public void OnBorrarConfirmado(bool aceptado)
    {
        if (aceptado)
        {
            DatosJugador.BorrarItemInventario(materialActual);
            cargaProcesandose = true;
        }
    }
    public override void OnIncorporar(MaterialInventario item)
    {
    }


}
