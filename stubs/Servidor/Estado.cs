// Sustituye al servidor del juego y a su CDN: cuentas, personajes y sesiones en memoria, y lo comun a las tareas
// (buscar en el mundo, cobrar, dar objetos y materiales, fama y nivel, recargas con el tiempo, el JSON
// de los datos que el cliente lee con los nombres de sus clases).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public class Cuenta
{
  public int idusuario;
  public string usuario;
  /// <summary>MD5 de la contraseña, como la manda el cliente</summary>
  public string contrasena;
  public bool anonima;
  public string email = "";
  public string idioma = "es";
  public Personaje personaje;
}

public class Sesion
{
  public string ticket;
  public string dispositivo;
  public Cuenta cuenta;
}

/// <summary>Un objeto de equipacion del jugador: el modelo del mundo y su desgaste</summary>
public class ObjetoPoseido
{
  public int id;
  public int idobjeto;
  public int duracionactual;
  /// <summary>Incrementos propios (los de un objeto fabricado); null: los del modelo</summary>
  public JObject incrementos;
}

/// <summary>Un monton del inventario (o de lo que espera sitio)</summary>
public class Pila
{
  public int id;
  public int iditem;
  public int cantidad;
}

public class MensajeCorreo
{
  public int id;
  public int idmensaje;
  public string titulo;
  public string cuerpo;
  public int categoria;
  public bool leido;
  public DateTime fecha;
  public JToken imagen;
  public string seccion;
  public string subseccion;
}

public class EstadoTorneo
{
  public bool inscrito;
  public bool recogido;
  public int puntos;
  public int partidas;
  public int victorias;
  public int racha;
}

/// <summary>Partido entregado con getPartido o getTrabajoFinal y aun sin resultado</summary>
public class PartidoAbierto
{
  public int idpartido;
  public int idrival;
  public int idtorneo;
  public int idtrabajo = -1;
}

public class Pedido
{
  public bool creditos;
  public int idpaquete;
}

public class Personaje
{
  public int idpersonaje;
  /// <summary>Falso hasta home/setPersonaje (la cuenta esta "de alta")</summary>
  public bool creado;
  public string nombre = "";
  public int cabeza, piel, pelo, colorpelo, barba, edad, idposicion, idpais, dorsal, conjuntoropa;

  public int dinero, escudos, fama, nivel = 1;
  public int energiaactual, ticketsactual;
  public DateTime relojEnergia = DateTime.UtcNow, relojTickets = DateTime.UtcNow;

  public int ataque, defensa, tecnica, moral, velocidad, energia, maxenergia, hpuntos;

  public List<ObjetoPoseido> objetos = new List<ObjetoPoseido>();
  /// <summary>idcategoria (EInventarioSlot) -> id del objeto puesto</summary>
  public Dictionary<int, int> equipo = new Dictionary<int, int>();

  public int huecos;
  public List<Pila> inventario = new List<Pila>();
  public List<Pila> espera = new List<Pila>();

  public List<int> tienda = new List<int>();
  public DateTime tiendaCaduca;

  public HashSet<int> recetasCompradas = new HashSet<int>();
  /// <summary>idReceta -> cuando acaba la fabricacion</summary>
  public Dictionary<int, DateTime> fabricando = new Dictionary<int, DateTime>();

  /// <summary>tipo de propiedad (ETiposPropiedad) -> idpropiedad</summary>
  public Dictionary<int, int> propiedades = new Dictionary<int, int>();

  public List<int> fans = new List<int>();
  public HashSet<int> premiosFans = new HashSet<int>();
  public List<MensajeCorreo> correo = new List<MensajeCorreo>();

  public Dictionary<string, int> contadores = new Dictionary<string, int>();
  public HashSet<int> misionesVistas = new HashSet<int>();
  public HashSet<int> misionesCobradas = new HashSet<int>();

  /// <summary>idtrabajo -> intentos realizados</summary>
  public Dictionary<int, int> trabajos = new Dictionary<int, int>();
  public Dictionary<int, EstadoTorneo> torneos = new Dictionary<int, EstadoTorneo>();
  public List<int> rivales = new List<int>();
  public Dictionary<int, PartidoAbierto> partidos = new Dictionary<int, PartidoAbierto>();
  public Pedido pedido;
  public DateTime? diaBonus;
  public int rachaBonus;

  public int Intentos(int idtrabajo)
  {
    int n;
    return trabajos.TryGetValue(idtrabajo, out n) ? n : 0;
  }
}

public partial class ServidorJuego
{
  static readonly string[] ranuras = { "camiseta", "pantalon", "medias", "botas", null, "balon", "amuleto" };
  static readonly string[] atributos = { "ataque", "defensa", "tecnica", "moral", "velocidad", "energia" };

  #region Mundo

  JObject Costes { get { return (JObject)Mundo["costes"]; } }

  int Coste(string clave)
  {
    return (int)Costes[clave];
  }

  JObject Buscar(JToken lista, string clave, int id, string que)
  {
    JObject o = lista.Children<JObject>().FirstOrDefault(x => (int)x[clave] == id);
    if (o == null)
      throw new FalloJuego(que + " " + id + " no existe");
    return o;
  }

  JObject Objeto(int idobjeto) { return Buscar(Mundo["objetos"], "idobjeto", idobjeto, "El objeto"); }
  JObject Material(int iditem) { return Buscar(Mundo["materiales"], "iditem", iditem, "El material"); }
  JObject Rival(int idrival) { return Buscar(Mundo["rivales"], "idpersonaje", idrival, "El rival"); }

  /// <summary>Los trabajos de la carrera en orden, con su ciudad y su pais</summary>
  IEnumerable<(JObject pais, JObject ciudad, JObject trabajo)> Trabajos()
  {
    foreach (JObject pais in Mundo["carrera"]["paises"])
      foreach (JObject ciudad in pais["ciudades"])
        foreach (JObject trabajo in ciudad["trabajos"])
          yield return (pais, ciudad, trabajo);
  }

  #endregion

  #region Cuentas y personajes

  Cuenta CrearCuenta(string usuario, string contrasena, bool anonima)
  {
    JObject ini = (JObject)Mundo["personajeinicial"];
    JObject hab = (JObject)ini["habilidades"];
    Personaje p = new Personaje
    {
      idpersonaje = NuevoId(),
      dinero = (int)ini["dinero"], escudos = (int)ini["escudos"], fama = (int)ini["fama"], huecos = (int)ini["huecos"],
      ataque = (int)hab["ataque"], defensa = (int)hab["defensa"], tecnica = (int)hab["tecnica"], moral = (int)hab["moral"],
      velocidad = (int)hab["velocidad"], energia = (int)hab["energia"], maxenergia = (int)hab["maxenergia"], hpuntos = (int)hab["hpuntos"],
    };
    p.nivel = NivelDeFama(p.fama);
    p.energiaactual = p.energia;
    foreach (JObject m in ini["materiales"])
      Guardar(p, (int)m["iditem"], (int)m["cantidad"]);
    foreach (JProperty pr in ini["propiedades"])
      p.propiedades[TipoPropiedad(pr.Name)] = (int)pr.Value;
    p.ticketsactual = TicketsMaximos(p);
    foreach (JObject m in Mundo["correoinicial"])
      Enviar(p, (string)m["titulo"], (string)m["cuerpo"], (int)m["categoria"], (string)m["seccion"], (string)m["subseccion"], m["imagen"], (int)m["idmensaje"]);

    Cuenta c = new Cuenta { idusuario = Cuentas.Count + 1, usuario = usuario, contrasena = contrasena, anonima = anonima, personaje = p };
    Cuentas.Add(c);
    return c;
  }

  static int TipoPropiedad(string nombre)
  {
    return Array.IndexOf(new[] { "casa", "jardin", "patio", "vehiculo" }, nombre);
  }

  /// <summary>Da de alta al personaje con el conjunto inicial elegido (1..n) puesto</summary>
  void CrearPersonaje(Personaje p, int conjunto)
  {
    JArray sets = (JArray)Mundo["setsiniciales"];
    if (conjunto < 1 || conjunto > sets.Count)
      throw new FalloJuego("Conjunto de ropa no válido");
    p.conjuntoropa = conjunto;
    foreach (JProperty ranura in sets[conjunto - 1]["equipo"])
    {
      ObjetoPoseido o = DarObjeto(p, (int)ranura.Value);
      p.equipo[(int)Objeto(o.idobjeto)["idcategoria"]] = o.id;
    }
    p.creado = true;
  }

  public Personaje BuscarPersonaje(int idpersonaje)
  {
    return Personajes.FirstOrDefault(p => p.idpersonaje == idpersonaje);
  }

  /// <summary>Codigo que otro jugador escribe para hacerse fan</summary>
  public string CodigoFan(Personaje p)
  {
    return Md5("fan_" + p.idpersonaje).Substring(0, 8).ToUpperInvariant();
  }

  void Enviar(Personaje p, string titulo, string cuerpo, int categoria, string seccion, string subseccion, JToken imagen, int idmensaje = 0)
  {
    p.correo.Add(new MensajeCorreo
    {
      id = NuevoId(), idmensaje = idmensaje != 0 ? idmensaje : NuevoId(), titulo = titulo, cuerpo = cuerpo, categoria = categoria,
      fecha = DateTime.UtcNow, imagen = imagen ?? Mundo["config"]["imagenesestaticas"]["defaultmail"], seccion = seccion ?? "", subseccion = subseccion ?? ""
    });
  }

  #endregion

  #region Recursos, fama y tiempo

  int TicketsMaximos(Personaje p)
  {
    int extra = p.propiedades.Values.Where(id => id != 0)
      .Sum(id => (int)Buscar(Mundo["propiedades"], "idpropiedad", id, "La propiedad")["tickets"]);
    return (int)Mundo["personajeinicial"]["ticketsmaxima"] + extra;
  }

  int NivelDeFama(int fama)
  {
    JArray niveles = (JArray)Mundo["niveles"];
    int nivel = 1;
    for (int i = 1; i < niveles.Count; i++)
      if (fama >= (int)niveles[i])
        nivel = i + 1;
    return nivel;
  }

  /// <summary>Suma fama; devuelve el nivel nuevo si sube (y da puntos de habilidad y energia llena), 0 si no</summary>
  int SumarFama(Personaje p, int fama)
  {
    p.fama += fama;
    int nuevo = NivelDeFama(p.fama);
    if (nuevo <= p.nivel)
      return 0;
    p.hpuntos += Coste("puntosnivel") * (nuevo - p.nivel);
    p.nivel = nuevo;
    p.energiaactual = Math.Max(p.energiaactual, p.energia);
    return nuevo;
  }

  /// <summary>Energia (+1 cada segundosenergia) y entradas (+1 cada segundosticket) que se recargan solas</summary>
  void RecargarTiempo(Personaje p, DateTime ahora)
  {
    Recargar(ref p.energiaactual, p.energia, ref p.relojEnergia, Coste("segundosenergia"), ahora);
    Recargar(ref p.ticketsactual, TicketsMaximos(p), ref p.relojTickets, Coste("segundosticket"), ahora);
  }

  static void Recargar(ref int actual, int maximo, ref DateTime reloj, int segundos, DateTime ahora)
  {
    if (actual >= maximo)
    {
      reloj = ahora;
      return;
    }
    int n = (int)((ahora - reloj).TotalSeconds / segundos);
    if (n <= 0)
      return;
    actual = Math.Min(maximo, actual + n);
    reloj = actual >= maximo ? ahora : reloj.AddSeconds(n * (double)segundos);
  }

  /// <summary>Cobra creditos y escudos, o falla sin tocar nada si no llega</summary>
  static void Cobrar(Personaje p, int dinero, int escudos)
  {
    if (p.dinero < dinero)
      throw new FalloJuego("No tienes créditos suficientes (" + dinero + ")", 2);
    if (p.escudos < escudos)
      throw new FalloJuego("No tienes escudos suficientes (" + escudos + ")", 3);
    p.dinero -= dinero;
    p.escudos -= escudos;
  }

  static void GastarEnergia(Personaje p, int energia)
  {
    if (p.energiaactual < energia)
      throw new FalloJuego("No tienes energía suficiente (" + energia + ")", 4);
    p.energiaactual -= energia;
  }

  void Contar(Personaje p, string contador, int n = 1)
  {
    int v;
    p.contadores.TryGetValue(contador, out v);
    p.contadores[contador] = v + n;
  }

  #endregion

  #region Objetos e inventario

  ObjetoPoseido DarObjeto(Personaje p, int idobjeto, JObject incrementos = null)
  {
    ObjetoPoseido o = new ObjetoPoseido { id = NuevoId(), idobjeto = idobjeto, duracionactual = (int)Objeto(idobjeto)["duracionmaxima"], incrementos = incrementos };
    p.objetos.Add(o);
    return o;
  }

  /// <summary>Item del cliente para un objeto del jugador</summary>
  JObject ItemJson(ObjetoPoseido o)
  {
    JObject item = ItemCatalogo(o.idobjeto);
    item["id"] = o.id;
    item["duracionactual"] = o.duracionactual;
    if (o.incrementos != null)
      item["incrementos"] = o.incrementos.DeepClone();
    return item;
  }

  /// <summary>Item del cliente para un modelo del mundo (tienda, premios): su id es el del modelo</summary>
  JObject ItemCatalogo(int idobjeto)
  {
    JObject m = Objeto(idobjeto);
    return new JObject
    {
      ["id"] = idobjeto, ["idobjeto"] = idobjeto, ["idcategoria"] = m["idcategoria"], ["nombre"] = m["nombre"], ["nivel"] = m["nivel"],
      ["imagen"] = m["imagen"], ["textura"] = m["textura"], ["costeDinero"] = m["costeDinero"], ["costeEscudos"] = m["costeEscudos"],
      ["duracionactual"] = m["duracionmaxima"], ["duracionmaxima"] = m["duracionmaxima"], ["incrementos"] = m["incrementos"].DeepClone()
    };
  }

  JObject MaterialJson(int iditem, int cantidad, int id = 0, int nocaben = 0)
  {
    JObject m = Material(iditem);
    return new JObject
    {
      ["id"] = id, ["iditem"] = iditem, ["nombre"] = m["nombre"], ["imagen"] = m["imagen"], ["cantidad"] = cantidad,
      ["disponibles"] = 0, ["nocaben"] = nocaben, ["vo"] = m["vo"], ["conocido"] = true
    };
  }

  int Contar(Personaje p, int iditem)
  {
    return p.inventario.Where(x => x.iditem == iditem).Sum(x => x.cantidad);
  }

  /// <summary>
  /// Mete materiales en el inventario: llena los montones del mismo material hasta maxpila y abre
  /// montones nuevos mientras haya huecos; lo que no cabe pasa a la espera. Devuelve lo que no cupo.
  /// </summary>
  int Guardar(Personaje p, int iditem, int cantidad)
  {
    int maxpila = Coste("maxpila");
    foreach (Pila pila in p.inventario.Where(x => x.iditem == iditem))
    {
      int entra = Math.Min(cantidad, maxpila - pila.cantidad);
      if (entra > 0)
      {
        pila.cantidad += entra;
        cantidad -= entra;
      }
    }
    while (cantidad > 0 && p.inventario.Count < p.huecos)
    {
      int entra = Math.Min(cantidad, maxpila);
      p.inventario.Add(new Pila { id = NuevoId(), iditem = iditem, cantidad = entra });
      cantidad -= entra;
    }
    if (cantidad > 0)
    {
      Pila espera = p.espera.FirstOrDefault(x => x.iditem == iditem);
      if (espera == null)
        p.espera.Add(espera = new Pila { id = NuevoId(), iditem = iditem });
      espera.cantidad += cantidad;
    }
    return cantidad;
  }

  /// <summary>Saca materiales del inventario, de los montones mas pequeños primero</summary>
  void Consumir(Personaje p, int iditem, int cantidad)
  {
    foreach (Pila pila in p.inventario.Where(x => x.iditem == iditem).OrderBy(x => x.cantidad).ToList())
    {
      int sale = Math.Min(cantidad, pila.cantidad);
      pila.cantidad -= sale;
      cantidad -= sale;
      if (pila.cantidad == 0)
        p.inventario.Remove(pila);
    }
  }

  JObject InventarioJson(Personaje p)
  {
    return new JObject
    {
      ["items"] = new JArray(p.inventario.Select(x => MaterialJson(x.iditem, x.cantidad, x.id))),
      ["total"] = p.huecos,
      ["escudosAumento"] = Coste("escudoshuecos")
    };
  }

  /// <summary>ContenidoSobre: lo ganado (cada material con lo que no cupo) y el inventario resultante</summary>
  JObject ContenidoJson(Personaje p, IEnumerable<(int iditem, int cantidad)> ganados)
  {
    JArray items = new JArray();
    foreach (var g in ganados)
      items.Add(MaterialJson(g.iditem, g.cantidad, 0, Guardar(p, g.iditem, g.cantidad)));
    return new JObject { ["items"] = items, ["inventario"] = InventarioJson(p) };
  }

  /// <summary>Aplica una recompensa {escudos, creditos, fama, objetos[], materiales[]}; devuelve los materiales ganados</summary>
  JArray Premiar(Personaje p, JToken r, out int nivel)
  {
    p.escudos += (int?)r["escudos"] ?? 0;
    p.dinero += (int?)r["creditos"] ?? 0;
    nivel = SumarFama(p, (int?)r["fama"] ?? 0);
    foreach (JToken id in (JArray)r["objetos"] ?? new JArray())
      DarObjeto(p, (int)id);
    JArray materiales = new JArray();
    foreach (JObject m in (JArray)r["materiales"] ?? new JArray())
      materiales.Add(MaterialJson((int)m["iditem"], (int)m["cantidad"], 0, Guardar(p, (int)m["iditem"], (int)m["cantidad"])));
    return materiales;
  }

  /// <summary>Recompensa del mundo tal como la lee el cliente (Recompensa / PremioTorneo)</summary>
  JObject RecompensaJson(JObject r)
  {
    JObject o = new JObject { ["escudos"] = r["escudos"], ["creditos"] = r["creditos"], ["fama"] = r["fama"] };
    o["objetos"] = new JArray(((JArray)r["objetos"]).Select(id => ItemCatalogo((int)id)));
    o["materiales"] = new JArray(((JArray)r["materiales"]).Select(m => MaterialJson((int)m["iditem"], (int)m["cantidad"])));
    return o;
  }

  #endregion

  #region Jugador

  JObject RecursosJson(Personaje p)
  {
    JArray niveles = (JArray)Mundo["niveles"];
    return new JObject
    {
      ["dinero"] = p.dinero, ["escudos"] = p.escudos, ["energia"] = p.energia, ["energiaactual"] = p.energiaactual,
      ["ticketsactual"] = p.ticketsactual, ["ticketsmaxima"] = TicketsMaximos(p), ["fama"] = p.fama, ["nivel"] = p.nivel,
      ["famanivel"] = (int)niveles[Math.Min(p.nivel - 1, niveles.Count - 1)],
      ["famasnivel"] = (int)niveles[Math.Min(p.nivel, niveles.Count - 1)]
    };
  }

  static JObject HabilidadesJson(Personaje p)
  {
    return new JObject
    {
      ["ataque"] = p.ataque, ["defensa"] = p.defensa, ["tecnica"] = p.tecnica, ["moral"] = p.moral, ["velocidad"] = p.velocidad,
      ["energia"] = p.energia, ["maxenergia"] = p.maxenergia, ["hpuntos"] = p.hpuntos
    };
  }

  /// <summary>Equipo del cliente: un Item por hueco ocupado</summary>
  JObject EquipoJson(Personaje p)
  {
    JObject equipo = new JObject();
    foreach (var puesto in p.equipo)
    {
      ObjetoPoseido o = p.objetos.FirstOrDefault(x => x.id == puesto.Value);
      if (o != null)
        equipo[ranuras[puesto.Key - 1]] = ItemJson(o);
    }
    return equipo;
  }

  /// <summary>Habilidades con los incrementos de lo puesto (un objeto roto no suma)</summary>
  Dictionary<string, int> HabilidadesTotales(Personaje p)
  {
    Dictionary<string, int> total = HabilidadesJson(p).Properties().ToDictionary(x => x.Name, x => (int)x.Value);
    foreach (int id in p.equipo.Values)
    {
      ObjetoPoseido o = p.objetos.FirstOrDefault(x => x.id == id);
      if (o == null || o.duracionactual <= 0)
        continue;
      JToken inc = o.incrementos ?? Objeto(o.idobjeto)["incrementos"];
      foreach (string a in atributos)
        total[a] += (int?)inc[a] ?? 0;
    }
    return total;
  }

  #endregion
}
