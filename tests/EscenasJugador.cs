using System.Linq;
using UnityEngine;

/// <summary>
/// Escenas del jugador: lo que Home enlaza a sus pantallas de equipo y habilidades, inventario y
/// objetos que no cupieron, y la escena Crafting entera
/// </summary>
public static partial class EscenasPrueba
{
  public static void EscenaCrafting()
  {
    Base(("GUICraft", typeof(GUICraft)), ("GUIMateriales", typeof(GUIMateriales)), ("GUIObjetos", typeof(GUIObjetos)),
      ("GUIGestionInventario", typeof(GestionInventarioController)));
  }

  [System.Runtime.CompilerServices.ModuleInitializer]
  internal static void RegistrarJugador()
  {
    Detalles[typeof(GUIJugador)] = e => PiezasJugador.Jugador((GUIJugador)e);
    Detalles[typeof(GUIInventario)] = e => PiezasJugador.Inventario((GUIInventario)e);
    Detalles[typeof(GestionInventarioController)] = e => PiezasJugador.Gestion((GestionInventarioController)e);
    Detalles[typeof(GUIMateriales)] = e => PiezasJugador.Materiales((GUIMateriales)e);
    Detalles[typeof(GUIObjetos)] = e => PiezasJugador.Objetos((GUIObjetos)e);
  }
}

/// <summary>
/// Piezas de las pantallas del jugador: pestañas, paneles, celdas (prefabs) y animaciones de ventana
/// </summary>
static class PiezasJugador
{
  /// <summary>Estados desde los que se llega a los objetos que no cupieron, uno por escena</summary>
  static readonly string[] Retornos = { "GUIJugador", "GUIMateriales", "GUITiendaItems", "GUICiudad", "GUISeleccionarTorneo" };

  /// <summary>
  /// La ficha del jugador: su avatar y tres pestañas (equipar, reparar y habilidades), cada una con su
  /// panel; la de equipar es la que se abre
  /// </summary>
  public static void Jugador(GUIJugador g)
  {
    EscenasPrueba.Tweens(g, g.PanelGUI);
    EscenasPrueba.Jugador(g.Jugador, g.CamaraJugadorPopup, "jugadorficha");
    GameObject pestanas = Escenas.Hijo("Pestañas", g.PanelGUI);
    EquiparReparar(Pestana(pestanas, "tab_equipo", true), g, true);
    EquiparReparar(Pestana(pestanas, "tab_reparar", false), g, false);
    GameObject habilidades = Pestana(pestanas, "tab_habilidades", false);
    Escenas.Crear<PanelHabilidadesController>("PanelHabilidades", habilidades);
  }

  /// <summary>Pestaña (casilla de radio) que muestra su panel; devuelve el panel</summary>
  public static GameObject Pestana(GameObject raiz, string nombre, bool marcada)
  {
    UIPanel panel = Escenas.Crear<UIPanel>("Panel " + nombre, raiz.transform.parent.gameObject);
    GameObject go = Escenas.Hijo(nombre, raiz);
    UICheckbox casilla = go.AddComponent<UICheckbox>();
    casilla.radioButtonRoot = raiz.transform;
    casilla.isChecked = marcada;
    NGUITabControl tab = go.AddComponent<NGUITabControl>();
    tab.nombre = nombre;
    tab.Panel = panel;
    return panel.gameObject;
  }

  static void EquiparReparar(GameObject padre, GUIJugador g, bool equipar)
  {
    GameObject go = Escenas.Hijo(equipar ? "PanelEquipar" : "PanelReparar", padre);
    PanelEquiparRepararController p = go.AddComponent<PanelEquiparRepararController>();
    p.isMenuEquipar = equipar;
    p.Padre = g;
    p.Jugador = g.Jugador;
    GameObject celda = Escenas.Hijo("Objeto");
    ItemEquipableReparableController item = celda.AddComponent<ItemEquipableReparableController>();
    item.widgets = new WidgetsObjeto();
    Escenas.Rellenar(item.widgets, celda);
    item.widgets.btnEquipar.AddComponent<UIImageButton>();
    p.PrefabItems = Motor.ComoPrefab(celda);
    Escenas.Rellenar(p, go);
    p.lbTituloGeneral.text = "equipo";
    p.lbTituloGeneral.gameObject.AddComponent<UII18N>();
    // La lista de objetos va dentro de un panel que se arrastra
    GameObject scroll = Escenas.Hijo("Scroll", go);
    scroll.AddComponent<UIPanel>();
    scroll.AddComponent<UIDraggablePanel>();
    p.ListadoItems.transform.parent = scroll.transform;
  }

  public static void Inventario(GUIInventario i)
  {
    EscenasPrueba.Tweens(i, i.PanelGUI);
    i.PrefabItem = Celda("Material");
    i.PrefabSloVacio = Celda("Hueco");
  }

  public static void Gestion(GestionInventarioController g)
  {
    g.PrefabItem = Celda("Material");
    g.PrefabSloVacio = Celda("Hueco");
    g.PrefabItemSobrante = Celda("Sobrante");
    g.estadoRetorno = Retornos.FirstOrDefault(r => g.transform.parent.Find(r) != null) ?? "";
  }

  public static void Materiales(GUIMateriales m)
  {
    EscenasPrueba.Tweens(m, m.PanelGUI);
    Etiqueta(m.lbTituloSeccion);
    m.PrefabReceta = Receta();
  }

  public static void Objetos(GUIObjetos o)
  {
    EscenasPrueba.Tweens(o, o.PanelGUI);
    Etiqueta(o.lbTituloSeccion);
    o.PrefabReceta = Receta();
  }

  /// <summary>El texto traducido es una etiqueta (el UIWidget que pide UII18N pasa a ser un UILabel)</summary>
  static void Etiqueta(UII18N texto)
  {
    Object.DestroyImmediate(texto.GetComponent<UIWidget>());
    texto.gameObject.AddComponent<UILabel>();
  }

  static GameObject Celda(string nombre)
  {
    return Motor.ComoPrefab(Escenas.Crear<ItemInventarioController>(nombre).gameObject);
  }

  static GameObject Receta()
  {
    return Motor.ComoPrefab(Escenas.Crear<RecetaCrafteableController>("Receta").gameObject);
  }
}
