using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Trabajo "carrera": el mapamundi, los trabajos de una ciudad, trabajar sin rival y contra el jefe
/// </summary>
public class PruebasCarrera : PruebaJuego
{
  Personaje Yo { get { return Servidor.Personajes.First(p => p.creado); } }

  /// <summary>Entra en la carrera como lo hace la barra de menu (quizas tras ver los premios de un torneo), y espera al mapa</summary>
  void EntrarEnCarrera(bool trasUnTorneo = false)
  {
    if (trasUnTorneo)
    {
      Pulsar(Paginas(IrATorneos())[0], "OnPremios");
      Correr(() => EstadoActual() == "GUIPremiosTorneo");
    }
    else
    {
      EntrarComoJugador();
    }
    Correr(() => StateManager.Instance != null);
    StateManager.Instance.LoadLevel("Carrera");
    Correr(() => EstadoActual() == "GUICarrera" && Nodos().Length > 0);
  }

  static NodoMapa[] Nodos()
  {
    GUICarrera c = Estado<GUICarrera>();
    return c == null ? new NodoMapa[0] : c.PanelGUI.GetComponentsInChildren<NodoMapa>(true);
  }

  static NodoMapa Nodo(string nombre)
  {
    return Nodos().First(n => n.name == nombre);
  }

  /// <summary>Amplia el pais, amplia la ciudad y la abre, como el jugador en el mapa</summary>
  void AbrirCiudad(string pais, string ciudad)
  {
    Pulsar(Nodo(pais), "Maximizar");
    Pulsar(Nodo(ciudad), "Maximizar");
    Pulsar(Nodo(ciudad), "Maximizar");
    Correr(() => EstadoActual() == "GUICiudad" && Tarjetas().Length > 0);
  }

  static GUIResultadosTrabajo Resultados { get { return Estado<GUIResultadosTrabajo>(); } }

  /// <summary>
  /// Del trabajo con jefe al partido: el rival en pantalla, la alineacion, y en cada accion la jugada
  /// que gana (o la que pierde) segun los puntos del servidor, que con habilidades muy altas (o a
  /// cero) siempre hay; acaba en los resultados
  /// </summary>
  void JugarContraElJefe(bool ganar)
  {
    Yo.ataque = Yo.defensa = Yo.tecnica = Yo.moral = Yo.velocidad = ganar ? 500 : 0;
    Pulsar(Tarjetas()[0], "Trabajar");
    Correr(() => Application.loadedLevelName == "Retos" && EstadoActual() == "GUISeleccionarRival" && Estado<GUISeleccionarRival>().BotonJugar.active);
    Assert.Equal("EL CAPITÁN ORTEGA", Estado<GUISeleccionarRival>().LabelOponente.GetComponent<UILabel>().text);
    Pulsar(Estado<GUISeleccionarRival>(), "GoPlayChallenge");
    Correr(() => Application.loadedLevelName == "JugarReto" && Estado<GUIAlineacion>().BotonContinuar.active, 300);
    Pulsar(Estado<GUIAlineacion>(), "Continuar");
    Correr(() => EstadoActual() == "JugarReto");
    GUIJugarReto jr = Estado<GUIJugarReto>("JugarReto");
    foreach (Retos.LineaPartido linea in Retos.PartidoJugado.partido.Where(l => l.tipo == Retos.TipoLinea.ACCION))
    {
      string visto = jr.TemporizadorEvento.text;
      Correr(() => { bool corre = jr.TemporizadorEvento.text != visto; visto = jr.TemporizadorEvento.text; return corre; });
      Retos.AccionesPartido a = linea.acciones;
      Pulsar(jr, "SeleccionarOpcion" + (ganar == (a.jugador11 >= a.jugador21) ? 1 : 2));
    }
    Correr(() => EstadoActual() == "GUIFinalReto", 300);
  }

  static void SinErrores()
  {
    string errores = string.Join("\n", Motor.Registro.Where(l => l.StartsWith("ERROR")));
    Assert.True(errores == "", errores);
  }

  static UITrabajoCiudad[] Tarjetas()
  {
    return Estado<GUICiudad>().grListaTrabajos.GetComponentsInChildren<UITrabajoCiudad>();
  }

  [Fact]
  public void ElMapaMuestraPaisesYCiudadesYLaCiudadSusTrabajos()
  {
    Yo.trabajos[1] = 3;
    Yo.trabajos[2] = 1;
    // Un pais cuya malla no esta en el mapamundi tiene su nodo igual
    ((JArray)Servidor.Mundo["carrera"]["paises"]).Add(JObject.Parse("{idpais: 3, indice: 3, clave: 'ita', nombre: 'Italia', coordenadas: {x: 12.5, y: 41.9}, ciudades: []}"));
    EntrarEnCarrera();
    Assert.Equal(new[] { "ESP", "Madrid", "Barcelona", "GBR", "Londres", "Mánchester", "ITA" }, Nodos().Select(n => n.name));
    Assert.Equal("mini-bocadillo-actual", Nodo("Madrid").spIcono.spriteName);
    Assert.Equal("mini-bocadillo-bloqueado", Nodo("Barcelona").spIcono.spriteName);
    Assert.Equal("66%", Nodo("Madrid").lbProgreso.text);
    GUICarrera carrera = Estado<GUICarrera>();
    Assert.Equal("activo", carrera.MapaMundi.transform.Find("esp").renderer.material.name);
    Assert.Equal("bloqueado", carrera.MapaMundi.transform.Find("gbr").renderer.material.name);

    // Un nodo que queda detras de la camara (tan lejos como el HUD delante) se lleva fuera de la
    // pantalla, no se refleja en ella
    Pasar(2f);
    UnitHUD hud = Nodo("Madrid").GetComponent<UnitHUD>();
    Camera camara = NGUITools.FindCameraForLayer(hud.gameObject.layer);
    float lejos = camara.transform.InverseTransformPoint(hud.transform.position).z;
    hud.offset = camara.transform.TransformPoint(new Vector3(1, 0, -lejos)) - hud.target.position;
    Pasar(0.1f);
    Vector3 visto = camara.WorldToViewportPoint(hud.transform.position);
    Assert.False(visto.x >= 0 && visto.x <= 1 && visto.y >= 0 && visto.y <= 1);
    hud.offset = Vector3.zero;

    // Arrastrar el mapa lo mueve hasta su limite, no mas alla
    Pulsar(carrera.ElementosCarrera.GetComponentInChildren<MapaScroll>(), "OnDrag", new Vector2(1e7f, 0));
    Pasar(2f);
    Assert.Equal(carrera.Limites.x, carrera.MapaMundi.transform.localPosition.x, 1);

    // Una ciudad bloqueada no se abre; el pais se amplia con sus ciudades y la primera pulsacion en
    // una ciudad la amplia, la segunda la abre
    Pulsar(Nodo("Barcelona"), "Maximizar");
    Pulsar(Nodo("ESP"), "Maximizar");
    Pasar(0.1f);
    Assert.Equal("ESPAÑA", carrera.Titulo.text);
    Assert.True(Nodo("Madrid").btnMinimizado.activeSelf);
    Assert.False(Nodo("Londres").btnMinimizado.activeSelf);
    Pulsar(Nodo("Madrid"), "Maximizar");
    Assert.True(Nodo("Madrid").btnMaximizado.activeSelf);
    Assert.Equal("GUICarrera", EstadoActual());
    Pulsar(Nodo("Madrid"), "Maximizar");
    Correr(() => EstadoActual() == "GUICiudad" && Tarjetas().Length > 0);

    // Los trabajos hechos y el primero pendiente, el pendiente arriba
    GUICiudad ciudad = Estado<GUICiudad>();
    Assert.Equal("MADRID", ciudad.Titulo.text);
    Assert.Equal("66%", ciudad.lbProgreso.text);
    Assert.Equal(new[] { "PRUEBA CON EL JUVENIL", "ENTRENAR EN EL BARRIO" }, Tarjetas().Select(t => t.widgets.lbNombre.text));
    Assert.Equal(new[] { "50\n%", "100\n%" }, Tarjetas().Select(t => t.widgets.lbProgreso.text));
    Assert.Equal("+150", Tarjetas()[0].widgets.lbDinero.text);
    Assert.Equal("3", Tarjetas()[0].widgets.lbEnergia.text);
    SinErrores();
  }

  [Fact]
  public void TrabajarSinRivalGastaEnergiaYAvanzaElTrabajo()
  {
    Yo.energiaactual = 20;
    EntrarEnCarrera();
    AbrirCiudad("ESP", "Madrid");
    Pulsar(Tarjetas()[0], "Trabajar");
    Correr(() => EstadoActual() == "GUIResultadosTrabajo" && Resultados.widgets.btnSiguiente.activeInHierarchy);

    RecompensasControl recompensas = Resultados.widgets.vtNormal.GetComponentInChildren<RecompensasControl>();
    Assert.Equal("ENTRENAR EN EL BARRIO", recompensas.widgetsResultados.lbTituloTrabajo.text);
    Assert.Equal("+100", recompensas.widgetsResultados.lbDinero.text);
    Assert.Equal("+10", recompensas.widgetsResultados.lbFama.text);
    Assert.Equal("33\n%", recompensas.widgetsResultados.lbProgreso.text);
    Assert.Equal("18/20", Object.FindObjectOfType<BarraRecursosBehavior>().ValorEnergia.text);
    Assert.Equal(18, Yo.energiaactual);
    Assert.Equal(1, Yo.Intentos(1));
    Assert.Equal(10, Yo.fama);

    // Sin trabajo acabado ni nivel nuevo, continuar vuelve a la ciudad, que pide el progreso nuevo
    Pulsar(Resultados, "OnContinuar");
    Correr(() => EstadoActual() == "GUICiudad" && Tarjetas().Length > 0 && Tarjetas()[0].widgets.lbProgreso.text == "33\n%");
    Assert.Equal("16%", Estado<GUICiudad>().lbProgreso.text);
    SinErrores();
  }

  [Fact]
  public void AcabarElUltimoTrabajoDesbloqueaCiudadYPaisYSubeDeNivel()
  {
    // Madrid acabada; en Barcelona falta un intento del ultimo trabajo, que no tiene jefe
    foreach ((int id, int intentos) in new[] { (1, 3), (2, 2), (3, 1), (4, 3), (5, 1) })
    {
      Yo.trabajos[id] = intentos;
    }
    Yo.fama = 40;
    int puntos = Yo.hpuntos, ataque = Yo.ataque;
    EntrarEnCarrera();
    Assert.Equal("mini-bocadillo-actual", Nodo("Barcelona").spIcono.spriteName);
    AbrirCiudad("ESP", "Barcelona");
    Pulsar(Tarjetas()[0], "Trabajar");
    Correr(() => EstadoActual() == "GUIResultadosTrabajo" && Resultados.widgets.btnSiguiente.activeInHierarchy);
    RecompensasControl recompensas = Resultados.widgets.vtNormal.GetComponentInChildren<RecompensasControl>();
    Assert.Equal("100\n%", recompensas.widgetsResultados.lbProgreso.text);
    Assert.Equal("Goma", recompensas.widgetsResultados.lbCreditosBolsa.text);

    // Las pantallas, en su orden: trabajo acabado, ciudad y pais desbloqueados, nivel, mejoras
    var w = Resultados.widgets;
    foreach ((string clave, string nombre) in new[] { ("carrera_trabajocompletado", "Partido benéfico"),
      ("carrera_ciudaddesbloqueada", "Londres"), ("carrera_paisdesbloqueado", "Inglaterra") })
    {
      Pulsar(Resultados, "OnContinuar");
      Assert.True(w.plDesbloqueos.activeInHierarchy);
      Assert.Equal(I18N.GetString(clave) + " " + nombre, w.lbSubtitulo.text + " " + w.lbElementosDesbloqueado.text);
    }
    Pulsar(Resultados, "OnContinuar");
    Assert.True(w.plSubidaNivel.activeInHierarchy);
    Pasar(1f);
    Assert.Equal(I18N.GetString("Nivel").ToUpper() + " 2", Resultados.lbNivelSubido.text);
    Pulsar(Resultados, "OnContinuar");
    Assert.True(w.vtMejora.activeInHierarchy);

    // Un punto a ataque; aceptar lo guarda en el servidor y vuelve a la ciudad
    PanelMejoraPuntos mejora = w.vtMejora.GetComponentInChildren<PanelMejoraPuntos>();
    Correr(() => mejora.lbPuntos.text == "+" + (puntos + 3));
    Pulsar(mejora, "AumentarAtaque");
    Pulsar(mejora, "Aceptar");
    Correr(() => EstadoActual() == "GUICiudad" && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones);
    Assert.Equal(ataque + 1, Yo.ataque);
    Assert.Equal(2, Yo.nivel);
    Assert.Contains(Yo.inventario, pila => pila.iditem == 4);

    // En el mapa, la ciudad actual es ya la de Inglaterra
    Pulsar(Estado<GUICiudad>(), "OnCerrar");
    Correr(() => EstadoActual() == "GUICarrera" && Nodos().Length > 0);
    Assert.Equal("mini-bocadillo-actual", Nodo("Londres").spIcono.spriteName);
    Assert.Equal("mini-bocadillo-completado", Nodo("Barcelona").spIcono.spriteName);
    SinErrores();
  }

  [Fact]
  public void SinEnergiaElServidorRechazaElTrabajoYSeVeSuMensaje()
  {
    Yo.energiaactual = 1;
    EntrarEnCarrera();
    AbrirCiudad("ESP", "Madrid");
    Pulsar(Tarjetas()[0], "Trabajar");
    Correr(() => Mensaje<GUIMensajeBasico>() != null);
    Assert.Equal("No tienes energía suficiente (2)", Mensaje<GUIMensajeBasico>().widgetsMensajes.lbMensaje.text);
    Correr(() => EstadoActual() == "GUICiudad" && Tarjetas().Length > 0);
    Assert.Equal("0\n%", Tarjetas()[0].widgets.lbProgreso.text);
    Assert.Equal(0, Yo.Intentos(1));
    Assert.Equal(1, Yo.energiaactual);
  }

  [Fact]
  public void LoQueNoCabeEsperaYEnLaCiudadSeOfreceComprarHuecos()
  {
    // El ultimo intento del primer trabajo da un hilo, y su pila ya esta llena
    Yo.trabajos[1] = 2;
    Yo.inventario.First(p => p.iditem == 2).cantidad = 10;
    Yo.huecos = Yo.inventario.Count;
    EntrarEnCarrera();
    AbrirCiudad("ESP", "Madrid");
    Pulsar(Tarjetas()[0], "Trabajar");
    Correr(() => EstadoActual() == "GUIResultadosTrabajo" && Resultados.widgets.btnSiguiente.activeInHierarchy);
    Assert.Equal(1, Yo.espera.Sum(p => p.cantidad));
    while (EstadoActual() == "GUIResultadosTrabajo")
    {
      Pulsar(Resultados, "OnContinuar");
      Pasar(0.1f);
    }

    // De vuelta en la ciudad se ofrece comprar huecos
    Correr(() => Mensaje<GUIMensajeInventario>() != null);
    Assert.Equal("GUICiudad", EstadoActual());
    Assert.Equal("5", Mensaje<GUIMensajeInventario>().widgets.lbCosteEscudos.text);
    SinErrores();
  }

  [Fact]
  public void GanarAlJefeAcabaLaCiudadYVuelveAlMapa()
  {
    Yo.trabajos[1] = 3;
    Yo.trabajos[2] = 2;
    int energia = Yo.energiaactual = 20, dinero = Yo.dinero;
    EntrarEnCarrera();
    AbrirCiudad("ESP", "Madrid");
    Assert.Equal("celda-trabajos-boss", Tarjetas()[0].widgets.spfondo.spriteName);
    JugarContraElJefe(true);
    Assert.Equal(energia - 4, Yo.energiaactual);
    Assert.Equal(1, Yo.Intentos(3));
    Assert.Equal(dinero + 300, Yo.dinero);
    Assert.Equal("victoria", Retos.ResultadoPartido.resultado);

    // La ciudad completada, y de vuelta en el mapa la ciudad actual es la siguiente
    Pulsar(Estado<GUIFinalReto>(), "GoContinuar");
    GUIExtrasFinalReto ex = Estado<GUIExtrasFinalReto>();
    Correr(() => EstadoActual() == "GUIExtrasFinalReto" && ex.widgets.plDesbloqueos.activeInHierarchy);
    Assert.Equal("Madrid", ex.widgets.lbElementosDesbloqueado.text);
    while (Application.loadedLevelName == "FinalReto")
    {
      Pulsar(ex, "OnContinuar");
      Pasar(0.5f);
    }
    Correr(() => EstadoActual() == "GUICarrera" && Nodos().Length > 0);
    Assert.Equal("mini-bocadillo-actual", Nodo("Barcelona").spIcono.spriteName);
    Assert.Equal("mini-bocadillo-completado", Nodo("Madrid").spIcono.spriteName);

    // Con el jefe ganado, su trabajo ya no se puede volver a hacer
    AbrirCiudad("ESP", "Madrid");
    Assert.Equal(3, Tarjetas().Length);
    Assert.False(Tarjetas()[0].widgets.btnTrabajar.activeSelf);
    SinErrores();
  }

  [Fact]
  public void PerderContraElJefeVuelveASuCiudadSinAvanzar()
  {
    Yo.trabajos[1] = 3;
    Yo.trabajos[2] = 2;
    Yo.nivel = 6;
    EntrarEnCarrera(trasUnTorneo: true);
    AbrirCiudad("ESP", "Madrid");
    JugarContraElJefe(false);
    Assert.Equal("derrota", Retos.ResultadoPartido.resultado);
    Pulsar(Estado<GUIFinalReto>(), "GoContinuar");
    Correr(() => Application.loadedLevelName == "Carrera" && EstadoActual() == "GUICiudad" && Tarjetas().Length > 0);
    Assert.Equal("MADRID", Estado<GUICiudad>().Titulo.text);
    Assert.Equal("DERBI CONTRA EL CAPITÁN", Tarjetas()[0].widgets.lbNombre.text);
    Assert.True(Tarjetas()[0].widgets.btnTrabajar.activeSelf);
    Assert.Equal(0, Yo.Intentos(3));
    SinErrores();
  }
}
