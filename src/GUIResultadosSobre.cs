/*
 * Reveals the contents of a just-bought pack. Once player data has no pending requests, it builds
 * one animated item per material in the last pack's contents, centres the row and plays the items
 * one after another. GUITiendaItems sets sobreActual before switching here. OnNextAnimado moves on
 * one item per call and shows the continue button after the last, and EndState clears the stored
 * pack contents.
 */
using UnityEngine;
using System.Collections.Generic;


public class GUIResultadosSobre : GUIEstadoBase
{
    public GameObject PrefabItemSalidoSobre;
    public UILabel lbTitulo;
    public UIGrid ContenedorItems;
    public GameObject btnSiguiente;

    public Sobre sobreActual;

    /// <summary>
    /// True from BeginState until Update has handled the finished purchase once, so the items are
    /// built only once per visit.
    /// </summary>
    bool cargandoDatos;


    int animadoActual;
    int totalItems;
    List<ItemSobreAnimado> items;

    public override void BeginState()
    {
        base.BeginState();

        cargandoDatos = true;

        pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondotrabajorealizado"]);
    }

    public override void EndState()
    {
        base.EndState();
        // With the contents cleared, a later visit with no new purchase finds null and returns to
        // the shop list.
        DatosJugador.Jugador.tienda.contenidoUltimoSobre = null;
    }

    public override void Update()
    {
        base.Update();


        //Dibujado de la ventana cuando recibimos la isntruccion del server
        if (cargandoDatos && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            cargandoDatos = false;
            if (DatosJugador.Jugador.tienda.contenidoUltimoSobre != null)
            {
                MostrarItems();
            }
            else
            {
                // Null contents after the requests finish send the player straight back to the
                // shop list.
                StateManager.Instance.currentState = "GUITiendaItems";
            }

        }

      
    }


    public void MostrarItems()
    {
        List<GameObject> children = new List<GameObject>();
        // Children are copied to a list first, because destroying them while enumerating the
        // transform would change the collection being iterated.
        foreach (Transform child in ContenedorItems.gameObject.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => GameObject.DestroyImmediate(child));
        
                
        animadoActual = 0;
        totalItems = DatosJugador.Jugador.tienda.contenidoUltimoSobre.items.Count;

        items = new List<ItemSobreAnimado>();

        foreach (MaterialInventario mat in DatosJugador.Jugador.tienda.contenidoUltimoSobre.items)
        {
            GameObject goItem = NGUITools.AddChild(ContenedorItems.gameObject, PrefabItemSalidoSobre);
            goItem.name = mat.nombre;

            ItemSobreAnimado wid = goItem.GetComponent<ItemSobreAnimado>();
            wid.Controlador = this;
            wid.Asignar(mat);

            items.Add(wid);
        }

        ContenedorItems.repositionNow = true;

        // Shifts the grid left by half the row width to centre it: with cellWidth 200 and 3 items,
        // xStart = -100 * 2 = -200.
        float xStart = -ContenedorItems.cellWidth / 2 * (totalItems - 1);
        ContenedorItems.transform.localPosition = new Vector3(
            xStart,
            ContenedorItems.transform.localPosition.y,
            ContenedorItems.transform.localPosition.z
            );

        items[animadoActual].Animar();

        NGUITools.SetActive(btnSiguiente, false);

        lbTitulo.text = sobreActual.nombre.ToUpper();
    }

    public void OnContinuar()
    {
        StateManager.Instance.currentState = "GUITiendaItems";
    }

    public void OnNextAnimado()
    {
        animadoActual++;
        if (totalItems > animadoActual)
        {
            items[animadoActual].Animar();
        }
        else
        {
            NGUITools.SetActive(btnSiguiente, true);
        }
    }
}
