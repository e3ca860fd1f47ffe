using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones en relacion con los retos y rivales
/// </summary>
public class UtilidadesRedRetos
{
  /// <summary>
  /// Caso de uso que obtiene la lista de rivales disponibles para el usuario en el torneo o prueba
  /// </summary>
  /// <param name="id_torneo">Identificador del torneo o prueba en la que se busca rival, viene con subfijo t o p</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetRivales(string id_torneo, msp.CallbackGen<Retos.ListaRivales> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    // A null id_torneo selects the "retos" section; any other value selects "torneos" and sends
    // "idtorneo". SetRecarga, GetPartido and SetPartido follow the same rule.
    if (id_torneo != null)
    {
      Debug.Log("Pidiendo rivales para torneo " + id_torneo);
      form.AddField("seccion", "torneos");
      form.AddField("idtorneo", id_torneo);
    }
    else
    {
      form.AddField("seccion", "retos");
    }

    form.AddField("task", "getRivales");

    return msp.GetDatos(form, msp.GetJSONCallback<Retos.ListaRivales>(callback));
  }

  /// <summary>
  /// Caso de uso que recarga los contenidos de los retos o torneo especificados
  /// </summary>
  /// <param name="id_torneo">Identificador del torneo o prueba en la que se busca rival, viene con subfijo t o p</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetRecarga(string id_torneo, msp.CallbackGen<Retos.ListaRivales> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    if (id_torneo != null)
    {
      form.AddField("seccion", "torneos");
      form.AddField("idtorneo", id_torneo);
    }
    else
    {
      form.AddField("seccion", "retos");
    }

    form.AddField("task", "setRecarga");

    return msp.GetDatos(form, msp.GetJSONCallback<Retos.ListaRivales>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene los detalles de la selección de un oponente en concreto en los retos
  /// </summary>
  /// <param name="id_rival">Identificador del rival que estamos investigando</param>
  /// <param name="id_juego">Identificador del juego en el que se esta jugando</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetDetalleRival(int id_rival, int id_juego, msp.CallbackGen<Retos.DetalleRival> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    // Always uses "retos", even during a tournament.
    form.AddField("seccion", "retos");
    form.AddField("task", "getRival");
    form.AddField("idrival", id_rival.ToString());
    form.AddField("idjuego", id_juego.ToString());

    return msp.GetDatos(form, msp.GetJSONCallback<Retos.DetalleRival>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene los detalles del boss final de la carrera
  /// </summary>
  /// <param name="id_rival">Identificador del rival que estamos investigando</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetDetalleBoss(int id_rival, int id_juego, msp.CallbackGen<Retos.DetalleRival> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    // Same fields as GetDetalleRival, but sent to the "carrera" section.
    form.AddField("seccion", "carrera");
    form.AddField("task", "getBoss");
    form.AddField("idrival", id_rival.ToString());
    form.AddField("idjuego", id_juego.ToString());

    return msp.GetDatos(form, msp.GetJSONCallback<Retos.DetalleRival>(callback));
  }

  /// <summary>
  /// Caso de uso para obtener la sucesión de beats que tiene que jugar el personaje del usuario
  /// </summary>
  /// <param name="id_oponente">Identficador del oponente que simulará en el partido</param>
  /// <param name="id_torneo">Identificador del torneo o prueba en la que se busca rival, viene con subfijo t o p</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetPartido(string id_oponente, string id_torneo, msp.CallbackGen<Retos.StatusGetPartido> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    if (id_torneo != null)
    {
      form.AddField("seccion", "torneos");
      form.AddField("idtorneo", id_torneo);
    }
    else
    {
      form.AddField("seccion", "retos");
    }

    // "idjuego" is only added once a configuration has loaded; otherwise the request goes without
    // it.
    if (Config.ConfigActual != null)
      form.AddField("idjuego", Config.ConfigActual.config.idjuego);

    form.AddField("task", "getPartido");
    // The opponent id is sent as the string passed in, with no conversion.
    form.AddField("idrival", id_oponente);

    return msp.GetDatos(form, msp.GetJSONCallback<Retos.StatusGetPartido>(callback));
  }

  /// <summary>
  /// Caso de uso para actualizar los datos de partido en el servidor
  /// </summary>
  /// <param name="idpartido">Identificador de partido en el servidor</param>
  /// <param name="id_torneo">Identificador del torneo o prueba en la que se busca rival, viene con subfijo t o p</param>
  /// <param name="resultado">Si ha ganado o no el usuario</param>
  /// <param name="firma">Cadena con los datos cifrados</param>
  /// <param name="partido">Acciones realizadas en el partido</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetPartido(int idpartido, string id_torneo, string resultado, string firma, Retos.DataSetPartido partido, msp.CallbackGen<ResolucionTrabajo> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    // The match actions are serialized to JSON with JsonFx and sent in the "acciones" field.
    string datos = JsonWriter.Serialize(partido);

    if (id_torneo != null)
    {
      form.AddField("seccion", "torneos");
      form.AddField("idtorneo", id_torneo);
    }
    else
    {
      form.AddField("seccion", "retos");
    }

    form.AddField("task", "setPartido");
    form.AddField("idpartido", idpartido.ToString());
    form.AddField("resultado", resultado);
    // The signature is passed on unchanged; it is not produced or checked here.
    form.AddField("firma", firma);
    form.AddField("acciones", datos);

    return msp.GetDatos(form, msp.GetJSONCallback<ResolucionTrabajo>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene la imagen que corresponde al rival indicado
  /// </summary>
  /// <param name="rival">Nombre del rival</param>
  /// <param name="callback">Función a la que se llamará cuando los datos estén disponibles</param>
  public static IEnumerator GetImagenRival(string rival, string url_cdn, msp.CallbackImagenRed callback)
  {
    // The file name is the Md5Sum of "capturas_" followed by the rival name, plus ".png". For
    // rival "abc", that means the hash of "capturas_abc" followed by ".png".
    string nombre_imagen = msp.Md5Sum("capturas_" + rival) + ".png";
    // An explicit url_cdn takes priority. A null or empty one falls back to the configured CDN
    // path. If there is no configuration, it only logs and keeps the value as given.
    if (string.IsNullOrEmpty(url_cdn))
    {
      if (Config.ConfigActual != null)
        url_cdn = Config.ConfigActual.config.config_cdn_ruta;
      else
        Debug.LogWarning("ComunRed:GetImagenRival: No pude obtener configuracion valida del CDN");
    }
    // Plain concatenation, so url_cdn must end in '/'. If it is still null, the URL is just the
    // file name.
    string url_imagen = url_cdn + nombre_imagen;

    return msp.GetImagen(url_imagen, callback);
  }
}
