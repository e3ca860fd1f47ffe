using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Metodos de uso comun relativos a las carpetas redes sociales y fans
/// </summary>
public class UtilidadesRedFans
{
  /// <summary>
  /// Caso de uso que obtiene la lista de fans del jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetInfoFans(msp.CallbackGen<InfoFans> callback)
  {
    // All three calls in this class use the "fans" section and differ only in task and extra
    // field.
    return msp.GetDatos("fans", "getFans", msp.GetJSONCallback<InfoFans>(callback));
  }

  /// <summary>
  /// Caso de uso para añadir un código de un jugador a la lista de fans
  /// </summary>
  /// <param name="codigo">Código del jugador a añadir</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator AgregarFan(string codigo, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "fans");
    form.AddField("task", "setAgregarAmigo");
    // The code is sent exactly as given, under the task setAgregarAmigo.
    form.AddField("codigo", codigo);
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso para invitar por email a varios contactos
  /// </summary>
  /// <param name="datos">cadena con todos los email separados por &amp;</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator InvitarEmail(string datos, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "fans");
    form.AddField("task", "setEnviarInvitacion");
    // The whole string goes in a single "email" field. The '&' separators are not split or checked
    // here; WWWForm only form-encodes the value.
    form.AddField("email", datos);
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }
}
