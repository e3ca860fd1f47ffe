using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones en relacion con las noticias
/// </summary>
public class UtilidadesRedNews
{
  /// <summary>
  /// Caso de uso para obtener la lista de noticias del usuario en juego
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetListaNoticias(msp.CallbackGen<ListaNoticias> callback)
  {
    // The list is parsed as ListaNoticias.
    return msp.GetDatos("noticias", "getNoticias", msp.GetJSONCallback<ListaNoticias>(callback));
  }
}
