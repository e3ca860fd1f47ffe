using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones en relacion con la carrera del jugador
/// </summary>
public class UtilidadesRedCarrera
{
  /// <summary>
  /// Caso de uso que obtiene la carrera completa: paises, ciudades y trabajos
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetCarreraCompleta(msp.CallbackGen<Carrera> callback)
  {
    return msp.GetDatos("carrera", "getCarrera", msp.GetJSONCallback<Carrera>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene los trabajos de una ciudad con su estado actual
  /// </summary>
  /// <param name="idciudad">Identificador de la ciudad</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetDetallesTrabajo(int idciudad, msp.CallbackGen<DatosCiudadCarrera> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "carrera");
    form.AddField("task", "getTrabajos");
    form.AddField("idciudad", idciudad.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<DatosCiudadCarrera>(callback));
  }

  /// <summary>
  /// Caso de uso que realiza un intento de un trabajo sin rival
  /// </summary>
  /// <param name="idtrabajo">Identificador del trabajo</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator AvanzarTrabajo(int idtrabajo, msp.CallbackGen<ResolucionTrabajo> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "carrera");
    form.AddField("task", "setTrabajo");
    form.AddField("idtrabajo", idtrabajo.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<ResolucionTrabajo>(callback));
  }

  /// <summary>
  /// Caso de uso para obtener el partido contra el rival final de un trabajo
  /// </summary>
  /// <param name="idtrabajo">Identificador del trabajo con rival</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetTrabajoFinal(int idtrabajo, msp.CallbackGen<Retos.StatusGetPartido> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "carrera");
    form.AddField("task", "getTrabajoFinal");
    form.AddField("idtrabajo", idtrabajo.ToString());

    if (Config.ConfigActual != null)
      form.AddField("idjuego", Config.ConfigActual.config.idjuego);

    return msp.GetDatos(form, msp.GetJSONCallback<Retos.StatusGetPartido>(callback));
  }

  /// <summary>
  /// Caso de uso para enviar el resultado del partido contra el rival final de un trabajo
  /// </summary>
  /// <param name="idtrabajo">Identificador del trabajo, hace de identificador de partido</param>
  /// <param name="resultado">Resultado cifrado</param>
  /// <param name="firma">Firma md5 del resultado</param>
  /// <param name="partido">Acciones realizadas en el partido</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetTrabajoFinal(int idtrabajo, string resultado, string firma, Retos.DataSetPartido partido, msp.CallbackGen<ResolucionTrabajo> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    string datos = JsonWriter.Serialize(partido);

    form.AddField("seccion", "carrera");
    form.AddField("task", "setTrabajoFinal");
    form.AddField("idtrabajo", idtrabajo.ToString());
    form.AddField("resultado", resultado);
    form.AddField("firma", firma);
    form.AddField("acciones", datos);

    return msp.GetDatos(form, msp.GetJSONCallback<ResolucionTrabajo>(callback));
  }
}
