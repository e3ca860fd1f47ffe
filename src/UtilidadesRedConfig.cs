using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones de configuracion general del juego
/// </summary>
public class UtilidadesRedConfig
{
  /// <summary>
  /// País seleccionable para el personaje
  /// </summary>
  public class Pais
  {
    public int id;
    public string texto;
  }

  /// <summary>
  /// Caso de uso que obtiene la configuracion del juego, el diccionario y los bundles a descargar
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetConfig(msp.CallbackGen<Config.ConfigStatus> callback)
  {
    return msp.GetDatos("config", "getConfig", msp.GetJSONCallback<Config.ConfigStatus>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene el listado de paises disponibles
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetListadoPaises(msp.CallbackGen<Pais[]> callback)
  {
    return msp.GetDatos("config", "getPaises", msp.GetJSONCallback<Pais[]>(callback));
  }

  /// <summary>
  /// Caso de uso que cambia el idioma del usuario en el servidor y, si lo acepta, vuelve a pedir la
  /// configuracion para aplicar su diccionario y refrescar las etiquetas antes de llamar al callback
  /// </summary>
  /// <param name="idioma">Locale del nuevo idioma, p.ej. "es"</param>
  /// <param name="callback">Funcion a la que se llamará cuando el idioma este cambiado</param>
  public static IEnumerator CambiarIdioma(string idioma, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "config");
    form.AddField("task", "setIdioma");
    form.AddField("idioma", idioma);
    ErrorRedBase error = null;
    string respuesta = null;
    yield return msp.GetDatos(form, msp.GetJSONCallback<string>((e, datos) => { error = e; respuesta = datos; }));

    Config.ConfigStatus status = null;
    if (error.isOK)
      yield return GetConfig((e, datos) => status = e.isOK ? datos : null);
    if (status != null && status.diccionario != null)
    {
      I18N.ObtenerI18N().Init(status.diccionario, status.config.idiomas, status.idioma);
      UII18N.LocalizeAll();
    }
    callback(error, respuesta);
  }
}
