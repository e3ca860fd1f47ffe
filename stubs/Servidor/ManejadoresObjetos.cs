// Sustituye al servidor del juego y a su CDN: secciones equipacion, inventario, tienda, crafting y propiedadesgame.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ServidorJuego
{
  void RegistrarObjetos()
  {
    // equipacion
    Registrar("equipacion", "getObjetos", true, p => new JObject { ["objetos"] = new JArray(p.Personaje.objetos.Select(ItemJson)) });
    Registrar("equipacion", "getEquipacion", true, p => EquipoJson(p.Personaje));
    Registrar("equipacion", "getSetIniciales", true, p =>
    {
      JArray sets = (JArray)Mundo["setsiniciales"];
      return new JObject
      {
        ["sets"] = new JArray(sets.Select(s => new JObject { ["id"] = s["id"], ["imagen"] = s["imagen"] })),
        ["listado"] = new JArray(sets.Select(s => new JObject(((JObject)s["equipo"]).Properties().Select(r => new JProperty(r.Name, ItemCatalogo((int)r.Value))))))
      };
    });
    Registrar("equipacion", "setObjeto", true, p =>
    {
      ObjetoPoseido o = Poseido(p.Personaje, p.Entero("id"));
      JObject m = Objeto(o.idobjeto);
      if ((int)m["nivel"] > p.Personaje.nivel)
        throw new FalloJuego("Necesitas nivel " + m["nivel"] + " para ponerte " + m["nombre"]);
      if (o.duracionactual <= 0)
        throw new FalloJuego(m["nombre"] + " está roto: repáralo antes");
      p.Personaje.equipo[(int)m["idcategoria"]] = o.id;
      p.Mensaje = "Te has puesto " + m["nombre"];
      return "ok";
    });
    Registrar("equipacion", "setReparar", true, p =>
    {
      ObjetoPoseido o = Poseido(p.Personaje, p.Entero("id"));
      Reparar(p.Personaje, new[] { o });
      p.Mensaje = Objeto(o.idobjeto)["nombre"] + " reparado";
      return "ok";
    });
    Registrar("equipacion", "setRepararTodo", true, p =>
    {
      Reparar(p.Personaje, p.Personaje.objetos);
      p.Mensaje = "Todo reparado";
      return "ok";
    });
    Registrar("equipacion", "setRomper", true, p =>
    {
      Personaje j = p.Personaje;
      ObjetoPoseido o = Poseido(j, p.Entero("id"));
      j.objetos.Remove(o);
      foreach (int ranura in j.equipo.Where(x => x.Value == o.id).Select(x => x.Key).ToList())
        j.equipo.Remove(ranura);
      return ContenidoJson(j, Objeto(o.idobjeto)["materialesrotura"].Select(m => ((int)m["iditem"], (int)m["cantidad"])));
    });

    // inventario
    Registrar("inventario", "getInventario", true, p => InventarioJson(p.Personaje));
    Registrar("inventario", "setComprarSlotsInventario", true, p =>
    {
      Personaje j = p.Personaje;
      Cobrar(j, 0, Coste("escudoshuecos"));
      j.huecos += Coste("huecosporcompra");
      if (p.Campo("guardar") == "1")
        foreach (Pila espera in j.espera.ToList())
        {
          j.espera.Remove(espera);
          Guardar(j, espera.iditem, espera.cantidad);
        }
      p.Mensaje = "Ahora tu inventario tiene " + j.huecos + " huecos";
      return "ok";
    });
    Registrar("inventario", "setEliminarItem", true, p =>
    {
      Pila pila = p.Personaje.inventario.FirstOrDefault(x => x.id == p.Entero("posicion"));
      if (pila == null)
        throw new FalloJuego("Ese hueco del inventario está vacío");
      p.Personaje.inventario.Remove(pila);
      return "ok";
    });
    Registrar("inventario", "setEliminarItemEspera", true, p =>
    {
      if (p.Personaje.espera.RemoveAll(x => x.iditem == p.Entero("iditem")) == 0)
        throw new FalloJuego("Ese material no está esperando sitio");
      return "ok";
    });
    Registrar("inventario", "setVaciarItemsEspera", true, p =>
    {
      p.Personaje.espera.Clear();
      return "ok";
    });
    Registrar("inventario", "setInsertarItemEspera", true, p =>
    {
      Personaje j = p.Personaje;
      Pila espera = j.espera.FirstOrDefault(x => x.iditem == p.Entero("iditem"));
      if (espera == null)
        throw new FalloJuego("Ese material no está esperando sitio");
      j.espera.Remove(espera);
      int nocaben = Guardar(j, espera.iditem, espera.cantidad);
      return new JObject
      {
        ["inventario"] = InventarioJson(j),
        ["itemspendientes"] = new JArray(j.espera.Select(x => MaterialJson(x.iditem, x.cantidad, x.id, x.cantidad))),
        // ResultadosIncorporacionItemsEspera: TodosCupieron 0 (ya no espera nada), AlgunosCupieron 1, NoCupoNinguno 2
        ["resultadoIncorporacion"] = nocaben == 0 && j.espera.Count == 0 ? 0 : nocaben < espera.cantidad ? 1 : 2
      };
    });

    // tienda
    Registrar("tienda", "setRecarga", true, p =>
    {
      Personaje j = p.Personaje;
      if (p.Campo("tipo") == "energia")
      {
        if (j.energiaactual >= j.energia)
          throw new FalloJuego("Tu energía ya está llena");
        Cobrar(j, 0, (int)Mundo["config"]["costerecargaenergia"]);
        j.energiaactual = j.energia;
        p.Mensaje = "Energía recargada";
      }
      else if (p.Campo("tipo") == "tickets")
      {
        if (j.ticketsactual >= TicketsMaximos(j))
          throw new FalloJuego("Ya tienes todas las entradas");
        Cobrar(j, 0, (int)Mundo["config"]["costerecargatickets"]);
        j.ticketsactual = TicketsMaximos(j);
        p.Mensaje = "Entradas recargadas";
      }
      else
        throw new FalloJuego("Recarga desconocida: " + p.Campo("tipo"));
      return "ok";
    });
    Registrar("tienda", "getObjetos", true, p => TiendaJson(p.Personaje, false));
    Registrar("tienda", "getSobres", true, p => TiendaJson(p.Personaje, true));
    Registrar("tienda", "setRecargarObjetos", true, p =>
    {
      Cobrar(p.Personaje, 0, Coste("recargatienda"));
      RenovarTienda(p.Personaje);
      return TiendaJson(p.Personaje, false);
    });
    Registrar("tienda", "setComprarObjeto", true, p =>
    {
      Personaje j = p.Personaje;
      int idobjeto = p.Entero("idobjeto");
      if (!j.tienda.Contains(idobjeto))
        throw new FalloJuego("Ese objeto no está a la venta");
      JObject m = Objeto(idobjeto);
      if ((int)m["nivel"] > j.nivel)
        throw new FalloJuego("Necesitas nivel " + m["nivel"]);
      Cobrar(j, (int)m["costeDinero"], (int)m["costeEscudos"]);
      ObjetoPoseido o = DarObjeto(j, idobjeto);
      Contar(j, "compras");
      p.Mensaje = "Has comprado " + m["nombre"];
      return ItemJson(o);
    });
    Registrar("tienda", "setComprarSobre", true, p =>
    {
      Personaje j = p.Personaje;
      JObject sobre = Buscar(Mundo["sobres"], "id", p.Entero("idsobre"), "El sobre");
      Cobrar(j, (int)sobre["costeDinero"], (int)sobre["costeEscudos"]);
      JArray posibles = (JArray)sobre["materiales"];
      var ganados = Enumerable.Range(0, (int)sobre["cantidad"]).Select(i => (int)posibles[Azar.Next(posibles.Count)])
        .GroupBy(x => x).Select(g => (g.Key, g.Count())).ToList();
      return ContenidoJson(j, ganados);
    });
    Registrar("tienda", "getCatalogoEscudos", true, p => Mundo["paquetes"]["escudos"].DeepClone());
    Registrar("tienda", "getCatalogoCreditos", true, p => Mundo["paquetes"]["creditos"].DeepClone());
    Registrar("tienda", "setCompraEscudos", true, p => Pedir(p, false));
    Registrar("tienda", "setCompraCreditos", true, p => Pedir(p, true));
    Registrar("tienda", "validarCompra", true, p =>
    {
      Personaje j = p.Personaje;
      string recibo = p.Campo("recibo");
      if (j.pedido == null)
        throw new FalloJuego("compra_error_sinpedido", 20, "compra_error_titulo");
      if (Recibos.Contains(recibo))
        throw new FalloJuego("compra_error_recibo", 21, "compra_error_titulo");
      JObject paquete = Buscar(Mundo["paquetes"][j.pedido.creditos ? "creditos" : "escudos"], "id", j.pedido.idpaquete, "El paquete");
      string firma = Md5(p.Campo("dispositivo") + recibo + p.Cuenta.idusuario + j.idpersonaje + "SHARED_SECRET_PLACEHOLDER" + "1");
      string producto = null;
      try { producto = (string)JObject.Parse(recibo)["productId"]; } catch (Exception) { }
      if (recibo == "" || p.Campo("estado") != "1" || !string.Equals(firma, p.Campo("firma"), StringComparison.OrdinalIgnoreCase)
        || producto != (string)paquete["product"])
        throw new FalloJuego("compra_error_firma", 22, "compra_error_titulo");
      j.escudos += (int)paquete["escudos"];
      j.dinero += (int)paquete["dinero"];
      Recibos.Add(recibo);
      j.pedido = null;
      p.Mensaje = "Compra completada: " + paquete["nombre"];
      return "ok";
    });

    // crafting
    Registrar("crafting", "getRecetasMateriales", true, p => IndiceJson(p.Personaje));
    Registrar("crafting", "getRecetasObjetos", true, p => IndiceJson(p.Personaje));
    Registrar("crafting", "setComprarReceta", true, p =>
    {
      JObject r = Receta(p.Entero("idreceta"), null);
      if (!(bool)r["especial"] || p.Personaje.recetasCompradas.Contains((int)r["idReceta"]))
        throw new FalloJuego("Ya tienes ese esquema");
      Cobrar(p.Personaje, 0, (int)r["costeDesbloquear"]);
      p.Personaje.recetasCompradas.Add((int)r["idReceta"]);
      return "ok";
    });
    Registrar("crafting", "setCrearMaterial", true, p => CrearMaterial(p, false));
    Registrar("crafting", "setComprarYCrearMaterial", true, p => CrearMaterial(p, true));
    Registrar("crafting", "setCrearObjeto", true, p => CrearObjeto(p, false));
    Registrar("crafting", "setComprarYCrearObjeto", true, p => CrearObjeto(p, true));
    Registrar("crafting", "setRecogerObjeto", true, p => AcabarObjeto(p, false));
    Registrar("crafting", "setTerminarObjeto", true, p => AcabarObjeto(p, true));

    // propiedadesgame
    Registrar("propiedadesgame", "getListado", true, p =>
    {
      Personaje j = p.Personaje;
      string[] tipos = { "casa", "jardin", "patio", "vehiculo" };
      int id;
      return new JObject
      {
        ["propiedades"] = new JArray(Mundo["propiedades"].Select(x => new JObject(((JObject)x).Properties()))),
        ["actuales"] = new JObject(tipos.Select((t, i) => new JProperty(t, j.propiedades.TryGetValue(i, out id) ? id : 0)))
      };
    });
    Registrar("propiedadesgame", "setComprar", true, p =>
    {
      Personaje j = p.Personaje;
      JObject prop = Buscar(Mundo["propiedades"], "idpropiedad", p.Entero("idpropiedad"), "La propiedad");
      int tipo = (int)prop["tipo"], actual;
      List<int> orden = Mundo["propiedades"].Where(x => (int)x["tipo"] == tipo).Select(x => (int)x["idpropiedad"]).ToList();
      j.propiedades.TryGetValue(tipo, out actual);
      if (orden.IndexOf((int)prop["idpropiedad"]) != orden.IndexOf(actual) + 1)
        throw new FalloJuego("Antes tienes que comprar la anterior");
      Cobrar(j, (int)prop["creditos"], (int)prop["escudos"]);
      j.propiedades[tipo] = (int)prop["idpropiedad"];
      j.moral += (int)prop["moral"];
      p.Mensaje = "¡Ya tienes " + prop["nombre"] + "!";
      return "ok";
    });
  }

  ObjetoPoseido Poseido(Personaje p, int id)
  {
    ObjetoPoseido o = p.objetos.FirstOrDefault(x => x.id == id);
    if (o == null)
      throw new FalloJuego("No tienes ese objeto");
    return o;
  }

  /// <summary>Repara los objetos dados: un escudo por punto de duracion perdido (Item.ObtenerPuntosReparacion)</summary>
  void Reparar(Personaje p, IEnumerable<ObjetoPoseido> objetos)
  {
    List<ObjetoPoseido> gastados = objetos.Where(o => o.duracionactual < (int)Objeto(o.idobjeto)["duracionmaxima"]).ToList();
    if (gastados.Count == 0)
      throw new FalloJuego("No hay nada que reparar");
    Cobrar(p, 0, gastados.Sum(o => (int)Objeto(o.idobjeto)["duracionmaxima"] - o.duracionactual));
    foreach (ObjetoPoseido o in gastados)
      o.duracionactual = (int)Objeto(o.idobjeto)["duracionmaxima"];
  }

  /// <summary>Una nueva seleccion de objetos a la venta, que dura segundosrenovaciontienda</summary>
  void RenovarTienda(Personaje p)
  {
    List<int> venta = Mundo["objetos"].Where(o => (int)o["costeDinero"] > 0 || (int)o["costeEscudos"] > 0).Select(o => (int)o["idobjeto"]).ToList();
    p.tienda = venta.OrderBy(x => Azar.Next()).Take(Coste("objetostienda")).OrderBy(x => x).ToList();
    p.tiendaCaduca = DateTime.UtcNow.AddSeconds(Coste("segundosrenovaciontienda"));
  }

  JObject TiendaJson(Personaje p, bool sobres)
  {
    if (p.tienda.Count == 0 || DateTime.UtcNow >= p.tiendaCaduca)
      RenovarTienda(p);
    JObject tienda = new JObject
    {
      ["tiemporecargaobjetos"] = (int)Math.Ceiling((p.tiendaCaduca - DateTime.UtcNow).TotalSeconds),
      ["costerecargaobjetos"] = Coste("recargatienda")
    };
    if (sobres)
      tienda["sobres"] = new JArray(Mundo["sobres"].Select(s => new JObject
      {
        ["id"] = s["id"], ["nombre"] = s["nombre"], ["descripcion"] = s["descripcion"], ["imagen"] = s["imagen"],
        ["costeDinero"] = s["costeDinero"], ["costeEscudos"] = s["costeEscudos"]
      }));
    else
      tienda["objetos"] = new JArray(p.tienda.Select(ItemCatalogo));
    return tienda;
  }

  JToken Pedir(Peticion p, bool creditos)
  {
    JObject paquete = Mundo["paquetes"][creditos ? "creditos" : "escudos"].Children<JObject>().FirstOrDefault(x => (string)x["id"] == p.Campo("idproducto"));
    if (paquete == null)
      throw new FalloJuego("compra_error_producto", 23, "compra_error_titulo");
    p.Personaje.pedido = new Pedido { creditos = creditos, idpaquete = (int)paquete["id"] };
    return "ok";
  }

  #region Crafting

  /// <summary>Receta del mundo por id; tipo "materiales", "objetos" o null (cualquiera)</summary>
  JObject Receta(int id, string tipo)
  {
    foreach (string t in new[] { "materiales", "objetos" })
      if (tipo == null || tipo == t)
      {
        JObject r = Mundo["recetas"][t].Children<JObject>().FirstOrDefault(x => (int)x["idReceta"] == id);
        if (r != null)
          return r;
      }
    throw new FalloJuego("La receta " + id + " no existe");
  }

  JObject IndiceJson(Personaje p)
  {
    return new JObject
    {
      ["recetasMateriales"] = new JArray(Mundo["recetas"]["materiales"].Select(r => RecetaJson(p, (JObject)r, false))),
      ["recetasObjetos"] = new JArray(Mundo["recetas"]["objetos"].Select(r => RecetaJson(p, (JObject)r, true)))
    };
  }

  /// <summary>Receta / RecetaObjeto del cliente: componentes con lo que tiene el jugador, propiedad y fabricacion</summary>
  JObject RecetaJson(Personaje p, JObject r, bool objeto)
  {
    int id = (int)r["idReceta"];
    JObject resultado = objeto ? Objeto((int)r["idResultado"]) : Material((int)r["idResultado"]);
    DateTime fin;
    JObject o = new JObject
    {
      ["idReceta"] = id, ["idResultado"] = r["idResultado"], ["nombreResultado"] = resultado["nombre"], ["imagen"] = resultado["imagen"],
      ["componentes"] = new JArray(r["componentes"].Select(c =>
      {
        JObject m = MaterialJson((int)c["iditem"], (int)c["cantidad"]);
        m["disponibles"] = Contar(p, (int)c["iditem"]);
        return m;
      })),
      ["especial"] = r["especial"], ["unico"] = r["unico"], ["tiempocaducidad"] = null,
      ["enPropiedad"] = !(bool)r["especial"] || p.recetasCompradas.Contains(id),
      ["tiempofabricacion"] = p.fabricando.TryGetValue(id, out fin) ? (JToken)Math.Max(0, (int)Math.Ceiling((fin - DateTime.UtcNow).TotalSeconds)) : null,
      ["energiaFabricacion"] = r["energiaFabricacion"], ["costeDesbloquear"] = r["costeDesbloquear"], ["costeAcelerar"] = r["costeAcelerar"],
      ["costeComprarComponentesYFabricar"] = EscudosQueFaltan(p, r)
    };
    if (objeto)
    {
      o["idcategoria"] = resultado["idcategoria"];
      o["nivel"] = resultado["nivel"];
      o["incrementos"] = r["incrementos"].DeepClone();
    }
    return o;
  }

  /// <summary>Escudos de los componentes que faltan: vo x unidades que faltan x 0,2, redondeado arriba (Receta.cs)</summary>
  int EscudosQueFaltan(Personaje p, JObject r)
  {
    int vo = r["componentes"].Sum(c => (int)Material((int)c["iditem"])["vo"] * Math.Max(0, (int)c["cantidad"] - Contar(p, (int)c["iditem"])));
    return (vo + 4) / 5;
  }

  /// <summary>Comprueba esquema, energia y materiales (o cobra los que faltan) y los gasta</summary>
  void GastarComponentes(Personaje p, JObject r, bool comprar)
  {
    if ((bool)r["especial"] && !p.recetasCompradas.Contains((int)r["idReceta"]))
      throw new FalloJuego("Antes tienes que conseguir ese esquema");
    int faltan = EscudosQueFaltan(p, r);
    if (!comprar && faltan > 0)
      throw new FalloJuego("Te faltan materiales");
    if (comprar && (bool)r["unico"])
      throw new FalloJuego("Este esquema solo se fabrica con tus materiales");
    if (p.energiaactual < (int)r["energiaFabricacion"])
      throw new FalloJuego("No tienes energía suficiente (" + r["energiaFabricacion"] + ")", 4);
    Cobrar(p, 0, comprar ? faltan : 0);
    GastarEnergia(p, (int)r["energiaFabricacion"]);
    foreach (JToken c in r["componentes"])
      Consumir(p, (int)c["iditem"], Math.Min((int)c["cantidad"], Contar(p, (int)c["iditem"])));
  }

  /// <summary>Fabrica un material: datos null si cabe todo, el inventario si no (DatosJugador lo lee asi)</summary>
  JToken CrearMaterial(Peticion p, bool comprar)
  {
    JObject r = Receta(p.Entero("idreceta"), "materiales");
    GastarComponentes(p.Personaje, r, comprar);
    int nocaben = Guardar(p.Personaje, (int)r["idResultado"], (int)r["cantidad"]);
    p.Mensaje = Material((int)r["idResultado"])["nombre"] + " fabricado";
    return nocaben > 0 ? InventarioJson(p.Personaje) : null;
  }

  /// <summary>Empieza a fabricar un objeto; acaba pasados los segundos de la receta</summary>
  JToken CrearObjeto(Peticion p, bool comprar)
  {
    Personaje j = p.Personaje;
    JObject r = Receta(p.Entero("idreceta"), "objetos");
    if (j.fabricando.ContainsKey((int)r["idReceta"]))
      throw new FalloJuego("Ya lo estás fabricando");
    if ((int)Objeto((int)r["idResultado"])["nivel"] > j.nivel)
      throw new FalloJuego("Necesitas nivel " + Objeto((int)r["idResultado"])["nivel"]);
    GastarComponentes(j, r, comprar);
    j.fabricando[(int)r["idReceta"]] = DateTime.UtcNow.AddSeconds((int)r["tiempo"]);
    return IndiceJson(j);
  }

  /// <summary>Recoge el objeto fabricado (o acaba ya pagando costeAcelerar) con incrementos al azar entre min y max</summary>
  JToken AcabarObjeto(Peticion p, bool pagar)
  {
    Personaje j = p.Personaje;
    JObject r = Receta(p.Entero("idreceta"), "objetos");
    DateTime fin;
    if (!j.fabricando.TryGetValue((int)r["idReceta"], out fin))
      throw new FalloJuego("No estás fabricando eso");
    if (fin > DateTime.UtcNow)
    {
      if (!pagar)
        throw new FalloJuego("Todavía no está listo");
      Cobrar(j, 0, (int)r["costeAcelerar"]);
    }
    j.fabricando.Remove((int)r["idReceta"]);
    JObject inc = new JObject();
    foreach (string a in atributos)
      inc[a] = Azar.Next((int?)r["incrementos"][a + "min"] ?? 0, ((int?)r["incrementos"][a + "max"] ?? 0) + 1);
    return ItemJson(DarObjeto(j, (int)r["idResultado"], inc));
  }

  #endregion
}
