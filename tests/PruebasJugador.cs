/*
 * Drives the player screens end to end through button handlers and checks both the on-screen
 * labels and the server's copy of the character after each step. The tests cover equipping,
 * repairing, breaking gear, spending skill points, managing the inventory and the materials that
 * did not fit, and crafting. Each test first edits the first server character, then enters the
 * game and navigates with Pulsar. It then waits with Correr on conditions that usually include
 * Libre, so assertions run only once the player data has finished resolving its requests. Helper
 * lookups search the live UI hierarchy by component and object name.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Trabajos del jugador: equipo y habilidades, inventario, objetos que no cupieron y fabricacion
/// </summary>
public class PruebasJugador : PruebaJuego
{
  /// <summary>
  /// The character the tests seed and inspect on the server side; edits made before EntrarEnCasa
  /// set up the state the game then loads.
  /// </summary>
  Personaje Yo { get { return Servidor.Personajes.First(); } }

  /// <summary>
  /// True when the client's player data is not resolving requests; most waits combine it with a UI
  /// condition so labels are read only after the server reply has been applied.
  /// </summary>
  static bool Libre() { return !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones; }

  GUIJugador Ficha { get { return Estado<GUIJugador>(); } }

  /// <summary>Abre la ficha del jugador desde Home, en la pestaña dada</summary>
  void AbrirFicha(string pestana)
  {
    // Opens the sheet from Home, waits until it is the current state and lets a short moment pass
    // before the tab is chosen.
    Pulsar(Estado<GUIPrincipal>(), "OnJugador");
    Correr(() => EstadoActual() == "GUIJugador");
    Pasar(0.1f);
    Pestana(pestana);
  }

  /// <summary>Pulsa una pestaña de la ficha (su casilla de radio), si no es la abierta</summary>
  void Pestana(string nombre)
  {
    // First throws if no tab control has that name, so a mistyped tab name fails the test here.
    NGUITabControl pestana = Ficha.GetComponentsInChildren<NGUITabControl>().First(t => t.nombre == nombre);
    // The tab's checkbox state decides whether a click is needed, so calling this for the tab
    // already open does nothing.
    if (!pestana.GetComponent<UICheckbox>().isChecked)
    {
      Pulsar(pestana, "OnClick");
    }
  }

  /// <summary>
  /// true selects the equip panel and false the repair panel; the lookup includes inactive objects
  /// because one of the two panels is hidden while the other tab is open.
  /// </summary>
  PanelEquiparRepararController Panel(bool equipar)
  {
    return Ficha.GetComponentsInChildren<PanelEquiparRepararController>(true).First(p => p.isMenuEquipar == equipar);
  }

  /// <summary>La celda del objeto con ese nombre en la lista abierta del panel</summary>
  static ItemEquipableReparableController Celda(PanelEquiparRepararController panel, string nombre)
  {
    // Returns null when no cell has that name, which lets callers wait for a cell to appear or
    // check that it is still listed.
    return panel.ListadoItems.GetComponentsInChildren<ItemEquipableReparableController>().FirstOrDefault(c => c.name == nombre);
  }

  /// <summary>
  /// Joins the cell names in hierarchy order, for example "Camiseta blanca,Camiseta roja", so an
  /// assertion on it also checks the order of the list.
  /// </summary>
  static string Nombres(PanelEquiparRepararController panel)
  {
    return string.Join(",", panel.ListadoItems.GetComponentsInChildren<ItemEquipableReparableController>().Select(c => c.name));
  }

  GUIInventario Inventario { get { return Estado<GUIInventario>(); } }

  /// <summary>Las celdas de la tabla del inventario: los materiales ("Cuero x3") y los huecos vacios ("-")</summary>
  static string Celdas(UITable tabla)
  {
    // An empty slot becomes "-", so a table of ten slots holding four materials reads "Cuero
    // x3,Hilo x3,Tela x4,Goma x2,-,-,-,-,-,-".
    return string.Join(",", tabla.GetComponentsInChildren<ItemInventarioController>()
      .Select(c => c.name == "slot vacio" ? "-" : c.lbNombre.text + " " + c.lbCantidad.text));
  }

  /// <summary>
  /// Inventario sin sitio: cuatro huecos ocupados, con el hilo y la tela en montones llenos, y una
  /// camiseta de entreno sin poner que al romperse da 2 de tela y 1 de hilo
  /// </summary>
  void LlenarInventario()
  {
    // With only four slots and the four stacks already there, any new material has nowhere to go.
    Yo.huecos = 4;
    // The two stacks are raised to 10 so the thread and cloth from breaking cannot be added to
    // them either.
    Yo.inventario.First(x => x.iditem == 2).cantidad = 10;
    Yo.inventario.First(x => x.iditem == 3).cantidad = 10;
    // Shown under its name "Camiseta de entreno" in the shirt list, which RomperCamisetaDeEntreno
    // relies on.
    Yo.objetos.Add(new ObjetoPoseido { id = 5002, idobjeto = 201, duracionactual = 60 });
  }

  /// <summary>En la ficha del jugador, rompe la camiseta de entreno y cierra lo obtenido</summary>
  void RomperCamisetaDeEntreno()
  {
    AbrirFicha("tab_equipo");
    PanelEquiparRepararController equipar = Panel(true);
    // Waits for the equip panel's title before listing shirts, since the cells are only built once
    // the panel is ready.
    Correr(() => Libre() && equipar.lbTituloGeneral.text == "Equipar");
    Pulsar(equipar, "MostrarItemsCamiseta");
    Pulsar(Celda(equipar, "Camiseta de entreno"), "OnRomper");
    // Breaking first asks for confirmation in a basic message, and only after accepting does the
    // obtained-items message appear; both must be dismissed in this order.
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    Pulsar(Mensaje<GUIMensajeObtencion>(), "OnAceptar");
  }

  /// <summary>De Home, por el inventario, a la escena Crafting (tras entrar, si no se ha entrado ya)</summary>
  void IrACrafting(bool entrar = true)
  {
    // Pass false when the game was already entered, as when the test arrives at Home from the
    // player sheet.
    if (entrar)
      EntrarEnCasa();
    Pulsar(Estado<GUIPrincipal>(), "OnInventario");
    // The crafting button is waited for as well as the state, since it is only shown when the
    // player's level allows crafting.
    Correr(() => EstadoActual() == "GUIInventario" && Inventario.btnIrACrafting.activeSelf);
    Pulsar(Inventario, "OnIrACrafting");
    // Crafting is a separate scene, so both the loaded level and the current GUI state are
    // checked.
    Correr(() => Application.loadedLevelName == "Crafting" && EstadoActual() == "GUICraft");
  }

  /// <summary>Las tarjetas de receta de la lista de una ventana de fabricacion</summary>
  static RecetaCrafteableController[] Recetas(UITable lista)
  {
    return lista.GetComponentsInChildren<RecetaCrafteableController>();
  }

  static string Nombres(UITable lista)
  {
    // Recipe card names joined in list order, so the assertions also fix the order of the recipes.
    return string.Join(",", Recetas(lista).Select(r => r.name));
  }

  int Cantidad(int iditem)
  {
    // Sums every stack with that item id, so an item split over several stacks counts as one
    // total.
    return Yo.inventario.Where(x => x.iditem == iditem).Sum(x => x.cantidad);
  }

  [Fact]
  public void ElJugadorSeEquipaReparaRompeYRepartePuntos()
  {
    // Id 5001 is the shirt added on top of what the character already owns.
    ObjetoPoseido roja = new ObjetoPoseido { id = 5001, idobjeto = 111, duracionactual = 40 };
    Yo.objetos.Add(roja);
    ObjetoPoseido botas = Yo.objetos.First(o => o.idobjeto == 104), medias = Yo.objetos.First(o => o.idobjeto == 103);
    botas.duracionactual = 35;
    medias.duracionactual = 30;
    // Slot 1 of equipo holds the id of the shirt being worn, kept so the test can check later that
    // the white shirt is gone.
    int blanca = Yo.equipo[1];
    EntrarEnCasa();
    AbrirFicha("tab_equipo");

    // Equipar: la camiseta roja pasa a estar puesta, en el servidor, en la lista y en el avatar
    PanelEquiparRepararController equipar = Panel(true);
    Correr(() => Libre() && equipar.lbTituloGeneral.text == "Equipar");
    Pulsar(equipar, "MostrarItemsCamiseta");
    Assert.Equal("Camiseta blanca,Camiseta roja", Nombres(equipar));
    Pulsar(Celda(equipar, "Camiseta roja"), "OnEquipar");
    // Being equipped is read from the highlighted border of the cell, after the server reply has
    // been handled.
    Correr(() => Libre() && Celda(equipar, "Camiseta roja").widgets.spBordeElegido.gameObject.activeSelf);
    Assert.Equal(roja.id, Yo.equipo[1]);
    Assert.False(Celda(equipar, "Camiseta blanca").widgets.spBordeElegido.gameObject.activeSelf);
    // The avatar's configuration string must name a texture for object 111, the red shirt, so the
    // change reaches the model as well as the list.
    Correr(() => Ficha.Jugador.GetComponentInChildren<Character>().GetConfigString().Contains("textura-camisa-1_111"));

    // Romper la blanca, tras confirmarlo: sale su material
    Pulsar(Celda(equipar, "Camiseta blanca"), "OnRomper");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("ROMPER OBJETO", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    Assert.Equal("Has roto Camiseta blanca", Mensaje<GUIMensajeObtencion>().widgets.lbTitulo.text);
    WidgetsElementosBasico obtenido = Mensaje<GUIMensajeObtencion>().widgets.widgetsRecompensas.wgItems[0];
    // Breaking the white shirt yields one cloth, and the server total for item 3 becomes 5.
    Assert.Equal(("Tela", "+1"), (obtenido.lbNombre.text, obtenido.lbTexto.text));
    Assert.DoesNotContain(Yo.objetos, o => o.id == blanca);
    Assert.Equal(5, Yo.inventario.Where(x => x.iditem == 3).Sum(x => x.cantidad));
    Pulsar(Mensaje<GUIMensajeObtencion>(), "OnAceptar");
    // Once the message closes, the list is rebuilt without the broken shirt and leaves only the
    // red one.
    Correr(() => Libre() && Nombres(equipar) == "Camiseta roja");

    // Reparar las botas y despues todo lo demas
    Pestana("tab_reparar");
    PanelEquiparRepararController reparar = Panel(false);
    // "15" is the cost of repairing everything: the boots lack 5 points and the socks 10, at one
    // shield per point of durability.
    Correr(() => Libre() && reparar.RepararTodo.lbEscudos.text == "15");
    // Switching to the repair tab hides the equip panel.
    Assert.False(equipar.gameObject.activeInHierarchy);
    Pulsar(reparar, "MostrarItemsBotas");
    Assert.Equal("5", Celda(reparar, "Botas clásicas").widgets.lbCosteReparar.text);
    Pulsar(Celda(reparar, "Botas clásicas"), "OnReparar");
    // Repairing the boots empties the boots list, since nothing else of that kind needs repair.
    Correr(() => Libre() && reparar.ListadoItems.transform.childCount == 0);
    Assert.Equal(40, botas.duracionactual);
    Pulsar(reparar, "MostrarListaSlots");
    // With the boots done, repairing everything costs only the socks' 10.
    Assert.Equal("10", reparar.RepararTodo.lbEscudos.text);
    Pulsar(reparar, "OnRepararTodo");
    Correr(() => Libre() && reparar.RepararTodo.lbEscudos.text == "0");
    Assert.Equal(40, medias.duracionactual);
    // The two repairs cost 5 and then 10, so 5 shields are left.
    Assert.Equal(5, Yo.escudos);

    // Habilidades, con una pestaña marcada dentro de su panel, que no lo esconde al mostrarse: dos
    // puntos a ataque y uno a defensa
    GameObject panelHabilidades = Ficha.GetComponentsInChildren<NGUITabControl>().First(t => t.nombre == "tab_habilidades").Panel.gameObject;
    // Marks an inner tab inside the skills panel first, to check that its being shown does not
    // hide the panel when the outer tab opens.
    PiezasJugador.Pestana(Escenas.Hijo("Subpestañas", panelHabilidades), "tab_interior", true);
    Pestana("tab_habilidades");
    Assert.True(panelHabilidades.activeInHierarchy);
    PanelHabilidadesController habilidades = Ficha.GetComponentInChildren<PanelHabilidadesController>();
    // The skills panel starts with 5 free points.
    Correr(() => habilidades != null && habilidades.lbPuntos.text == "+5");
    Pulsar(habilidades, "AumentarAtaque");
    Pulsar(habilidades, "AumentarAtaque");
    Pulsar(habilidades, "AumentarDefensa");
    // Two points raise attack from 10 to 12 on screen before anything is sent; one of the 5 points
    // goes to defence, which leaves "+2".
    Assert.Equal("12", habilidades.lbAtaque.text);
    Assert.Equal("+2", habilidades.lbPuntos.text);
    // The confirm buttons appear while changes are pending and are hidden again once the server
    // has accepted them.
    Assert.True(habilidades.BotonesConfirmacion.activeSelf);
    Pulsar(habilidades, "Aceptar");
    Correr(() => Libre() && !habilidades.BotonesConfirmacion.activeSelf);
    // On the server, attack is 12, defence 11 and free points 2 after accepting.
    Assert.Equal((12, 11, 2), (Yo.ataque, Yo.defensa, Yo.hpuntos));
    Assert.Equal("+2", habilidades.lbPuntos.text);
    // Con la camiseta roja (+1 de ataque)
    Assert.Equal("13", habilidades.resumenHabilidades.widgets.lbAtaque.text);
  }

  [Fact]
  public void SinRedLaFichaAvisaYSeQuedaConLoQueSabia()
  {
    EntrarEnCasa();
    // El juego se vuelve a abrir: con su sesion entra directo en casa
    Application.LoadLevel("Login");
    Correr(() => Application.loadedLevelName == "Login");
    Correr(() => Application.loadedLevelName == "Home" && EstadoActual() == "GUIPrincipal" && Libre());
    AbrirFicha("tab_habilidades");
    Correr(() => Libre());
    Pulsar(Ficha, "OnCerrar");
    Correr(() => EstadoActual() == "GUIPrincipal");
    Jugador jugador = DatosJugador.Jugador;
    // Snapshot of the player data the sheet had loaded, kept to show that a failed refresh leaves
    // it as it was.
    var sabido = (jugador.habilidades, jugador.recursos, jugador.equipo, jugador.equipamiento);

    // Sin red, la ficha no recibe nada nuevo: se avisa y sigue con lo que sabia
    Action volver = CaerServidor();
    AbrirFicha("tab_habilidades");
    Correr(() => Libre() && Mensaje<GUIMensajeBasico>() != null);
    // ValueTuple equality compares each of the four fields with its own Equals.
    Assert.Equal(sabido, (jugador.habilidades, jugador.recursos, jugador.equipo, jugador.equipamiento));
    volver();
    // More than one basic message may be waiting, so they are accepted one at a time, with a
    // second between them, until none is left.
    while (Mensaje<GUIMensajeBasico>() != null)
    {
      Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
      Pasar(1f);
    }
    PanelHabilidadesController habilidades = Ficha.GetComponentInChildren<PanelHabilidadesController>();
    // With the server back, the sheet still shows 5 points and can spend one.
    Correr(() => habilidades.lbPuntos.text == "+5");
    Pulsar(habilidades, "AumentarAtaque");
    Pulsar(habilidades, "Aceptar");
    Correr(() => Libre() && !habilidades.BotonesConfirmacion.activeSelf);
    Assert.Equal(11, Yo.ataque);
  }

  [Fact]
  public void LaEnergiaNoPasaDeSuMaximoYSoloSeMandanLosAumentos()
  {
    // One below the maximum of 60, so the first raise fills it and the second is refused.
    Yo.energia = 59;
    EntrarEnCasa();
    AbrirFicha("tab_habilidades");
    PanelHabilidadesController habilidades = Ficha.GetComponentInChildren<PanelHabilidadesController>();
    Correr(() => Libre() && habilidades.lbPuntos.text == "+5");
    Pulsar(habilidades, "AumentarEnergia");
    Pulsar(habilidades, "AumentarEnergia");
    // Only the first raise took a point: energy shows 60 and 4 points remain.
    Assert.Equal(("60", "+4"), (habilidades.lbEnergia.text, habilidades.lbPuntos.text));
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("Tu energía ya está al máximo", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    // Lo que ya tenia no se puede quitar
    Pulsar(habilidades, "AumentarAtaque");
    Pulsar(habilidades, "ReducirAtaque");
    Pulsar(habilidades, "ReducirAtaque");
    Assert.Equal(("10", "+4"), (habilidades.lbAtaque.text, habilidades.lbPuntos.text));
    Pulsar(habilidades, "Aceptar");
    Correr(() => Libre() && !habilidades.BotonesConfirmacion.activeSelf);
    // The server receives only the one energy point: energy 60, attack unchanged at 10, 4 points
    // left.
    Assert.Equal((60, 10, 4), (Yo.energia, Yo.ataque, Yo.hpuntos));
  }

  [Fact]
  public void SinNivelNoSeEquipaYSinEscudosNoSeRepara()
  {
    // Id 5004 is the shirt listed as "Camiseta de gala", which needs level 4.
    Yo.objetos.Add(new ObjetoPoseido { id = 5004, idobjeto = 207, duracionactual = 100 });
    // Boots at durability 5 need 35 points to reach 40, so repairing them costs 35 shields at one
    // shield per point.
    Yo.objetos.First(o => o.idobjeto == 104).duracionactual = 5;
    int puesta = Yo.equipo[1];
    EntrarEnCasa();
    AbrirFicha("tab_equipo");
    PanelEquiparRepararController equipar = Panel(true);
    Correr(() => Libre() && equipar.lbTituloGeneral.text == "Equipar");
    Pulsar(equipar, "MostrarItemsCamiseta");
    ItemEquipableReparableController gala = Celda(equipar, "Camiseta de gala");
    Assert.True(gala.widgets.BloqueoNivel.activeSelf);
    Assert.Equal("NIVEL 4", gala.widgets.lbNivelMinimoRequerido.text);
    Assert.True(gala.widgets.btnEquipar.GetComponent<UIImageButton>().isDisabled);
    // The button handler is called even though the button shows as disabled, and the test waits a
    // moment to check that nothing was equipped.
    Pulsar(gala, "OnEquipar");
    Pasar(0.5f);
    Assert.Equal(puesta, Yo.equipo[1]);

    // Reparar las botas cuesta 35 escudos y tiene 20: lo dice el servidor y no cambia nada
    Pestana("tab_reparar");
    PanelEquiparRepararController reparar = Panel(false);
    Correr(() => Libre() && reparar.RepararTodo.lbEscudos.text == "35");
    Pulsar(reparar, "MostrarItemsBotas");
    Pulsar(Celda(reparar, "Botas clásicas"), "OnReparar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("No tienes escudos suficientes (35)", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    // A refused repair changes neither the boots' durability nor the 20 shields, and the boots
    // stay in the list.
    Assert.Equal((5, 20), (Yo.objetos.First(o => o.idobjeto == 104).duracionactual, Yo.escudos));
    Assert.NotNull(Celda(reparar, "Botas clásicas"));
  }

  [Fact]
  public void AceptarLaOfertaDeInventarioLlenoCompraHuecosYGuardaLoQueEsperaba()
  {
    LlenarInventario();
    EntrarEnCasa();
    RomperCamisetaDeEntreno();
    // The material that does not fit leads to the offer to buy slots.
    Correr(() => Mensaje<GUIMensajeInventario>() != null);
    Pulsar(Mensaje<GUIMensajeInventario>(), "OnAceptar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    // Accepting buys 5 slots, taking 4 to 9 and costing 5 shields.
    Assert.Equal("Ahora tu inventario tiene 9 huecos", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Assert.Empty(Yo.espera);
    // The waiting materials join their stacks: cloth 10 + 2 = 12 and thread 10 + 1 = 11, while
    // shields drop from 20 to 15.
    Assert.Equal((12, 11, 15), (Cantidad(3), Cantidad(2), Yo.escudos));
    // The client's list reaches 6 items, the four stacks plus the new cloth and thread stacks that
    // fill two of the bought slots.
    Correr(() => Libre() && DatosJugador.Jugador.inventario.items.Count == 6);
    // The purchase keeps the player on the sheet instead of moving to inventory management.
    Assert.Equal("GUIJugador", EstadoActual());
  }

  [Fact]
  public void ElInventarioBorraCompraHuecosYLlevaALaTienda()
  {
    // Level 5 is what shows the crafting button and lets buying a material lead to the shop.
    Yo.nivel = 5;
    EntrarEnCasa();
    Pulsar(Estado<GUIPrincipal>(), "OnInventario");
    Correr(() => EstadoActual() == "GUIInventario" && Libre() && Inventario.grListaItems.transform.childCount > 0);
    Assert.Equal("Cuero x3,Hilo x3,Tela x4,Goma x2,-,-,-,-,-,-", Celdas(Inventario.grListaItems));
    // Five more slots cost 5 shields.
    Assert.Equal("5", Inventario.lbCosteCompraSlots.text);
    Correr(() => Inventario.btnIrACrafting.activeSelf);

    // Tirar el cuero se cancela; tirar la goma se confirma
    ItemInventarioController[] celdas = Inventario.grListaItems.GetComponentsInChildren<ItemInventarioController>();
    // Cell 0 is the leather; the array is taken before any deletion, so index 3 below is still the
    // rubber.
    Pulsar(celdas[0], "OnBorrar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("¿Tirar 3 de Cuero?", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnCancelar");
    Pasar(0.5f);
    // Cancelling deletes nothing: all four stacks remain.
    Assert.Equal(4, Yo.inventario.Count);
    Pulsar(celdas[3], "OnBorrar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("TIRAR GOMA", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    // The deleted stack becomes an empty slot at the same position, so the table keeps its ten
    // cells.
    Correr(() => Libre() && Celdas(Inventario.grListaItems) == "Cuero x3,Hilo x3,Tela x4,-,-,-,-,-,-,-");
    Assert.DoesNotContain(Yo.inventario, x => x.iditem == 4);

    // Cinco huecos mas por cinco escudos
    Pulsar(Inventario, "OnComprarSlots");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("Ahora tu inventario tiene 15 huecos", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Correr(() => Libre() && Inventario.grListaItems.transform.childCount == 15);
    // Ten slots plus five make 15, and 20 shields minus 5 leave 15, on the server and in the
    // client's resources.
    Assert.Equal((15, 15), (Yo.huecos, Yo.escudos));
    Assert.Equal(15, DatosJugador.Jugador.recursos.escudos);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");

    // Comprar mas de un material lleva a los sobres de la tienda
    Pulsar(Inventario.grListaItems.GetComponentsInChildren<ItemInventarioController>().First(), "OnComprar");
    Correr(() => Application.loadedLevelName == "Tienda" && EstadoActual() == "GUITiendaItems");
  }

  [Fact]
  public void LoQueNoCabeSeIncorporaCompraHuecosYSeDescarta()
  {
    LlenarInventario();
    EntrarEnCasa();
    RomperCamisetaDeEntreno();
    Correr(() => Mensaje<GUIMensajeInventario>() != null);
    // The offer shown for the missing slots costs 5 shields.
    Assert.Equal("5", Mensaje<GUIMensajeInventario>().widgets.lbCosteEscudos.text);
    // Refusing the offer opens inventory management, where the stacks and the waiting materials
    // are listed apart.
    Pulsar(Mensaje<GUIMensajeInventario>(), "OnCancelar");
    Correr(() => EstadoActual() == "GUIGestionInventario");
    GestionInventarioController gestion = Estado<GestionInventarioController>("GUIGestionInventario");
    Assert.Equal("Cuero x3,Hilo x10,Tela x10,Goma x2", Celdas(gestion.grListaItems));
    Assert.Equal("Tela x2,Hilo x1", Celdas(gestion.grListaItemsSobrantes));

    // Sin haber hecho sitio no se intenta meter nada
    Pulsar(gestion.grListaItemsSobrantes.GetComponentsInChildren<ItemInventarioController>().First(), "OnIncorporar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("No queda sitio en tu inventario", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    // Nothing was added while the inventory had no room: the 2 cloth and 1 thread are still
    // waiting.
    Assert.Equal(3, Yo.espera.Sum(x => x.cantidad));

    // Tirar la goma deja un hueco, donde cabe la tela que esperaba
    Pulsar(gestion.grListaItems.GetComponentsInChildren<ItemInventarioController>().Last(), "OnBorrar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("TIRAR GOMA", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => Libre() && Celdas(gestion.grListaItems) == "Cuero x3,Hilo x10,Tela x10,-");
    Pulsar(gestion.grListaItemsSobrantes.GetComponentsInChildren<ItemInventarioController>().First(), "OnIncorporar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("Solo una parte ha cabido en tu inventario", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    // The 2 cloth fill the freed slot as a stack of their own, and only the thread is still
    // waiting.
    Assert.Equal("Cuero x3,Hilo x10,Tela x10,Tela x2", Celdas(gestion.grListaItems));
    Assert.Equal("Hilo x1", Celdas(gestion.grListaItemsSobrantes));

    // Mas huecos, y al aceptar se descarta el hilo que sigue esperando
    Pulsar(gestion, "OnComprarSlots");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("Ahora tu inventario tiene 9 huecos", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    // Buying slots rebuilds the table with 9 cells, and no other basic message follows.
    Correr(() => Libre() && gestion.grListaItems.transform.childCount == 9);
    Pasar(0.5f);
    Assert.Null(Mensaje<GUIMensajeBasico>());
    // Accepting with materials still waiting asks to discard them, and confirming returns to the
    // player sheet.
    Pulsar(gestion, "OnAceptar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("DESCARTAR", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => EstadoActual() == "GUIJugador");
    Correr(() => Yo.espera.Count == 0);
    // Discarding the thread costs nothing: shields stay at 15 after the 5 paid for slots.
    Assert.Equal(15, Yo.escudos);
  }

  [Fact]
  public void LoQueNoCabeSinEscudosParaHuecosSigueEsperandoAlEntrarEnMateriales()
  {
    LlenarInventario();
    Yo.nivel = 8;
    // With no shields, accepting the slot offer only brings up a basic message and the materials
    // keep waiting.
    Yo.escudos = 0;
    EntrarEnCasa();
    RomperCamisetaDeEntreno();
    Pulsar(EsperarMensaje<GUIMensajeInventario>(), "OnAceptar");
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Pulsar(Ficha, "OnCerrar");
    Correr(() => EstadoActual() == "GUIPrincipal");
    // The player is already in, so crafting is reached from Home without entering again.
    IrACrafting(false);
    Pulsar(Estado<GUICraft>(), "OnMateriales");
    // La oferta de huecos vuelve al entrar y, rechazada, lleva a lo que sigue esperando
    Pulsar(EsperarMensaje<GUIMensajeInventario>(), "OnCancelar");
    Correr(() => EstadoActual() == "GUIGestionInventario");
    Assert.Equal("Tela x2,Hilo x1", Celdas(Estado<GestionInventarioController>("GUIGestionInventario").grListaItemsSobrantes));
  }

  [Fact]
  public void SeFabricanMaterialesConLoQueSeTieneOComprandoLoQueFalta()
  {
    Yo.nivel = 8;
    // Exactly the 2 cloth the first recipe needs, so it can be made once and then cloth runs out.
    Yo.inventario.First(x => x.iditem == 3).cantidad = 2;
    IrACrafting();
    GUICraft craft = Estado<GUICraft>();
    Correr(() => craft.btnMateriales.activeSelf && craft.btnObjetos.activeSelf);
    Pulsar(craft, "OnMateriales");
    Correr(() => EstadoActual() == "GUIMateriales" && Libre() && Recetas(Estado<GUIMateriales>().ListaRecetas).Length > 0);
    GUIMateriales materiales = Estado<GUIMateriales>();
    // "Creables" lists only the recipes the player can make with what he has.
    Assert.Equal("Tejido técnico,Suela reforzada", Nombres(materiales.ListaRecetas));
    Assert.Equal("Creables", materiales.lbTituloSeccion.GetComponent<UILabel>().text);
    RecetaCrafteableController tejido = Recetas(materiales.ListaRecetas)[0];
    Assert.Equal("2/2", tejido.widgets.Costes.lbCoste1.text);
    Assert.True(tejido.widgets.Botones.goFabricar.activeSelf);

    // Con la tela y el hilo que tiene
    Pulsar(tejido, "OnFabricar");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    Assert.Equal("¡Has fabricado Tejido técnico!", Mensaje<GUIMensajeObtencion>().widgets.lbTitulo.text);
    // Making it uses both cloth, leaves 2 thread and 1 of item 9, and brings current energy to 18.
    Assert.Equal((0, 2, 1, 18), (Cantidad(3), Cantidad(2), Cantidad(9), Yo.energiaactual));
    Pulsar(Mensaje<GUIMensajeObtencion>(), "OnAceptar");
    // With no cloth left, the recipe drops out of the creatable list.
    Correr(() => Libre() && Nombres(materiales.ListaRecetas) == "Suela reforzada");

    // Ya no hay tela: en sus esquemas, se compra la que falta y se fabrica
    Pulsar(materiales, "OnTodos");
    Assert.Equal("Mis esquemas", materiales.lbTituloSeccion.GetComponent<UILabel>().text);
    tejido = Recetas(materiales.ListaRecetas).First(r => r.name == "Tejido técnico");
    Assert.Equal("0/2", tejido.widgets.Costes.lbCoste1.text);
    Assert.True(tejido.widgets.Botones.goComprarFabricar.activeSelf);
    // Buying the 2 missing cloth and making the item costs 2 shields.
    Assert.Equal("2", tejido.widgets.Botones.lbCosteComprarFabricar.text);
    Pulsar(tejido, "OnFabricar");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    // Shields go from 20 to 18, item 9 rises to 2 and thread falls from 2 to 1.
    Assert.Equal((18, 2, 1), (Yo.escudos, Cantidad(9), Cantidad(2)));
    Pulsar(Mensaje<GUIMensajeObtencion>(), "OnAceptar");
    // Lo comprado se gasta: sigue sin tela, y volver a fabricarlo cuesta lo mismo
    Correr(() => Libre() && Recetas(materiales.ListaRecetas).Length == 2 && Recetas(materiales.ListaRecetas)[0] != tejido);
    tejido = Recetas(materiales.ListaRecetas).First(r => r.name == "Tejido técnico");
    // The bought cloth was used up, so the card again shows 0/2 and the same cost of 2.
    Assert.Equal(("0/2", "2"), (tejido.widgets.Costes.lbCoste1.text, tejido.widgets.Botones.lbCosteComprarFabricar.text));

    // El esquema especial se desbloquea pagando
    Pulsar(materiales, "OnEspeciales");
    // Single fails unless the special list holds exactly one recipe.
    RecetaCrafteableController fibra = Recetas(materiales.ListaRecetas).Single();
    Assert.Equal("Fibra de carbono", fibra.name);
    Assert.True(fibra.widgets.Botones.goCandado.activeSelf);
    Assert.Equal("10", fibra.widgets.Especial.lbCosteEspecial.text);
    Pulsar(fibra, "OnDesbloqueoEspecial");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    Assert.Equal("¡Nuevo esquema: Fibra de carbono!", Mensaje<GUIMensajeObtencion>().widgets.lbTitulo.text);
    Assert.Contains(3, Yo.recetasCompradas);
    // Unlocking costs 10 shields, taking 18 down to 8.
    Assert.Equal(8, Yo.escudos);
    // Once unlocked, the recipe leaves the special list, which ends empty and shows the empty
    // label.
    Correr(() => Libre() && Recetas(materiales.ListaRecetas).Length == 0);
    Assert.True(materiales.lbNingunElemento.gameObject.activeSelf);
  }

  [Fact]
  public void SeFabricanObjetosQueTardanSeAcabanYaOSeRecogen()
  {
    Yo.nivel = 8;
    Yo.escudos = 40;
    // Id 5003 adds 2 of item 9 as a stack of its own, part of what the shirt recipe needs.
    Yo.inventario.Add(new Pila { id = 5003, iditem = 9, cantidad = 2 });
    IrACrafting();
    Pulsar(Estado<GUICraft>(), "OnObjetos");
    GUIObjetos objetos = Estado<GUIObjetos>();
    Correr(() => EstadoActual() == "GUIObjetos" && Libre() && Recetas(objetos.ListaRecetas).Length > 0);
    Assert.Equal("Camiseta técnica", Nombres(objetos.ListaRecetas));
    Assert.Equal("Creables: camisetas", objetos.lbTituloSeccion.GetComponent<UILabel>().text);

    // Botas: ninguna creable (falta la suela), asi que se ofrece la tienda; en sus esquemas se compra lo que falta
    Pulsar(objetos, "OnBotas");
    Assert.Empty(Recetas(objetos.ListaRecetas));
    Assert.Equal("NO PUEDES FABRICAR NINGÚN OBJETO TODAVÍA", objetos.lbNingunElemento.text);
    Assert.True(objetos.goBotonIrATienda.activeSelf);
    Pulsar(objetos, "OnTodos");
    // The single boot scheme lacks the sole, so it can only be bought and made.
    RecetaCrafteableController botas = Recetas(objetos.ListaRecetas).Single();
    Assert.Equal("6", botas.widgets.Botones.lbCosteComprarFabricar.text);
    Pulsar(botas, "OnFabricar");
    Correr(() => Libre() && objetos.lbTituloSeccion.GetComponent<UILabel>().text == "En fabricación: botas");
    botas = Recetas(objetos.ListaRecetas).Single();
    // Crafting takes 5 minutes, and finishing at once would cost 8 shields.
    Assert.Equal("5M", botas.widgets.Fabricando.lbTiempoFabricacion.text);
    Assert.Equal("8", botas.widgets.Fabricando.lbCosteTerminarYa.text);
    Assert.True(botas.widgets.Fabricando.goAunFabricando.activeSelf);
    // Buying what was missing and starting the boots costs 6 shields: 40 to 34.
    Assert.Equal((34, 1), (Yo.escudos, Cantidad(1)));
    // The server keeps the boots in progress under key 12.
    Assert.True(Yo.fabricando.ContainsKey(12));

    // La camiseta, con los materiales que tiene, y se acaba ya pagando
    Pulsar(objetos, "OnCamisetas");
    Pulsar(objetos, "OnCreables");
    Pulsar(Recetas(objetos.ListaRecetas).Single(), "OnFabricar");
    Correr(() => Libre() && objetos.lbTituloSeccion.GetComponent<UILabel>().text == "En fabricación: camisetas");
    // The shirt uses both of item 9 and one of item 2.
    Assert.Equal((0, 1), (Cantidad(9), Cantidad(2)));
    RecetaCrafteableController camiseta = Recetas(objetos.ListaRecetas).Single();
    Assert.Equal("5", camiseta.widgets.Fabricando.lbCosteTerminarYa.text);
    Pulsar(camiseta, "OnTerminarYa");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    Assert.Equal("¡Has fabricado Camiseta técnica!", Mensaje<GUIMensajeObtencion>().widgets.lbTitulo.text);
    Assert.True(Mensaje<GUIMensajeObtencion>().btnCancelar.activeSelf);
    Assert.Contains(Yo.objetos, o => o.idobjeto == 301);
    // Finishing the shirt at once costs 5: 34 to 29.
    Assert.Equal(29, Yo.escudos);
    // Cancelling the obtained message stays in crafting instead of going to equip the shirt.
    Pulsar(Mensaje<GUIMensajeObtencion>(), "OnCancelar");

    // Las botas: pasado su tiempo estan listas y se recogen; aceptar lleva a ponerselas
    Pulsar(objetos, "OnBotas");
    botas = Recetas(objetos.ListaRecetas).Single();
    // Passing 301 seconds, just over the 5 minutes, marks the boots ready to collect.
    Pasar(301f);
    Assert.Equal("LISTO", botas.widgets.Fabricando.lbTiempoFabricacion.text);
    Assert.True(botas.widgets.Fabricando.goParaRecoger.activeSelf);
    // The server's entry for key 12 is set to the current UTC time before collecting.
    Yo.fabricando[12] = DateTime.UtcNow;
    Pulsar(botas, "OnTerminarYa");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    Assert.Equal("¡Has fabricado Botas reforzadas!", Mensaje<GUIMensajeObtencion>().widgets.lbTitulo.text);
    // Collecting a finished item charges nothing: shields stay at 29 and nothing is left in
    // progress.
    Assert.Equal(29, Yo.escudos);
    Assert.Empty(Yo.fabricando);
    Pulsar(Mensaje<GUIMensajeObtencion>(), "OnAceptar");
    // Accepting loads Home on the player sheet, where the new boots appear in the equip panel once
    // the data is settled.
    Correr(() => Application.loadedLevelName == "Home" && EstadoActual() == "GUIJugador");
    Correr(() => Libre() && Celda(Panel(true), "Botas reforzadas") != null);
  }

  [Fact]
  public void UnMaterialQueNoCabeEsperaYSeOfreceComprarHuecos()
  {
    Yo.nivel = 8;
    // Four slots, all taken by the starting stacks, so the crafted material has nowhere to go.
    Yo.huecos = 4;
    IrACrafting();
    Pulsar(Estado<GUICraft>(), "OnMateriales");
    GUIMateriales materiales = Estado<GUIMateriales>();
    Correr(() => EstadoActual() == "GUIMateriales" && Libre() && Recetas(materiales.ListaRecetas).Length == 2);
    Pulsar(Recetas(materiales.ListaRecetas)[0], "OnFabricar");
    Correr(() => Mensaje<GUIMensajeObtencion>() != null);
    Pulsar(Mensaje<GUIMensajeObtencion>(), "OnAceptar");
    Correr(() => Mensaje<GUIMensajeInventario>() != null);
    // The made material waits with a quantity of 1 for item 9 while the slot offer is shown.
    Assert.Equal(1, Yo.espera.Single(x => x.iditem == 9).cantidad);
  }

  [Fact]
  public void CraftingSeAbreConSuNivelYLosMaterialesConElSuyo()
  {
    Yo.nivel = 4;
    EntrarEnCasa();
    Pulsar(Estado<GUIPrincipal>(), "OnInventario");
    Correr(() => EstadoActual() == "GUIInventario" && DatosJugador.Jugador.recursos.nivel == 4);
    // Waits a moment so that a crafting button shown late would be caught.
    Pasar(1.5f);
    Assert.False(Inventario.btnIrACrafting.activeSelf);
    // Sin nivel para los sobres, comprar un material no lleva a la tienda
    Pulsar(Inventario.grListaItems.GetComponentsInChildren<ItemInventarioController>().First(), "OnComprar");
    // At level 4, the buy handler leaves the player in Home.
    Pasar(0.5f);
    Assert.Equal("Home", Application.loadedLevelName);

    // Con nivel 5, de vuelta a Home por la barra de menu: se entra en Crafting pero no en materiales
    Yo.nivel = 5;
    // The menu bar's Home button reloads the player data, which brings in the level changed on the
    // server.
    Pulsar(BotonMenu(EOpcionesBarraMenu.Home), "OnClick");
    Correr(() => EstadoActual() == "GUIPrincipal" && DatosJugador.Jugador.recursos.nivel == 5);
    Pulsar(Estado<GUIPrincipal>(), "OnInventario");
    Correr(() => EstadoActual() == "GUIInventario" && Inventario.btnIrACrafting.activeSelf);
    Pulsar(Inventario, "OnIrACrafting");
    Correr(() => EstadoActual() == "GUICraft" && Estado<GUICraft>().btnObjetos.activeSelf);
    // Level 5 opens objects but not materials; the tests that make materials use level 8.
    Assert.False(Estado<GUICraft>().btnMateriales.activeSelf);

    // Sin objetos creables, el enlace lleva a los sobres de la tienda
    Pulsar(Estado<GUICraft>(), "OnObjetos");
    // With no creatable objects, the objects view shows the link to the shop.
    Correr(() => EstadoActual() == "GUIObjetos" && Libre() && Estado<GUIObjetos>().goBotonIrATienda.activeSelf);
    Pulsar(Estado<GUIObjetos>(), "OnIrATiendaSobres");
    Correr(() => Application.loadedLevelName == "Tienda" && EstadoActual() == "GUITiendaItems");
  }
}
