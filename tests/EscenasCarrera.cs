using UnityEngine;

/// <summary>
/// Escena de la carrera (Carrera): el mapamundi con un nodo por pais y por ciudad, la ciudad con sus
/// trabajos y las pantallas de resultado de un trabajo
/// </summary>
public static partial class EscenasPrueba
{
  /// <summary>Claves de las mallas de los paises del mapamundi (DatosPaisCarrera.clave)</summary>
  public static readonly string[] PaisesMapa = { "esp", "gbr" };

  public static void EscenaCarrera()
  {
    Base(("GUICarrera", typeof(GUICarrera)), ("GUICiudad", typeof(GUICiudad)),
      ("GUIResultadosTrabajo", typeof(GUIResultadosTrabajo)),
      ("GUIGestionInventario", typeof(GestionInventarioController)));
  }

  [System.Runtime.CompilerServices.ModuleInitializer]
  internal static void RegistrarCarrera()
  {
    Detalles[typeof(GUICarrera)] = e => Mapamundi((GUICarrera)e);
    Detalles[typeof(GUICiudad)] = e => Ciudad((GUICiudad)e);
    Detalles[typeof(GUIResultadosTrabajo)] = e => ResultadosTrabajo((GUIResultadosTrabajo)e);
  }

  /// <summary>
  /// El mapamundi: una malla por pais bajo MapaMundi (con las ciudades dentro, que se mueven con el),
  /// las anclas de la camara, los materiales de los paises, el arrastre del mapa y el prefab de nodo
  /// con los de sus tramos de camino
  /// </summary>
  static void Mapamundi(GUICarrera c)
  {
    foreach (string clave in PaisesMapa)
    {
      Escenas.Hijo(clave, c.MapaMundi).AddComponent<MeshRenderer>();
    }
    c.CiudadesParent.transform.parent = c.MapaMundi.transform;
    c.AnclaCamaraCerca = Escenas.Hijo("AnclaCerca", c.gameObject).transform;
    c.AnclaCamaraCerca.position = new Vector3(0, 20, -10);
    c.AnclaCamaraLejos = Escenas.Hijo("AnclaLejos", c.gameObject).transform;
    c.AnclaCamaraLejos.position = new Vector3(0, 60, -30);
    c.MaterialActivo = new Material(Shader.Find("Diffuse")) { name = "activo" };
    c.MaterialCompleto = new Material(Shader.Find("Diffuse")) { name = "completo" };
    c.MaterialIncompleto = new Material(Shader.Find("Diffuse")) { name = "incompleto" };
    c.MaterialBloqueado = new Material(Shader.Find("Diffuse")) { name = "bloqueado" };
    c.Limites = new Vector2(60, 60);
    c.LimitesZoom = new Vector2(20, 20);

    // El arrastre va fuera de PanelGUI, que solo guarda nodos
    MapaScroll scroll = Escenas.Hijo("Arrastre", c.ElementosCarrera).AddComponent<MapaScroll>();
    scroll.Controller = c;
    scroll.CamaraMapa = c.CamaraMapamundi;
    Escenas.Rellenar(scroll, scroll.gameObject);

    GameObject nodo = Escenas.Hijo("NodoMapa");
    nodo.AddComponent<UnitHUD>();
    NodoMapa n = nodo.AddComponent<NodoMapa>();
    n.segmentoCiudadCaminoCarreraPrefab = Segmento("SegmentoCiudad");
    n.segmentoPaisCaminoCarreraPrefab = Segmento("SegmentoPais");
    Escenas.Rellenar(n, nodo);
    c.PrefabCiudad = Motor.ComoPrefab(nodo);
  }

  /// <summary>Tramo de camino: sigue a su origen en pantalla y estira su textura hasta el siguiente</summary>
  static GameObject Segmento(string nombre)
  {
    GameObject s = Escenas.Hijo(nombre);
    s.AddComponent<UnitHUD>();
    Escenas.Crear<UITexture>("Textura", s);
    SegmentoCamino tramo = s.AddComponent<SegmentoCamino>();
    tramo.divisorTileado = 10f;
    tramo.alturaTile = 1f;
    return Motor.ComoPrefab(s);
  }

  /// <summary>La ventana de la ciudad: su animacion, la lista arrastrable y la tarjeta de trabajo</summary>
  static void Ciudad(GUICiudad c)
  {
    c.VentanaAnimada = Escenas.Crear<TweenScale>("Ventana", c.PanelGUI);
    c.VentanaAnimada.enabled = false;
    Escenas.Crear<UIDraggablePanel>("Lista", c.PanelGUI);
    c.grListaTrabajos.transform.parent = c.PanelGUI.transform;
    UITrabajoCiudad tarjeta = Escenas.Crear<UITrabajoCiudad>("Trabajo");
    c.PrefabTrabajo = Motor.ComoPrefab(tarjeta.gameObject);
  }

  /// <summary>
  /// Las pantallas de resultado: el sello, las recompensas (cuyas animaciones avisan al acabar, como
  /// en el prefab) y el panel de mejora de puntos, que al aceptar continua
  /// </summary>
  static void ResultadosTrabajo(GUIResultadosTrabajo r)
  {
    foreach (GameObject ventana in new[] { r.widgets.vtNormal, r.widgets.vtMejora, r.widgets.plDesbloqueos, r.widgets.plSubidaNivel })
    {
      ventana.transform.parent = r.PanelGUI.transform;
    }
    r.widgets.btnSiguiente.transform.parent = r.widgets.vtNormal.transform;
    r.AnimSello = Escenas.Crear<TweenScale>("Sello", r.widgets.plDesbloqueos);
    r.AnimSello.enabled = false;
    RecompensasControl recompensas = Escenas.Crear<RecompensasControl>("Recompensas");
    WidgetsRecompensasCarrera w = recompensas.widgetsResultados;
    w.InicioAnimacionComponentes = AvisoAlAcabar("AnimComponentes", recompensas.gameObject, "AcabarTweenComponentes");
    w.InicioAnimacionItem = AvisoAlAcabar("AnimItem", recompensas.gameObject, "ActivarbotonSiguiente");
    w.spIconoItem.receptorEventos = recompensas.gameObject;
    w.spIconoItem.llamarAlTerminar = "TerminarCargaImagen";
    r.RecompensasPrefab = Motor.ComoPrefab(recompensas.gameObject);
    PanelMejoraPuntos mejora = Escenas.Crear<PanelMejoraPuntos>("PanelMejoraPuntos", r.widgets.vtMejora);
    mejora.Controlador = r.gameObject;
  }

  static UITweener AvisoAlAcabar(string nombre, GameObject receptor, string mensaje)
  {
    TweenScale tw = Escenas.Crear<TweenScale>(nombre, receptor);
    tw.enabled = false;
    tw.duration = 0.3f;
    tw.eventReceiver = receptor;
    tw.callWhenFinished = mensaje;
    return tw;
  }
}
