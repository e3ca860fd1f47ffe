using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Trabajos "opciones", "mi cuenta" y "soporte" de la escena Opciones, a la que se llega con la barra
/// de menu desde Home
/// </summary>
public class PruebasOpciones : PruebaJuego
{
  [Fact]
  public void LasOpcionesMuestranLosTextosYAbrenLaPrivacidadTrasConfirmar()
  {
    EntrarEnOpciones();
    GUIOpciones opciones = Estado<GUIOpciones>();
    Correr(() => opciones.grAyuda.transform.childCount > 0 && opciones.grAvisoLegal.transform.childCount > 0
      && opciones.grBasePremios.transform.childCount > 0);
    Assert.True(opciones.Principal.activeInHierarchy);
    Assert.False(opciones.Ayuda.activeInHierarchy);

    // La ayuda, con sus titulos y parrafos en orden, cada uno con el prefab de su formato
    Assert.Equal(new[] { "0 - h1", "1 - h2", "2 - p", "3 - h2", "4 - p" }, Filas(opciones.grAyuda).Select(l => l.name));
    Assert.Equal(new[] { "Ayuda", "Retos", "Elige bien tus jugadas: cada una usa dos habilidades.", "Carrera" },
      Filas(opciones.grAyuda).Take(4).Select(l => l.GetComponent<UILabel>().text));
    Pulsar(opciones, "OnAyuda");
    Assert.True(opciones.Ayuda.activeInHierarchy);
    Assert.False(opciones.Principal.activeInHierarchy);
    Pulsar(opciones, "OnVolver");
    Assert.True(opciones.Principal.activeInHierarchy);
    Pulsar(opciones, "OnAvisoLegal");
    Assert.True(opciones.AvisoLegal.activeInHierarchy);
    Assert.Equal("Aviso legal", Filas(opciones.grAvisoLegal).First().GetComponent<UILabel>().text);
    Pulsar(opciones, "OnBasePemios");
    Assert.True(opciones.BasePremios.activeInHierarchy);
    Assert.False(opciones.AvisoLegal.activeInHierarchy);
    Pulsar(opciones, "OnVolver");

    // La privacidad es una pagina: se pregunta antes de abrirla, y cancelar no abre nada
    Pulsar(opciones, "OnPolitica");
    GUIMensajeBasico confirmacion = EsperarMensaje<GUIMensajeBasico>();
    Assert.Equal("PRIVACIDAD", confirmacion.widgetsMensajes.lbTitulo.text);
    Assert.True(confirmacion.widgetsMensajes.btnCancelar.gameObject.activeSelf);
    Pulsar(confirmacion, "OnCancelar");
    Assert.Empty(Motor.UrlsAbiertas);
    Assert.True(opciones.Principal.activeInHierarchy);
    Pulsar(opciones, "OnPolitica");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.Equal(new[] { (string)Servidor.Mundo["textos"]["privacidad"]["url"] }, Motor.UrlsAbiertas);

    Pulsar(opciones, "OnCerrar");
    Correr(() => Application.loadedLevelName == "Home" && StateManager.Instance != null);
  }

  [Fact]
  public void LosBotonesLlevanAMiCuentaSoporteFansYNoticiasYLosFansPidenNivel3()
  {
    // Nivel 1: el boton de fans no se ve
    EntrarEnOpciones();
    GUIOpciones opciones = Estado<GUIOpciones>();
    Assert.False(opciones.btnFans.activeSelf);
    Assert.True(opciones.btnNews.activeSelf);
    foreach (var (boton, destino, volver) in new[] { ("OnMiCuenta", "GUIMiCuenta", "OnVolver"), ("OnSoporte", "GUISoporte", "OnVolver"),
      ("OnFans", "GUIFans", "OnCerrar"), ("OnNews", "GUINews", "OnCerrar") })
    {
      Pulsar(opciones, boton);
      Correr(() => EstadoActual() == destino);
      Pulsar(Estado<GUIEstadoBase>(destino), volver);
      Correr(() => EstadoActual() == "GUIOpciones");
    }

    // Con nivel 3 se ve al entrar y al volver de un texto
    Servidor.Personajes.First().fama = (int)Servidor.Mundo["niveles"][2];
    Servidor.Personajes.First().nivel = 3;
    DatosJugador.ActualizarRecursos();
    Correr(() => DatosJugador.Jugador.recursos.nivel == 3);
    Pulsar(opciones, "OnVolver");
    Assert.True(opciones.btnFans.activeSelf);
    StateManager.Instance.LoadLevel("Opciones");
    Correr(() => EstadoActual() == "GUIOpciones" && Estado<GUIOpciones>() != opciones);
    Assert.True(Estado<GUIOpciones>().btnFans.activeSelf);
  }

  [Fact]
  public void MiCuentaMuestraLaCuentaYCerrarSesionVuelveALaEleccionDeEntrada()
  {
    EntrarEnOpciones(reabriendo: true);
    GUIMiCuenta cuenta = AbrirMiCuenta();
    Cuenta enServidor = Servidor.Cuentas.First(c => c.usuario == "jugador");
    Assert.Equal(new[] { "JUGADOR", enServidor.idusuario.ToString(), "9", "20", "jugador@example.org", "Español", "CERRAR SESIÓN" },
      new[] { cuenta.lbNombre, cuenta.lbId, cuenta.lbDorsalPosicion, cuenta.lbEdad, cuenta.lbMail, cuenta.lbIdioma, cuenta.lbCerrarSesion }.Select(l => l.text));
    Assert.Equal((string)Servidor.Mundo["paises"].First(p => (int)p["id"] == enServidor.personaje.idpais)["texto"], cuenta.lbPais.text);
    Assert.NotEqual("", cuenta.lbCodigo.text);

    // Una cuenta registrada sale sin preguntar: el servidor cierra la sesion, se olvidan los datos del
    // jugador y se vuelve a elegir como entrar
    DatosJugador datos = DatosJugador.ObtenerDatosJugador();
    Pulsar(cuenta, "OnLogout");
    Correr(() => EstadoActual() == "GUILoginSelect");
    Assert.Equal("Login", Application.loadedLevelName);
    Assert.DoesNotContain(Servidor.Sesiones.Values, s => s.cuenta == enServidor);
    Assert.Null(UtilidadesRedRegistro.TicketActual);
    Assert.True(datos == null);
  }

  [Fact]
  public void UnaCuentaAnonimaPreguntaAntesDeSalirYCancelarLaDejaDentro()
  {
    EntrarComoJugador();
    Servidor.Cuentas.First(c => c.usuario == "jugador").anonima = true;
    EntrarEnOpciones(reabriendo: true);
    GUIMiCuenta cuenta = AbrirMiCuenta();
    Assert.Equal("BORRAR CUENTA", cuenta.lbCerrarSesion.text);

    Pulsar(cuenta, "OnLogout");
    GUIMensajeBasico confirmacion = EsperarMensaje<GUIMensajeBasico>();
    Assert.Equal((string)Servidor.Mundo["config"]["mensajes"]["settings_borrarcuenta"]["mensaje"], confirmacion.widgetsMensajes.lbMensaje.text);
    Pulsar(confirmacion, "OnCancelar");
    Pasar(1f);
    Assert.Equal("GUIMiCuenta", EstadoActual());
    Assert.Single(Servidor.Sesiones);

    Pulsar(cuenta, "OnLogout");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => EstadoActual() == "GUILoginSelect");
    Assert.Empty(Servidor.Sesiones);
  }

  [Fact]
  public void ElIdiomaSeCambiaConElSelectorYConLosBotonesYSeVeElMensajeDelServidor()
  {
    EntrarEnOpciones();
    GUIMiCuenta cuenta = AbrirMiCuenta();
    Cuenta enServidor = Servidor.Cuentas.First(c => c.usuario == "jugador");
    UILabel texto = Escenas.Crear<UILabel>("Texto", cuenta.PanelGUI);
    texto.gameObject.AddComponent<UII18N>().key = "nivel";
    Correr(() => texto.text == "Nivel");

    // El selector lista los idiomas y marca el actual
    Pulsar(cuenta, "OnAbrirSelectorIdiomas");
    GUIMensajeSelector selector = Object.FindObjectOfType<PanelesFullscreen>().GetComponentInChildren<GUIMensajeSelector>(true);
    Correr(() => selector.pMain.gameObject.activeSelf);
    UILabel[] opciones = selector.tbOpciones.GetComponentsInChildren<UILabel>();
    Assert.Equal(new[] { "Español", "English" }, opciones.Select(l => l.text));
    Assert.Equal(selector.colorActivo, opciones[0].color);
    Assert.NotEqual(selector.colorActivo, opciones[1].color);
    opciones[1].transform.parent.gameObject.SendMessage("OnClick");
    Assert.False(selector.pMain.gameObject.activeSelf);
    Assert.Equal("Language changed to English", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Assert.Equal("en", enServidor.idioma);
    // El juego pasa al ingles sin reabrirse
    Assert.Equal(("Level", "English"), (texto.text, cuenta.lbIdioma.text));
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");

    // Los botones de cada idioma
    Pulsar(cuenta, "OnCambiarIdiomaEspa");
    Assert.Equal("Idioma cambiado a Español", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Assert.Equal("es", enServidor.idioma);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Pulsar(cuenta, "OnCambiarIdiomaIngles");
    Correr(() => enServidor.idioma == "en" && Mensaje<GUIMensajeBasico>() != null);
  }

  [Fact]
  public void BorrarLaCacheVaciaLasPreferenciasYLasImagenes()
  {
    EntrarEnOpciones();
    GUIMiCuenta cuenta = AbrirMiCuenta();
    // Una imagen que la precarga dejo en la cache y que nadie muestra
    ImagenCacheable imagen = Config.ConfigActual.config.setsiniciales.Last().imagen;
    Assert.Equal(ImageManager.RequestStatus.DONE_CACHED, Cacheada(imagen));
    PlayerPrefs.SetInt("ultimo_item_categoria", 2);

    Pulsar(cuenta, "OnBorrarCache");
    Assert.False(PlayerPrefs.HasKey("ultimo_item_categoria"));
    Assert.Null(Cacheada(imagen));
  }

  [Fact]
  public void SoporteEnviaLaConsultaConSuCategoriaYVuelveAOpciones()
  {
    EntrarEnOpciones();
    Pulsar(Estado<GUIOpciones>(), "OnSoporte");
    Correr(() => EstadoActual() == "GUISoporte");
    GUISoporte soporte = Estado<GUISoporte>();
    Assert.Equal(new[] { "EN EL JUEGO", "CUENTA", "PAGOS", "OTROS" }, soporte.plCategoria.items);
    Assert.Equal("EN EL JUEGO", soporte.plCategoria.selection);

    // Sin mensaje el servidor la rechaza, se ve su aviso y se sigue en el formulario
    soporte.inEmail.text = "jugador@example.org";
    soporte.inAsunto.text = "Compra";
    Pulsar(soporte, "OnAceptar");
    Assert.Equal("Escribe tu correo y tu consulta", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Assert.Empty(Servidor.Soporte);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Pasar(0.5f);
    Assert.Equal("GUISoporte", EstadoActual());

    soporte.plCategoria.selection = soporte.plCategoria.items[2];
    soporte.inDescripcion.text = "No me llegaron los escudos";
    Pulsar(soporte, "OnAceptar");
    Correr(() => EstadoActual() == "GUIOpciones" && Mensaje<GUIMensajeBasico>() != null);
    Assert.StartsWith("Hemos recibido tu consulta nº 1", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    var consulta = Assert.Single(Servidor.Soporte);
    Assert.Equal(new[] { "jugador@example.org", "PAGOS", "Compra", "No me llegaron los escudos" },
      new[] { "contacto", "incidencia", "asunto", "mensaje" }.Select(c => (string)consulta[c]));

    // Al volver, el formulario esta vacio
    Pulsar(Estado<GUIOpciones>(), "OnSoporte");
    Correr(() => EstadoActual() == "GUISoporte");
    Assert.Equal("", soporte.inDescripcion.text);
    Assert.Equal("EN EL JUEGO", soporte.plCategoria.selection);
  }

  /// <summary>
  /// Hasta Home y de ahi a Opciones por la barra de menu. Reabriendo: el juego arranca de nuevo con la
  /// sesion del dispositivo abierta, y la configuracion trae entonces los datos de la cuenta.
  /// </summary>
  void EntrarEnOpciones(bool reabriendo = false)
  {
    if (Application.loadedLevelName != "Home")
    {
      EntrarComoJugador();
    }
    if (reabriendo)
    {
      Precargar();
      Correr(() => Application.loadedLevelName == "Home");
    }
    // Como el jugador, cuando la barra ya muestra sus recursos
    Correr(() => StateManager.Instance != null && DatosJugador.Jugador.recursos != null && DatosJugador.Jugador.recursos.nivel > 0);
    StateManager.Instance.LoadLevel("Opciones");
    Correr(() => EstadoActual() == "GUIOpciones");
  }

  GUIMiCuenta AbrirMiCuenta()
  {
    Pulsar(Estado<GUIOpciones>(), "OnMiCuenta");
    Correr(() => EstadoActual() == "GUIMiCuenta");
    return Estado<GUIMiCuenta>();
  }

  static Transform[] Filas(UITable tabla)
  {
    return tabla.transform.Cast<Transform>().ToArray();
  }

  /// <summary>Lo que contesta la cache de imagenes al momento (null: hay que descargarla)</summary>
  static ImageManager.RequestStatus? Cacheada(ImagenCacheable imagen)
  {
    ImageManager.RequestStatus? estado = null;
    int id = ImageManager.Instance.RequestImage(Config.CDN, imagen.ruta, imagen.version, true, false, (s, t) => estado = s);
    if (estado == null)
    {
      ImageManager.Instance.CancelRequest(id);
    }
    else
    {
      ImageManager.Instance.ReleaseImage(imagen.ruta, imagen.version);
    }
    return estado;
  }
}
