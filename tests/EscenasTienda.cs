using UnityEngine;

/// <summary>
/// Escenas de la tienda (Tienda) y de las propiedades (Propiedades, con las escenas de cada casa,
/// patio, jardin y vehiculo que se cargan aditivas)
/// </summary>
public static partial class EscenasPrueba
{
  /// <summary>
  /// Escenas aditivas de las propiedades, por tipo; la posicion es el numero de orden de la propiedad
  /// actual de ese tipo (0: ninguna, sin escena)
  /// </summary>
  public static readonly string[][] Propiedades =
  {
    new[] { "", "PropiedadCasa1", "PropiedadCasa2", "PropiedadCasa3" },
    new[] { "", "PropiedadJardin1", "PropiedadJardin2" },
    new[] { "", "PropiedadPatio1", "PropiedadPatio2" },
    new[] { "", "PropiedadVehiculo1", "PropiedadVehiculo2", "PropiedadVehiculo3" }
  };

  public static void EscenaTienda()
  {
    StateManager sm = Base(("GUITienda", typeof(GUITienda)), ("GUITiendaItems", typeof(GUITiendaItems)),
      ("GUITiendaObjetos", typeof(GUITiendaObjetos)), ("GUIResultadosSobre", typeof(GUIResultadosSobre)),
      ("GUIGestionInventario", typeof(GestionInventarioController)));

    // El jugador que se prueba la ropa, con sus controles de camara en el mismo objeto, que usan la
    // portada y la tienda de objetos
    GUITiendaObjetos objetos = sm.GetComponentInChildren<GUITiendaObjetos>(true);
    Object.DestroyImmediate(objetos.PersonajeVestible.gameObject);
    objetos.PersonajeVestible = Avatar(Escenas.Hijo("Jugador"), "jugador");
    ControlesJugador controles = Controles(objetos.PersonajeVestible.gameObject, Escenas.Crear<Camera>("CamaraJugador"));
    GUITienda portada = sm.GetComponentInChildren<GUITienda>(true);
    Object.DestroyImmediate(portada.ControlesJugador.gameObject);
    portada.ControlesJugador = controles;
    objetos.AnimacionVentana = VentanaTienda(objetos);
    objetos.PrefabItems = PrefabTienda<ObjetoComprableTienda>("ObjetoComprableTienda");

    GUITiendaItems sobres = sm.GetComponentInChildren<GUITiendaItems>(true);
    sobres.AnimacionVentana = VentanaTienda(sobres);
    sobres.PrefabSobre = PrefabTienda<SobreComprableTienda>("SobreComprableTienda");

    // Cada material del sobre se revela con su animacion, que al acabar avisa a su ItemSobreAnimado
    GUIResultadosSobre resultados = sm.GetComponentInChildren<GUIResultadosSobre>(true);
    ItemSobreAnimado item = Escenas.Crear<ItemSobreAnimado>("ItemSobreAnimado");
    TweenScale tw = item.gameObject.AddComponent<TweenScale>();
    tw.enabled = false;
    tw.duration = 0.5f;
    tw.eventReceiver = item.gameObject;
    tw.callWhenFinished = "OnNextAnimado";
    item.widgets.twInicioAnimacion = tw;
    resultados.PrefabItemSalidoSobre = Motor.ComoPrefab(item.gameObject);
  }

  public static void EscenaPropiedades()
  {
    StateManager sm = Base(("GUIPropiedades", typeof(GUIPropiedades)), ("GUICompraPropiedades", typeof(GUICompraPropiedades)));
    CargarPropiedades carga = sm.GetComponentInChildren<GUIPropiedades>(true).ModuloCarga;
    carga.CasasDisponibles = Propiedades[0];
    carga.JardinesDisponibles = Propiedades[1];
    carga.PatiosDisponibles = Propiedades[2];
    carga.VehiculosDisponibles = Propiedades[3];

    // Una pagina por propiedad: el paginador avisa a la ventana de compra de la que se ve
    GUICompraPropiedades compra = sm.GetComponentInChildren<GUICompraPropiedades>(true);
    compra.AnimacionVentana = VentanaTienda(compra);
    compra.pcElementos.Grid = compra.grListaElementos;
    compra.pcElementos.InvokeTarget = compra.gameObject;
    compra.pcElementos.InvokeMessage = "OnCambiarElemento";
    PropiedadGUI celda = Escenas.Crear<PropiedadGUI>("PropiedadGUI");
    celda.gameObject.AddComponent<UIPanelPageElement>();
    compra.PrefabElementos = Motor.ComoPrefab(celda.gameObject);
  }

  /// <summary>
  /// La escena de una propiedad: su raiz lleva la etiqueta de su tipo, con la que
  /// CargarPropiedades.Recargar la quita antes de cargar la nueva
  /// </summary>
  static void EscenaPropiedad(int tipo, int orden)
  {
    string[] etiquetas = { "propiedades_casa", "propiedades_jardin", "propiedades_patio", "propiedades_coche" };
    Escenas.Hijo(Propiedades[tipo][orden]).tag = etiquetas[tipo];
  }

  public static void EscenaPropiedadCasa1() { EscenaPropiedad(0, 1); }
  public static void EscenaPropiedadCasa2() { EscenaPropiedad(0, 2); }
  public static void EscenaPropiedadCasa3() { EscenaPropiedad(0, 3); }
  public static void EscenaPropiedadJardin1() { EscenaPropiedad(1, 1); }
  public static void EscenaPropiedadJardin2() { EscenaPropiedad(1, 2); }
  public static void EscenaPropiedadPatio1() { EscenaPropiedad(2, 1); }
  public static void EscenaPropiedadPatio2() { EscenaPropiedad(2, 2); }
  public static void EscenaPropiedadVehiculo1() { EscenaPropiedad(3, 1); }
  public static void EscenaPropiedadVehiculo2() { EscenaPropiedad(3, 2); }
  public static void EscenaPropiedadVehiculo3() { EscenaPropiedad(3, 3); }

  /// <summary>
  /// La animacion de la ventana de un estado, que su OnCerrar invierte
  /// </summary>
  static UITweener VentanaTienda(GUIEstadoBase estado)
  {
    TweenScale tw = estado.PanelGUI.AddComponent<TweenScale>();
    tw.enabled = false;
    return tw;
  }

  static GameObject PrefabTienda<T>(string nombre) where T : Component
  {
    return Motor.ComoPrefab(Escenas.Crear<T>(nombre).gameObject);
  }
}
