using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Metodos de uso comun para recibir los datos relacionados con la carpeta inventario
/// </summary>
public class UtilidadesRedInventario
{
  /// <summary>
  /// Caso de uso que obtiene el inventario del jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetInventario(msp.CallbackGen<Inventario> callback)
  {
    return msp.GetDatos("inventario", "getInventario", msp.GetJSONCallback<Inventario>(callback));
  }

  /// <summary>
  /// Caso de uso que compra slots de inventario para el jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ComprarSlots(msp.CallbackGen<string> callback)
  {
    // Sends the same task as ComprarSlotsYGuardarMateriales but without the "guardar" field.
    return msp.GetDatos("inventario", "setComprarSlotsInventario", msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que compra slots de inventario para el jugador y guarda los materiales
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ComprarSlotsYGuardarMateriales(msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "inventario");
    form.AddField("task", "setComprarSlotsInventario");
    // The "guardar" flag is the only difference from ComprarSlots.
    form.AddField("guardar", "1");
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que elimina un item específico del inventario del jugador
  /// </summary>
  /// <param name="item">Datos del item en el que estamos interesados</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator BorrarObjeto(MaterialInventario item, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "inventario");
    form.AddField("task", "setEliminarItem");
    // The "posicion" field takes item.id. The waiting-list calls below send item.iditem instead,
    // so the two identifiers are not interchangeable.
    form.AddField("posicion", item.id.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que elimina un item específico del inventario en espera del jugador
  /// </summary>
  /// <param name="item">Datos del item en el que estamos interesados</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator EliminarItemEspera(MaterialInventario item, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "inventario");
    form.AddField("task", "setEliminarItemEspera");
    // Waiting items are identified by iditem, not by the id used in BorrarObjeto.
    form.AddField("iditem", item.iditem.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que elimina todos los item en espera del jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator DescartarRestantes(msp.CallbackGen<string> callback)
  {
    // No id is sent, so every waiting item is discarded in one request.
    return msp.GetDatos("inventario", "setVaciarItemsEspera", msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que incorpora un item específico del inventario en espera a su inventario general
  /// </summary>
  /// <param name="item">Datos del item en el que estamos interesados</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator IncorporarItemsInventario(MaterialInventario item, msp.CallbackGen<InventarioEnEspera> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "inventario");
    form.AddField("task", "setInsertarItemEspera");
    form.AddField("iditem", item.iditem.ToString());
    // Unlike the other setters in this class, the reply is parsed as InventarioEnEspera instead of
    // a string.
    return msp.GetDatos(form, msp.GetJSONCallback<InventarioEnEspera>(callback));
  }
}
