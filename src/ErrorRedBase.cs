/// <summary>
/// Resultado de una peticion de red (y plantilla de mensaje del servidor en Config.mensajes).
/// codigo 0 es exito; mensaje lleva el texto del servidor tambien en los exitos.
/// </summary>
public class ErrorRedBase
{
  public int codigo;
  public string titulo;
  public string mensaje;
  /// <summary>Imagen opcional para los mensajes de confirmacion (la pone el cliente)</summary>
  public ImagenCacheable imagen;

  /// <summary>
  /// Exito de la peticion: lo mismo que codigo == ErrorJuego.NO_ERROR
  /// </summary>
  public bool isOK
  {
    get { return codigo == ErrorJuego.NO_ERROR; }
  }

  /// <summary>
  /// Copia para rellenar sin tocar la plantilla original
  /// </summary>
  public ErrorRedBase Clonar()
  {
    return (ErrorRedBase)MemberwiseClone();
  }
}

/// <summary>
/// Codigos de error del juego
/// </summary>
public static class ErrorJuego
{
  public const int NO_ERROR = 0;
}
