using UnityEngine;

/// <summary>
/// Registro de errores del juego; va al log del motor.
/// </summary>
public static class FTBDebug
{
    public static void LogError(string mensaje)
    {
        Debug.LogError(mensaje);
    }
}
