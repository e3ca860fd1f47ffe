using UnityEngine;

/// <summary>
/// Escena CreadorPersonaje: los datos del jugador, su aspecto con el avatar en 3D y la firma del
/// contrato, con la raiz de paneles a pantalla completa (sin barras: el jugador aun no existe)
/// </summary>
public static partial class EscenasPrueba
{
  /// <summary>Las posiciones que ofrece el selector (las casillas y el mensaje que mandan)</summary>
  static readonly string[] PosicionesCreador = { "DefensaLateralDerecho", "DefensaLateralIzquierdo", "DefensaCentralDerecho",
    "DefensaCentralIzquierdo", "MedioDerecho", "MedioIzquierdo", "MedioDefensivo", "MedioCentral", "Delantero", "DelanteroExtremo" };

  public static void EscenaCreadorPersonaje()
  {
    Escenas.RaizFullScreen();
    StateManager sm = Escenas.Estados(("GUIDatosPersonaje", typeof(GUIDatosPersonaje)),
      ("GUICreadorPersonajes", typeof(GUICreadorPersonajes)), ("GUIFirmaContrato", typeof(GUIFirmaContrato)));
    DatosPersonaje(sm.GetComponentInChildren<GUIDatosPersonaje>(true));
    GUICreadorPersonajes creador = sm.GetComponentInChildren<GUICreadorPersonajes>(true);
    CreadorPersonajes(creador);
    GUIFirmaContrato firma = sm.GetComponentInChildren<GUIFirmaContrato>(true);
    // La foto que hace el creador es la que muestra el contrato
    UnityEngine.Object.DestroyImmediate(firma.CamaraScreenShots.gameObject);
    firma.CamaraScreenShots = creador.CamaraScreenshots;
    // La animacion de entrada de la ficha, que al acabar muestra el boton de firmar, y la de la firma
    TweenScale entrada = Escenas.Crear<TweenScale>("Entrada", firma.PanelFirma);
    entrada.eventReceiver = firma.gameObject;
    entrada.callWhenFinished = "ActivarBotonFirma";
    TweenScale trazo = Escenas.Crear<TweenScale>("Trazo", firma.FirmaJugador);
    trazo.duration = 1.2f;
    entrada.enabled = trazo.enabled = false;
  }

  static void DatosPersonaje(GUIDatosPersonaje datos)
  {
    // Una casilla por posicion, en grupo: al marcarse manda Seleccionar<Posicion>(true) al estado
    foreach (string posicion in PosicionesCreador)
    {
      UICheckbox casilla = Escenas.Crear<UICheckbox>(posicion, datos.SelectorPosicion);
      casilla.radioButtonRoot = datos.SelectorPosicion.transform;
      casilla.eventReceiver = datos.gameObject;
      casilla.functionName = "Seleccionar" + posicion;
      casilla.isChecked = false;
    }
    UIPaisSeleccionable pais = Escenas.Crear<UIPaisSeleccionable>("Pais");
    Escenas.Crear<UILabel>("Texto", pais.gameObject);
    datos.PrefabPais = Motor.ComoPrefab(pais.gameObject);
  }

  static void CreadorPersonajes(GUICreadorPersonajes creador)
  {
    GameObject jugador = Escenas.Hijo("Jugador");
    creador.Jugador = jugador.transform;
    Character avatar = Avatar(jugador, "creador");
    // Los controles van en el propio avatar: el creador los busca ahi para girarlo y acercar la camara
    Controles(avatar.gameObject, creador.CamaraJugador, jugador);
    // Una pagina por opcion del modelo: cabezas, pelos, sus colores y los tonos de piel
    creador.TotalCabezas = avatar.NumHeads;
    creador.TotalPelos = avatar.NumHairs;
    creador.TotalColoresPelo = avatar.NumColorHairs;
    creador.TotalPieles = avatar.SkinTextures.Length;
    creador.TexturasCabeza = Texturas(creador.TotalCabezas);
    creador.TexturasPelo = Texturas(creador.TotalPelos);
    creador.TexturasColorPelo = Texturas(creador.TotalColoresPelo);
    creador.TexturasPiel = Texturas(creador.TotalPieles);
    UIPanelPageElement elemento = Escenas.Crear<UIPanelPageElement>("Elemento");
    Escenas.Crear<UIRemoteTexture>("Icono", elemento.gameObject);
    creador.PrefabElemento = Motor.ComoPrefab(elemento.gameObject);
    // Los paneles de opciones son de la interfaz del estado; cada uno pasa la pagina elegida con su mensaje
    foreach (var (panel, mensaje) in new[] { (creador.PanelCabeza, "OnCambiarCabeza"), (creador.PanelPelo, "OnCambiarPelo"),
      (creador.PanelVello, "OnCambiarVello"), (creador.PanelColorPiel, "OnCambiarColorPiel"),
      (creador.PanelColorPelo, "OnCambiarColorPelo"), (creador.PanelRopa, "OnCambiarRopa") })
    {
      panel.transform.parent = creador.PanelGUI.transform;
      UnityEngine.Object.DestroyImmediate(panel.InvokeTarget);
      panel.InvokeTarget = creador.gameObject;
      panel.InvokeMessage = mensaje;
    }
  }
}
