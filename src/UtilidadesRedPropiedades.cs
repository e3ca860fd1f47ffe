using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Métodos de utilidad comun para el manejo de propiedades en red
/// </summary>
public class UtilidadesRedPropiedades
{
  /// <summary>
  /// Caso de uso que obtiene el listado de propiedades existentes
  /// </summary>
  /// <param name="callback">Función que se ejecutará cuando se hayan recibido los datos</param>
  public static IEnumerator GetPropiedades(msp.CallbackGen<PropiedadesJugador> callback)
  {
    // Built with an explicit form even though only section and task are sent.
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "propiedadesgame");
    form.AddField("task", "getListado");
    return msp.GetDatos(form, msp.GetJSONCallback<PropiedadesJugador>(callback));
  }

  /// <summary>
  /// Caso de uso que adquiere una propiedad concreta
  /// </summary>
  /// <param name="idPropiedad">Identificador de la propiedad a comprar</param>
  /// <param name="callback">Función que se ejecutará cuando se hayan recibido los datos</param>
  public static IEnumerator ComprarPropiedad(int idPropiedad, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "propiedadesgame");
    form.AddField("task", "setComprar");
    // Only the property id is sent; the reply is a plain string.
    form.AddField("idpropiedad", idPropiedad.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }
}
