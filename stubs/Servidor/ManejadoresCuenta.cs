// Sustituye al servidor del juego y a su CDN: secciones registro, config, home, skills y opciones.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ServidorJuego
{
  void RegistrarCuenta()
  {
    // registro
    Registrar("registro", "ping", false, p => null);
    Registrar("registro", "getTicket", false, p =>
    {
      // Solo el dispositivo que inicio sesion (setLogin, setDatos) y no la cerro tiene ticket
      Sesion s = Sesiones.Values.FirstOrDefault(x => x.dispositivo == p.Campo("dispositivo") && p.Campo("dispositivo") != "");
      if (s == null)
        throw new FalloJuego("No hay ninguna sesión abierta en este dispositivo", 1, "Sin sesión");
      return StatusLogin(s);
    });
    Registrar("registro", "setLogin", false, p =>
    {
      Cuenta c = Cuentas.FirstOrDefault(x => !x.anonima && string.Equals(x.usuario, p.Campo("usuario").Trim(), StringComparison.OrdinalIgnoreCase));
      if (c == null || !string.Equals(c.contrasena, p.Campo("contrasena"), StringComparison.OrdinalIgnoreCase))
        throw new FalloJuego("Usuario o contraseña incorrectos", 10, "Login");
      return StatusLogin(AbrirSesion(c, p.Campo("dispositivo")));
    });
    Registrar("registro", "setDatos", false, p =>
    {
      Cuenta c = CrearCuenta("", "", true);
      c.usuario = "invitado" + c.idusuario;
      return StatusLogin(AbrirSesion(c, p.Campo("dispositivo")));
    });
    Registrar("registro", "setLogout", true, p =>
    {
      Sesiones.Remove(p.Sesion.ticket);
      p.Mensaje = "Sesión cerrada";
      return "ok";
    });
    Registrar("registro", "getNombre", true, p =>
    {
      string nombre = p.Campo("nombre").Trim().ToUpperInvariant();
      return nombre == "" || NombreCogido(nombre, p.Personaje);
    });

    // config
    Registrar("config", "getConfig", false, p =>
    {
      string idioma = Idioma(p.Cuenta != null ? p.Cuenta.idioma : p.Campo("idioma"));
      return new JObject
      {
        ["config"] = ConfigEnviada(),
        ["diccionario"] = Mundo["diccionario"][idioma].DeepClone(),
        ["idioma"] = idioma,
        ["cuenta"] = DatosCuenta(p.Cuenta),
        ["bundles"] = Mundo["bundles"].DeepClone()
      };
    });
    Registrar("config", "getPaises", false, p => Mundo["paises"].DeepClone());
    Registrar("config", "setIdioma", true, p =>
    {
      JObject idioma = Mundo["config"]["idiomas"].Children<JObject>().FirstOrDefault(x => (string)x["locale"] == p.Campo("idioma"));
      if (idioma == null)
        throw new FalloJuego("Idioma no disponible: " + p.Campo("idioma"));
      p.Cuenta.idioma = (string)idioma["locale"];
      p.Mensaje = (p.Cuenta.idioma == "es" ? "Idioma cambiado a " : "Language changed to ") + idioma["name"];
      return "ok";
    });

    // home
    Registrar("home", "getRecursos", true, p => RecursosJson(p.Personaje));
    Registrar("home", "getFisico", true, p =>
    {
      Personaje j = p.Personaje;
      return new JObject { ["fisico"] = new JObject { ["cabeza"] = j.cabeza, ["pelo"] = j.pelo, ["piel"] = j.piel, ["barba"] = j.barba, ["colorpelo"] = j.colorpelo } };
    });
    Registrar("home", "setCapturaPersonaje", true, p =>
    {
      byte[] png;
      if (!p.Ficheros.TryGetValue("contenido", out png) || png.Length < 8 || png[0] != 137 || png[1] != (byte)'P')
        throw new FalloJuego("La captura no es un PNG");
      Cdn[Md5("capturas_" + p.Personaje.idpersonaje) + ".png"] = png;
      return "ok";
    });
    Registrar("home", "setPersonaje", true, SetPersonaje);
    Registrar("home", "getDailyBonus", true, p =>
    {
      Personaje j = p.Personaje;
      DateTime hoy = DateTime.UtcNow.Date;
      if (j.diaBonus == hoy)
        return null;  // ya recogido hoy: el cliente cierra la pantalla
      JArray premios = (JArray)Mundo["dailybonus"];
      if (premios.Count == 0)
        return new JObject { ["premios"] = premios };  // un mundo sin premios da la lista vacia
      j.rachaBonus = j.diaBonus == hoy.AddDays(-1) ? j.rachaBonus % premios.Count + 1 : 1;
      j.diaBonus = hoy;
      JToken premio = premios[j.rachaBonus - 1];
      j.dinero += (int)premio["creditos"];
      j.escudos += (int)premio["escudos"];
      return new JObject
      {
        ["premios"] = new JArray(premios.Select((x, i) => new JObject { ["nombre"] = x["nombre"], ["imagen"] = x["imagen"], ["obtenidohoy"] = i == j.rachaBonus - 1 }))
      };
    });

    // skills (sin task) y setPuntos
    Registrar("skills", "", true, p => HabilidadesJson(p.Personaje));
    Registrar("skills", "setPuntos", true, p =>
    {
      Personaje j = p.Personaje;
      JObject puntos;
      try { puntos = JObject.Parse(p.Campo("puntos")); }
      catch (Exception) { throw new FalloJuego("Puntos no válidos"); }
      Dictionary<string, int> inc = atributos.ToDictionary(a => a, a => (int?)puntos[a] ?? 0);
      if (inc.Values.Any(v => v < 0))
        throw new FalloJuego("Los puntos solo se pueden sumar");
      if (inc.Values.Sum() > j.hpuntos)
        throw new FalloJuego("No tienes tantos puntos (" + j.hpuntos + ")");
      if (j.energia + inc["energia"] > j.maxenergia)
        throw new FalloJuego((string)Mundo["config"]["mensajes"]["habilidades_aumentarenergia"]["mensaje"]);
      j.ataque += inc["ataque"]; j.defensa += inc["defensa"]; j.tecnica += inc["tecnica"];
      j.moral += inc["moral"]; j.velocidad += inc["velocidad"]; j.energia += inc["energia"];
      j.hpuntos -= inc.Values.Sum();
      p.Mensaje = "Habilidades mejoradas";
      return "ok";
    });

    // opciones
    foreach (var texto in new[] { ("getPrivacidad", "privacidad"), ("getBasePremios", "basepremios"), ("getAvisoLegal", "avisolegal"), ("getAyuda", "ayuda") })
      Registrar("opciones", texto.Item1, false, p => Mundo["textos"][texto.Item2].DeepClone());
    Registrar("opciones", "setSoporte", true, p =>
    {
      if (p.Campo("mensaje").Trim() == "" || p.Campo("contacto").Trim() == "")
        throw new FalloJuego("Escribe tu correo y tu consulta", 1, "Soporte");
      JObject consulta = new JObject
      {
        ["numero"] = Soporte.Count + 1, ["idpersonaje"] = p.Personaje.idpersonaje, ["contacto"] = p.Campo("contacto"),
        ["incidencia"] = p.Campo("incidencia"), ["asunto"] = p.Campo("asunto"), ["mensaje"] = p.Campo("mensaje")
      };
      Soporte.Add(consulta);
      p.Mensaje = "Hemos recibido tu consulta nº " + consulta["numero"] + ". Te contestaremos en " + p.Campo("contacto");
      return "ok";
    });
  }

  Sesion AbrirSesion(Cuenta c, string dispositivo)
  {
    foreach (Sesion vieja in Sesiones.Values.Where(x => x.dispositivo == dispositivo).ToList())
      Sesiones.Remove(vieja.ticket);
    Sesion s = new Sesion { ticket = Guid.NewGuid().ToString("N"), dispositivo = dispositivo, cuenta = c };
    Sesiones[s.ticket] = s;
    return s;
  }

  static JObject StatusLogin(Sesion s)
  {
    Personaje p = s.cuenta.personaje;
    return new JObject
    {
      ["ticket"] = s.ticket, ["idusuario"] = s.cuenta.idusuario, ["idpersonaje"] = p.idpersonaje,
      ["nombre"] = p.creado ? p.nombre : s.cuenta.usuario, ["idioma"] = s.cuenta.idioma, ["consejosActivos"] = 0, ["alta"] = !p.creado
    };
  }

  string Idioma(string pedido)
  {
    return Mundo["diccionario"][pedido ?? ""] != null ? pedido : "es";
  }

  bool NombreCogido(string nombre, Personaje yo)
  {
    return Personajes.Any(x => x.creado && x != yo && x.nombre.ToUpperInvariant() == nombre)
      || Mundo["rivales"].Any(r => ((string)r["nombre"]).ToUpperInvariant() == nombre);
  }

  /// <summary>Config.DatosCuenta; sin sesion, una cuenta vacia (el cliente la lee sin mirar null)</summary>
  JObject DatosCuenta(Cuenta c)
  {
    if (c == null)
      return new JObject { ["nombreusuario"] = "", ["codigosocio"] = "", ["idusuario"] = "", ["edadpersonaje"] = "", ["posiciondorsal"] = "", ["paispersonaje"] = "", ["idposicion"] = 0, ["dorsal"] = 0, ["emailregistrado"] = "", ["cuentaanonima"] = true };
    Personaje p = c.personaje;
    JObject pais = Mundo["paises"].Children<JObject>().FirstOrDefault(x => (int)x["id"] == p.idpais);
    return new JObject
    {
      ["nombreusuario"] = p.creado ? p.nombre : c.usuario, ["codigosocio"] = CodigoFan(p), ["idusuario"] = c.idusuario.ToString(),
      ["edadpersonaje"] = p.edad.ToString(), ["posiciondorsal"] = p.creado ? p.dorsal.ToString() : "",
      ["paispersonaje"] = pais != null ? (string)pais["texto"] : "", ["idposicion"] = p.idposicion, ["dorsal"] = p.dorsal,
      ["emailregistrado"] = c.email, ["cuentaanonima"] = c.anonima
    };
  }

  JToken SetPersonaje(Peticion p)
  {
    Personaje j = p.Personaje;
    if (j.creado)
      throw new FalloJuego("Tu personaje ya está creado");
    string nombre = p.Campo("nombre").Trim().ToUpperInvariant();
    if (nombre == "")
      throw new FalloJuego("Falta el nombre");
    if (NombreCogido(nombre, j))
      throw new FalloJuego("Ese nombre ya está cogido");
    int edad = p.Entero("edad"), posicion = p.Entero("idposicion"), dorsal = p.Entero("dorsal"), pais = p.Entero("pais");
    if (edad < 18 || edad > 25)
      throw new FalloJuego("La edad tiene que estar entre 18 y 25");
    if (posicion < 1 || posicion > 11)
      throw new FalloJuego("Posición no válida");
    if (dorsal < 1 || dorsal > 99)
      throw new FalloJuego("El dorsal tiene que estar entre 1 y 99");
    if (!Mundo["paises"].Any(x => (int)x["id"] == pais))
      throw new FalloJuego("País no válido");
    int conjunto = p.Entero("conjuntoropa");
    if (conjunto < 1 || conjunto > ((JArray)Mundo["setsiniciales"]).Count)
      throw new FalloJuego("Conjunto de ropa no válido");
    j.nombre = nombre;
    j.cabeza = p.Entero("cabeza"); j.piel = p.Entero("piel"); j.pelo = p.Entero("pelo"); j.colorpelo = p.Entero("colorpelo");
    j.barba = p.Entero("barba"); j.edad = edad; j.idposicion = posicion; j.dorsal = dorsal; j.idpais = pais;
    CrearPersonaje(j, conjunto);
    p.Mensaje = "¡Bienvenido, " + nombre + "!";
    return "ok";
  }
}
