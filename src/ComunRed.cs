using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

using JsonFx.Json;

/// <summary>
/// Nucleo de red comun: formulario base, peticion al servidor, sobre de respuesta, estado global,
/// decodificacion JSON de los datos, descarga de imagenes y MD5.
/// </summary>
/// <remarks>
/// Cada peticion es un POST del formulario a UrlServidor. El servidor responde siempre con el mismo
/// sobre: {"estado": ServerStatusCode, "open": 0|1, "error": {codigo, titulo, mensaje}, "datos": JSON}.
/// Tras cada respuesta se llama primero a ServerStatusCallback y despues al callback de datos: asi
/// GUILogin.RecibirTicketInicial puede instalar su manejador de estado al fallar getTicket sin que
/// ese mismo fallo le haga recargar "Login" (lo que volveria a pedir el ticket sin fin).
/// </remarks>
public static class ComunRed
{
  /// <summary>
  /// Codigos de estado global del servidor, con los numeros del protocolo
  /// </summary>
  public enum ServerStatusCode
  {
    OK = 0,
    DISCONNECTED = 1,
    USER_BLOCKED = 2,
    USER_IS_CHEATER = 3,
    CLOSED_GAME = 4,
    OBSOLETE_VERSION = 5,
    NEEDS_LOGIN = 6,
    NO_SECTION = 7,
    SESSION_CLOSED = 8,
    DEVICE_UID_MISMATCH = 9,
    USER_NOT_EXISTS = 10
  }

  /// <summary>
  /// Callback de un caso de uso con los datos ya decodificados; error nunca es null
  /// </summary>
  public delegate void CallbackGen<T>(ErrorRedBase error, T data);

  /// <summary>
  /// Callback de GetDatos: error nunca es null, datos es el JSON crudo de "datos" (null si no vino)
  /// </summary>
  public delegate void CallbackDatosRed(ErrorRedBase error, string datos);

  /// <summary>
  /// Callback de estado global, llamado tras cada respuesta (DISCONNECTED si la peticion fallo)
  /// </summary>
  public delegate void ServerStatusDelegate(int open, ServerStatusCode status, ErrorRedBase error);

  public delegate void CallbackImagenRed(Texture2D tex);

  /// <summary>
  /// Direccion del servidor, la fija el anfitrion (p.ej. "http://127.0.0.1:5123/")
  /// </summary>
  public static string UrlServidor;

  public const string VersionCliente = "1.0";

  /// <summary>
  /// Manejador de estado global; se omite mientras sea null
  /// </summary>
  public static ServerStatusDelegate ServerStatusCallback;

  /// <summary>Codigo de error del cliente cuando la peticion HTTP no llega a buen puerto</summary>
  const int ERROR_CONEXION = -1;
  /// <summary>Codigo de error del cliente cuando la respuesta o sus datos no se pueden leer</summary>
  const int ERROR_DATOS = -2;

  /// <summary>
  /// Sobre de respuesta; datos queda como objeto generico y se vuelve a serializar a texto JSON
  /// </summary>
  class SobreRespuesta
  {
    public int estado;
    public int open;
    public ErrorRedBase error;
    public object datos;
  }

  /// <summary>
  /// Identificador del personaje de la sesion actual (0 sin sesion)
  /// </summary>
  public static int IdPersonaje
  {
    get { return UtilidadesRedRegistro.TicketActual != null ? UtilidadesRedRegistro.TicketActual.idpersonaje : 0; }
  }

  /// <summary>
  /// Formulario con los campos comunes a todas las peticiones: ticket, dispositivo y version
  /// </summary>
  public static WWWForm GenerarPeticionBase()
  {
    WWWForm form = new WWWForm();
    UtilidadesRedRegistro.StatusLogin ticket = UtilidadesRedRegistro.TicketActual;
    form.AddField("ticket", (ticket != null && ticket.ticket != null) ? ticket.ticket : string.Empty);
    form.AddField("dispositivo", SystemInfo.deviceUniqueIdentifier);
    form.AddField("version", VersionCliente);
    return form;
  }

  /// <summary>
  /// Peticion con seccion y tarea sin mas campos
  /// </summary>
  public static IEnumerator GetDatos(string seccion, string task, CallbackDatosRed callback)
  {
    WWWForm form = GenerarPeticionBase();
    form.AddField("seccion", seccion);
    form.AddField("task", task);
    return GetDatos(form, callback);
  }

  /// <summary>
  /// Peticion con seccion solamente (p.ej. "skills")
  /// </summary>
  public static IEnumerator GetDatos(string seccion, CallbackDatosRed callback)
  {
    WWWForm form = GenerarPeticionBase();
    form.AddField("seccion", seccion);
    return GetDatos(form, callback);
  }

  /// <summary>
  /// Corrutina de red: no hace nada hasta que se ejecuta con StartCoroutine. Envia el formulario,
  /// lee el sobre, llama al callback de estado (si lo hay) y despues, una sola vez, al de datos.
  /// </summary>
  public static IEnumerator GetDatos(WWWForm form, CallbackDatosRed callback)
  {
    ErrorRedBase error;
    string datos = null;
    int open = 0;
    ServerStatusCode estado = ServerStatusCode.DISCONNECTED;

    if (string.IsNullOrEmpty(UrlServidor))
    {
      yield return null;
      error = new ErrorRedBase { codigo = ERROR_CONEXION, titulo = "error", mensaje = "ComunRed.UrlServidor sin fijar" };
    }
    else
    {
      WWW www = new WWW(UrlServidor, form);
      yield return www;

      if (!string.IsNullOrEmpty(www.error))
      {
        error = new ErrorRedBase { codigo = ERROR_CONEXION, titulo = "error", mensaje = www.error };
      }
      else
      {
        SobreRespuesta sobre = null;
        try
        {
          sobre = JsonReader.Deserialize<SobreRespuesta>(www.text);
          if (sobre != null && sobre.datos != null)
            datos = JsonWriter.Serialize(sobre.datos);
        }
        catch (Exception e)
        {
          Debug.LogWarning("ComunRed:GetDatos: respuesta ilegible: " + e.Message);
          sobre = null;
        }

        if (sobre == null)
        {
          datos = null;
          error = new ErrorRedBase { codigo = ERROR_DATOS, titulo = "error", mensaje = "Respuesta del servidor no valida" };
        }
        else
        {
          estado = (ServerStatusCode)sobre.estado;
          open = sobre.open;
          // Un sobre sin error cuenta como exito solo si el estado es OK
          error = sobre.error ?? new ErrorRedBase { codigo = sobre.estado };
        }
      }
    }

    // Un fallo del manejador de estado no puede dejar sin su unica llamada al callback de datos
    if (ServerStatusCallback != null)
    {
      try
      {
        ServerStatusCallback(open, estado, error);
      }
      catch (Exception e)
      {
        Debug.LogError("ComunRed:GetDatos: error en ServerStatusCallback: " + e);
      }
    }

    if (callback != null)
      callback(error, datos);
  }

  /// <summary>
  /// Adapta un callback tipado a GetDatos decodificando "datos" con el lector de JsonFx.
  /// Si los datos no se pueden leer el error pasa a tener codigo distinto de 0 y data es default(T).
  /// </summary>
  public static CallbackDatosRed GetJSONCallback<T>(CallbackGen<T> callback)
  {
    return delegate(ErrorRedBase error, string datos)
    {
      T data = default(T);
      if (!string.IsNullOrEmpty(datos))
      {
        try
        {
          // Con T string un objeto o lista llega como su propio texto JSON (lo hace JsonReader)
          data = JsonReader.Deserialize<T>(datos);
        }
        catch (Exception e)
        {
          Debug.LogWarning("ComunRed:GetJSONCallback<" + typeof(T).Name + ">: datos ilegibles: " + e.Message);
          data = default(T);
          if (error.isOK)
            error = new ErrorRedBase { codigo = ERROR_DATOS, titulo = "error", mensaje = "Datos del servidor no validos" };
        }
      }
      if (callback != null)
        callback(error, data);
    };
  }

  /// <summary>
  /// Descarga una imagen; el callback recibe null si la descarga falla
  /// </summary>
  public static IEnumerator GetImagen(string url, CallbackImagenRed callback)
  {
    WWW www = new WWW(url);
    yield return www;

    Texture2D tex = null;
    if (string.IsNullOrEmpty(www.error))
      tex = www.texture;
    else
      Debug.LogWarning("ComunRed:GetImagen: " + url + ": " + www.error);

    if (callback != null)
      callback(tex);
  }

  /// <summary>
  /// MD5 del texto en UTF-8, en 32 digitos hexadecimales en minusculas
  /// </summary>
  public static string Md5Sum(string s)
  {
    return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
  }
}
