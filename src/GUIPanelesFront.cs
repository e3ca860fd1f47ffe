using UnityEngine;

/// <summary>
/// Base for full-screen panels. OnActivar with a message opens and configures the panel; with null
/// it only hides it.
/// </summary>
public abstract class GUIPanelesFront : MonoBehaviour
{
    protected PanelesFullscreen Padre;
    public UIPanel pMain;

    protected MensajeGUI mensajeActual;

    public void OnActivar(MensajeGUI mensaje)
    {
        //Si el mensaje es null es que estamos cerrando el panel
        mensajeActual = mensaje;
        bool abrir = (mensaje != null);
        // The panel is activated before ConfigurarWidgets so widgets are set on an active
        // hierarchy.
        NGUITools.SetActive(pMain.gameObject, abrir);
        if (abrir)
        {
            // Padre is looked up lazily by the "Root FullScreen" tag. OnCerrar uses it, so a panel
            // must be opened once with that root present before it is closed.
            if (Padre == null)
            {
                GameObject raiz = GameObject.FindGameObjectWithTag("Root FullScreen");
                if (raiz != null)
                {
                    Padre = raiz.GetComponent<PanelesFullscreen>();
                }
            }

            ConfigurarWidgets(mensaje);
        }
    }

    /// <summary>
    /// Oculta el panel y limpia el mensaje mostrado
    /// </summary>
    public virtual void OnCerrar()
    {
        Padre.ClearMensaje();
        NGUITools.SetActive(pMain.gameObject, false);
    }


    protected virtual void ConfigurarWidgets(MensajeGUI mensaje)
    { }
}
