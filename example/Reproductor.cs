// Parte del reproductor de Unity y nada mas: construye las escenas Preloader y Login, hace correr los
// fotogramas y cuenta lo que ve el jugador.
using System;
using UnityEngine;

/// <summary>
/// El reproductor: registra las escenas que sabe construir, carga Preloader y corre fotogramas
/// imprimiendo cada texto de estado, cada estado en el que se entra y cada nivel cargado, hasta el
/// primer nivel que no sabe construir.
/// </summary>
public static class Reproductor
{
  /// <summary>
  /// Orden de las escenas en la compilacion del juego
  /// </summary>
  public static readonly string[] Niveles = { "Preloader", "Login", "CreadorPersonaje", "Home", "Retos",
    "JugarReto", "FinalReto", "Carrera", "Propiedades", "Crafting", "Tienda", "Opciones", "Estadio" };

  private static string _textoEstado;
  private static string _estado;

  /// <summary>
  /// Prepara el motor para el servidor dado, con las escenas que sabe construir
  /// </summary>
  public static void Preparar(string servidor, Func<string, bool> otrasEscenas = null)
  {
    Motor.Reiniciar();
    ComunRed.UrlServidor = servidor;
    Motor.NivelesEnOrden = new System.Collections.Generic.List<string>(Niveles);
    Motor.ConstruirEscena = nombre => ConstruirEscena(nombre) || (otrasEscenas != null && otrasEscenas(nombre));
  }

  /// <summary>
  /// Construye los objetos de las escenas de entrada al juego
  /// </summary>
  public static bool ConstruirEscena(string nombre)
  {
    switch (nombre)
    {
      case "Preloader":
        GUIPreload preload = Escenas.Crear<GUIPreload>("GUIPreload");
        preload.Levels = new[] { "Login", "Home" };
        return true;
      case "Login":
        Escenas.RaizFullScreen();
        Escenas.Estados(("GUILogin", typeof(GUILogin)), ("GUILoginSelect", typeof(GUILoginSelect)),
          ("GUILoginFTB", typeof(GUILoginFTB)), ("GUILoginFacebook", typeof(GUILoginFacebook)));
        return true;
    }
    return false;
  }

  /// <summary>
  /// Lo que cambio en pantalla desde la ultima llamada: el texto de estado de la precarga y el estado
  /// actual de la escena
  /// </summary>
  public static void Observar(Action<string> escribir)
  {
    GUIPreload preload = UnityEngine.Object.FindObjectOfType<GUIPreload>();
    if (preload != null && preload._statusLabel.text != _textoEstado)
    {
      _textoEstado = preload._statusLabel.text;
      if (_textoEstado != "")
      {
        escribir("Estado de la precarga: " + _textoEstado);
      }
    }
    // El gestor de estados deja activo solo el componente del estado actual
    string estado = null;
    int activos = 0;
    foreach (GUIEstadoBase e in UnityEngine.Object.FindObjectsOfType<GUIEstadoBase>())
    {
      if (e.enabled)
      {
        estado = e.name;
        activos++;
      }
    }
    estado = activos == 1 ? estado : null;
    if (estado != null && estado != _estado)
    {
      escribir("Estado: " + estado);
    }
    _estado = estado;
  }

  public static int Main(string[] args)
  {
    if (args.Length < 1)
    {
      Console.WriteLine("Uso: Ejemplo <direccion del servidor, p. ej. http://127.0.0.1:5000/>");
      return 2;
    }
    Preparar(args[0]);
    Motor.NivelCargado += nivel => Console.WriteLine("Nivel cargado: " + nivel);
    Application.LoadLevel("Preloader");
    // Hasta la primera escena sin construir, o hasta que el juego espere al jugador (un minuto de
    // juego sin nada nuevo en pantalla)
    float ultimoCambio = 0;
    bool parado = Motor.EjecutarHasta(() =>
    {
      Observar(linea =>
      {
        Console.WriteLine(linea);
        ultimoCambio = Time.time;
      });
      return Motor.EscenaNoConstruida != null || Time.time - ultimoCambio > 60f;
    }, 600f);
    if (!parado)
    {
      Console.WriteLine("El juego no llego a una escena sin construir en 600 s de juego");
      return 1;
    }
    if (Motor.EscenaNoConstruida == null)
    {
      Console.WriteLine("Esperando al jugador en el estado " + _estado);
      return 0;
    }
    Console.WriteLine("Escena no construida: " + Motor.EscenaNoConstruida);
    return 0;
  }
}
