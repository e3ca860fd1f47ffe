using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones en relacion con la fabricacion (crafting)
/// </summary>
public class UtilidadesRedCrafting
{
  /// <summary>
  /// Caso de uso que obtiene las recetas de materiales del jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetRecetasMateriales(msp.CallbackGen<IndiceCrafting> callback)
  {
    return msp.GetDatos("crafting", "getRecetasMateriales", msp.GetJSONCallback<IndiceCrafting>(callback));
  }

  /// <summary>
  /// Caso de uso que obtiene las recetas de objetos del jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetRecetasObjetos(msp.CallbackGen<IndiceCrafting> callback)
  {
    return msp.GetDatos("crafting", "getRecetasObjetos", msp.GetJSONCallback<IndiceCrafting>(callback));
  }

  /// <summary>
  /// Caso de uso que empieza a fabricar un objeto con los materiales del inventario
  /// </summary>
  /// <param name="idReceta">Identificador de la receta</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator CrearObjeto(int idReceta, msp.CallbackGen<IndiceCrafting> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "crafting");
    form.AddField("task", "setCrearObjeto");
    form.AddField("idreceta", idReceta.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<IndiceCrafting>(callback));
  }

  /// <summary>
  /// Caso de uso que compra los materiales que faltan y empieza a fabricar un objeto
  /// </summary>
  /// <param name="idReceta">Identificador de la receta</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ComprarYCrearObjeto(int idReceta, msp.CallbackGen<IndiceCrafting> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "crafting");
    form.AddField("task", "setComprarYCrearObjeto");
    form.AddField("idreceta", idReceta.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<IndiceCrafting>(callback));
  }

  /// <summary>
  /// Caso de uso que fabrica un material con los del inventario; sin inventario en la respuesta todo cupo
  /// </summary>
  /// <param name="idReceta">Identificador de la receta</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator CrearMaterial(int idReceta, msp.CallbackGen<Inventario> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "crafting");
    form.AddField("task", "setCrearMaterial");
    form.AddField("idreceta", idReceta.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<Inventario>(callback));
  }

  /// <summary>
  /// Caso de uso que compra lo que falta y fabrica un material; sin inventario en la respuesta todo cupo
  /// </summary>
  /// <param name="idReceta">Identificador de la receta</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ComprarYCrearMaterial(int idReceta, msp.CallbackGen<Inventario> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "crafting");
    form.AddField("task", "setComprarYCrearMaterial");
    form.AddField("idreceta", idReceta.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<Inventario>(callback));
  }

  /// <summary>
  /// Caso de uso que compra una receta
  /// </summary>
  /// <param name="idReceta">Identificador de la receta</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ComprarReceta(int idReceta, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "crafting");
    form.AddField("task", "setComprarReceta");
    form.AddField("idreceta", idReceta.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que recoge un objeto cuya fabricacion ha terminado
  /// </summary>
  /// <param name="idReceta">Identificador de la receta</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator RecogerObjetoFabricado(int idReceta, msp.CallbackGen<Item> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "crafting");
    form.AddField("task", "setRecogerObjeto");
    form.AddField("idreceta", idReceta.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<Item>(callback));
  }

  /// <summary>
  /// Caso de uso que termina al momento (pagando) la fabricacion de un objeto
  /// </summary>
  /// <param name="idReceta">Identificador de la receta</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator TerminarObjetoFabricacion(int idReceta, msp.CallbackGen<Item> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "crafting");
    form.AddField("task", "setTerminarObjeto");
    form.AddField("idreceta", idReceta.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<Item>(callback));
  }
}
