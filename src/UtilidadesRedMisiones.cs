using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones en relacion con las misiones
/// </summary>
public class UtilidadesRedMisiones
{
  /// <summary>
  /// Caso de uso para obtener la lista de misiones del usuario en juego
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetListadoMisiones(msp.CallbackGen<Misiones> callback)
  {
    // Both calls parse into Misiones; they differ only in task (current missions versus finished
    // state).
    return msp.GetDatos("misionesgame", "getMisionesActuales", msp.GetJSONCallback<Misiones>(callback));
  }

  /// <summary>
  /// Caso de uso para obtener el estado de las misiones ya realizadas del jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetMisionesAcabadas(msp.CallbackGen<Misiones> callback)
  {
    return msp.GetDatos("misionesgame", "getEstadoMision", msp.GetJSONCallback<Misiones>(callback));
  }
}
