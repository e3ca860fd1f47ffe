// Escenas de los retos: Retos (elegir rival y torneos), JugarReto (alineacion y partido), FinalReto
// (resultados) y Estadio (aditiva, solo 3D). Sirven tambien para el jefe de la carrera.
using System;
using System.Linq;
using UnityEngine;

public static partial class EscenasPrueba
{
  /// <summary>Menu de retos, rival, lista de rivales, torneos y sus premios</summary>
  public static void EscenaRetos()
  {
    // Base returns the StateManager that every later lookup goes through, so the names passed to
    // EnPanel below must match these strings exactly.
    StateManager sm = Base(("GUIRetos", typeof(GUIRetos)), ("GUISeleccionarRival", typeof(GUISeleccionarRival)),
      ("GUIMenuRival", typeof(GUIMenuRival)), ("GUISeleccionarTorneo", typeof(GUISeleccionarTorneo)),
      ("GUIPremiosTorneo", typeof(GUIPremiosTorneo)), ("GUIGestionInventario", typeof(GestionInventarioController)));

    // Only the child reparenting is needed for GUIRetos, so the returned state is not kept.
    PiezasRetos.EnPanel<GUIRetos>(sm, "GUIRetos");
    GUISeleccionarRival sr = PiezasRetos.EnPanel<GUISeleccionarRival>(sm, "GUISeleccionarRival");
    // Jugador puts ControlesJugador on a new child of the state and builds the avatar inside it.
    // The child's transform is what the state keeps. The prefix ("jugador" or "rival") becomes the
    // avatar's ConfigPrefix.
    sr.Jugador1 = Jugador(Escenas.Hijo("Jugador1", sr.gameObject), sr.CamaraJugador1, "jugador").transform;
    sr.Jugador2 = Jugador(Escenas.Hijo("Jugador2", sr.gameObject), sr.CamaraJugador2, "rival").transform;
    // Con adds a UILabel only where one is missing, so objects that already carry a label keep it.
    PiezasRetos.Etiquetas(sr.LabelJugador, sr.LabelOponente, sr.LabelNivelJugador, sr.LabelNivelOponente, sr.LabelNombreNivelOponente);
    // Every stat sign gets the same two children: a value label for the player and a lock object.
    foreach (GameObject cartel in new[] { sr.CartelAtaque, sr.CartelDefensa, sr.CartelMoral, sr.CartelTecnica, sr.CartelVelocidad })
    {
      Escenas.Crear<UILabel>("Valor Jugador", cartel);
      Escenas.Hijo("Candado", cartel);
    }
    Escenas.Crear<UILabel>("LabelTickets", sr.BotonJugar);
    Escenas.Hijo("IconoTicket", sr.BotonJugar);
    Escenas.Crear<UISprite>("Fondo", sr.BotonSeleccionar);
    Escenas.Crear<UIRemoteTexture>("Escudo", sr.EscudoOponente);

    GUIMenuRival mr = PiezasRetos.EnPanel<GUIMenuRival>(sm, "GUIMenuRival");
    // Con reuses a spinner tween if one is already there. Loop style keeps it spinning until it is
    // disabled.
    PiezasRetos.Con<TweenRotationAlternative>(mr.Spinner).style = UITweener.Style.Loop;
    // There is one cell per grid slot. For example, 3 rows by 4 columns gives 12 cells named
    // Celda1 to Celda12. A zero in either count leaves the array empty and creates no cells.
    mr.CeldasRivales = new GameObject[mr.RivalesFilas * mr.RivalesColumnas];
    for (int i = 0; i < mr.CeldasRivales.Length; i++)
    {
      GameObject celda = mr.CeldasRivales[i] = Escenas.Hijo("Celda" + (i + 1), mr.Ventana);
      // La primera textura de la celda es la cara
      Escenas.Crear<UIRemoteTexture>("Foto", celda);
      // The crest is created after Foto on purpose, so the face stays the cell's first texture.
      Escenas.Crear<UIRemoteTexture>("Escudo", celda);
      foreach (string nombre in new[] { "LabelPosicion", "LabelNombre", "LabelNivel" })
        Escenas.Crear<UILabel>(nombre, celda);
    }

    GUISeleccionarTorneo st = PiezasRetos.EnPanel<GUISeleccionarTorneo>(sm, "GUISeleccionarTorneo");
    // The page control lays out the tournament list on this grid and sends OnSeleccionarTorneo to
    // the state's object when a page is chosen.
    st.pcListado.Grid = st.grListado;
    st.pcListado.InvokeTarget = st.gameObject;
    st.pcListado.InvokeMessage = "OnSeleccionarTorneo";
    WidgetsTorneo torneo = Escenas.Crear<WidgetsTorneo>("PrefabTorneo");
    // The tournament prefab becomes a page element, which lets the page control place its copies
    // on the grid.
    torneo.gameObject.AddComponent<UIPanelPageElement>();
    // Recompensas returns early when the block already has a UITable, so calling it again does not
    // duplicate the three item slots.
    Recompensas(torneo.widgets.brTusPremios);
    st.PrefabTorneo = Motor.ComoPrefab(torneo.gameObject);

    GUIPremiosTorneo pt = PiezasRetos.EnPanel<GUIPremiosTorneo>(sm, "GUIPremiosTorneo");
    WidgetsPremioTorneo premio = Escenas.Crear<WidgetsPremioTorneo>("PrefabPremioTorneo");
    Recompensas(premio.widgets.rRecompensas);
    // Each prize prefab carries its own reward block, filled the same way as the tournament one.
    pt.PrefabPremioTorneo = Motor.ComoPrefab(premio.gameObject);
  }

  /// <summary>Alineacion y partido: los dos personajes los comparten la alineacion, el partido y RetosPlayer</summary>
  public static void EscenaJugarReto()
  {
    // GUIJugarReto is registered under the name "JugarReto", so its EnPanel lookup uses that name
    // and not the type name.
    StateManager sm = Base(("GUIAlineacion", typeof(GUIAlineacion)), ("JugarReto", typeof(GUIJugarReto)));
    // Both avatars sit under root objects rather than under a state, so the lineup, the match and
    // RetosPlayer can all point at the same two characters.
    Character jugador = Avatar(Escenas.Hijo("Jugador"), "jugador");
    Character oponente = Avatar(Escenas.Hijo("Oponente"), "oponente");

    GUIAlineacion al = PiezasRetos.EnPanel<GUIAlineacion>(sm, "GUIAlineacion");
    // The state's own character objects are destroyed before the shared avatars replace them, so
    // each side has a single character in the scene.
    UnityEngine.Object.DestroyImmediate(al.Jugador.gameObject);
    UnityEngine.Object.DestroyImmediate(al.Oponente.gameObject);
    al.Jugador = jugador;
    al.Oponente = oponente;
    al.SpritePortero = "portero";
    al.SpriteDefensa = "defensa";
    al.SpriteCentral = "centro";
    al.SpriteDelantero = "delantero";
    al.SpriteTu = "tu";
    // There are eleven lineup slots, Puesto1 to Puesto11. Each has name and number labels, a
    // photo, an icon and its own 2x2 texture.
    al.Jugadores = new GUIAlineacion.JugadorPrevia[11];
    for (int i = 0; i < al.Jugadores.Length; i++)
    {
      GameObject c = Escenas.Hijo("Puesto" + (i + 1), al.PanelGUI);
      Escenas.Crear<UILabel>("LabelNombre", c);
      Escenas.Crear<UILabel>("LabelNumero", c);
      Escenas.Crear<UIRemoteTexture>("Foto", c);
      Escenas.Crear<UISprite>("Icono", c);
      al.Jugadores[i] = new GUIAlineacion.JugadorPrevia { Contenedor = c, Textura = new Texture2D(2, 2) };
    }
    // El travelling de la camara avisa al acabar; el fundido es un widget con su tween
    TweenPosition travelling = PiezasRetos.Tween<TweenPosition>(al.CamaraTravelling.gameObject, 3f, al.gameObject, "AnimacionTerminada");
    // The camera travels 10 units along z over the 3 seconds set above. It only moves once the
    // disabled tween is enabled.
    travelling.to = new Vector3(0, 0, 10);
    PiezasRetos.Fundido(al.FadeObject);

    GUIJugarReto jr = PiezasRetos.EnPanel<GUIJugarReto>(sm, "JugarReto");
    // These are the parent objects of the characters, the same transforms RetosPlayer receives
    // below, so both move the same objects.
    jr.PersoJugador = jugador.transform.parent;
    jr.PersoOponente = oponente.transform.parent;
    jr.ColorVictoria = Color.green;
    jr.ColorDerrota = Color.red;
    // A draw is shown in yellow: full red and green, no blue.
    jr.ColorEmpate = new Color(1f, 1f, 0f);
    PiezasRetos.Etiquetas(jr.LabelMensaje, jr.LabelOpcion1, jr.LabelOpcion2, jr.LabelJugador, jr.LabelOponente);
    PiezasRetos.Con<UITexture>(jr.FotoJugador);
    PiezasRetos.Con<UITexture>(jr.FotoOponente);
    // Each option button gets a UIBotonRadialReto whose fields Rellenar fills from children. Each
    // of its five stat radials then gets a UIFilledSprite, so it can be drawn partly filled.
    foreach (GameObject boton in new[] { jr.BotonOpcion1, jr.BotonOpcion2 })
    {
      UIBotonRadialReto radial = boton.AddComponent<UIBotonRadialReto>();
      Escenas.Rellenar(radial, boton);
      foreach (GameObject r in new[] { radial.RadialAtaque, radial.RadialDefensa, radial.RadialMoral, radial.RadialTecnica, radial.RadialVelocidad })
        r.AddComponent<UIFilledSprite>();
    }
    // The option icons carry both a UITexture and a UIRemoteTexture on the same object.
    foreach (GameObject icono in new[] { jr.IconoOpcion1, jr.IconoOpcion2 })
    {
      icono.AddComponent<UITexture>();
      icono.AddComponent<UIRemoteTexture>();
    }
    // The faders and goal flashes all use the same widget with a 0.3 s alpha tween.
    foreach (GameObject fundido in new[] { jr.BlackFaderBack, jr.WhiteFaderFront, jr.BrilloGolJugador, jr.BrilloGolOponente })
      PiezasRetos.Fundido(fundido);
    Escenas.Crear<UILabel>("LabelExito", jr.ContenedorExito);
    Escenas.Crear<UILabel>("LabelGol", jr.ContenedorGol);
    Escenas.Crear<UILabel>("LabelJugadorMinutoGol", jr.ContenedorGol);
    Escenas.Crear<UIRemoteTexture>("Escudo", jr.EscudoOponente);

    // Los escenarios del partido, en la escena de JugarReto (RetosPlayer lo buscan los dos estados)
    GameObject go = Escenas.Hijo("RetosPlayer", jr.gameObject);
    // RetosPlayer sits under the JugarReto state object, where both states look it up.
    RetosPlayer rp = go.AddComponent<RetosPlayer>();
    rp.Jugador = jugador.transform.parent;
    rp.Oponente = oponente.transform.parent;
    // ConvertAll runs each name through Modelo, which turns it into one player model prefab. That
    // gives four prefabs in this order.
    rp.PrefabsJugadores = Array.ConvertAll(new[] { "low", "low2", "lowportero", "low2portero" }, PiezasRetos.Modelo);
    // The scenery list has 2 fixed entries, 9 prejugadas, 8 jugadas and 6 more, so 25 scenery
    // prefabs.
    rp.PrefabsEscena = Array.ConvertAll(PiezasRetos.Escenarios, PiezasRetos.Escenario);
    rp.PrefabBalon = Motor.ComoPrefab(Escenas.Hijo("Balon"));
    rp.PrefabSombraJugador = Motor.ComoPrefab(Escenas.Hijo("SombraJugador"));
    rp.PrefabSombraJugadorDinamica = Motor.ComoPrefab(Escenas.Hijo("SombraDinamica"));
    rp.PrefabSombraBalon = Motor.ComoPrefab(Escenas.Hijo("SombraBalon"));
    // Only the camera's transform is stored. RetosPlayer moves it and never uses the Camera
    // component through this field.
    rp.Camara = Escenas.Crear<Camera>("CamaraPartido").transform;
    // Las nueve anclas del campo
    GameObject campo = Escenas.Hijo("Campo");
    // Each anchor is assigned by reflection to the public field of the same name. If a name has no
    // matching field, GetField returns null and SetValue throws.
    foreach (string ancla in new[] { "CentroCampoJuego", "BandaDerecha", "BandaIzquierda", "AreaLocal", "AreaLocalDerecha",
      "AreaLocalIzquierda", "AreaVisit", "AreaVisitDerecha", "AreaVisitIzquierda" })
      typeof(RetosPlayer).GetField(ancla).SetValue(rp, Escenas.Hijo(ancla, campo).transform);
  }

  /// <summary>Resultados del partido, detalles de cada jugador y las pantallas extra</summary>
  public static void EscenaFinalReto()
  {
    // FinalReto has three states, and each one is moved under its own panel below.
    StateManager sm = Base(("GUIFinalReto", typeof(GUIFinalReto)), ("GUIDetallesJugador", typeof(GUIDetallesJugador)),
      ("GUIExtrasFinalReto", typeof(GUIExtrasFinalReto)));

    GUIFinalReto fr = PiezasRetos.EnPanel<GUIFinalReto>(sm, "GUIFinalReto");
    fr.Jugador1 = Jugador(Escenas.Hijo("Jugador1", fr.gameObject), fr.CamaraJugador1, "jugador").transform;
    fr.Jugador2 = Jugador(Escenas.Hijo("Jugador2", fr.gameObject), fr.CamaraJugador2, "rival").transform;
    // Each player is drawn into its own 256x256 render texture with a 16-bit depth buffer.
    fr.TexturaJugador1 = new RenderTexture(256, 256, 16);
    fr.TexturaJugador2 = new RenderTexture(256, 256, 16);
    fr.ColorVictoria = Color.green;
    fr.ColorDerrota = Color.red;
    fr.ColorEmpate = new Color(1f, 1f, 0f);
    // These textures already exist on the state and are only given names here.
    fr.TexturaVictoria.name = "victoria";
    fr.TexturaDerrota.name = "derrota";
    fr.TexturaEmpate.name = "empate";
    PiezasRetos.Etiquetas(fr.LabelNombreJugador, fr.LabelNombreOponente, fr.LabelResultadoJugador, fr.LabelResultadoOponente, fr.LabelResultadoFinal);
    PiezasRetos.Con<UITexture>(fr.FondoNubesFinal);
    // Each stat container holds two value labels, one for the player and one for the opponent.
    foreach (GameObject c in new[] { fr.ContenedorAtaque, fr.ContenedorDefensa, fr.ContenedorMoral, fr.ContenedorTecnica, fr.ContenedorVelocidad })
    {
      Escenas.Crear<UILabel>("Valor Jugador", c);
      Escenas.Crear<UILabel>("Valor Oponente", c);
    }
    // Premios: icono que avisa al cargar y animacion de entrada que avisa al acabar
    fr.ContenedoresPremio = new WidgetPremioRetoCarrera[3];
    // There are three prize slots, Premio1 to Premio3. The icon reports CargadoItem when it loads,
    // and the entry tween reports AnimadoItem when it finishes, both to the state.
    for (int i = 0; i < fr.ContenedoresPremio.Length; i++)
    {
      WidgetPremioRetoCarrera w = fr.ContenedoresPremio[i] = new WidgetPremioRetoCarrera();
      Escenas.Rellenar(w, Escenas.Hijo("Premio" + (i + 1), fr.PanelGUI));
      w.spIcono.receptorEventos = fr.gameObject;
      w.spIcono.llamarAlTerminar = "CargadoItem";
      w.twArranqueAnimacion = PiezasRetos.Tween<TweenScale>(w.Contenedor, 0.5f, fr.gameObject, "AnimadoItem");
    }
    // Las barras de recursos se animan al mostrarse la pantalla
    TweenScale barras = PiezasRetos.Tween<TweenScale>(Escenas.Hijo("AnimacionRecursos", fr.PanelGUI), 1f, fr.gameObject, "FinalizarAnimacionRecursos");
    // This tween, unlike the others built by Tween, starts enabled. FinalizarAnimacionRecursos
    // therefore arrives about one second after the scene starts.
    barras.enabled = true;
    // Paginas del tablero: partido, goles, jugadores y torneo
    UIGrid paginas = Escenas.Crear<UIGrid>("Paginas", fr.ControladorTablero.gameObject);
    // Pages are added in order, Pagina1 to Pagina4, and the board's grid lays them out in that
    // sequence.
    fr.ControladorTablero.Grid = paginas;
    Escenas.Crear<UIPanelPageElement>("Pagina1", paginas.gameObject);
    UIPanelPageElement goles = Escenas.Crear<UIPanelPageElement>("Pagina2", paginas.gameObject);
    // The goals board lives on the second page.
    fr.TableroGoles.transform.parent = goles.transform;
    Escenas.Crear<UIPanelPageElement>("Pagina3", paginas.gameObject);
    // The existing tournament page is renamed and moved to the grid last, so it becomes the fourth
    // page.
    fr.PaginaTorneo.name = "Pagina4";
    fr.PaginaTorneo.transform.parent = paginas.transform;
    UIEstadisticasTorneo estadisticas = fr.EstadisticasTorneo;
    // The tournament statistics move into the tournament page, and their four pages each get a
    // description label and a points label.
    estadisticas.transform.parent = fr.PaginaTorneo.transform;
    Escenas.Crear<UISprite>("Resultado", estadisticas.PaginaVictoria);
    foreach (GameObject pagina in new[] { estadisticas.PaginaVictoria, estadisticas.PaginaGoles, estadisticas.PaginaVictoriasSeguidas, estadisticas.PaginaVictoriasTotales })
    {
      Escenas.Crear<UILabel>("LabelDesc", pagina);
      Escenas.Crear<UILabel>("LabelPuntos", pagina);
    }
    fr.PrefabLineaGol = Motor.ComoPrefab(Escenas.Crear<UILineaGolFinReto>("LineaGol").gameObject);
    // The three star rows use the same sprite names, and each row has five filled sprites,
    // Estrella1 to Estrella5.
    foreach (UIEstrellasFinalReto estrellas in new[] { fr.EstrellasCalidad, fr.EstrellasAcierto, fr.EstrellasReaccion })
    {
      estrellas.NombreEstrellaVerde = "estrella-verde";
      estrellas.NombreEstrellaRoja = "estrella-roja";
      estrellas.Estrellas = new UIFilledSprite[5];
      for (int i = 0; i < 5; i++)
        estrellas.Estrellas[i] = Escenas.Crear<UIFilledSprite>("Estrella" + (i + 1), estrellas.gameObject);
    }

    GUIDetallesJugador dj = PiezasRetos.EnPanel<GUIDetallesJugador>(sm, "GUIDetallesJugador");
    // With no receiver and no message, the window tween reports nothing when it ends.
    dj.AnimacionVentana = PiezasRetos.Tween<TweenScale>(Escenas.Hijo("Ventana", dj.PanelGUI), 0.3f, null, null);
    Escenas.Crear<UITexture>("TexturaPersonaje", dj.PanelGUI);
    Escenas.Crear<RotacionPersonaje>("Rotacion", dj.PanelGUI);
    Escenas.Crear<PanelHabilidadesController>("Habilidades", dj.PanelGUI);
    // The equipment panel gets the same translated title used in the player sheet, plus a
    // draggable panel for its list.
    PanelEquiparRepararController equipo = Escenas.Crear<PanelEquiparRepararController>("Equipo", dj.PanelGUI);
    equipo.lbTituloGeneral.text = "equipo";
    equipo.lbTituloGeneral.gameObject.AddComponent<UII18N>();
    Escenas.Crear<UIDraggablePanel>("Desplazable", equipo.gameObject);

    GUIExtrasFinalReto ex = PiezasRetos.EnPanel<GUIExtrasFinalReto>(sm, "GUIExtrasFinalReto");
    ex.AnimSello = PiezasRetos.Tween<TweenScale>(Escenas.Hijo("Sello", ex.PanelGUI), 0.5f, null, null);
    // The extras screen builds an avatar inside its own player object. The returned Character is
    // not used here.
    Avatar(ex.goJugador, "jugador");
    PanelMejoraPuntos puntos = Escenas.Crear<PanelMejoraPuntos>("PanelMejoraPuntos", ex.widgets.vtMejora);
    // The upgrade panel reports to the extras state's object.
    puntos.Controlador = ex.gameObject;
  }

  /// <summary>El estadio (aditiva): solo el campo en 3D</summary>
  public static void EscenaEstadio()
  {
    // The stadium has no states or GUI, only two rendered meshes under one root.
    GameObject estadio = Escenas.Hijo("Estadio");
    Escenas.Hijo("Cesped", estadio).AddComponent<MeshRenderer>();
    Escenas.Hijo("Gradas", estadio).AddComponent<MeshRenderer>();
  }
}

/// <summary>Piezas que montan las escenas de los retos</summary>
public static class PiezasRetos
{
  /// <summary>
  /// Los escenarios del partido (categoria-escena) que RetosPlayer sabe poner: saque, prejugadas 1 a 9,
  /// las jugadas de la configuracion, dos fallos, y al azar las del rival y las del final
  /// </summary>
  public static readonly string[] Escenarios = new[] { "saque-inical", "prejugada-bucle" }
    .Concat(Enumerable.Range(1, 9).Select(i => "prejugada-" + i))
    .Concat(new[] { "pase", "regate", "disparo", "vaselina", "entrada", "anticipacion", "presion", "despeje" }.Select(j => "jugada-" + j))
    .Concat(new[] { "fallo-malpase", "fallo-maldisparo", "oponente-robo", "oponente-despeje", "final-abrazo", "final-saludo" }).ToArray();

  /// <summary>
  /// Con is get-or-add. Calling it twice for the same type leaves a single component.
  /// </summary>
  public static T Con<T>(GameObject go) where T : Component
  {
    T c = go.GetComponent<T>();
    // Unity's overloaded null check also treats a destroyed component as missing.
    return c != null ? c : go.AddComponent<T>();
  }

  /// <summary>Pone la interfaz del estado (sus hijos rellenados) bajo su PanelGUI, como en la escena</summary>
  public static T EnPanel<T>(StateManager sm, string nombre) where T : GUIEstadoBase
  {
    // The cast throws if the state registered under that name is not of type T.
    T estado = (T)sm.GetStateObject(nombre);
    foreach (Transform hijo in estado.transform)
    {
      // PanelGUI itself is skipped, so it is never parented under itself.
      if (hijo.gameObject != estado.PanelGUI)
      {
        hijo.parent = estado.PanelGUI.transform;
      }
    }
    return estado;
  }

  public static void Etiquetas(params GameObject[] objetos)
  {
    foreach (GameObject go in objetos)
      Con<UILabel>(go);
  }

  public static T Tween<T>(GameObject go, float duracion, GameObject receptor, string alAcabar) where T : UITweener
  {
    // The tween is added disabled, so it does not play until something enables it. A null receiver
    // or message means no callback when it finishes.
    T tween = go.AddComponent<T>();
    tween.duration = duracion;
    tween.eventReceiver = receptor;
    tween.callWhenFinished = alAcabar;
    tween.enabled = false;
    return tween;
  }

  /// <summary>Un widget que se funde con su TweenAlpha</summary>
  public static void Fundido(GameObject go)
  {
    // The widget is a UITexture, and its fade lasts 0.3 s.
    Con<UITexture>(go);
    Tween<TweenAlpha>(go, 0.3f, null, null);
  }

  /// <summary>Un modelo 3D (prefab) con sus animaciones y su hueso raiz</summary>
  public static GameObject Modelo(string nombre)
  {
    // Every model gets five one-second clips and a skinned Bip001 child, so each player prefab
    // offers the same animations.
    GameObject m = Escenas.Hijo(nombre);
    Animation anim = m.AddComponent<Animation>();
    foreach (string clip in new[] { "home", "posefoto", "correr", "tiro", "celebracion" })
      anim.AddClip(new AnimationClip { name = clip, length = 1f }, clip);
    Escenas.Hijo("Bip001", m).AddComponent<SkinnedMeshRenderer>();
    return Motor.ComoPrefab(m);
  }

  /// <summary>Un escenario del partido: sitios para el jugador, el rival, el balon, dos camaras y figurantes</summary>
  public static GameObject Escenario(string nombre)
  {
    GameObject e = Escenas.Hijo(nombre);
    // Each scenery prefab holds eight named spots. Names with '@' pair a spot with a pose, an
    // animation or a number.
    foreach (string sitio in new[] { "jugador@pose", "oponente@pose", "balon", "camara@40", "camara", "low-a@correr", "low2-b@tiro", "lowportero@home" })
      Escenas.Hijo(sitio, e);
    return Motor.ComoPrefab(e);
  }
}
