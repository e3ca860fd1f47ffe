using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Trabajos "registro anonimo", "entrar con usuario y contraseña", "crear el personaje" (datos,
/// aspecto y contrato) y "entrar con Facebook", desde la eleccion de entrada de Login
/// </summary>
public class PruebasEntrada : PruebaJuego
{
  [Fact]
  public void ElRegistroAnonimoAbreElCreadorDePersonaje()
  {
    Elegir();
    int cuentas = Servidor.Cuentas.Count;
    GUILoginSelect eleccion = Estado<GUILoginSelect>();
    Pulsar(eleccion, "OnCrearPersonaje");
    // El segundo toque mientras se espera al servidor no pide otra cuenta
    Pulsar(eleccion, "OnCrearPersonaje");
    Correr(() => EstadoActual() == "GUIDatosPersonaje");

    Assert.Equal("CreadorPersonaje", Application.loadedLevelName);
    Cuenta nueva = Assert.Single(Servidor.Cuentas.Skip(cuentas));
    Assert.True(nueva.anonima);
    Assert.False(nueva.personaje.creado);
    Assert.Same(nueva, Servidor.Sesiones[UtilidadesRedRegistro.TicketActual.ticket].cuenta);
    Assert.True(UtilidadesRedRegistro.TicketActual.alta);
  }

  [Fact]
  public void ConUsuarioYContrasenaEntraEnCasaYUnaClaveMalaSeAvisa()
  {
    // La configuracion no trae el fondo de la entrada: la pantalla se prepara sin el
    JArray imagenes = (JArray)Servidor.Mundo["config"]["imagenesdiccionario"];
    imagenes.First(i => (string)i["nombre"] == "fondocrearavatar").Remove();
    GUILoginFTB login = AlLogin();
    Assert.DoesNotContain(Motor.Registro, l => l.StartsWith("ERROR"));
    // Sin contraseña no se pide nada
    Pulsar(login, "OnUser", "jugador");
    Pulsar(login, "OnLogin");
    Pasar(1f);
    Assert.Empty(Servidor.Sesiones);

    Pulsar(login, "OnPass", "Secreto");
    Pulsar(login, "OnLogin");
    Correr(() => Mensaje() != null);
    Assert.Equal("ERROR: Usuario o contraseña incorrectos", Mensaje());
    Assert.Equal("GUILoginFTB", EstadoActual());
    Assert.Empty(Servidor.Sesiones);

    // El nombre de usuario no distingue mayusculas ni espacios alrededor; la contraseña va en MD5
    Cerrar();
    Pulsar(login, "OnUser", " Jugador ");
    Pulsar(login, "OnPass", "secreto");
    Pulsar(login, "OnLogin");
    Correr(() => Application.loadedLevelName == "Home");
    Sesion sesion = Assert.Single(Servidor.Sesiones.Values);
    Assert.Equal("jugador", sesion.cuenta.usuario);
    Assert.Equal(sesion.ticket, UtilidadesRedRegistro.TicketActual.ticket);
  }

  [Fact]
  public void UnaCuentaSinPersonajeEntraAlCreador()
  {
    // Cuenta hecha en la web de alta: aun sin personaje
    Servidor.Cuentas.Add(new Cuenta { idusuario = 50, usuario = "nuevo", contrasena = ServidorJuego.Md5("clave"), personaje = new Personaje { idpersonaje = 5000 } });
    GUILoginFTB login = AlLogin();
    Pulsar(login, "OnUser", "nuevo");
    Pulsar(login, "OnPass", "clave");
    Pulsar(login, "OnLogin");
    Correr(() => EstadoActual() == "GUIDatosPersonaje");
    Assert.Equal("CreadorPersonaje", Application.loadedLevelName);
  }

  [Fact]
  public void CrearCuentaAbreLaWebYSalirYFacebookSonOtrasSalidas()
  {
    GUILoginFTB login = AlLogin();
    Pulsar(login, "OnCrearCuenta");
    Correr(() => EstadoActual() == "GUILoginSelect");
    Assert.Equal(Servidor.Url + "cuenta/crear?identidficador=juego-futbol", Assert.Single(Motor.UrlsAbiertas));

    Pulsar(Estado<GUILoginSelect>(), "OnFTBLogin");
    Correr(() => EstadoActual() == "GUILoginFTB");
    Pulsar(login, "OnSalir");
    Correr(() => EstadoActual() == "GUILoginSelect");

    // Facebook solo muestra el fondo
    PanelesFullscreen paneles = Object.FindObjectOfType<PanelesFullscreen>();
    paneles.OcultarFondo();
    Pulsar(Estado<GUILoginSelect>(), "OnFacebookLogin");
    Correr(() => EstadoActual() == "GUILoginFacebook");
    Assert.True(paneles.spFondo.gameObject.activeInHierarchy);
    Assert.Equal(1f, paneles.spFondo.alpha);
    Pasar(2f);
    Assert.Equal("GUILoginFacebook", EstadoActual());
    Assert.Empty(Servidor.Sesiones);
  }

  [Fact]
  public void CrearUnPersonajeEnTresPasosYEntrarEnCasa()
  {
    GUIDatosPersonaje datos = Registrarse();
    Cuenta cuenta = Servidor.Sesiones[UtilidadesRedRegistro.TicketActual.ticket].cuenta;
    Assert.Equal("Nombre", datos.LabelNombreJugadorInput.text);
    Assert.False(datos.BotonAceptar.activeSelf);

    // Paso 1: un nombre cogido (el del jugador sembrado, escrito en minusculas) se rechaza
    Pulsar(datos, "OnValidarNombre", " jugador ");
    Pulsar(datos, "OnValidarEdad", "30");
    Assert.Equal("25", datos.LabelEdadJugadorInput.text);
    ElegirPais(datos, "Argentina");
    ElegirPosicion(datos, "Delantero", "100", "7");
    Assert.Equal("DELANTERO (7)", datos.LabelPosicionJugadorInput.text);
    Assert.True(datos.BotonAceptar.activeSelf);
    Pulsar(datos, "OnAceptar");
    Correr(() => Mensaje() != null);
    Assert.Equal("ERROR: Ese nombre ya está cogido", Mensaje());
    Assert.Equal("GUIDatosPersonaje", EstadoActual());
    Cerrar();
    Pulsar(datos, "OnValidarNombre", "  pepe gol ");
    Assert.Equal("PEPE GOL", datos.LabelNombreJugador.text);
    Pulsar(datos, "OnAceptar");
    Correr(() => EstadoActual() == "GUICreadorPersonajes");

    // Paso 2: las paginas de cada parte, los conjuntos del servidor y el avatar vestido con el primero
    GUICreadorPersonajes creador = Estado<GUICreadorPersonajes>();
    Character avatar = creador.Jugador.GetComponentInChildren<Character>();
    Correr(() => Paginas(creador.PanelRopa) == 3 && !creador.SpinnerCargando.activeSelf);
    Assert.Equal(4, Paginas(creador.PanelCabeza));
    Assert.Contains("camisa-1_101.png", avatar.GetConfigString());
    foreach (UIPanelPageController panel in new[] { creador.PanelCabeza, creador.PanelPelo, creador.PanelColorPiel, creador.PanelColorPelo, creador.PanelColorPelo })
    {
      Pulsar(panel, "OnNextPage");
    }
    // El panel de ropa recibe sus paginas cuando llegan los conjuntos, despues de su Start: se manda
    // la pagina elegida como la manda el panel
    Pulsar(creador, "OnCambiarRopa", 2);
    Correr(() => avatar.IsCharacterReady && avatar.GetConfigString().Contains("camisa-1_121.png"));
    Character.Cabeza cabeza = avatar.Cabezas[1];
    Assert.Same(cabeza.TexturasPiel[1], Pieza(avatar, "cabeza-2").material.mainTexture);
    Assert.False(Pieza(avatar, "cabeza-1").enabled);
    Assert.Same(cabeza.Pelos[1].Texturas[2], Pieza(avatar, "pelo-2").material.mainTexture);
    Assert.Same(avatar.SkinTextures[1], Pieza(avatar, "manos-1").material.mainTexture);
    Pulsar(creador, "OnAceptar");
    Correr(() => EstadoActual() == "GUIFirmaContrato");

    // Paso 3: la ficha con la foto, los recursos y las habilidades de partida
    GUIFirmaContrato firma = Estado<GUIFirmaContrato>();
    Assert.Equal(512, firma.TexturaRetrato.mainTexture.width);
    Assert.Equal(new[] { "PEPE GOL", "25", "7", "DEL", "NACIONALIDAD ARGENTINA", string.Format("{0:N0}", 2000), "20", "+10 ATAQUE", "+20 ENERGÍA" },
      new[] { firma.LabelNombreJugador, firma.LabelEdadJugador, firma.LabelDorsalJugador, firma.LabelPosicionJugador, firma.LabelNacionalidad,
        firma.LabelDineroInicial, firma.LabelEscudosInicial, firma.LabelAtaque, firma.LabelEnergia }.Select(l => l.text));
    Correr(() => firma.BotonFirmar.activeSelf);
    Pulsar(firma, "OnAceptar");
    Assert.True(firma.FirmaJugador.activeSelf);
    Correr(() => Application.loadedLevelName == "Home");

    Personaje p = cuenta.personaje;
    Assert.True(p.creado);
    Assert.Equal(("PEPE GOL", 25, 10, 7, 2), (p.nombre, p.edad, p.idposicion, p.dorsal, p.idpais));
    Assert.Equal((1, 1, 1, 2, 3), (p.cabeza, p.pelo, p.piel, p.colorpelo, p.conjuntoropa));
    Assert.Equal(new[] { 121, 122, 123, 124 }, p.equipo.Values.Select(id => p.objetos.First(o => o.id == id).idobjeto).OrderBy(x => x));

    // Al volver a abrir el juego, el dispositivo entra directo en casa
    Application.LoadLevel("Login");
    Correr(() => Application.loadedLevelName == "Login");
    Correr(() => Application.loadedLevelName == "Home");
    Assert.False(UtilidadesRedRegistro.TicketActual.alta);
  }

  [Fact]
  public void LosDatosSeCompruebanAntesDeSeguir()
  {
    GUIDatosPersonaje datos = Registrarse();
    Pulsar(datos, "OnAceptar");
    Correr(() => Mensaje() != null);
    Assert.Equal("ERROR: Revisa los datos de tu jugador", Mensaje());
    Cerrar();

    // Una edad que no es un numero se queda en 18; el 1 es solo de porteros; un nombre en blanco no vale
    Pulsar(datos, "OnValidarEdad", "veinte");
    Assert.Equal("18", datos.LabelEdadJugadorInput.text);
    ElegirPosicion(datos, "DefensaCentralIzquierdo", "1", "x", "99");
    Assert.Equal("CENTRAL IZQUIERDO (99)", datos.LabelPosicionJugadorInput.text);
    ElegirPais(datos, "México");
    Assert.Equal("MÉXICO", datos.LabelPaisJugadorInput.text);
    Pulsar(datos, "OnValidarNombre", "   ");
    Pulsar(datos, "OnAceptar");
    Correr(() => Mensaje() != null);
    Assert.Equal("ERROR: Ese nombre ya está cogido", Mensaje());
    Assert.Equal("GUIDatosPersonaje", EstadoActual());
  }

  [Fact]
  public void VolverAtrasConservaLoElegidoYElAzarNoSeSaleDeLasOpciones()
  {
    GUIDatosPersonaje datos = Registrarse();
    Rellenar(datos, "Zurdo");
    GUICreadorPersonajes creador = Estado<GUICreadorPersonajes>();
    Correr(() => Paginas(creador.PanelRopa) == 3 && !creador.SpinnerCargando.activeSelf);
    Character avatar = creador.Jugador.GetComponentInChildren<Character>();
    for (int i = 0; i < 30; i++)
    {
      Pulsar(creador, "OnRandom");
      Assert.InRange(creador.CabezaSeleccionada, 0, 3);
      Assert.InRange(creador.RopaSeleccionada, 0, 2);
      Assert.True(Pieza(avatar, "cabeza-" + (creador.CabezaSeleccionada + 1)).enabled);
    }
    // El avatar se viste con el conjunto elegido al azar
    do
    {
      Correr(() => !creador.SpinnerCargando.activeSelf);
      Pulsar(creador, "OnRandom");
    } while (creador.RopaSeleccionada == 0);
    Correr(() => !creador.SpinnerCargando.activeSelf && avatar.GetConfigString().Contains("camisa-1_" + (101 + 10 * creador.RopaSeleccionada) + ".png"));
    int ropa = creador.RopaSeleccionada, cabeza = creador.CabezaSeleccionada;

    Pulsar(creador, "OnAtras");
    Correr(() => EstadoActual() == "GUIDatosPersonaje");
    Assert.Equal("ZURDO", datos.LabelNombreJugadorInput.text);
    Assert.True(datos.BotonAceptar.activeSelf);
    Pulsar(datos, "OnAceptar");
    Correr(() => EstadoActual() == "GUICreadorPersonajes");
    Pulsar(creador, "OnAceptar");
    Correr(() => EstadoActual() == "GUIFirmaContrato");
    Pulsar(Estado<GUIFirmaContrato>(), "OnAtras");
    Correr(() => EstadoActual() == "GUICreadorPersonajes");
    Assert.Equal((ropa, cabeza), (creador.RopaSeleccionada, creador.CabezaSeleccionada));
    Assert.False(creador.SpinnerCargando.activeSelf);
  }

  [Fact]
  public void SiElServidorRechazaElContratoSeAvisaYSeFirmaConOtroNombre()
  {
    GUIDatosPersonaje datos = Registrarse();
    Cuenta cuenta = Servidor.Sesiones[UtilidadesRedRegistro.TicketActual.ticket].cuenta;
    Rellenar(datos, "Pichichi");
    GUICreadorPersonajes creador = Estado<GUICreadorPersonajes>();
    Pulsar(creador, "OnAceptar");
    Correr(() => EstadoActual() == "GUIFirmaContrato");
    // Otro jugador se queda el nombre entre la comprobacion y la firma
    Servidor.Personajes.First().nombre = "PICHICHI";
    GUIFirmaContrato firma = Estado<GUIFirmaContrato>();
    Pulsar(firma, "OnAceptar");
    Correr(() => Mensaje() != null);
    Assert.Equal("ERROR: Ese nombre ya está cogido", Mensaje());
    Cerrar();
    Pasar(3f);
    Assert.Equal(("CreadorPersonaje", "GUIFirmaContrato"), (Application.loadedLevelName, EstadoActual()));
    Assert.False(cuenta.personaje.creado);
    Assert.NotEqual("PICHICHI", Config.ConfigActual.cuenta.nombreusuario);

    // De vuelta a los datos, con otro nombre se firma
    Pulsar(firma, "OnAtras");
    Correr(() => EstadoActual() == "GUICreadorPersonajes");
    Pulsar(creador, "OnAtras");
    Correr(() => EstadoActual() == "GUIDatosPersonaje");
    Pulsar(datos, "OnValidarNombre", "Goleador");
    Pulsar(datos, "OnAceptar");
    Correr(() => EstadoActual() == "GUICreadorPersonajes");
    Pulsar(creador, "OnAceptar");
    Correr(() => EstadoActual() == "GUIFirmaContrato" && firma.BotonFirmar.activeSelf);
    Pulsar(firma, "OnAceptar");
    Correr(() => Application.loadedLevelName == "Home");
    Assert.Equal("GOLEADOR", cuenta.personaje.nombre);
    Assert.True(cuenta.personaje.creado);
  }

  [Fact]
  public void SiSeCaeLaRedAlCrearElPersonajeSeAvisaYSeSigue()
  {
    // El juego se vuelve a abrir a medio crear el personaje: entra con su sesion directo al creador
    Registrarse();
    Application.LoadLevel("Login");
    Correr(() => Application.loadedLevelName == "Login");
    Correr(() => Application.loadedLevelName == "CreadorPersonaje");
    GUIDatosPersonaje datos = Estado<GUIDatosPersonaje>();
    Correr(() => datos.TablaSelectorPais.GetComponentsInChildren<UIPaisSeleccionable>(true).Length == 8);
    Pulsar(datos, "OnValidarNombre", "Ariete");
    Pulsar(datos, "OnValidarEdad", "20");
    ElegirPais(datos, "Brasil");
    ElegirPosicion(datos, "Delantero", "9");

    // Sin red, la comprobacion del nombre falla: se avisa y el boton vuelve para intentarlo otra vez
    System.Action volver = CaerServidor();
    Pulsar(datos, "OnAceptar");
    Correr(() => Mensaje() != null);
    Cerrar();
    Assert.True(datos.BotonAceptar.activeSelf);
    volver();
    Pulsar(datos, "OnAceptar");
    Correr(() => EstadoActual() == "GUICreadorPersonajes");

    // Sin red, las texturas de otro conjunto no llegan: el avatar queda listo y el creador no se queda cargando
    GUICreadorPersonajes creador = Estado<GUICreadorPersonajes>();
    Correr(() => Paginas(creador.PanelRopa) == 3 && !creador.SpinnerCargando.activeSelf);
    volver = CaerServidor();
    Pulsar(creador, "OnCambiarRopa", 2);
    Assert.True(creador.SpinnerCargando.activeSelf);
    Correr(() => !creador.SpinnerCargando.activeSelf);
    volver();
  }

  public override void Dispose()
  {
    Motor.Teclado = null;
    base.Dispose();
  }

  /// <summary>Desde el arranque hasta la eleccion de entrada</summary>
  void Elegir()
  {
    Precargar();
    Correr(() => EstadoActual() == "GUILoginSelect");
  }

  GUILoginFTB AlLogin()
  {
    Elegir();
    Pulsar(Estado<GUILoginSelect>(), "OnFTBLogin");
    Correr(() => EstadoActual() == "GUILoginFTB");
    return Estado<GUILoginFTB>();
  }

  /// <summary>Registro anonimo hasta los datos del personaje, con la lista de paises ya llegada</summary>
  GUIDatosPersonaje Registrarse()
  {
    Elegir();
    Pulsar(Estado<GUILoginSelect>(), "OnCrearPersonaje");
    Correr(() => EstadoActual() == "GUIDatosPersonaje");
    GUIDatosPersonaje datos = Estado<GUIDatosPersonaje>();
    Correr(() => datos.TablaSelectorPais.GetComponentsInChildren<UIPaisSeleccionable>(true).Length == 8);
    return datos;
  }

  /// <summary>Datos validos de un jugador hasta pasar al aspecto</summary>
  void Rellenar(GUIDatosPersonaje datos, string nombre)
  {
    Pulsar(datos, "OnValidarNombre", nombre);
    Pulsar(datos, "OnValidarEdad", "20");
    ElegirPais(datos, "Brasil");
    ElegirPosicion(datos, "MedioCentral", "8");
    Pulsar(datos, "OnAceptar");
    Correr(() => EstadoActual() == "GUICreadorPersonajes");
  }

  /// <summary>Abre el selector de paises y pulsa el de ese nombre (la lista va en orden alfabetico)</summary>
  void ElegirPais(GUIDatosPersonaje datos, string pais)
  {
    Pulsar(datos, "AbrirSelectorPais");
    Correr(() => datos.SelectorPais.activeSelf);
    UIPaisSeleccionable[] lista = datos.TablaSelectorPais.GetComponentsInChildren<UIPaisSeleccionable>(true);
    Assert.Equal(lista.Select(p => p.name).OrderBy(n => n, System.StringComparer.CurrentCulture), lista.Select(p => p.name));
    Pulsar(lista.First(p => p.name == pais), "OnClick");
    Correr(() => !datos.SelectorPais.activeSelf);
  }

  /// <summary>Abre el selector de posicion, marca la casilla y escribe dorsales hasta que uno vale</summary>
  void ElegirPosicion(GUIDatosPersonaje datos, string posicion, params string[] dorsales)
  {
    Queue<string> tecleos = new Queue<string>(dorsales);
    List<string> pedidos = new List<string>();
    Motor.Teclado = indicacion =>
    {
      pedidos.Add(indicacion);
      return tecleos.Dequeue();
    };
    Pulsar(datos, "AbrirSelectorPosicion");
    Correr(() => datos.SelectorPosicion.activeSelf);
    Pulsar(datos.SelectorPosicion.transform.Find(posicion).GetComponent<UICheckbox>(), "OnClick");
    Correr(() => !datos.SelectorPosicion.activeSelf);
    Assert.Equal(dorsales.Select(d => "Elige tu dorsal"), pedidos);
    Assert.Equal(dorsales.Last(), datos.LabelDorsalJugador.text);
  }

  /// <summary>El mensaje basico que el jugador tiene delante ("TITULO: texto"), o null</summary>
  static string Mensaje()
  {
    GUIMensajeBasico panel = Mensaje<GUIMensajeBasico>();
    return panel == null ? null : panel.widgetsMensajes.lbTitulo.text + ": " + panel.widgetsMensajes.lbMensaje.text;
  }

  static void Cerrar()
  {
    Pulsar(Object.FindObjectsOfType<GUIMensajeBasico>().First(m => m.pMain.gameObject.activeInHierarchy), "OnAceptar");
  }

  static int Paginas(UIPanelPageController panel)
  {
    return panel.Grid.GetComponentsInChildren<UIPanelPageElement>(true).Length;
  }

  static Renderer Pieza(Character avatar, string nombre)
  {
    return avatar.MyCharacter.transform.Find(nombre).GetComponent<Renderer>();
  }
}
