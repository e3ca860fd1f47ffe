using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Metodos de uso comun para recibir los datos relacionados con el equipamiento
/// </summary>
public class UtilidadesRedEquipamiento
{
  /// <summary>
  /// Datos necesarios para la inicialización del equipamiento básico
  /// </summary>
  public class IdSet
  {
    /// <summary>
    /// Public fields, because GetSetsIniciales fills this type from the JSON response. JsonFx
    /// matches members by name, so renaming a field changes which response value ends up in it.
    /// </summary>
    public int id;
    public ImagenCacheable imagen;
  }

  /// <summary>
  /// Response of GetSetsIniciales. It holds both the available sets and a list of Equipo, each as
  /// an array read from the same reply.
  /// </summary>
  public class StatusSetIniciales
  {
    public IdSet[] sets;
    public Equipo[] listado;
  }

  /// <summary>
  /// Caso de uso que obtiene el equipamiento del usuario
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetEquipamiento(msp.CallbackGen<Equipamiento> callback)
  {
    // Only section and task are needed here, so this uses the GetDatos overload that takes them as
    // strings.
    return msp.GetDatos("equipacion", "getObjetos", msp.GetJSONCallback<Equipamiento>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene en que items esta equipado el usuario
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetEquipo(msp.CallbackGen<Equipo> callback)
  {
    return msp.GetDatos("equipacion", "getEquipacion", msp.GetJSONCallback<Equipo>(callback));
  }

  /// <summary>
  /// Caso de uso que hace que el usuario vista un objeto especifico
  /// </summary>
  /// <param name="idObjeto">Identificador del objeto</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator EquiparObjeto(int idObjeto, msp.CallbackGen<string> callback)
  {
    // The form is built by hand because the request needs the object id in addition to section and
    // task.
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "equipacion");
    form.AddField("task", "setObjeto");
    form.AddField("id", idObjeto.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que rompe un objeto
  /// </summary>
  /// <param name="idObjeto">Identificador del objeto</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator RomperObjeto(int idObjeto, msp.CallbackGen<ContenidoSobre> callback)
  {
    // The reply is parsed as ContenidoSobre, the same type returned when buying a pack, so
    // breaking an object yields contents rather than a plain string.
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "equipacion");
    form.AddField("task", "setRomper");
    form.AddField("id", idObjeto.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<ContenidoSobre>(callback));
  }

  /// <summary>
  /// Caso de uso que repara todos los objetos rotos del jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator RepararTodo(msp.CallbackGen<string> callback)
  {
    return msp.GetDatos("equipacion", "setRepararTodo", msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que repara un objeto roto del jugador
  /// </summary>
  /// <param name="idObjeto">Identificador del objeto</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator RepararObjeto(int idObjeto, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "equipacion");
    form.AddField("task", "setReparar");
    form.AddField("id", idObjeto.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Asks for the starter sets. No parameters travel besides section and task, yet the form is
  /// still built explicitly.
  /// </summary>
  public static IEnumerator GetSetsIniciales(msp.CallbackGen<StatusSetIniciales> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "equipacion");
    form.AddField("task", "getSetIniciales");
    return msp.GetDatos(form, msp.GetJSONCallback<StatusSetIniciales>(callback));
  }
}
