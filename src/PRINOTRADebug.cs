using UnityEngine;

/// <summary>
/// Registro de errores de los paneles y datos compartidos; va al log del motor.
/// </summary>
public static class PRINOTRADebug
{
    public static void LogError(string mensaje)
    {
        Debug.LogError(mensaje);
    }
}
