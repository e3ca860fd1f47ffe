using System;
using System.Collections.Generic;
using System.Linq;
using PRINOTRA;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Trabajos "tienda de objetos", "tienda de sobres", "paquetes de escudos y creditos" y "propiedades",
/// a los que se llega desde Home con las barras de menu y de recursos
/// </summary>
public class PruebasTienda : PruebaJuego
{
  /// <summary>El personaje de la cuenta sembrada, tal como lo tiene el servidor</summary>
  Personaje Jugador { get { return Servidor.Personajes.First(); } }

  public PruebasTienda()
  {
    // Un proceso nuevo del juego empieza sin catalogos descargados y con la tienda de la plataforma vacia
    Catalogo.Escudos = Catalogo.Dinero = null;
    PurchaseManager.Reiniciar();
  }

  #region Tienda de objetos

  [Fact]
  public void LaTiendaDeObjetosMuestraCadaHuecoPruebaElObjetoYLoVende()
  {
    // A la venta: dos camisetas (una de escudos y nivel 4), un pantalon y un balon
    ALaVenta(201, 207, 202, 205);
    GUITiendaObjetos tienda = EntrarEnObjetos();

    // Camisetas: primero las de escudos; la de nivel superior al del jugador, con candado
    Assert.Equal(new[] { "CAMISETA DE GALA", "CAMISETA DE ENTRENO" }, Celdas(tienda).Select(c => c.widgets.lbNombre.text));
    WidgetsObjetoTienda gala = Celdas(tienda)[0].widgets, entreno = Celdas(tienda)[1].widgets;
    Assert.Equal(new[] { true, false, true }, new[] { gala.CosteEscudos.activeSelf, gala.CosteDinero.activeSelf, gala.BloqueNivel.activeSelf });
    Assert.Equal("15", gala.lbCosteEscudos.text);
    Assert.Equal(new[] { false, true, false }, new[] { entreno.CosteEscudos.activeSelf, entreno.CosteDinero.activeSelf, entreno.BloqueNivel.activeSelf });
    Assert.Equal("300", entreno.lbCosteDinero.text);
    Assert.Equal(new[] { "+2", "+3" }, new[] { gala.incrementos.lbIncremento1.text, gala.incrementos.lbIncremento2.text });
    Assert.Equal("icono-habilidad-moral", gala.incrementos.spIncremento2.spriteName);
    Assert.False(gala.incrementos.Incremento3.activeSelf);
    // ...y lo que lleva puesto en ese hueco
    Assert.Equal("Camiseta blanca", tienda.lbNombreObjetoActual.text);
    Assert.Equal("+1", tienda.lbIncremento1.text);
    Assert.False(tienda.Incremento2.activeSelf);

    // Los otros huecos: balones (no lleva ninguno) y amuletos (no hay a la venta)
    Pulsar(tienda, "OnBalones");
    Assert.Equal(new[] { "BALÓN DE REGLAMENTO" }, Celdas(tienda).Select(c => c.widgets.lbNombre.text));
    Assert.Equal("", tienda.lbNombreObjetoActual.text);
    Assert.False(tienda.lbSinElementos.gameObject.activeSelf);
    Pulsar(tienda, "OnAmuletos");
    Assert.Empty(Celdas(tienda));
    Assert.True(tienda.lbSinElementos.gameObject.activeSelf);
    Assert.Equal("No hay amuletos a la venta", tienda.lbSinElementos.text);

    // Pulsar una camiseta se la prueba al jugador; la compra se confirma antes de pedirla
    Pulsar(tienda, "OnCamisetas");
    ObjetoComprableTienda celda = Celdas(tienda)[1];
    Pulsar(celda, "OnClick");
    Correr(() => tienda.PersonajeVestible.GetConfigString().Contains("textura-camisa-1_201") && !tienda.SpinnerEquipando.activeSelf);
    int dinero = Jugador.dinero;
    Pulsar(celda, "OnComprar");
    GUIMensajeBasico confirmacion = EsperarMensaje<GUIMensajeBasico>();
    Assert.Equal("COMPRAR CAMISETA DE ENTRENO", confirmacion.widgetsMensajes.lbTitulo.text);
    Assert.Equal(dinero, Jugador.dinero);
    Pulsar(confirmacion, "OnAceptar");
    GUIMensajeObtencion obtenido = EsperarMensaje<GUIMensajeObtencion>();
    Assert.Equal("¡Has comprado Camiseta de entreno!", obtenido.widgets.lbTitulo.text);
    Assert.Equal(dinero - 300, Jugador.dinero);
    Assert.Single(Jugador.objetos, o => o.idobjeto == 201);
    Correr(() => Barra().ValorDinero.text == string.Format("{0:#,0}", dinero - 300));

    // Aceptar el aviso lleva al equipo del jugador, en Home
    Pulsar(obtenido, "OnAceptar");
    Correr(() => Application.loadedLevelName == "Home" && EstadoActual() == "GUIJugador");
  }

  [Fact]
  public void LaCuentaAtrasBajaYPagarRenuevaLaTienda()
  {
    ALaVenta(201, 202);
    Jugador.tiendaCaduca = DateTime.UtcNow.AddMinutes(30.5);
    GUITiendaObjetos tienda = EntrarEnObjetos();
    Assert.Equal("3", tienda.lbCosteActualizar.text);
    Assert.Contains("30M", tienda.lbTiempoRestante.text);
    Pasar(60);
    Assert.Contains("29M", tienda.lbTiempoRestante.text);

    // Sin escudos para renovarla: el aviso del servidor y la misma tienda
    Jugador.escudos = 2;
    Pulsar(tienda, "ActualizarLista");
    Assert.Equal("No tienes escudos suficientes (3)", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Assert.Equal(new[] { 201, 202 }, Jugador.tienda);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");

    // Pagando: otra seleccion, la cuenta atras desde el principio y los escudos cobrados
    Jugador.escudos = 20;
    Pulsar(tienda, "ActualizarLista");
    Correr(() => tienda.lbTiempoRestante.text.Contains("59M"));
    Assert.Equal(17, Jugador.escudos);
    Assert.NotEqual(new[] { 201, 202 }, Jugador.tienda);
    Correr(() => Barra().ValorEscudos.text == "17");
    string[] camisetas = Jugador.tienda.Select(Objeto).Where(o => (int)o["idcategoria"] == 1).Select(o => ((string)o["nombre"]).ToUpper()).ToArray();
    Assert.Equal(camisetas.OrderBy(n => n), Celdas(tienda).Select(c => c.widgets.lbNombre.text).OrderBy(n => n));
  }

  [Fact]
  public void LasComprasQueNoSeConfirmanOQueElServidorRechazaNoCambianNada()
  {
    ALaVenta(205, 207, 208);
    GUITiendaObjetos tienda = EntrarEnObjetos();
    Pulsar(tienda, "OnBalones");
    int objetos = Jugador.objetos.Count, dinero = Jugador.dinero;

    // Cancelar la confirmacion no pide nada
    Pulsar(Celdas(tienda)[0], "OnComprar");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnCancelar");
    Pasar(2);
    Assert.Equal(dinero, Jugador.dinero);
    Assert.Equal(objetos, Jugador.objetos.Count);

    // Sin creditos suficientes, o un objeto de nivel mayor, el servidor dice por que y no cobra
    Jugador.dinero = 100;
    Pulsar(Celdas(tienda)[0], "OnComprar");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.Equal("No tienes créditos suficientes (500)", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Pulsar(tienda, "OnCamisetas");
    Pulsar(Celdas(tienda)[0], "OnComprar");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.Equal("Necesitas nivel 4", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Assert.Equal(100, Jugador.dinero);
    Assert.Equal(20, Jugador.escudos);
    Assert.Equal(objetos, Jugador.objetos.Count);
    Assert.Null(Mensaje<GUIMensajeObtencion>());

    // Un sobre sin creditos tampoco: la pantalla de resultados vuelve a la lista sin mostrar nada
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    SubirANivel(5);
    DatosJugador.ActualizarRecursos();
    Correr(() => DatosJugador.Jugador.recursos.nivel == 5);
    Pulsar(tienda, "OnCerrar");
    Correr(() => EstadoActual() == "GUITienda");
    Correr(() => Estado<GUITienda>().btnSobres.activeSelf);
    Pulsar(Estado<GUITienda>(), "OnItems");
    GUITiendaItems sobres = Estado<GUITiendaItems>();
    Correr(() => Sobres(sobres).Count == 3);
    int materiales = Jugador.inventario.Sum(p => p.cantidad);
    Pulsar(Sobres(sobres)[0], "OnComprar");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.Equal("No tienes créditos suficientes (500)", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Correr(() => EstadoActual() == "GUITiendaItems");
    Assert.Contains("Estado: GUIResultadosSobre", Vistos);
    Assert.Empty(Object.FindObjectOfType<GUIResultadosSobre>().ContenedorItems.GetComponentsInChildren<ItemSobreAnimado>());
    Assert.Equal(materiales, Jugador.inventario.Sum(p => p.cantidad));
  }

  #endregion

  #region Tienda de sobres

  [Fact]
  public void UnSobreCompradoRevelaSuContenidoQueVaAlInventario()
  {
    SubirANivel(5);
    EntrarEnTienda();
    Assert.True(Estado<GUITienda>().btnSobres.activeSelf);
    Pulsar(Estado<GUITienda>(), "OnItems");
    GUITiendaItems lista = Estado<GUITiendaItems>();
    Correr(() => Sobres(lista).Count == 3);
    Assert.Equal(new[] { "Sobre básico|500|True", "Sobre deportivo|1200|True", "Sobre de campeón|10|False" },
      Sobres(lista).Select(s => s.widgets.lbNombre.text + "|" + s.widgets.lbCoste.text + "|" + s.widgets.spIconoDinero.gameObject.activeSelf));
    Assert.Equal("4 materiales variados", Sobres(lista)[1].widgets.lbDescripcion.text);

    // Comprar el deportivo, tras confirmarlo
    int dinero = Jugador.dinero;
    Dictionary<int, int> antes = Materiales();
    Pulsar(Sobres(lista)[1], "OnComprar");
    Assert.Equal("COMPRAR SOBRE DEPORTIVO", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text);
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => EstadoActual() == "GUIResultadosSobre");
    GUIResultadosSobre resultados = Estado<GUIResultadosSobre>();
    Correr(() => resultados.lbTitulo.text == "SOBRE DEPORTIVO");
    Assert.Equal(dinero - 1200, Jugador.dinero);

    // Se revela un material tras otro y solo al final se puede seguir
    List<ItemSobreAnimado> items = resultados.ContenedorItems.GetComponentsInChildren<ItemSobreAnimado>().ToList();
    Assert.True(items.Count > 1);
    Assert.False(resultados.btnSiguiente.activeSelf);
    Assert.True(items[0].widgets.twInicioAnimacion.enabled);
    Assert.False(items[1].widgets.twInicioAnimacion.enabled);
    Correr(() => items[1].widgets.twInicioAnimacion.enabled);
    Correr(() => resultados.btnSiguiente.activeSelf);
    Assert.True(items.All(i => !i.widgets.twInicioAnimacion.enabled));

    // Lo revelado es lo que el inventario del servidor gano
    Dictionary<int, int> ganado = Materiales().ToDictionary(m => m.Key, m => m.Value - (antes.TryGetValue(m.Key, out int n) ? n : 0));
    Assert.Equal(4, ganado.Values.Sum());
    Assert.Equal(ganado.Where(g => g.Value > 0).Select(g => (string)Material(g.Key)["nombre"] + " +" + g.Value).OrderBy(s => s),
      items.Select(i => i.widgets.lbNombre.text + " " + i.widgets.lbItem.text).OrderBy(s => s));

    Pulsar(resultados, "OnContinuar");
    Correr(() => EstadoActual() == "GUITiendaItems");
    Pulsar(lista, "OnObtenerEscudos");
    Assert.False(EsperarMensaje<GUICompraEscudos>().Dinero);
  }

  [Fact]
  public void LoQueNoCabeEnElInventarioOfreceAmpliarlo()
  {
    // Inventario lleno: cada hueco con su monton completo
    SubirANivel(5);
    Jugador.huecos = Jugador.inventario.Count;
    Jugador.inventario.ForEach(p => p.cantidad = 10);
    EntrarEnTienda();
    Pulsar(Estado<GUITienda>(), "OnItems");
    GUITiendaItems lista = Estado<GUITiendaItems>();
    ComprarSobre(lista, 0);
    Assert.Equal(3, Jugador.espera.Sum(p => p.cantidad));

    // Al volver a la lista se ofrece ampliar el inventario por los escudos de la configuracion
    Pulsar(Estado<GUIResultadosSobre>(), "OnContinuar");
    Assert.Equal("5", EsperarMensaje<GUIMensajeInventario>().widgets.lbCosteEscudos.text);
  }

  #endregion

  #region Paquetes de escudos y creditos

  [Fact]
  public void LosPaquetesSeCompranEnLaTiendaYSoloSeAbonanCuandoEstaLosCobra()
  {
    EntrarEnCasa();
    int escudos = Jugador.escudos, dinero = Jugador.dinero;

    // El boton de escudos de la barra abre el catalogo de escudos, con sus precios
    Pulsar(BotonRecursos(EOpcionesBarraRecursos.Escudos), "OnClick");
    GUICompraEscudos panel = EsperarMensaje<GUICompraEscudos>();
    Assert.False(panel.Dinero);
    Correr(() => Paquetes(panel).Count == 3);
    Assert.Equal(new[] { "Puñado de escudos|10|0,99 €", "Bolsa de escudos|55|4,99 €", "Cofre de escudos|120|9,99 €" },
      Paquetes(panel).Select(p => p.widgets.lbNombre.text + "|" + p.widgets.lbCantidad.text + "|" + p.widgets.lbPrecio.text));
    Assert.Equal(new[] { "100", "20" }, new[] { Paquetes(panel)[2].widgets.lbCantidadBase.text, Paquetes(panel)[2].widgets.lbGratis.text });

    // Comprar: el servidor anota el pedido y la tienda lo deja pendiente de pago, sin abonar nada
    Pulsar(Paquetes(panel)[2], "OnComprar");
    Correr(() => PurchaseManager.CompraPendiente == "escudos_120");
    Assert.True(panel.SpinnerCompra.activeSelf);
    Assert.False(panel.tbElementos.gameObject.activeSelf);
    Pasar(30);
    Assert.Equal(escudos, Jugador.escudos);
    Assert.Empty(Servidor.Recibos);
    // Mientras espera a la tienda el panel no se cierra
    Pulsar(panel, "OnCerrar");
    Assert.True(panel.pMain.gameObject.activeSelf);

    // Cuando la tienda la cobra, el recibo firmado se valida y el servidor abona el paquete
    PurchaseManager.ConfirmarCompraPendiente();
    Correr(() => !panel.SpinnerCompra.activeSelf);
    Pasar(1);
    Assert.Null(Mensaje<GUIMensajeBasico>());
    Assert.Equal(escudos + 120, Jugador.escudos);
    Assert.Single(Servidor.Recibos);
    Assert.True(panel.tbElementos.gameObject.activeSelf);
    Pulsar(panel, "OnCerrar");
    Assert.False(panel.pMain.gameObject.activeSelf);

    // El boton de creditos abre el otro catalogo
    Pulsar(BotonRecursos(EOpcionesBarraRecursos.Dinero), "OnClick");
    panel = EsperarMensaje<GUICompraEscudos>();
    Assert.True(panel.Dinero);
    Correr(() => Paquetes(panel).Count == 2);
    Assert.Equal(new[] { "Fajo de créditos|5,000|0,99 €", "Maletín de créditos|30,000|4,99 €" },
      Paquetes(panel).Select(p => p.widgets.lbNombre.text + "|" + p.widgets.lbCantidad.text + "|" + p.widgets.lbPrecio.text));
    Pulsar(Paquetes(panel)[0], "OnComprar");
    Correr(() => PurchaseManager.CompraPendiente == "creditos_5000");
    PurchaseManager.ConfirmarCompraPendiente();
    Correr(() => !panel.SpinnerCompra.activeSelf);
    Pasar(1);
    Assert.Null(Mensaje<GUIMensajeBasico>());
    Assert.Equal(dinero + 5000, Jugador.dinero);
    Assert.Equal(escudos + 120, Jugador.escudos);
    Assert.Equal(2, Servidor.Recibos.Count);
  }

  [Fact]
  public void UnPaqueteQueElServidorYaNoVendeDaSuAvisoTraducidoYVuelveAlCatalogo()
  {
    EntrarEnCasa();
    Pulsar(BotonRecursos(EOpcionesBarraRecursos.Escudos), "OnClick");
    GUICompraEscudos panel = EsperarMensaje<GUICompraEscudos>();
    Correr(() => Paquetes(panel).Count == 3);
    Pulsar(panel, "OnCerrar");

    // El catalogo ya descargado no se vuelve a pedir: sigue ofreciendo el paquete retirado
    ((Newtonsoft.Json.Linq.JArray)Servidor.Mundo["paquetes"]["escudos"]).RemoveAt(0);
    Pulsar(BotonRecursos(EOpcionesBarraRecursos.Escudos), "OnClick");
    Correr(() => Paquetes(EsperarMensaje<GUICompraEscudos>()).Count == 3);
    Pulsar(Paquetes(panel)[0], "OnComprar");
    GUIMensajeBasico aviso = EsperarMensaje<GUIMensajeBasico>();
    Assert.Equal(new[] { "COMPRA", "Ese paquete no existe" }, new[] { aviso.widgetsMensajes.lbTitulo.text, aviso.widgetsMensajes.lbMensaje.text });
    Assert.False(panel.pMain.gameObject.activeSelf);
    Assert.Null(PurchaseManager.CompraPendiente);
    Assert.Null(Jugador.pedido);
    Pulsar(aviso, "OnAceptar");
    Assert.Same(panel, EsperarMensaje<GUICompraEscudos>());
    Assert.Equal(3, Paquetes(panel).Count);
  }

  #endregion

  #region Propiedades

  [Fact]
  public void SeCompraLaSiguienteCasaYSuEscenaSustituyeALaAnterior()
  {
    SubirANivel(7);
    Jugador.dinero = 20000;
    EntrarEnPropiedades();
    Correr(() => Escena("propiedades_casa") == "PropiedadCasa1");
    Assert.Null(Escena("propiedades_jardin"));

    // Las casas: la propia, la siguiente (a la vista, con su precio en creditos) y una bloqueada
    Pulsar(Estado<GUIPropiedades>(), "OnCasa");
    Correr(() => EstadoActual() == "GUICompraPropiedades");
    GUICompraPropiedades compra = Estado<GUICompraPropiedades>();
    Assert.Equal("CASAS", compra.lbTitulo.text);
    Assert.Equal(new[] { "Piso compartido|celda-compra-propia|False", "Apartamento|celda-compra|False", "Chalet|celda-compra|True" },
      Propiedades(compra).Select(p => p.widgets.lbNombre.text + "|" + p.widgets.spFondo.spriteName + "|" + p.widgets.spCandado.activeSelf));
    Correr(() => compra.grListaElementos.transform.localPosition.x == -Propiedades(compra)[1].transform.localPosition.x);
    Assert.True(compra.btnComprar.activeSelf);
    Assert.Equal("5,000", compra.lbComprarCoste.text);
    Assert.True(compra.spComprarCreditos.activeSelf);
    Assert.False(compra.spComprarEscudos.activeSelf);

    // Comprarla cobra, vuelve al menu y cambia la escena de la casa
    int dinero = Jugador.dinero, moral = Jugador.moral;
    Pulsar(compra, "OnComprarPropiedad");
    Correr(() => EstadoActual() == "GUIPropiedades");
    Assert.Equal(dinero - 5000, Jugador.dinero);
    Assert.Equal(moral + 1, Jugador.moral);
    Assert.Equal(2, Jugador.propiedades[0]);
    Correr(() => Escena("propiedades_casa") == "PropiedadCasa2");
    Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.CompareTag("propiedades_casa"));
    Correr(() => Barra().ValorDinero.text == string.Format("{0:#,0}", dinero - 5000));

    // Las otras paginas: patio, vehiculo y jardin, cada una con la primera a la vista; el primer jardin
    // se compra y su escena se carga
    foreach (var (boton, titulo, primera, coste) in new[] { ("OnPista", "PISTAS", "Pista de entreno", "3,000"),
      ("OnCoche", "VEHÍCULOS", "Bicicleta", "800"), ("OnJardin", "JARDINES", "Jardín pequeño", "2,000") })
    {
      Pulsar(Estado<GUIPropiedades>(), boton);
      Correr(() => EstadoActual() == "GUICompraPropiedades" && compra.lbTitulo.text == titulo);
      Assert.Equal(primera, Propiedades(compra)[0].widgets.lbNombre.text);
      Correr(() => compra.lbComprarCoste.text == coste);
      Pulsar(compra, boton == "OnJardin" ? "OnComprarPropiedad" : "OnCerrar");
      Correr(() => EstadoActual() == "GUIPropiedades");
    }
    Correr(() => Escena("propiedades_jardin") == "PropiedadJardin1");
    Assert.Equal(4, Jugador.propiedades[1]);
    Assert.Equal(dinero - 7000, Jugador.dinero);
    Assert.Equal("PropiedadCasa2", Escena("propiedades_casa"));
    Assert.Null(Escena("propiedades_coche"));
  }

  [Fact]
  public void SoloSeCompraLaSiguienteYUnaCompraRechazadaDaElAvisoDelServidor()
  {
    SubirANivel(7);
    Jugador.propiedades[0] = 2;
    EntrarEnPropiedades();
    Correr(() => Escena("propiedades_casa") == "PropiedadCasa2");
    Pulsar(Estado<GUIPropiedades>(), "OnCasa");
    GUICompraPropiedades compra = Estado<GUICompraPropiedades>();
    Correr(() => EstadoActual() == "GUICompraPropiedades" && compra.lbComprarCoste.text == "30");
    Assert.True(compra.spComprarEscudos.activeSelf);

    // Las paginas anteriores no se compran
    compra.pcElementos.SendMessage("OnPrevPage");
    Assert.False(compra.btnComprar.activeSelf);
    compra.pcElementos.SendMessage("OnNextPage");
    Assert.True(compra.btnComprar.activeSelf);

    // El chalet cuesta 30 escudos y tiene 20: el aviso del servidor, y nada cambia
    Pulsar(compra, "OnComprarPropiedad");
    Assert.Equal("No tienes escudos suficientes (30)", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pasar(2);
    Assert.Equal("GUICompraPropiedades", EstadoActual());
    Assert.Equal(2, Jugador.propiedades[0]);
    Assert.Equal(20, Jugador.escudos);
    Assert.Equal("PropiedadCasa2", Escena("propiedades_casa"));
  }

  #endregion

  #region Ayudas

  /// <summary>Los objetos que la tienda del servidor tiene a la venta, durante una hora</summary>
  void ALaVenta(params int[] objetos)
  {
    Jugador.tienda = objetos.ToList();
    Jugador.tiendaCaduca = DateTime.UtcNow.AddHours(1);
  }

  void SubirANivel(int nivel)
  {
    Jugador.nivel = nivel;
    Jugador.fama = (int)Servidor.Mundo["niveles"][nivel - 1];
  }

  /// <summary>De Home a la tienda con el boton de la barra de menu</summary>
  void EntrarEnTienda()
  {
    EntrarEnCasa();
    Pulsar(BotonMenu(EOpcionesBarraMenu.Tienda), "OnClick");
    Correr(() => EstadoActual() == "GUITienda");
  }

  GUITiendaObjetos EntrarEnObjetos()
  {
    EntrarEnTienda();
    Pulsar(Estado<GUITienda>(), "OnObjetos");
    Correr(() => EstadoActual() == "GUITiendaObjetos");
    GUITiendaObjetos tienda = Estado<GUITiendaObjetos>();
    Correr(() => Celdas(tienda).Count > 0);
    return tienda;
  }

  void EntrarEnPropiedades()
  {
    EntrarEnCasa();
    Pulsar(BotonMenu(EOpcionesBarraMenu.Propiedades), "OnClick");
    // Hasta que llega el listado (la pantalla compara con el las compras que se hagan despues)
    Correr(() => EstadoActual() == "GUIPropiedades" && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones);
    Pasar(0.5f);
  }

  /// <summary>Compra el sobre de esa posicion y espera a que se haya revelado entero</summary>
  void ComprarSobre(GUITiendaItems lista, int posicion)
  {
    Correr(() => EstadoActual() == "GUITiendaItems" && Sobres(lista).Count > posicion);
    Pulsar(Sobres(lista)[posicion], "OnComprar");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => EstadoActual() == "GUIResultadosSobre");
    Correr(() => Estado<GUIResultadosSobre>().btnSiguiente.activeSelf && Estado<GUIResultadosSobre>().lbTitulo.text != "");
  }

  static BottonBarraRecursosBehavior BotonRecursos(EOpcionesBarraRecursos opcion)
  {
    return Object.FindObjectsOfType<BottonBarraRecursosBehavior>().Single(b => b.opcion == opcion);
  }

  static BarraRecursosBehavior Barra()
  {
    return Object.FindObjectOfType<BarraRecursosBehavior>();
  }

  static List<ObjetoComprableTienda> Celdas(GUITiendaObjetos tienda)
  {
    return tienda.ListadoItems.GetComponentsInChildren<ObjetoComprableTienda>().ToList();
  }

  static List<SobreComprableTienda> Sobres(GUITiendaItems tienda)
  {
    return tienda.ListadoItems.GetComponentsInChildren<SobreComprableTienda>().ToList();
  }

  static List<PaqueteEscudos> Paquetes(GUICompraEscudos panel)
  {
    return panel.tbElementos.GetComponentsInChildren<PaqueteEscudos>(true).ToList();
  }

  static List<PropiedadGUI> Propiedades(GUICompraPropiedades compra)
  {
    return compra.grListaElementos.GetComponentsInChildren<PropiedadGUI>().OrderBy(p => p.name).ToList();
  }

  /// <summary>La escena de propiedad cargada con esa etiqueta (null si ninguna)</summary>
  static string Escena(string etiqueta)
  {
    return GameObject.FindGameObjectsWithTag(etiqueta).Select(g => g.name).SingleOrDefault();
  }

  Dictionary<int, int> Materiales()
  {
    return Jugador.inventario.Concat(Jugador.espera).GroupBy(p => p.iditem).ToDictionary(g => g.Key, g => g.Sum(p => p.cantidad));
  }

  Newtonsoft.Json.Linq.JToken Objeto(int id)
  {
    return Servidor.Mundo["objetos"].First(o => (int)o["idobjeto"] == id);
  }

  Newtonsoft.Json.Linq.JToken Material(int id)
  {
    return Servidor.Mundo["materiales"].First(o => (int)o["iditem"] == id);
  }

  #endregion
}
