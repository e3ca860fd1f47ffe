using FTB;
using UnityEngine;

/// <summary>
/// Controlador para entrar por facebook
/// </summary>
public class GUILoginFacebook : GUIEstadoBase
{
    /// <summary>
    /// Constructor vacio
    /// </summary>
    public GUILoginFacebook() {}

    /// <summary>
    /// Muestra el fondo de la pantalla
    /// </summary>
    public override void BeginState()
    {
        base.BeginState();
        pnFullScreen.MostrarFondo();
    }
}
