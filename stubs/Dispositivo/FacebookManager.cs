// Sustituye al plugin de Facebook (FacebookManager): el juego solo cierra la sesion, y aqui queda anotado.
public static class FacebookManager
{
  /// <summary>
  /// Si se ha cerrado la sesion de Facebook con Logout. El host (una prueba) puede volver a ponerlo a false.
  /// </summary>
  public static bool SesionCerrada { get; set; }

  public static void Logout()
  {
    SesionCerrada = true;
  }
}
