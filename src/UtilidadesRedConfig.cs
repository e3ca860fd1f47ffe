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
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "config");
    form.AddField("task", "getConfig");
    return msp.GetDatos(form, msp.GetJSONCallback<Config.ConfigStatus>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene el listado de paises disponibles
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetListadoPaises(msp.CallbackGen<Pais[]> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "config");
    form.AddField("task", "getPaises");
    return msp.GetDatos(form, msp.GetJSONCallback<Pais[]>(callback));
  }

  /// <summary>
  /// Caso de uso que cambia el idioma del usuario en el servidor
  /// </summary>
  /// <param name="idioma">Locale del nuevo idioma, p.ej. "es"</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator CambiarIdioma(string idioma, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "config");
    form.AddField("task", "setIdioma");
    form.AddField("idioma", idioma);
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }
}
