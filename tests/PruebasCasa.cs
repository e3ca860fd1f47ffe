/*
 * Drives the Home scene and the screens it links to against the test game server, checking both
 * the widgets and the server's copy of the player. Most tests change Yo or the server world first,
 * enter the game, then call screen handlers by name with Pulsar and wait with Correr or Pasar
 * before asserting. Abrir and EntrarHastaLaBonificacion wrap the common wait for a state to become
 * current. Recorrido turns the logged state lines in Vistos into the ordered trail of screens,
 * which the tests use to check that the daily bonus and the news appear once per session, each
 * returning to GUIPrincipal.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Trabajos de Home: la pantalla principal, la bonificacion diaria, las noticias, el correo, las
/// misiones, las fotos, los fans, la barra de recursos y la de menu con los enlaces a secciones
/// </summary>
public class PruebasCasa : PruebaJuego
{
  /// <summary>
  /// Reads the account named jugador from the server, so values read after an action are what the
  /// server stored, not what the client shows.
  /// </summary>
  Personaje Yo => Servidor.Cuentas.First(c => c.usuario == "jugador").personaje;

  /// <summary>Entra hasta la bonificacion diaria que Home abre sola y espera a que llegue</summary>
  GUIDailyBonus EntrarHastaLaBonificacion()
  {
    EntrarComoJugador();
    // The bonus state becomes current before its panel is active; waiting for both lets callers
    // read the panel straight away.
    Correr(() => EstadoActual() == "GUIDailyBonus");
    GUIDailyBonus bonus = Estado<GUIDailyBonus>();
    Correr(() => bonus.Panel.activeSelf);
    return bonus;
  }

  /// <summary>Pulsa un boton de la casa y espera a su pantalla</summary>
  T Abrir<T>(GUIPrincipal casa, string manejador) where T : GUIEstadoBase
  {
    Pulsar(casa, manejador);
    // Compares the current state name with the type name, so T has to be the class named exactly
    // like its state.
    Correr(() => EstadoActual() == typeof(T).Name);
    return Estado<T>();
  }

  static string[] Titulos(Component lista)
  {
    // Takes the first UILabel under each direct child, in child order, so each row yields one
    // title.
    return lista.transform.Cast<Transform>().Select(f => f.GetComponentInChildren<UILabel>().text).ToArray();
  }

  /// <summary>Los estados de juego por los que ha pasado el jugador, en orden</summary>
  string[] Recorrido()
  {
    // Keeps the lines that start with 'Estado: GUI', drops any that contain Login, and cuts the
    // 8-character 'Estado: ' prefix, so 'Estado: GUIMail' becomes 'GUIMail'.
    return Vistos.Where(v => v.StartsWith("Estado: GUI") && !v.Contains("Login")).Select(v => v.Substring(8)).ToArray();
  }

  [Fact]
  public void CasaCargaLaCasaAvisaDeCorreoYMisionesYSubeElRetrato()
  {
    EntrarComoJugador();
    GUIPrincipal casa = Estado<GUIPrincipal>();
    // Waits for the house to load and for both badges to show before their counts are read.
    Correr(() => casa.procesoCarga.CasaCargada && casa.goMailNuevos.activeSelf && casa.btnMisionesNuevas.activeSelf);
    // Dos correos sin leer, cuatro misiones nuevas
    Assert.Equal("2", casa.lbMailNuevos.text);
    Assert.Equal("4", casa.btnMisionesNuevas.GetComponentInChildren<UILabel>().text);
    Assert.False(casa.btnMisiones.activeSelf);
    // El avatar lleva la camiseta del servidor y su retrato llega al servidor, que lo sirve en la CDN
    string retrato = ServidorJuego.Md5("capturas_" + Yo.idpersonaje) + ".png";
    // The portrait name is the MD5 of 'capturas_' plus the character id, followed by '.png'; the
    // wait ends when the server's CDN holds that key.
    Correr(() => Servidor.Cdn.ContainsKey(retrato));
    Assert.True(casa.Jugador.GetComponentsInChildren<Renderer>().First(r => r.name == "camisa-1").enabled);

    // Una vez por sesion: la bonificacion diaria, luego las noticias, luego la casa con su loft
    Correr(() => EstadoActual() == "GUIDailyBonus");
    Correr(() => Estado<GUIDailyBonus>().Panel.activeSelf);
    Pulsar(Estado<GUIDailyBonus>(), "OnCerrar");
    Correr(() => EstadoActual() == "GUINews");
    Pulsar(Estado<GUINews>(), "OnCerrar");
    // Waits for the loading panel to hide, so the loft exists before it is compared.
    Correr(() => EstadoActual() == "GUIPrincipal" && !casa.pnFullScreen.pnLoading.gameObject.activeSelf);
    Assert.Equal(GameObject.FindGameObjectWithTag("Loft").GetComponent<LoftControl>(), casa.DatosLoft);
    Assert.Equal(casa.DatosLoft.Anclas.AnclaInventario, casa.btnInventario.target);
    Pulsar(Abrir<GUIMail>(casa, "OnMail"), "OnCerrar");
    // The two seconds let the return from mail be logged; every overlay closes back to
    // GUIPrincipal, so it sits between each pair in the trail.
    Pasar(2);
    Assert.Equal(new[] { "GUIPrincipal", "GUIDailyBonus", "GUIPrincipal", "GUINews", "GUIPrincipal", "GUIMail", "GUIPrincipal" }, Recorrido());
  }

  [Fact]
  public void ArrastrarMueveLaVistaDeLaCasaHastaLosLimitesDelLoft()
  {
    GUIPrincipal casa = EntrarEnCasa();
    Correr(() => casa.DatosLoft.gameObject.tag == "Loft");
    ScrollCasa arrastre = casa.PanelGUI.GetComponentInChildren<ScrollCasa>();
    Vector3 gui = casa.GUICamera.transform.position;
    // A small negative drag starts the motion; three seconds let the inertia run until the view
    // stops at the right limit.
    Pulsar(arrastre, "OnDrag", new Vector2(-25f, 0f));
    // La inercia la lleva hasta el limite derecho, y la camara de la interfaz la sigue
    Pasar(3);
    // The last argument is xUnit's decimal precision, so x must match to three places.
    Assert.Equal(casa.DatosLoft.limitePanCamaraDrcha, casa.CamaraJugador.transform.position.x, 3);
    Assert.Equal(gui.x + casa.DatosLoft.limitePanCamaraDrcha, casa.GUICamera.transform.position.x, 3);
    // A drag of 500 would overshoot, so the view must stop at the left limit and go no further.
    Pulsar(arrastre, "OnDrag", new Vector2(500f, 0f));
    Pasar(1);
    Assert.Equal(casa.DatosLoft.limitePanCamaraIzda, casa.CamaraJugador.transform.position.x, 3);
  }

  [Fact]
  public void LaBonificacionDiariaMuestraLosDiasYDesvelaElPremioDeHoy()
  {
    // Ayer recogio el primero: hoy toca el segundo
    Yo.diaBonus = DateTime.UtcNow.Date.AddDays(-1);
    // A streak of 1 with yesterday's date makes today the second day, so slot 1 is the one that is
    // highlighted and then revealed.
    Yo.rachaBonus = 1;
    // The credits are read before entering because the server pays the prize when the screen
    // opens, before OnRecoger is called.
    int dinero = Yo.dinero;
    GUIDailyBonus bonus = EntrarHastaLaBonificacion();
    // Today's slot stays blank until the prize is collected, while the prize itself shows in the
    // separate widget for today.
    Assert.Equal(new[] { "500 créditos", "", "2 escudos", "2.500 créditos", "5 escudos" }, bonus.widgetsPremios.Select(w => w.lbNombre.text));
    Assert.Equal("1.000 créditos", bonus.widgetsPremioHoy.lbNombre.text);
    Assert.True(bonus.Panel.activeSelf && bonus.widgetsPremios[1].spResalteDia.activeSelf);
    // The reveal and the exit button stay hidden until OnRecoger.
    Assert.False(bonus.RecompensaHoy.activeSelf || bonus.btnSalir.activeSelf);
    Assert.Equal(dinero + 1000, Yo.dinero);

    Pulsar(bonus, "OnRecoger");
    // Collecting writes the prize into slot 1, stamps it, and hides the collect button.
    Assert.Equal("1.000 créditos", bonus.widgetsPremios[1].lbNombre.text);
    Assert.True(bonus.widgetsPremios[1].anSello.gameObject.activeSelf && bonus.RecompensaHoy.activeSelf && bonus.btnSalir.activeSelf);
    Assert.False(bonus.btnRecoger.activeSelf);
    Pulsar(bonus, "OnCerrar");
    Correr(() => EstadoActual() == "GUINews");
    // Closing hides the panel and moves on to the news.
    Assert.False(bonus.Panel.activeSelf);
    Assert.Equal(new[] { "GUIPrincipal", "GUIDailyBonus", "GUIPrincipal", "GUINews" }, Recorrido());
  }

  [Fact]
  public void ConLaBonificacionYaRecogidaLaPantallaSeCierraSola()
  {
    // A bonus date of today means the prize was already collected: the state opens and closes by
    // itself, and no credits are added.
    Yo.diaBonus = DateTime.UtcNow.Date;
    int dinero = Yo.dinero;
    EntrarComoJugador();
    Correr(() => EstadoActual() == "GUINews");
    Assert.Equal(new[] { "GUIPrincipal", "GUIDailyBonus", "GUIPrincipal", "GUINews" }, Recorrido());
    // The state is fetched by name because it is no longer the current one.
    Assert.False(((GUIDailyBonus)StateManager.Instance.GetStateObject("GUIDailyBonus")).Panel.activeSelf);
    Assert.Equal(dinero, Yo.dinero);
  }

  [Fact]
  public void SinPremiosLaBonificacionDejaLosDiasVaciosYSeCierra()
  {
    ((JArray)Servidor.Mundo["dailybonus"]).Clear();
    // With the server's prize list emptied, no day is stamped or highlighted, yet collecting still
    // shows the exit button and closing still reaches the news.
    GUIDailyBonus bonus = EntrarHastaLaBonificacion();
    Assert.All(bonus.widgetsPremios, w => Assert.False(w.anSello.gameObject.activeSelf || w.spResalteDia.activeSelf));
    Pulsar(bonus, "OnRecoger");
    Assert.True(bonus.btnSalir.activeSelf);
    Pulsar(bonus, "OnCerrar");
    Correr(() => EstadoActual() == "GUINews");
  }

  [Fact]
  public void LasNoticiasLlenanSusCasillasYLlevanASuSeccionOASuEnlace()
  {
    Pulsar(EntrarHastaLaBonificacion(), "OnCerrar");
    Correr(() => EstadoActual() == "GUINews");
    GUINews noticias = Estado<GUINews>();
    // The titles fill in after the state becomes current, so the first one is awaited.
    Correr(() => noticias.noticias.listado[0].lbTitulo.text != "");
    Assert.Equal(new[] { "¡Empieza la Copa de Primavera!", "Nuevas botas en la tienda", "Fabrica tu equipación", "Síguenos" },
      noticias.noticias.listado.Select(n => n.lbTitulo.text));
    Assert.Contains(DateTime.Today.Year.ToString(), noticias.lbFecha.text);
    // El banner y una noticia sin seccion abren su enlace
    Pulsar(noticias.noticias.btnBanner, "OnClick");
    Pulsar(noticias.noticias.listado[3].btnNoticia, "OnClick");
    // Motor.UrlsAbiertas keeps the opened links in order: the banner's comes first, then the
    // fourth item's, which has no section and so opens its link.
    Assert.Equal(new[] { "https://www.example.org/promo", "https://www.example.org/noticias" }, Motor.UrlsAbiertas);
    Pulsar(noticias, "OnCerrar");
    Correr(() => EstadoActual() == "GUIPrincipal");

    // Abiertas desde la casa, una noticia con seccion lleva a su escena y su estado
    Pulsar(Abrir<GUINews>(Estado<GUIPrincipal>(), "OnNews").noticias.listado[1].btnNoticia, "OnClick");
    // Opened again from the house, the second item has a section and loads the Tienda scene
    // straight into GUITiendaObjetos.
    Correr(() => Application.loadedLevelName == "Tienda" && EstadoActual() == "GUITiendaObjetos");
  }

  [Fact]
  public void UnasNoticiasQueNoCuadranConLasCasillasSeRechazan()
  {
    ((JArray)Servidor.Mundo["noticias"]["listado"]).RemoveAt(0);
    // One news entry was removed on the server, so the list no longer fits the slots: a basic
    // message shows and every title stays empty.
    Pulsar(EntrarHastaLaBonificacion(), "OnCerrar");
    Correr(() => EstadoActual() == "GUINews");
    EsperarMensaje<GUIMensajeBasico>();
    Assert.All(Estado<GUINews>().noticias.listado, n => Assert.Equal("", n.lbTitulo.text));
  }

  [Fact]
  public void ElCorreoFiltraMarcaLeidoYBorraEnElServidor()
  {
    // Un tercer correo, sin seccion ni imagen: dos avisos y un reto
    Yo.correo.Add(new MensajeCorreo { id = 900, idmensaje = 900, titulo = "Nuevo fan", cuerpo = "AMIGO se ha hecho fan tuyo", categoria = 1,
      fecha = DateTime.UtcNow.AddHours(-3), seccion = "", subseccion = "" });
    GUIPrincipal casa = EntrarEnCasa();
    // Waits for the badge to count the added mail, three unread in all.
    Correr(() => casa.lbMailNuevos.text == "3");
    GUIMail correo = Abrir<GUIMail>(casa, "OnMail");
    // Reads the total, notifications and challenges counts, in that order.
    Func<string[]> cuentas = () => new[] { correo.panelIzquierdo.lbTotalMensajes.text, correo.panelIzquierdo.lbMensajesNotifiaciones.text, correo.panelIzquierdo.lbMensajesRetos.text };
    Assert.Equal(new[] { "3", "2", "1" }, cuentas());
    Assert.Equal("Nuevo fan", Titulos(correo.ListadoMails).Last());
    Pulsar(correo, "OnFiltrarRetos");
    Assert.Equal(new[] { "Te han retado" }, Titulos(correo.ListadoMails));
    Pulsar(correo, "OnFiltrarNotificaciones");
    // The filtered order is not checked, so the titles are sorted before comparing.
    Assert.Equal(new[] { "¡Bienvenido!", "Nuevo fan" }, Titulos(correo.ListadoMails).OrderBy(t => t));
    Pulsar(correo, "OnFiltrarTodos");

    // Abrir uno sin leer lo marca leido en el servidor; sin seccion no hay boton de ir
    Pulsar(correo.ListadoMails.transform.Find("900").GetComponent<MensajeMailController>(), "OnClick");
    // The row opened above is found by the mail id used as its name; the letter shows its title
    // and shows its date, three hours back, as 'hace 3 Horas'.
    Assert.Equal("Nuevo fan", correo.cartaEmergente.lbTitulo.text);
    Assert.Equal("hace 3 Horas", correo.cartaEmergente.lbFecha.text);
    Assert.False(correo.cartaEmergente.btnIrA.activeSelf);
    // Marking a mail read is a server request, so the wait ends when the server's copy has leido
    // set.
    Correr(() => Yo.correo.First(m => m.id == 900).leido);
    Pulsar(correo, "OnCerrarMail");
    // After the letter closes, the row switches to the read background.
    Assert.Equal("bg-celda-leido", correo.ListadoMails.transform.Find("900").GetComponent<MensajeMailController>().spFondo.spriteName);

    // Borrarlo pide confirmacion: cancelar no borra, aceptar si
    Pulsar(correo.ListadoMails.transform.Find("900").GetComponent<MensajeMailController>(), "OnClick");
    Pulsar(correo, "OnIntentoBorrarMensaje");
    Assert.Equal("¿BORRAR ESTE MENSAJE?", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnCancelar");
    // One second passes with no deletion after cancelling, and the server still holds all 3 mails.
    Pasar(1);
    Assert.Equal(3, Yo.correo.Count);
    Pulsar(correo, "OnIntentoBorrarMensaje");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    // Accepting deletes the mail on the server, and the total drops from 3 to 2.
    Correr(() => cuentas()[0] == "2");
    Assert.DoesNotContain(Yo.correo, m => m.id == 900);

    // Borrar todos con el filtro de retos borra solo los retos
    Pulsar(correo, "OnFiltrarRetos");
    // With the challenge filter on, deleting all removes only the one challenge, leaving a total
    // of 1, notifications at 1 and challenges at 0.
    Pulsar(correo, "OnIntentoBorrarTodos");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => cuentas()[0] == "1");
    Assert.Equal(new[] { "1", "1", "0" }, cuentas());
    Assert.Equal(new[] { "¡Bienvenido!" }, Titulos(correo.ListadoMails));
    Assert.Equal(new[] { "¡Bienvenido!" }, Yo.correo.Select(m => m.titulo));

    // De vuelta en casa, el aviso cuenta el que queda sin leer
    Pulsar(correo, "OnCerrar");
    Correr(() => EstadoActual() == "GUIPrincipal" && casa.lbMailNuevos.text == "1");
  }

  [Fact]
  public void UnCorreoLlevaASuSeccion()
  {
    GUIMail correo = Abrir<GUIMail>(EntrarEnCasa(), "OnMail");
    // The welcome mail has a section, so its letter shows the go-to button, and OnIrA loads the
    // Carrera scene.
    MensajeMailController bienvenida = correo.ListadoMails.GetComponentsInChildren<MensajeMailController>().First(m => m.msg.titulo == "¡Bienvenido!");
    Pulsar(bienvenida, "OnClick");
    Assert.True(correo.cartaEmergente.btnIrA.activeSelf);
    Pulsar(correo, "OnIrA");
    Correr(() => Application.loadedLevelName == "Carrera" && EstadoActual() == "GUICarrera");
  }

  [Fact]
  public void LasMisionesSeListanConSuRecompensaYLlevanASuSeccion()
  {
    GUIPrincipal casa = EntrarEnCasa();
    Correr(() => casa.btnMisionesNuevas.activeSelf);
    // El icono se menea y vuelve a quedar derecho
    Transform efecto = casa.btnMisionesNuevas.GetComponentInChildren<TweenRotation>().transform;
    Pasar(3);
    Assert.Equal(Quaternion.identity, efecto.rotation);
    // El aviso de misiones nuevas ensena una y cuenta las que quedan
    Pulsar(casa, "OnMisionesNuevas");
    // Showing one new mission lowers the badge from 4 to 3, and the message shows that mission's
    // title and credit reward.
    GUIMensajeObtencion aviso = EsperarMensaje<GUIMensajeObtencion>();
    Assert.Equal("Tu primer reto", aviso.widgets.lbTitulo.text);
    Assert.Equal("+300", aviso.widgets.widgetsRecompensas.lbCreditos.text);
    Assert.Equal("3", casa.btnMisionesNuevas.GetComponentInChildren<UILabel>().text);
    Pulsar(aviso, "OnCancelar");

    GUIMisiones misiones = Abrir<GUIMisiones>(casa, "OnMisiones");
    // The rows are built after the state opens, so the count of 4 is awaited.
    Correr(() => misiones.tbListado.transform.childCount == 4);
    Assert.Equal(new[] { "Tu primer reto", "Racha ganadora", "Buscarse la vida", "De compras" }, Titulos(misiones.tbListado));
    Assert.False(misiones.lbNingunElemento.activeSelf);
    UIBloqueRecompensas primera = misiones.tbListado.transform.GetChild(0).GetComponent<MisionListada>().widgets.widgetsRecompensas;
    Assert.Equal(new[] { "+300", "+2", "+10" }, new[] { primera.lbCreditos.text, primera.lbEscudos.text, primera.lbFama.text });
    // The first mission gives no item, so its first item slot is hidden.
    Assert.False(primera.wgItems[0].goElemento.activeSelf);

    // La de la tienda da un objeto; su boton de ir lleva a la tienda de objetos
    Pulsar(misiones.tbListado.transform.GetChild(3).GetComponent<MisionListada>(), "OnClick");
    // Row 3, 'De compras', opens its reward message, and accepting it goes to the object shop.
    GUIMensajeObtencion recompensa = EsperarMensaje<GUIMensajeObtencion>();
    Assert.Equal("De compras", recompensa.widgets.lbTitulo.text);
    Assert.Equal("Camiseta de entreno", recompensa.widgets.widgetsRecompensas.wgItems[0].lbNombre.text);
    Pulsar(recompensa, "OnAceptar");
    Correr(() => Application.loadedLevelName == "Tienda" && EstadoActual() == "GUITiendaObjetos");
  }

  [Fact]
  public void UnaMisionAcabadaSeCobraUnaVezYSeAvisa()
  {
    // One challenge played completes 'Tu primer reto', whose message is then awaited; the bonus
    // dated today counts as already collected.
    Yo.contadores["retosjugados"] = 1;
    Yo.diaBonus = DateTime.UtcNow.Date;
    int dinero = Yo.dinero, escudos = Yo.escudos;
    EntrarEnCasa();
    GUIMensajeObtencion aviso = EsperarMensaje<GUIMensajeObtencion>();
    Assert.Equal("Tu primer reto", aviso.widgets.lbTitulo.text);
    // The server pays 300 credits and 2 shields before the message is dismissed.
    Assert.Equal((dinero + 300, escudos + 2), (Yo.dinero, Yo.escudos));
    BarraRecursosBehavior barra = BarraRecursosBehavior.barraActual;
    // The bar groups credits with '#,0' and shows shields as a plain number.
    Correr(() => barra.ValorDinero.text == Yo.dinero.ToString("#,0") && barra.ValorEscudos.text == Yo.escudos.ToString());
    Pulsar(aviso, "OnCancelar");
    // Two seconds after dismissing, no new message has appeared and the credits are unchanged, so
    // the mission pays only once.
    Pasar(2);
    Assert.Null(Mensaje<GUIMensajeObtencion>());
    Assert.Equal(dinero + 300, Yo.dinero);
  }

  [Fact]
  public void LasFotosSoloApuntanSusDosAcciones()
  {
    GUIPrincipal casa = EntrarEnCasa();
    GUIPhotos fotos = Abrir<GUIPhotos>(casa, "OnPhotos");
    Assert.True(fotos.pnFotos.activeSelf && fotos.CamaraJugador.enabled);
    Assert.False(fotos.pnAlbum.activeSelf);
    Pulsar(fotos, "OnAbrirAlbum");
    Assert.True(fotos.pnAlbum.activeSelf);
    Pulsar(fotos, "OnCerrarAlbum");
    Assert.False(fotos.pnAlbum.activeSelf);
    Pulsar(fotos, "OnCambioPose");
    Pulsar(fotos, "OnTomaFoto");
    // Changing pose and taking a photo each log one line, read here as the last two entries of
    // Motor.Registro.
    Assert.Equal(new[] { "Cuack", "Quark" }, Motor.Registro.TakeLast(2));
    Pulsar(fotos, "OnCerrar");
    Correr(() => EstadoActual() == "GUIPrincipal");
  }

  [Fact]
  public void LosFansSeAgreganPorCodigoYDanPremios()
  {
    foreach (string nombre in new[] { "AMIGO", "AMIGA" })
    {
      // Ids are 90 and 900 plus the current account count, so the two accounts added in the loop
      // get distinct ids.
      Servidor.Cuentas.Add(new Cuenta { idusuario = 90 + Servidor.Cuentas.Count, usuario = nombre.ToLower(),
        personaje = new Personaje { idpersonaje = 900 + Servidor.Cuentas.Count, creado = true, nombre = nombre, nivel = 4 } });
    }
    Personaje amigo = Servidor.Personajes.First(p => p.nombre == "AMIGO"), amiga = Servidor.Personajes.First(p => p.nombre == "AMIGA");
    int escudos = Yo.escudos;
    GUIFans fans = Abrir<GUIFans>(EntrarEnCasa(), "OnFans");
    // Sin fans se ve la pestana de conseguir mas, con el codigo propio
    Correr(() => fans.MasFans.lbTuCodigo.text != "");
    // The code shown as the player's own is the one the server derives for Yo.
    Assert.Equal(Servidor.CodigoFan(Yo), fans.MasFans.lbTuCodigo.text);
    Assert.True(fans.MasFans.pnPanel.gameObject.activeSelf);
    Assert.False(fans.headMisFans.activeSelf || fans.MisFans.pnPanel.gameObject.activeSelf);

    // Un codigo que no existe: el mensaje del servidor
    fans.MasFans.tbAgregable.text = "ZZZZ";
    Pulsar(fans.MasFans, "OnAgregar");
    Assert.Equal("No hay ningún jugador con el código ZZZZ", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");

    // El primer fan da el primer premio; el segundo, el mensaje del servidor
    fans.MasFans.tbAgregable.text = Servidor.CodigoFan(amigo).ToLower();
    // The code is sent in lower case and is still accepted.
    Pulsar(fans.MasFans, "OnAgregar");
    Assert.Equal("¡Premio por tus fans: 3 escudos!", EsperarMensaje<GUIMensajeObtencion>().widgets.lbTitulo.text);
    Correr(() => fans.lbTotalFans.text == "1");
    Assert.True(fans.MisFans.pnPanel.gameObject.activeSelf && fans.headMisFans.activeSelf);
    Pulsar(EsperarMensaje<GUIMensajeObtencion>(), "OnAceptar");
    // Goes back to the add tab, because adding the first fan switched the screen to the fans list.
    Pulsar(fans, "OnCambiarMasFans");
    fans.MasFans.tbAgregable.text = Servidor.CodigoFan(amiga);
    Pulsar(fans.MasFans, "OnAgregar");
    Assert.Equal("¡AMIGA y tú ya sois fans!", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Correr(() => fans.lbTotalFans.text == "2");
    // The list order is not checked, so the names are sorted.
    Assert.Equal(new[] { "AMIGA", "AMIGO" }, fans.MisFans.ListaElementos.GetComponentsInChildren<FanController>().Select(f => f.widgets.nombre.text).OrderBy(n => n));
    // The level label has no space, as in 'NIVEL4'.
    Assert.Equal("NIVEL4", fans.MisFans.ListaElementos.GetComponentInChildren<FanController>().widgets.nivel.text);
    // Con su escudo, de la CDN que dice el servidor
    Correr(() => fans.MisFans.ListaElementos.GetComponentsInChildren<FanController>().All(f => f.widgets.escudo.GetComponent<UITexture>().mainTexture != null));
    // The server's fan list holds the character ids in the order they were added.
    Assert.Equal(new[] { amigo.idpersonaje, amiga.idpersonaje }, Yo.fans);
    // Only the first prize was paid: 3 shields in all.
    Assert.Equal(escudos + 3, Yo.escudos);

    // Los premios: el primero alcanzado, el segundo a dos de tres
    Pulsar(fans, "OnCambiarPremios");
    PremioController[] premios = fans.Premios.ListaElementos.GetComponentsInChildren<PremioController>();
    Assert.Equal(new[] { "3 escudos", "1.000 créditos", "10 escudos" }, premios.Select(p => p.widgets.descripcion.text));
    Assert.Equal("bg-celda-sin-leer", premios[0].widgets.fondo.spriteName);
    // Two of the three fans needed for the second prize give 66.7%, shown rounded as '67%'.
    Assert.Equal("67%", premios[1].widgets.lbProgreso.text);

    // Se cierra de vuelta a casa
    Pulsar(fans, "OnCerrar");
    Correr(() => EstadoActual() == "GUIPrincipal");
  }

  [Fact]
  public void LaBarraDeRecursosMuestraYRecargaEnergiaYEntradas()
  {
    // Energy is set to 5 of 20 and tickets to 1 of 5; 20 shields pay for two refills at 5 each.
    Yo.energiaactual = 5;
    Yo.ticketsactual = 1;
    Yo.escudos = 20;
    Yo.diaBonus = DateTime.UtcNow.Date;
    EntrarEnCasa();
    BarraRecursosBehavior barra = BarraRecursosBehavior.barraActual;
    Correr(() => barra.ValorEnergia.text == "5/20");
    Assert.Equal(new[] { Yo.dinero.ToString("#,0"), "20", "1/5", "NIVEL 1" }, new[] { barra.ValorDinero.text, barra.ValorEscudos.text, barra.ValorTiquets.text, barra.ValorNivel.text });
    // Finds a bar button by its option value.
    Func<EOpcionesBarraRecursos, BottonBarraRecursosBehavior> boton = o => barra.GetComponentsInChildren<BottonBarraRecursosBehavior>().First(b => b.opcion == o);

    // Recargar la energia pide confirmar el coste; cancelar no recarga
    Pulsar(boton(EOpcionesBarraRecursos.Energia), "OnClick");
    Assert.Equal("¿RECARGAR LA ENERGÍA POR 5 ESCUDOS?", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnCancelar");
    Pasar(1);
    // After cancelling, the server still holds 5 energy.
    Assert.Equal(5, Yo.energiaactual);
    Pulsar(boton(EOpcionesBarraRecursos.Energia), "OnClick");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.Equal("Energía recargada", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    // The energy refill costs 5 shields, taking them from 20 to 15; the ticket refill then brings
    // them down to 10.
    Correr(() => barra.ValorEnergia.text == "20/20" && barra.ValorEscudos.text == "15");
    Pulsar(boton(EOpcionesBarraRecursos.Tickets), "OnClick");
    Assert.Equal("¿RECARGAR LAS ENTRADAS POR 5 ESCUDOS?", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => barra.ValorTiquets.text == "5/5" && barra.ValorEscudos.text == "10");
    Assert.Equal((20, 5, 10), (Yo.energiaactual, Yo.ticketsactual, Yo.escudos));
    // Dismisses the notice from the ticket refill.
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");

    // Con la energia llena el servidor se niega y nada cambia
    Pulsar(boton(EOpcionesBarraRecursos.Energia), "OnClick");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.Equal("Tu energía ya está llena", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Pasar(2);
    Assert.Equal("10", barra.ValorEscudos.text);
    Assert.Equal(10, Yo.escudos);

    // El dinero abre el panel de paquetes de creditos
    Pulsar(boton(EOpcionesBarraRecursos.Dinero), "OnClick");
    // The credits button opens the shield purchase panel with its Dinero flag set to true.
    Assert.True(EsperarMensaje<GUICompraEscudos>().Dinero);
  }

  [Fact]
  public void LaBarraDeMenuCargaCadaSeccionYBloqueaLasDeMasNivel()
  {
    // A nivel 5 se ve fabricacion (5) pero no propiedades (7)
    Yo.nivel = 5;
    EntrarEnCasa();
    Correr(() => !BotonMenu(EOpcionesBarraMenu.Propiedades).gameObject.activeSelf);
    Assert.True(BotonMenu(EOpcionesBarraMenu.Crafting).gameObject.activeSelf && BotonMenu(EOpcionesBarraMenu.Retos).gameObject.activeSelf);
    // The current section's label has alpha 1 and the others 0.5; moving to Tienda swaps the
    // values of Home and Tienda.
    Assert.Equal(1f, BotonMenu(EOpcionesBarraMenu.Home).GetComponentInChildren<UILabel>().alpha);
    Assert.Equal(0.5f, BotonMenu(EOpcionesBarraMenu.Tienda).GetComponentInChildren<UILabel>().alpha);
    Pulsar(BotonMenu(EOpcionesBarraMenu.Tienda), "OnClick");
    Correr(() => Application.loadedLevelName == "Tienda" && BotonMenu(EOpcionesBarraMenu.Home).GetComponentInChildren<UILabel>().alpha == 0.5f);
    Assert.Equal(1f, BotonMenu(EOpcionesBarraMenu.Tienda).GetComponentInChildren<UILabel>().alpha);

    // Each option loads the scene named like its enum value and shows the listed state.
    foreach ((EOpcionesBarraMenu opcion, string estado) in new[] {
      (EOpcionesBarraMenu.Opciones, "GUIOpciones"), (EOpcionesBarraMenu.Carrera, "GUICarrera"), (EOpcionesBarraMenu.Crafting, "GUICraft"),
      (EOpcionesBarraMenu.Home, "GUIPrincipal") })
    {
      Pulsar(BotonMenu(opcion), "OnClick");
      Correr(() => Application.loadedLevelName == opcion.ToString() && EstadoActual() == estado);
    }
    // After returning Home, two seconds pass and the properties button stays hidden; the news
    // appear only once in the whole trail.
    Pasar(2);
    Assert.False(BotonMenu(EOpcionesBarraMenu.Propiedades).gameObject.activeSelf);
    // De vuelta en casa no se repiten la bonificacion ni las noticias
    Assert.Equal(1, Recorrido().Count(e => e == "GUINews"));
  }

  [Fact]
  public void UnEnlaceLlevaASuSubseccionEnOtraEscenaOEnLaMisma()
  {
    EntrarEnCasa();
    // En la misma escena solo cambia el estado
    LinkSeccion enlace = new GameObject("Enlace").AddComponent<LinkSeccion>();
    enlace.seccion = "Home";
    enlace.subseccion = "GUIFans";
    Pulsar(enlace, "OnLink");
    Correr(() => EstadoActual() == "GUIFans");
    Assert.Equal("Home", Application.loadedLevelName);
    // En otra, la carga y empieza en la subseccion
    enlace.seccion = "Tienda";
    enlace.subseccion = "GUITiendaItems";
    Pulsar(enlace, "OnLink");
    Correr(() => Application.loadedLevelName == "Tienda" && EstadoActual() == "GUITiendaItems");
    // No line reads exactly 'Estado: GUITienda', so the shop never passed through its cover;
    // DoesNotContain compares whole lines, so the GUITiendaItems line does not match.
    Assert.DoesNotContain("Estado: GUITienda", Vistos);
  }
}
