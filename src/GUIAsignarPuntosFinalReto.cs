/// <summary>
/// Empty game state class that inherits all of its behaviour from GUIEstadoBase unchanged.
/// </summary>
public class GUIAsignarPuntosFinalReto : GUIEstadoBase
{
}
