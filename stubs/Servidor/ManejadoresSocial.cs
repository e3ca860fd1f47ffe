// Sustituye al servidor del juego y a su CDN: secciones fans, mensajes, misionesgame y noticias.
using System;
using System.Linq;
using Newtonsoft.Json.Linq;

public partial class ServidorJuego
{
  void RegistrarSocial()
  {
    // fans
    Registrar("fans", "getFans", true, p =>
    {
      Personaje j = p.Personaje;
      return new JObject
      {
        ["codigofan"] = CodigoFan(j),
        ["asuntomail"] = "Hazte fan de " + j.nombre,
        ["cuerpomail"] = "Juega conmigo y escribe mi código de fan: " + CodigoFan(j),
        ["fans"] = new JArray(j.fans.Select(BuscarPersonaje).Where(f => f != null).Select(f => new JObject
        {
          ["nombre"] = f.nombre, ["nivel"] = f.nivel, ["idpersonaje"] = f.idpersonaje, ["cdn"] = Url + "cdn/",
          ["escudo"] = Mundo["config"]["imagenesestaticas"]["iconoescudocolor"]
        })),
        ["premios"] = new JArray(Mundo["premiosfans"].Select(x => new JObject { ["descripcion"] = x["descripcion"], ["imagen"] = x["imagen"], ["sociosnecesarios"] = x["sociosnecesarios"] }))
      };
    });
    Registrar("fans", "setAgregarAmigo", true, p =>
    {
      Personaje j = p.Personaje;
      string codigo = p.Campo("codigo").Trim().ToUpperInvariant();
      Personaje otro = Personajes.FirstOrDefault(x => x.creado && CodigoFan(x) == codigo);
      if (otro == null)
        throw new FalloJuego("No hay ningún jugador con el código " + codigo, 1, "Fans");
      if (otro == j)
        throw new FalloJuego("No puedes ser tu propio fan", 1, "Fans");
      if (j.fans.Contains(otro.idpersonaje))
        throw new FalloJuego(otro.nombre + " ya es tu fan", 1, "Fans");
      j.fans.Add(otro.idpersonaje);
      otro.fans.Add(j.idpersonaje);
      PremiarFans(j);
      PremiarFans(otro);
      Enviar(otro, "Nuevo fan", j.nombre + " se ha hecho fan tuyo", 1, "Opciones", "GUIFans", null);
      p.Mensaje = "¡" + otro.nombre + " y tú ya sois fans!";
      return "ok";
    });
    Registrar("fans", "setEnviarInvitacion", true, p =>
    {
      string[] correos = p.Campo("email").Split('&', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
      if (correos.Length == 0 || correos.Any(c => !c.Contains('@')))
        throw new FalloJuego("Revisa las direcciones de correo", 1, "Fans");
      p.Mensaje = "Invitaciones enviadas: " + correos.Length;
      return "ok";
    });

    // mensajes
    Registrar("mensajes", "getMensajes", true, p => new JObject
    {
      ["mensajes"] = new JArray(p.Personaje.correo.OrderByDescending(m => m.fecha).Select(m => new JObject
      {
        ["id"] = m.id, ["idmensaje"] = m.idmensaje, ["titulo"] = m.titulo, ["cuerpo"] = m.cuerpo, ["categoria"] = m.categoria, ["leido"] = m.leido,
        ["fecha"] = (long)(DateTime.UtcNow - m.fecha).TotalSeconds, ["imagen"] = m.imagen, ["seccion"] = m.seccion, ["subseccion"] = m.subseccion
      }))
    });
    Registrar("mensajes", "setLeido", true, p =>
    {
      Correo(p).leido = true;
      return "ok";
    });
    Registrar("mensajes", "setDelMensaje", true, p =>
    {
      p.Personaje.correo.Remove(Correo(p));
      return "ok";
    });
    Registrar("mensajes", "setBorrarTodos", true, p =>
    {
      int borrados = p.Campo("categoria") == "" ? p.Personaje.correo.RemoveAll(m => true)
        : p.Personaje.correo.RemoveAll(m => m.categoria == p.Entero("categoria"));
      p.Mensaje = "Mensajes borrados: " + borrados;
      return "ok";
    });

    // misionesgame
    Registrar("misionesgame", "getMisionesActuales", true, p =>
    {
      Personaje j = p.Personaje;
      JArray listado = new JArray();
      foreach (JObject m in Mundo["misiones"].Where(m => !Cumplida(j, (JObject)m)))
      {
        listado.Add(MisionJson(m, !j.misionesVistas.Contains((int)m["id"])));
        j.misionesVistas.Add((int)m["id"]);
      }
      return new JObject { ["listado"] = listado };
    });
    Registrar("misionesgame", "getEstadoMision", true, p =>
    {
      Personaje j = p.Personaje;
      JArray listado = new JArray();
      foreach (JObject m in Mundo["misiones"].Where(m => Cumplida(j, (JObject)m) && !j.misionesCobradas.Contains((int)m["id"])))
      {
        int nivel;
        Premiar(j, m["recompensa"], out nivel);
        j.misionesCobradas.Add((int)m["id"]);
        listado.Add(MisionJson(m, false));
      }
      return new JObject { ["listado"] = listado };
    });

    // noticias
    Registrar("noticias", "getNoticias", true, p => Mundo["noticias"].DeepClone());
  }

  MensajeCorreo Correo(Peticion p)
  {
    MensajeCorreo m = p.Personaje.correo.FirstOrDefault(x => x.id == p.Entero("id"));
    if (m == null)
      throw new FalloJuego("Ese mensaje no existe");
    return m;
  }

  /// <summary>Da los premios por fans que ya alcanza y aun no tenia</summary>
  void PremiarFans(Personaje p)
  {
    foreach (JObject premio in Mundo["premiosfans"].Where(x => (int)x["sociosnecesarios"] <= p.fans.Count && !p.premiosFans.Contains((int)x["sociosnecesarios"])))
    {
      p.premiosFans.Add((int)premio["sociosnecesarios"]);
      p.escudos += (int)premio["escudos"];
      p.dinero += (int)premio["creditos"];
    }
  }

  bool Cumplida(Personaje p, JObject mision)
  {
    int hecho;
    p.contadores.TryGetValue((string)mision["contador"], out hecho);
    return hecho >= (int)mision["objetivo"];
  }

  JObject MisionJson(JObject m, bool nueva)
  {
    return new JObject
    {
      ["id"] = m["id"], ["titulo"] = m["titulo"], ["texto"] = m["texto"], ["recompensa"] = RecompensaJson((JObject)m["recompensa"]),
      ["nueva"] = nueva, ["seccion"] = m["seccion"], ["subseccion"] = m["subseccion"]
    };
  }
}
