using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Cifrado simetrico compartido con el servidor (ruta del CDN de la configuracion y resultado de los partidos).
/// AES-256 en modo CBC: la clave es el SHA-256 de la clave dada, el vector de inicio va delante del
/// texto cifrado y el conjunto viaja en Base64.
/// </summary>
public static class CryptoManager
{
  /// <summary>
  /// Clave comun del juego, tambien mezclada en las firmas de los partidos
  /// </summary>
  public static string GlobalKey = "clave-comun-del-juego";

  public static string Encrypt(string texto, string clave)
  {
    using (Aes aes = CrearAes(clave))
    {
      aes.GenerateIV();
      byte[] datos = Encoding.UTF8.GetBytes(texto ?? "");
      byte[] cifrado = aes.CreateEncryptor().TransformFinalBlock(datos, 0, datos.Length);
      byte[] salida = new byte[aes.IV.Length + cifrado.Length];
      Buffer.BlockCopy(aes.IV, 0, salida, 0, aes.IV.Length);
      Buffer.BlockCopy(cifrado, 0, salida, aes.IV.Length, cifrado.Length);
      return Convert.ToBase64String(salida);
    }
  }

  public static string Decrypt(string textoCifrado, string clave)
  {
    byte[] entrada = Convert.FromBase64String(textoCifrado);
    using (Aes aes = CrearAes(clave))
    {
      byte[] iv = new byte[16];
      Buffer.BlockCopy(entrada, 0, iv, 0, iv.Length);
      aes.IV = iv;
      byte[] datos = aes.CreateDecryptor().TransformFinalBlock(entrada, iv.Length, entrada.Length - iv.Length);
      return Encoding.UTF8.GetString(datos);
    }
  }

  private static Aes CrearAes(string clave)
  {
    Aes aes = Aes.Create();
    aes.Mode = CipherMode.CBC;
    aes.Padding = PaddingMode.PKCS7;
    aes.Key = SHA256.HashData(Encoding.UTF8.GetBytes(clave));
    return aes;
  }
}
