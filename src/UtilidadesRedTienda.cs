using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones en relacion con las tiendas
/// </summary>
public class UtilidadesRedTienda
{
  /// <summary>
  /// Caso de uso para obtener la lista de objetos y sobres disponibles para su compra en la tienda
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetObjetosTienda(msp.CallbackGen<Tienda> callback)
  {
    // Both catalogue calls parse into Tienda and differ only in task.
    return msp.GetDatos("tienda", "getObjetos", msp.GetJSONCallback<Tienda>(callback));
  }

  /// <summary>
  /// Caso de uso que devuelve la lista de los diferentes tipos de sobres disponibles
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetListaSobres(msp.CallbackGen<Tienda> callback)
  {
    return msp.GetDatos("tienda", "getSobres", msp.GetJSONCallback<Tienda>(callback));
  }

  /// <summary>
  /// Caso de uso que actualiza unicamente los precio de los items con escudos contenidos en la
  /// lista de items en tienda del personaje de uso multiple, la tienda con escudos especiales
  /// y la tienda con sobres
  /// llamando a callback cuando los datos esten disponibles
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ActualizarObjetosConEscudos(msp.CallbackGen<Tienda> callback)
  {
    // Reloads shield prices; the reply is again a full Tienda.
    return msp.GetDatos("tienda", "setRecargarObjetos", msp.GetJSONCallback<Tienda>(callback));
  }

  /// <summary>
  /// Caso de uso que comprar un objeto especifico de la tienda del personaje de uso multiple o
  /// la tienda que vende con escudos especiales
  /// </summary>
  /// <param name="idObjeto">Identificador especifo del objeto a comprar</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ComprarObjetoTienda(int idObjeto, msp.CallbackGen<Item> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "tienda");
    form.AddField("task", "setComprarObjeto");
    form.AddField("idobjeto", idObjeto.ToString());

    // The reply is parsed as the bought Item.
    return msp.GetDatos(form, msp.GetJSONCallback<Item>(callback));
  }

  /// <summary>
  /// Caso de uso para comprar un sobre de la tienda de sobres y recibir su contenido
  /// </summary>
  /// <param name="idSobre">Id del sobre</param>
  /// <param name="callback">Función a la que se llamará cuando los datos estén disponibles</param>
  public static IEnumerator ComprarSobre(int idSobre, msp.CallbackGen<ContenidoSobre> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "tienda");
    form.AddField("task", "setComprarSobre");
    form.AddField("idsobre", idSobre.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<ContenidoSobre>(callback));
  }

  /// <summary>
  /// Caso de uso para obtener la lista de paquetes de escudos o pack de creditos que tenemos disponibles
  /// </summary>
  /// <param name="dinero">Booleano que indica si la a compra se realizara (True = creditos / False = escudos)</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetCatalogo(bool dinero, msp.CallbackGen<CambioPaquete[]> callback)
  {
    // dinero true asks for the credits catalogue and false asks for the shields catalogue. The
    // reply is an array.
    return msp.GetDatos("tienda", dinero ? "getCatalogoCreditos" : "getCatalogoEscudos", msp.GetJSONCallback<CambioPaquete[]>(callback));
  }

  /// <summary>
  /// Caso de uso que permite comprar escudos o creditos indicados
  /// </summary>
  /// <param name="dinero">Booleano que indica si la a compra se realizara (True = creditos / False = escudos) </param>
  /// <param name="id_producto">Cadena con el identificador del producto</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetCompra(bool dinero, string id_producto, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "tienda");
    // The same dinero flag picks the purchase task, so it must match the one used for the
    // catalogue.
    form.AddField("task", dinero ? "setCompraCreditos" : "setCompraEscudos");
    form.AddField("idproducto", id_producto);
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que valida la compra indicada
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator ValidarCompra(string recibo, string firma, int estado, msp.CallbackGen<string> callback)
  {
    // Receipt and signature are sent unchanged; estado travels as an integer sent as text.
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "tienda");
    form.AddField("task", "validarCompra");
    form.AddField("estado", estado);
    form.AddField("recibo", recibo);
    form.AddField("firma", firma);
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

}
