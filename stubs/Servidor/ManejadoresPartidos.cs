// Sustituye al servidor del juego y a su CDN: secciones retos, torneos y carrera (rivales, partidos, resultados
// cifrados y firmados, puntos de torneo, trabajos de la carrera).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ServidorJuego
{
  DateTime inicio = DateTime.UtcNow;

  void RegistrarPartidos()
  {
    foreach (string seccion in new[] { "retos", "torneos" })
    {
      bool torneo = seccion == "torneos";
      Registrar(seccion, "getRivales", true, p => ListaRivales(p, torneo, false));
      Registrar(seccion, "setRecarga", true, p => ListaRivales(p, torneo, true));
      Registrar(seccion, "getPartido", true, p => torneo ? PartidoTorneo(p) : PartidoReto(p));
      Registrar(seccion, "setPartido", true, p => ResolverPartido(p, p.Entero("idpartido")));
    }
    Registrar("retos", "getRival", true, p => DetalleRival(p.Entero("idrival")));

    Registrar("torneos", "getListado", true, p =>
    {
      DateTime ahora = DateTime.UtcNow;
      return new JArray(Mundo["torneos"].Cast<JObject>()
        .Where(t => !Finalizado(t, ahora) || (EstadoDe(p.Personaje, t).partidas > 0 && !EstadoDe(p.Personaje, t).recogido))
        .Select(t => TorneoJson(p.Personaje, t, ahora)));
    });
    Registrar("torneos", "setTorneoFinalizado", true, p =>
    {
      Personaje j = p.Personaje;
      JObject t = Buscar(Mundo["torneos"], "idtorneo", p.Entero("idtorneo"), "El torneo");
      EstadoTorneo e = EstadoDe(j, t);
      if (!Finalizado(t, DateTime.UtcNow))
        throw new FalloJuego("El torneo aún no ha terminado");
      if (e.partidas == 0)
        throw new FalloJuego("No has jugado este torneo");
      if (e.recogido)
        throw new FalloJuego("Ya has recogido este premio");
      int posicion = Posicion(j, t);
      JObject premio = t["premios"].Cast<JObject>().FirstOrDefault(x => posicion >= (int)x["posmin"] && ((int)x["posmax"] == 0 || posicion <= (int)x["posmax"]));
      e.recogido = true;
      int nivel;
      JArray materiales = premio != null ? Premiar(j, premio, out nivel) : new JArray();
      p.Mensaje = "Has quedado en el puesto " + posicion + " de " + t["nombre"] + (premio != null ? ": premio recogido" : "");
      return new JObject { ["items"] = materiales, ["inventario"] = InventarioJson(j) };
    });

    // carrera
    Registrar("carrera", "getCarrera", true, p => new JObject
    {
      ["paises"] = new JArray(Mundo["carrera"]["paises"].Select(pais => new JObject
      {
        ["idpais"] = pais["idpais"], ["indice"] = pais["indice"], ["clave"] = pais["clave"], ["nombre"] = pais["nombre"],
        ["coordenadas"] = pais["coordenadas"], ["caminopais"] = pais["caminopais"], ["caminociudad"] = pais["caminociudad"],
        ["ciudades"] = new JArray(pais["ciudades"].Select(c => CiudadJson(p.Personaje, (JObject)c)))
      }))
    });
    Registrar("carrera", "getTrabajos", true, p => CiudadJson(p.Personaje, Trabajos().Select(x => x.ciudad).FirstOrDefault(c => (int)c["idciudad"] == p.Entero("idciudad")) ?? throw new FalloJuego("Esa ciudad no existe")));
    Registrar("carrera", "setTrabajo", true, AvanzarTrabajo);
    Registrar("carrera", "getTrabajoFinal", true, p =>
    {
      Personaje j = p.Personaje;
      var t = Trabajo(p.Entero("idtrabajo"));
      if (t.trabajo["rival"] == null)
        throw new FalloJuego("Ese trabajo no tiene rival");
      ComprobarJugable(j, t.ciudad, t.trabajo);
      GastarEnergia(j, (int)t.trabajo["energia"]);
      return Partido(j, (int)t.trabajo["rival"], (int)t.trabajo["idtrabajo"], 0, (int)t.trabajo["idtrabajo"]);
    });
    Registrar("carrera", "setTrabajoFinal", true, p => ResolverPartido(p, p.Entero("idtrabajo")));
    Registrar("carrera", "getBoss", true, p =>
    {
      int idrival = p.Entero("idrival");
      if (!Trabajos().Any(x => (int?)x.trabajo["rival"] == idrival))
        throw new FalloJuego("Ese rival no es un jefe de la carrera");
      return DetalleRival(idrival);
    });
  }

  #region Rivales

  HashSet<int> Jefes()
  {
    return new HashSet<int>(Trabajos().Where(x => x.trabajo["rival"] != null).Select(x => (int)x.trabajo["rival"]));
  }

  /// <summary>Retos.ListaRivales: en retos, los del jugador (setRecarga elige otros); en torneos, sus participantes con su puesto</summary>
  JObject ListaRivales(Peticion p, bool torneo, bool recargar)
  {
    Personaje j = p.Personaje;
    JArray rivales = new JArray();
    if (torneo)
    {
      JObject t = Buscar(Mundo["torneos"], "idtorneo", p.Entero("idtorneo"), "El torneo");
      List<(int id, int puntos)> tabla = Clasificacion(t);
      foreach (var fila in tabla.Where(x => x.id != j.idpersonaje))
      {
        JObject r = RivalJson(fila.id);
        r["posicion"] = tabla.IndexOf(fila) + 1;
        rivales.Add(r);
      }
    }
    else
    {
      if (recargar || j.rivales.Count == 0)
      {
        HashSet<int> jefes = Jefes();
        List<(int id, int nivel)> candidatos = Mundo["rivales"].Where(r => !jefes.Contains((int)r["idpersonaje"])).Select(r => ((int)r["idpersonaje"], (int)r["nivel"]))
          .Concat(Personajes.Where(x => x.creado && x != j).Select(x => (x.idpersonaje, x.nivel))).ToList();
        // Al recargar van delante los que no estaban en la lista
        j.rivales = candidatos.OrderBy(c => (j.rivales.Contains(c.id) ? 1000000 : 0) + Math.Abs(c.nivel - j.nivel) * 1000 + Azar.Next(1000)).Take(6).Select(c => c.id).ToList();
      }
      foreach (int id in j.rivales)
        rivales.Add(RivalJson(id));
    }
    return new JObject { ["rivales"] = rivales, ["franquicias"] = Mundo["franquicias"].DeepClone() };
  }

  JObject RivalMundo(int id)
  {
    return Mundo["rivales"].Children<JObject>().FirstOrDefault(r => (int)r["idpersonaje"] == id);
  }

  /// <summary>Personaje de otro jugador usado como rival, o null</summary>
  Personaje RivalJugador(int id)
  {
    Personaje p = BuscarPersonaje(id);
    return p != null && p.creado ? p : null;
  }

  /// <summary>Retos.Rival: un rival del mundo o el personaje de otro jugador</summary>
  JObject RivalJson(int id)
  {
    JObject m = RivalMundo(id);
    if (m != null)
      return new JObject
      {
        ["idpersonaje"] = id, ["nombre"] = m["nombre"], ["nivel"] = m["nivel"], ["CDN"] = "", ["idjuego"] = m["idjuego"],
        ["idposicion"] = m["idposicion"], ["fisico"] = m["fisico"].DeepClone(), ["equipo"] = EquipoMundo(m), ["escudo"] = m["escudo"]
      };
    Personaje p = RivalJugador(id) ?? throw new FalloJuego("El rival " + id + " no existe");
    return new JObject
    {
      ["idpersonaje"] = id, ["nombre"] = p.nombre, ["nivel"] = p.nivel, ["CDN"] = "", ["idjuego"] = Mundo["config"]["idjuego"],
      ["idposicion"] = p.idposicion, ["fisico"] = Fisico(p), ["equipo"] = EquipoJson(p), ["escudo"] = Mundo["config"]["imagenesestaticas"]["iconoescudocolor"]
    };
  }

  static JObject Fisico(Personaje p)
  {
    return new JObject { ["cabeza"] = p.cabeza, ["pelo"] = p.pelo, ["piel"] = p.piel, ["barba"] = p.barba, ["colorpelo"] = p.colorpelo };
  }

  JObject EquipoMundo(JObject rival)
  {
    return new JObject(((JObject)rival["equipo"]).Properties().Select(r => new JProperty(r.Name, ItemCatalogo((int)r.Value))));
  }

  /// <summary>Retos.DetalleRival: fisico, habilidades base, equipacion y las imagenes de su franquicia</summary>
  JObject DetalleRival(int id)
  {
    JObject rival = RivalJson(id);
    JObject m = RivalMundo(id);
    JToken franquicia = Mundo["franquicias"].FirstOrDefault(f => (int)f["idjuego"] == (int)rival["idjuego"]);
    return new JObject
    {
      ["fisico"] = rival["fisico"], ["equipacion"] = rival["equipo"],
      ["habilidades"] = m != null ? m["habilidades"].DeepClone() : HabilidadesJson(RivalJugador(id)),
      ["imagenlow"] = franquicia?["imagenes"]["equipo_low2"], ["imagenultralow"] = franquicia?["imagenes"]["equipo_ultralow2"],
      ["imagenescudo"] = franquicia != null ? franquicia["imagenes"]["iconoescudocolor"] : rival["escudo"]
    };
  }

  /// <summary>Habilidades del rival con los incrementos de su equipo</summary>
  Dictionary<string, int> HabilidadesRival(int id)
  {
    JObject m = RivalMundo(id);
    if (m == null)
      return HabilidadesTotales(RivalJugador(id) ?? throw new FalloJuego("El rival " + id + " no existe"));
    Dictionary<string, int> total = ((JObject)m["habilidades"]).Properties().ToDictionary(x => x.Name, x => (int)x.Value);
    foreach (JProperty ranura in ((JObject)m["equipo"]).Properties())
      foreach (string a in atributos)
        total[a] += (int?)Objeto((int)ranura.Value)["incrementos"][a] ?? 0;
    return total;
  }

  #endregion

  #region Partidos

  JToken PartidoReto(Peticion p)
  {
    Personaje j = p.Personaje;
    int idrival = p.Entero("idrival");
    if (!j.rivales.Contains(idrival))
      throw new FalloJuego("Ese rival no está en tu lista");
    if (j.ticketsactual < Coste("ticketsreto"))
      throw new FalloJuego("No te quedan entradas", 5);
    j.ticketsactual -= Coste("ticketsreto");
    return Partido(j, idrival, NuevoId(), 0, -1);
  }

  JToken PartidoTorneo(Peticion p)
  {
    Personaje j = p.Personaje;
    JObject t = Buscar(Mundo["torneos"], "idtorneo", p.Entero("idtorneo"), "El torneo");
    if (Finalizado(t, DateTime.UtcNow))
      throw new FalloJuego("El torneo ya ha terminado");
    if (t["requisitos"].Any(r => j.nivel < (int)r["nivelminimo"]))
      throw new FalloJuego("No cumples los requisitos del torneo");
    int idrival = p.Entero("idrival");
    if (!Clasificacion(t).Any(x => x.id == idrival && x.id != j.idpersonaje))
      throw new FalloJuego("Ese rival no juega este torneo");
    EstadoTorneo e = EstadoDe(j, t);
    if (!e.inscrito)
    {
      if (j.ticketsactual < (int)t["costetickets"])
        throw new FalloJuego("No tienes entradas suficientes (" + t["costetickets"] + ")", 5);
      j.ticketsactual -= (int)t["costetickets"];
      e.inscrito = true;
    }
    return Partido(j, idrival, NuevoId(), (int)t["idtorneo"], -1);
  }

  /// <summary>
  /// Retos.StatusGetPartido: saque inicial, acciones (dos jugadas a elegir, con los puntos de cada
  /// lado sacados de las habilidades de la jugada), una linea de gol tras cada accion, el descanso y el
  /// final; y la alineacion de los compañeros. Queda abierto hasta su resultado.
  /// </summary>
  JObject Partido(Personaje j, int idrival, int idpartido, int idtorneo, int idtrabajo)
  {
    JObject plantilla = (JObject)Mundo["partido"];
    Func<string, string> texto = clave => (string)plantilla[clave][Azar.Next(((JArray)plantilla[clave]).Count)];
    Dictionary<string, int> mias = HabilidadesTotales(j), suyas = HabilidadesRival(idrival);
    string nombreRival = (string)RivalJson(idrival)["nombre"];
    JArray companeros = (JArray)plantilla["companeros"];
    List<JObject> jugadas = Mundo["config"]["jugadas"].Cast<JObject>().ToList();
    Func<JObject, Dictionary<string, int>, int> puntos = (jugada, h) => jugada["habilidades"].Sum(a => h[(string)a]) + Azar.Next(-3, 4);

    JArray lineas = new JArray { new JObject { ["tipo"] = 0, ["minuto"] = 0, ["textofijo"] = texto("inicio") } };
    int acciones = (int)plantilla["acciones_por_partido"];
    bool descanso = false;
    for (int i = 0; i < acciones; i++)
    {
      int minuto = 5 + i * 85 / acciones + Azar.Next(8);
      if (minuto > 45 && !descanso)
      {
        descanso = true;
        lineas.Add(new JObject { ["tipo"] = 0, ["minuto"] = 45, ["textofijo"] = texto("descanso") });
      }
      int accion = Azar.Next(2);  // 0 ataque, 1 defensa (Config.Jugada.tipo)
      List<JObject> posibles = jugadas.Where(x => (int)x["tipo"] == accion).OrderBy(x => Azar.Next()).Take(2).ToList();
      lineas.Add(new JObject
      {
        ["tipo"] = 2, ["minuto"] = minuto, ["textofijo"] = texto("acciones"), ["zona"] = Azar.Next(1, 10),
        ["prejugada"] = "prejugada-" + Azar.Next(1, 10), ["accion"] = accion, ["fallogol"] = texto("fallogol"),
        ["acciones"] = new JObject
        {
          ["idjugada1"] = posibles[0]["idjugada"], ["idjugada2"] = posibles[1]["idjugada"],
          ["jugador11"] = puntos(posibles[0], mias), ["jugador21"] = puntos(posibles[0], suyas),
          ["jugador12"] = puntos(posibles[1], mias), ["jugador22"] = puntos(posibles[1], suyas)
        }
      });
      lineas.Add(new JObject
      {
        ["tipo"] = 1, ["minuto"] = minuto + 1, ["gol"] = true, ["textofijo"] = "", ["afavor"] = texto("afavor"), ["encontra"] = texto("encontra"),
        ["companero"] = companeros[Azar.Next(companeros.Count)], ["rival"] = nombreRival
      });
    }
    lineas.Add(new JObject { ["tipo"] = 0, ["minuto"] = 90, ["textofijo"] = texto("final") });

    JArray alineacion = new JArray(Enumerable.Range(1, 11).Where(pos => pos != j.idposicion).Select(pos => new JObject
    {
      ["nombre"] = companeros[(pos - 1) % companeros.Count], ["numero"] = pos, ["dorsalalternativo"] = pos + 20,
      ["portero"] = pos == 1 ? 1 : 0, ["posicion"] = pos, ["imagen"] = new JObject { ["ruta"] = "alineacion/" + pos + ".png", ["version"] = 1 }
    }));

    j.partidos[idpartido] = new PartidoAbierto { idpartido = idpartido, idrival = idrival, idtorneo = idtorneo, idtrabajo = idtrabajo };
    return new JObject { ["error"] = 0, ["idpartido"] = idpartido, ["partido"] = lineas, ["alineacion"] = alineacion };
  }

  /// <summary>
  /// Lee el resultado cifrado ("{idpartido}_{gf}:{gc}"), comprueba la firma
  /// md5("{GlobalKey}_{idRival}_{IdPersonaje}_{idpartido}_{gf}:{gc}_{ganadas}_{perdidas}") y reparte:
  /// creditos y fama por victoria, empate o derrota, puntos de torneo, o el trabajo de la carrera.
  /// </summary>
  JToken ResolverPartido(Peticion p, int idpartido)
  {
    Personaje j = p.Personaje;
    PartidoAbierto partido;
    if (!j.partidos.TryGetValue(idpartido, out partido))
      throw new FalloJuego("No hay ningún partido " + idpartido + " pendiente");
    string claro;
    JObject acciones;
    try
    {
      claro = CryptoManager.Decrypt(p.Campo("resultado"), CryptoManager.GlobalKey);
      acciones = JObject.Parse(p.Campo("acciones"));
    }
    catch (Exception)
    {
      throw new FalloJuego("Resultado ilegible", 30);
    }
    string[] partes = claro.Split('_', ':');
    int id, gf, gc;
    if (partes.Length != 3 || !int.TryParse(partes[0], out id) || !int.TryParse(partes[1], out gf) || !int.TryParse(partes[2], out gc) || id != idpartido)
      throw new FalloJuego("Resultado ilegible", 30);
    int ganadas = (int?)acciones["ganadas"] ?? -1, perdidas = (int?)acciones["perdidas"] ?? -1;
    string firma = Md5(CryptoManager.GlobalKey + "_" + partido.idrival + "_" + j.idpersonaje + "_" + idpartido + "_" + gf + ":" + gc + "_" + ganadas + "_" + perdidas);
    if (!string.Equals(firma, p.Campo("firma"), StringComparison.OrdinalIgnoreCase))
      throw new FalloJuego("La firma del resultado no es válida", 31);
    if (ganadas < 0 || perdidas < 0 || ganadas + perdidas > (int)Mundo["partido"]["acciones_por_partido"] || gf > ganadas || gc > perdidas)
      throw new FalloJuego("Resultado imposible", 32);
    j.partidos.Remove(idpartido);

    // Desgaste de lo puesto
    foreach (ObjetoPoseido o in j.objetos.Where(o => j.equipo.ContainsValue(o.id)))
      o.duracionactual = Math.Max(0, o.duracionactual - Coste("desgastepartido"));

    if (partido.idtrabajo >= 0)
      return ResolverJefe(j, partido, ganadas > perdidas);

    string resultado = gf > gc ? "victoria" : gf == gc ? "empate" : "derrota";
    JObject premio = (JObject)Costes["retos"][resultado];
    j.dinero += (int)premio["creditos"];
    Contar(j, "retosjugados");
    if (gf > gc)
      Contar(j, "retosganados");
    JObject r = new JObject
    {
      ["resultado"] = resultado, ["creditos"] = premio["creditos"], ["fama"] = premio["fama"], ["nivel"] = SumarFama(j, (int)premio["fama"]),
      ["premios"] = new JArray(), ["intactual"] = 0, ["inttotal"] = 0
    };
    if (partido.idtorneo != 0)
      PuntuarTorneo(j, Buscar(Mundo["torneos"], "idtorneo", partido.idtorneo, "El torneo"), gf, gc, r);
    Enviar(j, "Reto contra " + RivalJson(partido.idrival)["nombre"], "Resultado: " + gf + " - " + gc + " (" + resultado + ")", 2, "Retos", "GUIRetos", null);
    return r;
  }

  #endregion

  #region Torneos

  bool Finalizado(JObject t, DateTime ahora)
  {
    return ahora >= inicio.AddHours((double)t["horasfin"]);
  }

  EstadoTorneo EstadoDe(Personaje p, JObject t)
  {
    EstadoTorneo e;
    if (!p.torneos.TryGetValue((int)t["idtorneo"], out e))
      p.torneos[(int)t["idtorneo"]] = e = new EstadoTorneo();
    return e;
  }

  /// <summary>Participantes del mundo y jugadores que lo han jugado, de mas a menos puntos</summary>
  List<(int id, int puntos)> Clasificacion(JObject t)
  {
    int idtorneo = (int)t["idtorneo"];
    EstadoTorneo e = null;
    return t["participantes"].Select(x => ((int)x["idpersonaje"], (int)x["puntos"]))
      .Concat(Personajes.Where(x => x.torneos.TryGetValue(idtorneo, out e) && e.partidas > 0).Select(x => (x.idpersonaje, x.torneos[idtorneo].puntos)))
      .OrderByDescending(x => x.Item2).ToList();
  }

  /// <summary>Puesto del jugador (desde 1); 0 si no lo ha jugado</summary>
  int Posicion(Personaje p, JObject t)
  {
    if (EstadoDe(p, t).partidas == 0)
      return 0;
    return Clasificacion(t).FindIndex(x => x.id == p.idpersonaje) + 1;
  }

  JObject TorneoJson(Personaje p, JObject t, DateTime ahora)
  {
    EstadoTorneo e = EstadoDe(p, t);
    TimeSpan queda = inicio.AddHours((double)t["horasfin"]) - ahora;
    if (queda < TimeSpan.Zero)
      queda = TimeSpan.Zero;
    return new JObject
    {
      ["idtorneo"] = t["idtorneo"], ["nombre"] = t["nombre"], ["imagen"] = t["imagen"], ["finalizado"] = Finalizado(t, ahora),
      ["costetickets"] = e.inscrito ? 0 : (int)t["costetickets"], ["dias"] = queda.Days, ["horas"] = queda.Hours, ["minutos"] = queda.Minutes,
      ["posicion"] = Posicion(p, t), ["puntos"] = e.puntos,
      ["requisitos"] = new JArray(t["requisitos"].Select(r => new JObject { ["texto"] = r["texto"], ["cumplido"] = p.nivel >= (int)r["nivelminimo"] })),
      ["premios"] = new JArray(t["premios"].Select(x =>
      {
        JObject premio = RecompensaJson((JObject)x);
        premio["posmin"] = x["posmin"];
        premio["posmax"] = x["posmax"];
        return premio;
      }))
    };
  }

  /// <summary>Puntos de un partido de torneo: por el resultado, por gol, por racha de victorias y cada tantas victorias</summary>
  void PuntuarTorneo(Personaje j, JObject t, int gf, int gc, JObject r)
  {
    JObject baremo = (JObject)Costes["torneo"];
    EstadoTorneo e = EstadoDe(j, t);
    int antes = e.partidas > 0 ? Posicion(j, t) : Clasificacion(t).Count + 1;
    bool gana = gf > gc;
    e.partidas++;
    e.racha = gana ? e.racha + 1 : 0;
    if (gana)
      e.victorias++;
    int porPartido = (int)baremo[gana ? "victoria" : gf == gc ? "empate" : "derrota"];
    int porGoles = gf * (int)baremo["porgol"];
    int porRacha = e.racha >= 2 ? (e.racha - 1) * (int)baremo["racha"] : 0;
    int porVictorias = gana && e.victorias % (int)baremo["cadavictorias"] == 0 ? (int)baremo["porvictorias"] : 0;
    int total = porPartido + porGoles + porRacha + porVictorias;
    e.puntos += total;
    r["oldposicion"] = antes;
    r["newposicion"] = Posicion(j, t);
    r["puntostorneo"] = new JObject
    {
      ["partido"] = porPartido, ["goles"] = porGoles,
      ["racha"] = new JObject { ["cantidad"] = e.racha, ["puntos"] = porRacha },
      ["puntosvictorias"] = new JObject { ["cantidad"] = e.victorias, ["puntos"] = porVictorias },
      ["total"] = total, ["totalacumulado"] = e.puntos
    };
  }

  #endregion

  #region Carrera

  (JObject pais, JObject ciudad, JObject trabajo) Trabajo(int idtrabajo)
  {
    var t = Trabajos().FirstOrDefault(x => (int)x.trabajo["idtrabajo"] == idtrabajo);
    if (t.trabajo == null)
      throw new FalloJuego("El trabajo " + idtrabajo + " no existe");
    return t;
  }

  bool CiudadCompletada(Personaje p, JObject ciudad)
  {
    return ciudad["trabajos"].All(t => p.Intentos((int)t["idtrabajo"]) >= (int)t["intentosnecesarios"]);
  }

  /// <summary>Se juega en orden: todas las ciudades anteriores completadas y los trabajos anteriores de la ciudad hechos</summary>
  void ComprobarJugable(Personaje p, JObject ciudad, JObject trabajo)
  {
    List<JObject> ciudades = Trabajos().Select(x => x.ciudad).Distinct().ToList();
    if (ciudades.TakeWhile(c => c != ciudad).Any(c => !CiudadCompletada(p, c)))
      throw new FalloJuego("Esa ciudad aún está bloqueada");
    if (ciudad["trabajos"].TakeWhile(t => t != trabajo).Any(t => p.Intentos((int)t["idtrabajo"]) < (int)t["intentosnecesarios"]))
      throw new FalloJuego("Antes tienes que acabar los trabajos anteriores");
  }

  JObject CiudadJson(Personaje p, JObject c)
  {
    return new JObject
    {
      ["idciudad"] = c["idciudad"], ["indice"] = c["indice"], ["nombre"] = c["nombre"], ["coordenadas"] = c["coordenadas"], ["camino"] = c["camino"],
      ["trabajos"] = new JArray(c["trabajos"].Select(t =>
      {
        JObject o = new JObject
        {
          ["idtrabajo"] = t["idtrabajo"], ["titulo"] = t["titulo"], ["imagen"] = t["imagen"], ["creditos"] = t["creditos"], ["energia"] = t["energia"],
          ["experiencia"] = t["experiencia"], ["intentosnecesarios"] = t["intentosnecesarios"], ["intentosrealizados"] = p.Intentos((int)t["idtrabajo"]),
          ["items"] = new JArray(t["items"].Select(m => MaterialJson((int)m["iditem"], (int)m["cantidad"]))),
          ["objetos"] = new JArray(t["objetos"].Select(x => ItemCatalogo((int)x)))
        };
        if (t["rival"] != null)
          o["rival"] = RivalJson((int)t["rival"]);
        return o;
      }))
    };
  }

  /// <summary>Un intento de un trabajo sin rival: gasta energia, da creditos y fama, y al completarlo sus premios y la ciudad siguiente</summary>
  JToken AvanzarTrabajo(Peticion p)
  {
    Personaje j = p.Personaje;
    var t = Trabajo(p.Entero("idtrabajo"));
    if (t.trabajo["rival"] != null)
      throw new FalloJuego("Ese trabajo se juega contra un rival");
    ComprobarJugable(j, t.ciudad, t.trabajo);
    GastarEnergia(j, (int)t.trabajo["energia"]);
    Contar(j, "trabajos");
    j.dinero += (int)t.trabajo["creditos"];
    return Completar(j, t, j.Intentos((int)t.trabajo["idtrabajo"]) + 1, (int)t.trabajo["creditos"], (int)t.trabajo["experiencia"]);
  }

  /// <summary>Resultado del partido contra el jefe: ganarlo completa el trabajo (y la ciudad)</summary>
  JObject ResolverJefe(Personaje j, PartidoAbierto partido, bool gana)
  {
    var t = Trabajo(partido.idtrabajo);
    if (!gana)
    {
      int intentos = j.Intentos(partido.idtrabajo);
      return new JObject { ["resultado"] = "derrota", ["creditos"] = 0, ["fama"] = 0, ["nivel"] = 0, ["premios"] = new JArray(), ["intactual"] = intentos, ["inttotal"] = t.trabajo["intentosnecesarios"] };
    }
    Contar(j, "trabajos");
    j.dinero += (int)t.trabajo["creditos"];
    JObject r = Completar(j, t, (int)t.trabajo["intentosnecesarios"], (int)t.trabajo["creditos"], (int)t.trabajo["experiencia"]);
    r["resultado"] = "victoria";
    return r;
  }

  /// <summary>ResolucionTrabajo: apunta los intentos; si el trabajo se acaba ahora, da sus premios (PremioTrabajo) y avisa de la ciudad completada o desbloqueada</summary>
  JObject Completar(Personaje j, (JObject pais, JObject ciudad, JObject trabajo) t, int intentos, int creditos, int fama)
  {
    int id = (int)t.trabajo["idtrabajo"], necesarios = (int)t.trabajo["intentosnecesarios"];
    bool acaba = j.Intentos(id) < necesarios && intentos >= necesarios;
    j.trabajos[id] = Math.Min(necesarios, intentos);
    JObject r = new JObject
    {
      ["resultado"] = "ok", ["creditos"] = creditos, ["fama"] = fama, ["nivel"] = SumarFama(j, fama), ["premios"] = new JArray(),
      ["intactual"] = j.trabajos[id], ["inttotal"] = necesarios
    };
    if (!acaba)
      return r;
    JArray premios = (JArray)r["premios"];
    foreach (JToken idobjeto in t.trabajo["objetos"])
    {
      ObjetoPoseido o = DarObjeto(j, (int)idobjeto);
      JObject m = Objeto(o.idobjeto);
      premios.Add(new JObject { ["idpremio"] = o.idobjeto, ["nombre"] = m["nombre"], ["imagen"] = m["imagen"], ["cantidad"] = 1, ["nocaben"] = 0, ["tipo"] = 0 });
    }
    foreach (JToken item in t.trabajo["items"])
    {
      JObject m = Material((int)item["iditem"]);
      int nocaben = Guardar(j, (int)item["iditem"], (int)item["cantidad"]);
      premios.Add(new JObject { ["idpremio"] = m["iditem"], ["nombre"] = m["nombre"], ["imagen"] = m["imagen"], ["cantidad"] = item["cantidad"], ["nocaben"] = nocaben, ["tipo"] = 1 });
    }
    if (t.trabajo["items"].Any())
      r["inventario"] = InventarioJson(j);
    if (CiudadCompletada(j, t.ciudad))
    {
      r["imagenciudadcompletada"] = t.ciudad["imagen"];
      var siguiente = Trabajos().SkipWhile(x => x.ciudad != t.ciudad).FirstOrDefault(x => x.ciudad != t.ciudad);
      if (siguiente.ciudad != null)
      {
        r["imagenciudaddesbloqueada"] = siguiente.ciudad["imagen"];
        if (siguiente.pais != t.pais)
          r["imagenpais"] = siguiente.pais["imagen"];
      }
    }
    return r;
  }

  #endregion
}
