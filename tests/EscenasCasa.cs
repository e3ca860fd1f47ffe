using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Escenas de Home: la pantalla principal con sus estados, el avatar, la casa que se carga aditiva, y
/// las barras de recursos y de menu que tiene toda escena de juego
/// </summary>
public static partial class EscenasPrueba
{
  /// <summary>Capa de los objetos del mundo 3D (la casa y el jugador) y de la camara que los ve</summary>
  public const int CapaMundo = 8;

  public static void EscenaHome()
  {
    Base(("GUIPrincipal", typeof(GUIPrincipal)), ("GUIDailyBonus", typeof(GUIDailyBonus)), ("GUINews", typeof(GUINews)),
      ("GUIJugador", typeof(GUIJugador)), ("GUIMail", typeof(GUIMail)), ("GUIMisiones", typeof(GUIMisiones)),
      ("GUIInventario", typeof(GUIInventario)), ("GUIPhotos", typeof(GUIPhotos)), ("GUIFans", typeof(GUIFans)),
      ("GUIGestionInventario", typeof(GestionInventarioController)));
  }

  /// <summary>Niveles de las casas que Home carga aditivas, por orden de la casa del jugador</summary>
  public static readonly string[] Casas = { "Casa1", "Casa2", "Casa3" };

  public static void EscenaCasa1() { Loft(); }
  public static void EscenaCasa2() { Loft(); }
  public static void EscenaCasa3() { Loft(); }

  /// <summary>El loft de una casa: su ancla del inventario y sus limites de paneo</summary>
  static void Loft()
  {
    LoftControl loft = Escenas.Crear<LoftControl>("Loft");
    loft.gameObject.tag = "Loft";
    loft.gameObject.layer = CapaMundo;
    loft.Anclas.AnclaInventario = Escenas.Hijo("AnclaInventario", loft.gameObject).transform;
    loft.limitePanCamaraIzda = -4f;
    loft.limitePanCamaraDrcha = 4f;
  }

  /// <summary>
  /// Un avatar (Character) bajo el padre: el modelo es un prefab con una pieza por parte y las
  /// animaciones de reposo y de pose; cabezas, pelos y pieles segun los numeros del propio Character
  /// </summary>
  public static Character Avatar(GameObject padre, string prefijo)
  {
    GameObject modelo = Escenas.Hijo("jusuariocorrecto");
    Animation animacion = modelo.AddComponent<Animation>();
    foreach (string clip in new[] { "home", "pose" })
    {
      animacion.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
    }
    List<string> piezas = new List<string> { "camisa-1", "pantalon-1", "medias-1", "botas-1", "amuleto-1", "balon-1",
      "manos-1", "brazosenteros-1", "mangas-1", "muslos-1" };
    Character c = Escenas.Crear<Character>("Personaje", padre);
    UnityEngine.Object.DestroyImmediate(c.CharacterPrefab);
    Character.Cabeza[] cabezas = new Character.Cabeza[c.NumHeads];
    for (int i = 0; i < cabezas.Length; i++)
    {
      piezas.Add("cabeza-" + (i + 1));
      cabezas[i] = new Character.Cabeza { Pieza = "cabeza-" + (i + 1), TexturasPiel = Texturas(4), Pelos = new Character.Pelo[c.NumHairs], Vellos = new Character.Pelo[0] };
      for (int j = 0; j < c.NumHairs; j++)
      {
        cabezas[i].Pelos[j] = new Character.Pelo { Pieza = "pelo-" + (j + 1), Texturas = Texturas(c.NumColorHairs) };
      }
    }
    for (int j = 0; j < c.NumHairs; j++)
    {
      piezas.Add("pelo-" + (j + 1));
    }
    foreach (string pieza in piezas)
    {
      Escenas.Hijo(pieza, modelo).AddComponent<SkinnedMeshRenderer>();
    }
    c.CharacterPrefab = Motor.ComoPrefab(modelo);
    c.ConfigPrefix = prefijo;
    c.Cabezas = cabezas;
    c.SkinTextures = Texturas(4);
    c.DefaultShader = c.BlitShader = c.TransparentShader = new Material(Shader.Find("Diffuse"));
    return c;
  }

  static Texture2D[] Texturas(int n)
  {
    Texture2D[] t = new Texture2D[n];
    for (int i = 0; i < n; i++)
    {
      t[i] = new Texture2D(2, 2) { name = "textura-" + i };
    }
    return t;
  }

  /// <summary>
  /// El jugador de una pantalla: ControlesJugador con un ancla de camara por parte y el avatar dentro
  /// </summary>
  public static ControlesJugador Jugador(GameObject jugador, Camera camara, string prefijo)
  {
    jugador.layer = CapaMundo;
    camara.gameObject.layer = CapaMundo;
    ControlesJugador controles = Controles(jugador, camara);
    Avatar(jugador, prefijo);
    return controles;
  }

  /// <summary>
  /// ControlesJugador en el objeto, con su camara y un ancla de camara por parte (hijas de anclas, o
  /// del propio objeto)
  /// </summary>
  public static ControlesJugador Controles(GameObject go, Camera camara, GameObject anclas = null)
  {
    ControlesJugador controles = go.AddComponent<ControlesJugador>();
    controles.CamaraJugador = camara;
    controles.ListadoAnclas = new List<AnclaCamaraJugador>();
    foreach (EPosicionesCamaraJugador parte in Enum.GetValues(typeof(EPosicionesCamaraJugador)))
    {
      controles.ListadoAnclas.Add(new AnclaCamaraJugador { ParteAnclada = parte, Ancla = Escenas.Hijo("Ancla" + parte, anclas ?? go).transform });
    }
    return controles;
  }

  /// <summary>
  /// Rellena los campos UITweener vacios (NGUI los tiene abstractos) con un TweenScale parado en un
  /// hijo propio
  /// </summary>
  public static void Tweens(object obj, GameObject go)
  {
    foreach (FieldInfo campo in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
    {
      if (campo.FieldType == typeof(UITweener) && (UITweener)campo.GetValue(obj) == null)
      {
        TweenScale tw = Escenas.Crear<TweenScale>(campo.Name, go);
        tw.enabled = false;
        campo.SetValue(obj, tw);
      }
    }
  }

  static GameObject PrefabCasa<T>(string nombre) where T : Component
  {
    return Motor.ComoPrefab(Escenas.Crear<T>(nombre).gameObject);
  }

  /// <summary>Bloque de recompensas: su tabla y tres casillas de objeto</summary>
  public static UIBloqueRecompensas Recompensas(UIBloqueRecompensas bloque)
  {
    if (bloque.GetComponent<UITable>() != null)
    {
      return bloque;
    }
    bloque.gameObject.AddComponent<UITable>();
    bloque.wgItems = new WidgetsElementosBasico[3];
    for (int i = 0; i < bloque.wgItems.Length; i++)
    {
      bloque.wgItems[i] = new WidgetsElementosBasico();
      Escenas.Rellenar(bloque.wgItems[i], Escenas.Hijo("Item" + i, bloque.gameObject));
    }
    return bloque;
  }

  /// <summary>Barra de recursos con un boton por recurso</summary>
  public static BarraRecursosBehavior BarraRecursos()
  {
    BarraRecursosBehavior barra = Escenas.Crear<BarraRecursosBehavior>("BarraRecursos");
    foreach (EOpcionesBarraRecursos opcion in Enum.GetValues(typeof(EOpcionesBarraRecursos)))
    {
      Escenas.Crear<BottonBarraRecursosBehavior>("Boton" + opcion, barra.gameObject).opcion = opcion;
    }
    return barra;
  }

  /// <summary>Barra de menu: cada boton de seccion con su texto, su fondo y su opcion, y resaltada la de la escena</summary>
  public static BarraMenuBehavior BarraMenu()
  {
    BarraMenuBehavior barra = Escenas.Crear<BarraMenuBehavior>("BarraMenu");
    // La seccion resaltada es la de la escena que se construye
    Enum.TryParse(Application.loadedLevelName, out barra.opcionActual);
    foreach (EOpcionesBarraMenu opcion in Enum.GetValues(typeof(EOpcionesBarraMenu)))
    {
      GameObject boton = (GameObject)typeof(BarraMenuBehavior).GetField("btn" + opcion).GetValue(barra);
      boton.AddComponent<BottonBarraMenuBehavior>().opcion = opcion;
      Escenas.Crear<UILabel>("Texto", boton);
      Escenas.Crear<UISlicedSprite>("Fondo", boton);
    }
    return barra;
  }

  [System.Runtime.CompilerServices.ModuleInitializer]
  internal static void RegistrarCasa()
  {
    Detalles[typeof(GUIPrincipal)] = e => Principal((GUIPrincipal)e);
    Detalles[typeof(GUIDailyBonus)] = e => DailyBonus((GUIDailyBonus)e);
    Detalles[typeof(GUINews)] = e => News((GUINews)e);
    Detalles[typeof(GUIMail)] = e => Mail((GUIMail)e);
    Detalles[typeof(GUIMisiones)] = e => Misiones((GUIMisiones)e);
    Detalles[typeof(GUIPhotos)] = e => Photos((GUIPhotos)e);
    Detalles[typeof(GUIFans)] = e => Fans((GUIFans)e);
  }

  static void Principal(GUIPrincipal p)
  {
    Jugador(p.Jugador, p.CamaraJugador, "jugador");
    p.procesoCarga.CasasDisponibles = Casas;
    // El boton del inventario sigue al ancla de la casa; hasta que carga, a una del propio jugador
    p.btnInventario.target = p.Jugador.transform;
    Escenas.Crear<UILabel>("Cuenta", p.btnMisionesNuevas);
    Escenas.Crear<TweenRotation>("Efecto", p.btnMisionesNuevas);
    // La zona de arrastre que mueve la vista de la casa
    Escenas.Crear<ScrollCasa>("Arrastre", p.PanelGUI).Controlador = p;
  }

  static void DailyBonus(GUIDailyBonus d)
  {
    d.widgetsPremios = new GUIDailyBonus.WidgetsPremiosDailyBonus[5];
    for (int i = 0; i < d.widgetsPremios.Length; i++)
    {
      GameObject dia = Escenas.Hijo("Dia" + i, d.Panel);
      d.widgetsPremios[i] = new GUIDailyBonus.WidgetsPremiosDailyBonus();
      Escenas.Rellenar(d.widgetsPremios[i], dia);
      Tweens(d.widgetsPremios[i], dia);
    }
    Tweens(d.widgetsPremioHoy, d.RecompensaHoy);
  }

  static void News(GUINews n)
  {
    Tweens(n, n.gameObject);
    // Vuelve al estado por defecto de su escena (GUIPrincipal en Home, GUIOpciones en Opciones)
    n.EstadoRetorno = n.transform.parent.GetComponentsInChildren<GUIEstadoBase>(true)[0].name;
    n.noticias.btnBanner.NoticiaAsociada = null;
    for (int i = 0; i < 4; i++)
    {
      NoticiaNews noticia = new NoticiaNews();
      Escenas.Rellenar(noticia, Escenas.Hijo("Noticia" + i, n.PanelGUI));
      noticia.btnNoticia.NoticiaAsociada = null;
      n.noticias.listado.Add(noticia);
    }
  }

  static void Mail(GUIMail m)
  {
    Tweens(m, m.gameObject);
    Tweens(m.cartaEmergente, m.gameObject);
    m.PrefabMail = PrefabCasa<MensajeMailController>("Mail");
  }

  static void Misiones(GUIMisiones m)
  {
    Tweens(m, m.gameObject);
    m.PrefabMision = PrefabCasa<MisionListada>("Mision");
    Recompensas(m.PrefabMision.GetComponent<MisionListada>().widgets.widgetsRecompensas);
  }

  static void Photos(GUIPhotos f)
  {
    Tweens(f, f.gameObject);
    // Fotos usa la camara del jugador de la pantalla principal
    GUIPrincipal principal = f.transform.parent.GetComponentInChildren<GUIPrincipal>(true);
    if (principal != null)
    {
      UnityEngine.Object.DestroyImmediate(f.CamaraJugador.gameObject);
      f.CamaraJugador = principal.CamaraJugador;
    }
  }

  static void Fans(GUIFans f)
  {
    Tweens(f, f.gameObject);
    f.EstadoRetorno = f.transform.parent.GetComponentsInChildren<GUIEstadoBase>(true)[0].name;
    f.MisFans.Controlador = f.MasFans.Controlador = f;
    f.Premios.Controlador = f;
    f.MisFans.PrefabFans = PrefabCasa<FanController>("Fan");
    f.Premios.PrefabPremios = PrefabCasa<PremioController>("Premio");
  }
}
