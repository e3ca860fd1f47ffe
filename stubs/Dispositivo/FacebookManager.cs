// Sustituye al plugin de Facebook (FacebookManager): el juego solo cierra la sesion, y aqui no hace nada.
public static class FacebookManager
{
  public static void Logout() { }
}
