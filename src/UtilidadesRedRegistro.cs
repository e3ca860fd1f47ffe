using System.Collections;
using UnityEngine;

using JsonFx.Json;
using FTB;
using msp = ComunRed;

/// <summary>
/// Metodos de uso comun para comunicaciones relativas al login del usuario
/// </summary>
public class UtilidadesRedRegistro
{
  /// <summary>
  /// Reply of the login, Facebook, ticket and registration calls. TicketActual holds an instance of
  /// this type.
  /// </summary>
  public class StatusLogin
  {
    public string ticket;
    public int idusuario;
    public int idpersonaje;
    public string nombre;
    public string idioma;
    public int consejosActivos;
    public bool alta;
  }

  //
  // Push Message support
  //

  private static string deviceToken;

  /// <summary>
  /// Reads the token again on every access and stores it in deviceToken. It returns an empty string
  /// when PushMsgManager is unavailable, which TryPushToken treats as having no token.
  /// </summary>
  private static string PushMsgToken
  {
    get
    {
      if (PushMsgManager.Available)
        deviceToken = PushMsgManager.Token;
      else
        deviceToken = string.Empty;

      return deviceToken;
    }
  }

  /// <summary>
  /// Removing the flag lets the next request that calls TryPushToken include the token again.
  /// </summary>
  private static void ClearToken()
  {
    PlayerPrefs.DeleteKey("UtilidadesRedRegistro:TokenSent");
  }

  /// <summary>
  /// A PlayerPrefs flag, persisted between sessions, limits the token to one send until ClearToken
  /// runs. An empty or null token leaves both the form and the flag unchanged.
  /// </summary>
  private static void TryPushToken(WWWForm form, string token)
  {
    int tokenEnviado = PlayerPrefs.GetInt("UtilidadesRedRegistro:TokenSent", 0);

    // try to send token only if not sent yet AND token fetched
    if (tokenEnviado == 0 && !string.IsNullOrEmpty(token))
    {
      form.AddField("token", token);
      // The flag is set as soon as the field is added, before any reply arrives.
      PlayerPrefs.SetInt("UtilidadesRedRegistro:TokenSent", 1);
    }
  }

  //
  // login/registro
  //

  public static StatusLogin TicketActual = null;

  /// <summary>
  /// Caso de uso para intentar logarse como un usuario específico
  /// </summary>
  /// <param name="user">Cadena con el nombre de usuario</param>
  /// <param name="pass">Cadena con la contraseña</param>
  /// <param name="method">Cadena con el metodo por el cual nos estamos logando; nuevo, login o recuperar</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetLogin(string user, string pass, string method, msp.CallbackGen<StatusLogin> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "registro");
    form.AddField("task", "setLogin");
    form.AddField("usuario", user);
    // The password goes into the form only as the result of Md5Sum.
    form.AddField("contrasena", msp.Md5Sum(pass));
    // The platform enum name is sent as text.
    form.AddField("sistema", Application.platform.ToString());
    // Every login-type request may carry the push token, and only the first one after a flag reset
    // actually does.
    TryPushToken(form, PushMsgToken);

    return msp.GetDatos(form, msp.GetJSONCallback<StatusLogin>(callback));
  }

  /// <summary>
  /// Facebook login: the values are sent as given, and the token field here is "token_fb", separate
  /// from the push token.
  /// </summary>
  public static IEnumerator GetLoginFacebook(string token, string email, string username, string userid, string completename, msp.CallbackGen<StatusLogin> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "registro");
    form.AddField("task", "setFacebook");
    form.AddField("token_fb", token);
    form.AddField("fb_mail", email);
    form.AddField("username_fb", username);
    form.AddField("fb_name", completename);
    form.AddField("user_fb", userid);
    TryPushToken(form, PushMsgToken);

    return msp.GetDatos(form, msp.GetJSONCallback<StatusLogin>(callback));
  }

  /// <summary>
  /// Caso de uso para obtener el ticket actual del jugador en el juego
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetTicket(msp.CallbackGen<StatusLogin> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "registro");
    form.AddField("task", "getTicket");
    TryPushToken(form, PushMsgToken);

    return msp.GetDatos(form, msp.GetJSONCallback<StatusLogin>(callback));
  }

  /// <summary>
  /// Caso de uso para obtener el estado de que decidio el usuario entre login y registro
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetRegistro(msp.CallbackGen<StatusLogin> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "registro");
    form.AddField("task", "setDatos");
    TryPushToken(form, PushMsgToken);

    return msp.GetDatos(form, msp.GetJSONCallback<StatusLogin>(callback));
  }

  /// <summary>
  /// Caso de uso que hace logout del usuario del juego
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator LogOut(msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "registro");
    form.AddField("task", "setLogout");
    // The flag is cleared while the request is being built, not when the reply arrives, so the
    // next login will send the token again.
    ClearToken();

    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso que busca si el nombre es válido y esta libre
  /// </summary>
  /// <param name="nombre">Cadena con el potencial nombre</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetNombre(
    string nombre,
    msp.CallbackGen<bool> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    form.AddField("seccion", "registro");
    form.AddField("task", "getNombre");
    form.AddField("nombre", nombre);

    // The reply is parsed as bool: whether the name is valid and free.
    return msp.GetDatos(form, msp.GetJSONCallback<bool>(callback));
  }

  /// <summary>
  /// Sends a null callback, so nothing here handles the reply.
  /// </summary>
  public static IEnumerator Ping()
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "registro");
    form.AddField("task", "ping");
    return msp.GetDatos(form, (msp.CallbackDatosRed)null);
  }
}
