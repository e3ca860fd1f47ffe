using UnityEngine;

/// <summary>
/// Base de los estados de pantalla que maneja StateManager. El estado se muestra mostrando su
/// PanelGUI; su propio GameObject sigue activo aunque no sea el estado actual.
/// </summary>
public class GUIEstadoBase : MonoBehaviour
{
    /// <summary>
    /// Raíz de la interfaz del estado: BeginState la activa y EndState la oculta. Puede ser null.
    /// </summary>
    public GameObject PanelGUI;

    /// <summary>
    /// Paneles a pantalla completa (fondo, carga, destello, mensajes) del objeto con la etiqueta
    /// "Root FullScreen".
    /// </summary>
    public PanelesFullscreen pnFullScreen;

    public virtual void Awake()
    {
        BuscarPanelesFullscreen();
        if (PanelGUI != null)
        {
            NGUITools.SetActive(PanelGUI, false);
        }
    }

    public virtual void Start()
    {
        BuscarPanelesFullscreen();
    }

    /// <summary>
    /// Solo el estado actual lo recibe (StateManager deshabilita los demás).
    /// </summary>
    public virtual void Update()
    {
    }

    public virtual void BeginState()
    {
        BuscarPanelesFullscreen();
        if (PanelGUI != null)
        {
            NGUITools.SetActive(PanelGUI, true);
        }
    }

    public virtual void EndState()
    {
        if (PanelGUI != null)
        {
            NGUITools.SetActive(PanelGUI, false);
        }
    }

    /// <summary>
    /// Se busca en Awake y, si el objeto "Root FullScreen" aún no existía, otra vez en Start y en
    /// BeginState, que ya lo usan.
    /// </summary>
    void BuscarPanelesFullscreen()
    {
        if (pnFullScreen == null)
        {
            GameObject raiz = GameObject.FindGameObjectWithTag("Root FullScreen");
            if (raiz != null)
            {
                pnFullScreen = raiz.GetComponent<PanelesFullscreen>();
            }
        }
    }
}
