// Sustituye al plugin nativo de mensajes push (PushMsgManager): el dispositivo los admite y, al iniciarlo,
// queda registrado con un token propio del dispositivo.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class PushMsgManager
{
  private static string token = "";

  /// <summary>
  /// Este dispositivo admite mensajes push
  /// </summary>
  public static bool Available
  {
    get { return true; }
  }

  /// <summary>
  /// Token con el que el servicio push conoce al dispositivo; vacio hasta Init
  /// </summary>
  public static string Token
  {
    get { return token; }
  }

  /// <summary>
  /// Registra el dispositivo; una segunda llamada no cambia nada. El token (64 cifras hex, como los de
  /// APNs) sale del identificador del dispositivo, asi que siempre es el mismo para el mismo dispositivo.
  /// </summary>
  public static void Init()
  {
    if (token.Length > 0)
      return;
    byte[] resumen = SHA256.HashData(Encoding.UTF8.GetBytes("push:" + SystemInfo.deviceUniqueIdentifier));
    token = Convert.ToHexString(resumen).ToLowerInvariant();
  }
}
