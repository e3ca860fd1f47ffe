using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Utilidades de uso comun para las comunicaciones en relacion con los mensajes privados
/// </summary>
public class UtilidadesRedMail
{
  /// <summary>
  /// Caso de uso para obtener la lista de mensajes privados
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetListaMails(msp.CallbackGen<ListaMensajesMail> callback)
  {
    // The list is parsed as ListaMensajesMail.
    return msp.GetDatos("mensajes", "getMensajes", msp.GetJSONCallback<ListaMensajesMail>(callback));
  }

  /// <summary>
  /// Caso de uso que permite marcar un mensaje en concreto como leido en el servidor
  /// </summary>
  /// <param name="mail">Datos del mensaje para localizarlo</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetMailLeido(MensajeMail mail, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "mensajes");
    form.AddField("task", "setLeido");
    // Both id and idmensaje are sent to locate the message, so both must be filled in MensajeMail.
    form.AddField("id", mail.id.ToString());
    form.AddField("idmensaje", mail.idmensaje.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que permite borrar un mensaje en concreto
  /// </summary>
  /// <param name="mail">Datos del mensaje para localizarlo</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator BorrarMensaje(MensajeMail mail, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "mensajes");
    form.AddField("task", "setDelMensaje");
    form.AddField("id", mail.id.ToString());
    form.AddField("idmensaje", mail.idmensaje.ToString());
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que permite borrar todos los mensajes
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator BorrarTodos(CategoriasMensajesMail? categoria, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "mensajes");
    form.AddField("task", "setBorrarTodos");

    // Without a value, the "categoria" field is left out. With a value, the enum's integer is
    // sent, so reordering CategoriasMensajesMail changes the number that goes out.
    if (categoria.HasValue)
      form.AddField("categoria", ((int)categoria.Value).ToString());

    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }
}
