using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Trabajos de los retos: elegir rival, alineacion y partido, resultados, y torneos
/// </summary>
public class PruebasRetos : PruebaJuego
{
  Personaje Yo { get { return Servidor.Cuentas[0].personaje; } }

  [Fact]
  public void ElegirRivalRecargarLaListaYSalirAJugar()
  {
    IrARetos();
    GUIRetos retos = Estado<GUIRetos>();
    Correr(() => retos.btnRetos.active && !retos.btnTorneos.active);

    Pulsar(retos, "GoRetos");
    Correr(() => EstadoActual() == "GUISeleccionarRival");
    GUISeleccionarRival sr = Estado<GUISeleccionarRival>();
    Assert.Equal("RETO", sr.LabelTitulo.text);
    Assert.False(sr.BotonJugar.active);
    Assert.True(sr.LabelSeleccionarOponente.active);

    Pulsar(sr, "GoSelectRival");
    GUIMenuRival mr = Estado<GUIMenuRival>();
    Correr(() => EstadoActual() == "GUIMenuRival" && Nombres(mr).SequenceEqual(NombresServidor()));
    Assert.True(mr.BotonRecargar.active);
    // Los retratos llegan del CDN
    Correr(() => mr.CeldasRivales.All(c => c.GetComponentInChildren<UITexture>().mainTexture != mr.TexturaNoJugador));

    string[] antes = Nombres(mr);
    Pulsar(mr, "ReloadList");
    // La recarga trae rivales nuevos
    Correr(() => Nombres(mr).SequenceEqual(NombresServidor()) && Nombres(mr).Except(antes).Any());

    Pulsar(mr, "SelectRival2");
    Correr(() => EstadoActual() == "GUISeleccionarRival" && sr.BotonJugar.active);
    JObject rival = RivalMundo(Yo.rivales[1]);
    Assert.Equal(((string)rival["nombre"]).ToUpper(), Texto(sr.LabelOponente));
    Assert.Equal((string)rival["nivel"], Texto(sr.LabelNivelOponente));
    Assert.Equal((int)rival["habilidades"]["ataque"], Retos.DetallesRival.habilidades.ataque);
    Correr(() => Texto(sr.LabelNivelJugador) == "1");
    Assert.False(sr.LabelSeleccionarOponente.active);

    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto");
  }

  [Fact]
  public void SinEntradasSeOfreceRecargarlasYLuegoSeJuega()
  {
    Yo.ticketsactual = 0;
    Yo.relojTickets = DateTime.UtcNow;
    int escudos = Yo.escudos;
    GUISeleccionarRival sr = ElegirRival(1);

    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("RECARGAR ENTRADAS", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbTitulo.text);
    Assert.Equal("¿RECARGAR LAS ENTRADAS POR 5 ESCUDOS?", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnCancelar");
    Pasar(1f);
    Assert.Equal("GUISeleccionarRival", EstadoActual());
    Assert.Equal(escudos, Yo.escudos);

    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Correr(() => DatosJugador.Jugador.recursos.ticketsactual == 5);
    Assert.Equal(escudos - 5, Yo.escudos);
    Assert.Equal(5, Yo.ticketsactual);

    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto");
  }

  [Fact]
  public void ElPartidoSeJuegaContraRelojYElServidorPagaSuResultado()
  {
    // El jugador vuelve a abrir el juego: la configuracion trae ya su cuenta (nombre, puesto y dorsal)
    EntrarComoJugador();
    Application.LoadLevel("Preloader");
    Correr(() => Application.loadedLevelName == "Home");
    int dinero = Yo.dinero, fama = Yo.fama;
    GUISeleccionarRival sr = ElegirRival(3, false);
    string rival = Retos.RivalSeleccionado.nombre;
    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto");

    // Alineacion: diez compañeros del servidor y el jugador en su puesto
    GUIAlineacion al = Estado<GUIAlineacion>();
    Correr(() => al.BotonContinuar.active && !al.LabelCargando.active);
    GameObject mio = al.Jugadores[Yo.idposicion - 1].Contenedor;
    Assert.Equal("JUGADOR", Etiqueta(mio, "LabelNombre"));
    Assert.Equal("9", Etiqueta(mio, "LabelNumero"));
    Assert.Equal("tu", mio.GetComponentInChildren<UISprite>().spriteName);
    Assert.Equal("portero", al.Jugadores[0].Contenedor.GetComponentInChildren<UISprite>().spriteName);
    Assert.Equal(Retos.PartidoJugado.alineacion[0].nombre, Etiqueta(al.Jugadores[0].Contenedor, "LabelNombre"));
    Assert.Equal(4, Yo.ticketsactual);

    int ganadas = JugarPartido("1", "2", "tarde", "esc", "1");
    Correr(() => Application.loadedLevelName == "FinalReto");

    // Lo que el cliente decidio, jugada a jugada, y lo que el servidor ha leido del resultado cifrado
    Retos.DataSetPartido h = Retos.HistorialPartido;
    Assert.Equal(ganadas, h.ganadas);
    Assert.Equal(5 - ganadas, h.perdidas);
    Assert.True(h.golesfavor <= h.ganadas && h.golescontra <= h.perdidas);
    string resultado = h.golesfavor > h.golescontra ? "victoria" : h.golesfavor == h.golescontra ? "empate" : "derrota";
    JObject premio = (JObject)Servidor.Mundo["costes"]["retos"][resultado];
    Assert.Equal(resultado, Retos.ResultadoPartido.resultado);
    Assert.Equal(dinero + (int)premio["creditos"], Yo.dinero);
    Assert.Equal(fama + (int)premio["fama"], Yo.fama);
    Assert.Empty(Yo.partidos);
    Assert.Contains(Yo.correo, m => m.titulo == "Reto contra " + rival && m.cuerpo.StartsWith("Resultado: " + h.golesfavor + " - " + h.golescontra));
  }

  [Fact]
  public void LosResultadosEnseñanGolesEstrellasJugadoresYLaSubidaDeNivel()
  {
    // A un punto de fama del nivel 2: cualquier resultado sube de nivel
    Yo.fama = 49;
    // Con la probabilidad base de gol al 100% cada accion acaba en gol de quien la gana
    Servidor.Mundo["config"]["partido"]["porcentajebasemarcargol"] = 100;
    GUISeleccionarRival sr = ElegirRival(2);
    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto");
    int ganadas = JugarPartido("1", "2");
    Correr(() => EstadoActual() == "GUIFinalReto");

    GUIFinalReto fr = Estado<GUIFinalReto>();
    Retos.DataSetPartido h = Retos.HistorialPartido;
    Assert.Equal(ganadas, h.golesfavor);
    Assert.Equal(5 - ganadas, h.golescontra);
    string resultado = h.golesfavor > h.golescontra ? "victoria" : "derrota";
    JObject premio = (JObject)Servidor.Mundo["costes"]["retos"][resultado];
    Assert.Equal(h.golesfavor.ToString(), Texto(fr.LabelResultadoJugador));
    Assert.Equal(h.golescontra.ToString(), Texto(fr.LabelResultadoOponente));
    Assert.Equal(resultado.ToUpper(), Texto(fr.LabelResultadoFinal));
    Assert.Equal(resultado, fr.FondoNubesFinal.GetComponent<UITexture>().mainTexture.name);
    Assert.Equal("+" + premio["creditos"], fr.RecompensaDinero.lbCantidad.text);
    Assert.Equal("+" + premio["fama"], fr.RecompensaFama.lbCantidad.text);
    Assert.False(fr.PaginaTorneo.gameObject.active);

    // Una linea por gol, con su minuto, y en el lado de quien lo marco
    UILineaGolFinReto[] lineas = fr.TableroGoles.GetComponentsInChildren<UILineaGolFinReto>();
    Assert.Equal(5, lineas.Length);
    Assert.Equal(h.golesfavor, lineas.Count(l => l.IconoFavor != null && l.IconoContra == null));
    Assert.Equal(Retos.HistorialGolesActual.goles[0].minuto + "'", lineas[0].LabelMinuto.text);
    Assert.Equal("", fr.lbCartelNoGoles.text);

    // Estrellas de acierto: las de la tabla de la configuracion para las acciones ganadas
    JToken fila = Servidor.Mundo["config"]["partido"]["puntos"]["acierto"].Last(x => (float)x["min"] <= ganadas);
    Assert.Equal((float)fila["estrellas"], fr.EstrellasAcierto.Estrellas.Sum(e => e.fillAmount), 3);
    Assert.Equal((float)fila["estrellas"] >= 2.5f ? "estrella-verde" : "estrella-roja", fr.EstrellasAcierto.Estrellas[0].spriteName);
    Assert.NotEqual("", fr.LabelActuacion.text);
    Correr(() => fr.BotonSiguiente.active);

    // Detalles del rival: su nombre y sus habilidades
    JObject rival = RivalMundo(Retos.RivalSeleccionado.idpersonaje);
    Assert.Equal(((string)rival["nombre"]).ToUpper(), Texto(fr.LabelNombreOponente));
    Pulsar(fr, "GoDetallesOponente");
    GUIDetallesJugador dj = Estado<GUIDetallesJugador>();
    Correr(() => EstadoActual() == "GUIDetallesJugador");
    PanelHabilidadesController habilidades = dj.PanelGUI.GetComponentInChildren<PanelHabilidadesController>();
    Assert.Equal(((string)rival["nombre"]).ToUpper(), dj.LabelTituloVentana.text);
    Correr(() => habilidades.lbAtaque.text == (string)rival["habilidades"]["ataque"]);
    // Sus totales con el equipo no crecen al volver a abrir los detalles
    WidgetsResumenHabilidades totales = habilidades.resumenHabilidades.widgets;
    string[] vistos = { totales.lbAtaque.text, totales.lbDefensa.text, totales.lbTecnica.text };
    Pulsar(dj, "OnCerrar");
    Correr(() => EstadoActual() == "GUIFinalReto");
    // De vuelta, las camaras de los dos jugadores dibujan otra vez
    Assert.True(fr.CamaraJugador1.enabled && fr.CamaraJugador2.enabled);
    Pulsar(fr, "GoDetallesOponente");
    Correr(() => EstadoActual() == "GUIDetallesJugador");
    Pasar(1f);
    Assert.Equal(vistos, new[] { totales.lbAtaque.text, totales.lbDefensa.text, totales.lbTecnica.text });
    Pulsar(dj, "OnCerrar");
    Correr(() => EstadoActual() == "GUIFinalReto");
    Pulsar(fr, "GoDetallesJugador");
    Correr(() => EstadoActual() == "GUIDetallesJugador" && habilidades.lbAtaque.text == Yo.ataque.ToString());
    Pulsar(dj, "OnCerrar");
    Correr(() => EstadoActual() == "GUIFinalReto");

    // Subida de nivel y reparto de los puntos ganados
    Assert.Equal(2, Yo.nivel);
    Assert.Equal(8, Yo.hpuntos);
    Pulsar(fr, "GoContinuar");
    GUIExtrasFinalReto ex = Estado<GUIExtrasFinalReto>();
    Correr(() => EstadoActual() == "GUIExtrasFinalReto" && ex.lbNivelSubido.text == "NIVEL 2");
    Assert.True(ex.widgets.plSubidaNivel.active);
    Assert.False(ex.widgets.vtMejora.active);
    Pulsar(ex, "OnContinuar");
    PanelMejoraPuntos mejora = ex.widgets.vtMejora.GetComponentInChildren<PanelMejoraPuntos>();
    Correr(() => mejora.lbPuntos.text == "+8");
    Pulsar(mejora, "ReducirDefensa");
    Pulsar(mejora, "AumentarAtaque");
    Pulsar(mejora, "AumentarAtaque");
    Assert.Equal("10", mejora.lbDefensa.text);
    Assert.Equal("12", mejora.lbAtaque.text);
    Assert.Equal("+6", mejora.lbPuntos.text);
    Pulsar(mejora, "Aceptar");
    Correr(() => EstadoActual() == "GUIRetos" && Yo.ataque == 12);
    Assert.Equal(6, Yo.hpuntos);
    Assert.Equal(10, Yo.defensa);
  }

  [Fact]
  public void LaProbabilidadDeGolCuentaLaBaseUnaSolaVez()
  {
    // Base del 30% sin incrementos por diferencia, y cada tirada entre 40 y 50: ninguna accion es gol
    Servidor.Mundo["config"]["partido"]["porcentajebasemarcargol"] = 30;
    foreach (JToken fila in Servidor.Mundo["config"]["partido"]["diferencial"])
      fila["incremento"] = 0;
    semilla = Enumerable.Range(0, 1000).First(s => new System.Random(s).NextDouble() is > 0.4 and < 0.5);
    GUISeleccionarRival sr = ElegirRival(1);
    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto");
    JugarPartido("1", "2");
    Correr(() => EstadoActual() == "GUIFinalReto");
    Assert.Equal(0, Retos.HistorialPartido.golesfavor + Retos.HistorialPartido.golescontra);
  }

  [Fact]
  public void LosTorneosSeRecogenAvisanDeSusRequisitosYEnseñanSusPremios()
  {
    Yo.nivel = 6;
    Yo.fama = 800;
    Servidor.Mundo["torneos"][2]["requisitos"][0]["nivelminimo"] = 10;
    // Las paginas van por nombre, que no es el orden del servidor
    Servidor.Mundo["torneos"][0]["nombre"] = "Supercopa de Primavera";
    GUISeleccionarTorneo st = IrATorneos();
    WidgetsTorneo[] paginas = Paginas(st);
    Assert.Equal(new[] { "Liga Relámpago", "Supercopa de Primavera", "Trofeo de los Veteranos" }, paginas.Select(w => w.widgets.lbNombre.text));
    // La primera pagina queda elegida: la liga acabada, que enseña el premio de su puesto
    Assert.Equal("RECOGER", st.lbBotonJugar.text);
    Assert.False(st.goCosteTiquets.active);
    Assert.True(paginas[0].widgets.dtARecoger.active);
    Assert.Equal("+" + 2000.ToString("N0"), paginas[0].widgets.brTusPremios.lbCreditos.text);
    // La copa, abierta, cuesta entradas y acaba a las 72 horas de arrancar el servidor
    Pulsar(st.pcListado, "OnNextPage");
    Assert.Equal("JUGAR", st.lbBotonJugar.text);
    Assert.True(st.goCosteTiquets.active);
    Assert.Equal("2", st.lbCosteTiquets.text);
    Assert.Equal("02", paginas[1].widgets.lbDias.text);
    Assert.Equal("23", paginas[1].widgets.lbHoras.text);
    Assert.Equal("[E75262]Nivel 5 o más[-]\n", paginas[2].widgets.lbRequisitos.text);

    // Sin requisitos no se juega
    Pulsar(st.pcListado, "OnNextPage");
    Assert.False(st.goBotonJugar.active);
    Pulsar(st, "OnJugar");
    Assert.Equal("No cumples los requisitos de este torneo", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.Equal("GUISeleccionarTorneo", EstadoActual());

    // La liga acabada se recoge una vez y sale de las paginas
    int escudos = Yo.escudos, dinero = Yo.dinero;
    Pulsar(st.pcListado, "OnPrevPage");
    Pulsar(st.pcListado, "OnPrevPage");
    Pulsar(st, "OnJugar");
    Assert.Equal("Has quedado en el puesto 1 de Liga Relámpago: premio recogido", EsperarMensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Pulsar(Mensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.True(Yo.torneos[2].recogido);
    Assert.Equal(escudos + 15, Yo.escudos);
    Assert.Equal(dinero + 2000, Yo.dinero);
    Correr(() => Paginas(st).Length == 2);
    Pasar(0.5f);
    Pulsar(st.pcListado, "OnPrevPage");
    Assert.Equal("JUGAR", st.lbBotonJugar.text);

    // Los premios de la copa, por puestos
    Pulsar(Paginas(st)[0], "OnPremios");
    GUIPremiosTorneo pt = Estado<GUIPremiosTorneo>();
    Correr(() => EstadoActual() == "GUIPremiosTorneo");
    Assert.Equal(new[] { "Puesto 1", "Puestos 2 a 3", "Desde el puesto 4" },
      pt.tbListado.GetComponentsInChildren<WidgetsPremioTorneo>().Select(w => w.widgets.lbRango.text));
    Pulsar(pt, "OnVolver");
    Correr(() => EstadoActual() == "GUISeleccionarTorneo" && Paginas(st).Length == 2);
    Pasar(0.5f);
    Pulsar(st, "OnVolver");
    Correr(() => EstadoActual() == "GUIRetos");

    // Sin conexion la lista de torneos no llega: nada se rompe y el juego vuelve a la precarga
    ComunRed.UrlServidor = "http://127.0.0.1:1/";
    Pulsar(Estado<GUIRetos>(), "GoTorneos");
    Correr(() => Application.loadedLevelName == "Preloader");
    Assert.DoesNotContain(Motor.Registro, l => l.StartsWith("ERROR"));
  }

  [Fact]
  public void UnPartidoDeTorneoSumaPuntosYEnseñaElCambioDePuesto()
  {
    Yo.nivel = 6;
    Yo.fama = 800;
    GUISeleccionarTorneo st = IrATorneos();
    // Si el servidor ya no tiene el torneo, su lista de rivales falla: se avisa y la espera acaba
    JToken copa = Servidor.Mundo["torneos"].First(t => (int)t["idtorneo"] == 1);
    copa["idtorneo"] = 99;
    Pulsar(st, "OnJugar");
    GUIMenuRival mr = Estado<GUIMenuRival>();
    Pulsar(EsperarMensaje<GUIMensajeBasico>(), "OnAceptar");
    Assert.False(mr.Spinner.GetComponentInChildren<TweenRotationAlternative>().enabled);
    copa["idtorneo"] = 1;
    Pulsar(mr, "ReturnToPrevious");
    Correr(() => EstadoActual() == "GUISeleccionarTorneo");
    Pulsar(st, "OnJugar");
    // Los rivales del torneo, por su puesto, sin recarga
    Correr(() => EstadoActual() == "GUIMenuRival" && Nombres(mr).Length == 5);
    Assert.Equal("DANI PARDO", Nombres(mr)[0]);
    Assert.Equal("POSICIÓN: 1º", Etiqueta(mr.CeldasRivales[0], "LabelPosicion"));
    Assert.False(mr.BotonRecargar.active);
    Pulsar(mr, "SelectRival1");
    GUISeleccionarRival sr = Estado<GUISeleccionarRival>();
    Correr(() => EstadoActual() == "GUISeleccionarRival" && sr.BotonJugar.active);
    // Atras vuelve a la lista del torneo; se elige otro
    Pulsar(sr, "BackButtonPressed");
    Correr(() => EstadoActual() == "GUIMenuRival" && Nombres(mr).Length == 5);
    Pulsar(mr, "SelectRival2");
    Correr(() => EstadoActual() == "GUISeleccionarRival" && sr.BotonJugar.active);
    Assert.Equal("HUGO VIDAL", Texto(sr.LabelOponente));
    Assert.Equal("TORNEO", sr.LabelTitulo.text);
    Assert.False(sr.BotonSeleccionar.active);
    Assert.False(sr.BotonJugar.transform.Find("IconoTicket").gameObject.active);

    // La inscripcion cobra las entradas del torneo
    Pulsar(sr, "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto" && Retos.PartidoJugado != null);
    Assert.Equal(3, Yo.ticketsactual);
    JugarPartido("1");
    Correr(() => EstadoActual() == "GUIFinalReto");
    GUIFinalReto fr = Estado<GUIFinalReto>();
    ResolucionTrabajo r = Retos.ResultadoPartido;
    Assert.True(fr.PaginaTorneo.gameObject.active);
    Assert.Equal(r.puntostorneo.total.ToString(), fr.LabelPuntosTorneo.text);
    Assert.Equal(r.puntostorneo.total, Yo.torneos[1].puntos);
    Assert.Equal(1, Yo.torneos[1].partidas);

    Correr(() => fr.BotonSiguiente.active);
    Pulsar(fr, "GoContinuar");
    GUIExtrasFinalReto ex = Estado<GUIExtrasFinalReto>();
    Correr(() => EstadoActual() == "GUIExtrasFinalReto" && ex.lbNuevaPosicion.text == r.newposicion.ToString("N0"));
    Assert.True(ex.plCambiosTorneo.active);
    Assert.Equal("Copa de Primavera", ex.lbNombreTorneo.text);
    Assert.Equal("+" + r.puntostorneo.total, ex.lbPuntosadquiridos.text);
    Assert.Equal(6, r.oldposicion);
    Pulsar(ex, "OnContinuar");
    // De vuelta a la lista de torneos, en la copa: ya inscrito, se sigue sin pagar
    Correr(() => Application.loadedLevelName == "Retos" && EstadoActual() == "GUISeleccionarTorneo" && Estado<GUISeleccionarTorneo>().lbBotonJugar.text == "CONTINUAR");
    Assert.Equal(r.newposicion.ToString("N0"), Paginas(Estado<GUISeleccionarTorneo>())[0].widgets.lbPosicion.text);

    // Un partido sin acciones no deja historial: la pantalla final se rellena igual
    Servidor.Mundo["partido"]["acciones_por_partido"] = 0;
    Pulsar(Estado<GUISeleccionarTorneo>(), "OnJugar");
    Correr(() => EstadoActual() == "GUIMenuRival" && Nombres(Estado<GUIMenuRival>()).Length == 5);
    Pulsar(Estado<GUIMenuRival>(), "SelectRival1");
    Correr(() => EstadoActual() == "GUISeleccionarRival" && Estado<GUISeleccionarRival>().BotonJugar.active);
    Pulsar(Estado<GUISeleccionarRival>(), "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto");
    JugarPartido();
    Correr(() => EstadoActual() == "GUIFinalReto");
    Assert.Equal(Retos.RivalSeleccionado.nombre.ToUpper(), Texto(Estado<GUIFinalReto>().LabelNombreOponente));
  }

  #region Ayudas

  /// <summary>Si la hay, la semilla de los numeros al azar justo antes de responder cada accion</summary>
  int? semilla;

  /// <summary>Hasta el rival n de la lista, con sus detalles a la vista</summary>
  GUISeleccionarRival ElegirRival(int n, bool entrar = true)
  {
    IrARetos(entrar);
    Pulsar(Estado<GUIRetos>(), "GoRetos");
    Correr(() => EstadoActual() == "GUISeleccionarRival");
    GUISeleccionarRival sr = Estado<GUISeleccionarRival>();
    Pulsar(sr, "GoSelectRival");
    GUIMenuRival mr = Estado<GUIMenuRival>();
    Correr(() => EstadoActual() == "GUIMenuRival" && Nombres(mr).Length == 6);
    Pulsar(mr, "SelectRival" + n);
    Correr(() => EstadoActual() == "GUISeleccionarRival" && sr.BotonJugar.active);
    return sr;
  }

  /// <summary>
  /// Pasa la alineacion y juega el partido en pantalla: en cada accion espera a que corra el reloj,
  /// mira que las dos opciones son las jugadas de la linea y responde "1", "2", "esc" (Escape: al azar)
  /// o "tarde" (deja que se acabe el tiempo, y se pierde). Devuelve las acciones que deben ganarse
  /// segun los puntos de cada jugada (respondiendo al momento, la ventaja por rapidez gana el empate).
  /// </summary>
  int JugarPartido(params string[] respuestas)
  {
    GUIAlineacion al = Estado<GUIAlineacion>();
    Correr(() => al.BotonContinuar.active, 300);
    Pulsar(al, "Continuar");
    Correr(() => EstadoActual() == "JugarReto");
    GUIJugarReto jr = Estado<GUIJugarReto>("JugarReto");
    Retos.LineaPartido[] acciones = Retos.PartidoJugado.partido.Where(l => l.tipo == Retos.TipoLinea.ACCION).ToArray();
    UILabel reloj = jr.TemporizadorEvento;
    int ganadas = 0;
    for (int i = 0; i < acciones.Length; i++)
    {
      string respuesta = respuestas[i % respuestas.Length];
      string visto = reloj.text;
      Correr(() => { bool corre = reloj.text != visto; visto = reloj.text; return corre; });
      Retos.AccionesPartido a = acciones[i].acciones;
      Assert.Equal(Jugada(a.idjugada1), Etiqueta(jr.LabelOpcion1));
      Assert.Equal(Jugada(a.idjugada2), Etiqueta(jr.LabelOpcion2));
      int lado = 0;
      switch (respuesta)
      {
        case "1":
        case "2":
          lado = int.Parse(respuesta);
          if (semilla != null)
            UnityEngine.Random.seed = semilla.Value;
          Pulsar(jr, "SeleccionarOpcion" + lado);
          break;
        case "esc":
          Motor.TeclasPulsadas.Add(KeyCode.Escape);
          Pasar(Motor.Delta);
          // El lado elegido es el de los destellos que se encienden
          lado = jr.DestellosIzquierda.GetComponentsInChildren<Transform>().Length > 1 ? 1 : 2;
          break;
        case "tarde":
          Correr(() => reloj.text == "5.000''", 10);
          break;
      }
      if (lado == 1 && a.jugador11 >= a.jugador21 || lado == 2 && a.jugador12 >= a.jugador22)
        ganadas++;
    }
    return ganadas;
  }

  string Jugada(int? id)
  {
    return ((string)Servidor.Mundo["config"]["jugadas"].First(j => (int)j["idjugada"] == id)["nombre"]).ToUpper();
  }

  JObject RivalMundo(int id)
  {
    return Servidor.Mundo["rivales"].Children<JObject>().First(r => (int)r["idpersonaje"] == id);
  }

  string[] NombresServidor()
  {
    return Yo.rivales.Select(id => ((string)RivalMundo(id)["nombre"]).ToUpper()).ToArray();
  }

  static string[] Nombres(GUIMenuRival mr)
  {
    return mr.CeldasRivales.Where(c => c.active).Select(c => Etiqueta(c, "LabelNombre")).ToArray();
  }

  static string Texto(GameObject go)
  {
    return go.GetComponent<UILabel>().text;
  }

  /// <summary>Texto de la etiqueta con ese nombre dentro del objeto (o la primera, sin nombre)</summary>
  static string Etiqueta(GameObject go, string nombre = null)
  {
    return go.GetComponentsInChildren<UILabel>(true).First(l => nombre == null || l.name == nombre).text;
  }

  #endregion
}
