using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Metodos de uso comun para las comunicaciones relativas a los torneos
/// </summary>
public class UtilidadesRedTorneos
{
  /// <summary>
  /// Caso de uso para obtener la lista de torneos ya iniciados o próximos a iniciar
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetTorneos(msp.CallbackGen<Torneos.Torneo[]> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "torneos");
    form.AddField("task", "getListado");

    // The reply is parsed directly as an array of tournaments.
    return msp.GetDatos(form, msp.GetJSONCallback<Torneos.Torneo[]>(callback));
  }

  /// <summary>
  /// Caso de uso que recoge la recompensa del torneo
  /// </summary>
  /// <param name="idtorneo">Identificador del torneo finalizado</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator RecogerRecomensaTorneo(int idtorneo, msp.CallbackGen<ContenidoSobre> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "torneos");
    form.AddField("task", "setTorneoFinalizado");
    // Here the tournament id is an int sent as text, while the calls in UtilidadesRedRetos take it
    // as a string.
    form.AddField("idtorneo", idtorneo.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<ContenidoSobre>(callback));
  }
}
