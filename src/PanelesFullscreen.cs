using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Routes each message type to its panel and tracks whether a message is currently shown.
/// </summary>
public class PanelesFullscreen : MonoBehaviour
{
    //Widgets que siguen siendo necesarios para cosillas
    public UIPanel pnLoading;
    public UIPanel pnMisiones;
    public List<ParejaPaneleMensaje> lsPanelesFront;
    private Dictionary<TiposPanelesMensajes, GUIPanelesFront> dcPanelesFront;
    public WidgetsMensajes widgetsMensajes;
    public WidgetsMensajeInventario widgetsMensajeInventario;

    public GameObject spDestello;

    public UITexture spFondo;
    public Texture2D pixelNegro;

    private bool _mostrandoMensaje = false;

    private void Awake()
    {
        // Built in Awake so the map is ready before Start and before other objects call
        // MostrarMensaje.
        dcPanelesFront = new Dictionary<TiposPanelesMensajes, GUIPanelesFront>();
        foreach (ParejaPaneleMensaje pareja in lsPanelesFront)
        {
            // Each tipo may appear only once in lsPanelesFront; a duplicate makes Add throw
            // ArgumentException.
            dcPanelesFront.Add(pareja.tipo, pareja.panel);
        }
    }

    // Use this for initialization
    void Start()
    {
        if (pnLoading != null)
        {
            NGUITools.SetActive(pnLoading.gameObject, false);
        }

        //Ocultamos todos los paneles front
        foreach (GUIPanelesFront panel in dcPanelesFront.Values)
        {
            // Passing null hides each panel without using Padre.
            panel.OnActivar(null);
        }


        if (spDestello != null)
        {
            NGUITools.SetActive(spDestello, false);
        }

        if (spFondo != null)
        {
            NGUITools.SetActive(spFondo.gameObject, false);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void MostrarLoading(bool mostrar)
    {
        // Toggles only when the requested state differs from the current one.
        if (pnLoading != null && mostrar != pnLoading.gameObject.active)
        {
            NGUITools.SetActive(pnLoading.gameObject, mostrar);
        }
    }

    public void MostrarMensaje(MensajeGUI mensaje)
    {
        // The indexer throws KeyNotFoundException for an unregistered type. The null check only
        // catches a type registered with a null panel.
        GUIPanelesFront panel = dcPanelesFront[mensaje.tipoPanelNecesario];
        if (panel == null) { PRINOTRADebug.LogError("PanelesFullscreen: No tenemos panel para un mensaje de tipo" + mensaje.tipoPanelNecesario); return; }

        panel.OnActivar(mensaje);
        // A single flag rather than a count; any panel's OnCerrar clears it through ClearMensaje.
        _mostrandoMensaje = true;
    }

    public void ClearMensaje()
    {
        _mostrandoMensaje = false;
    }

    public bool IsMostrandoMensaje()
    {
        return _mostrandoMensaje;
    }

    public void ActivarDestello(bool activa)
    {
        NGUITools.SetActive(spDestello, activa);
    }

    /// <summary>
    /// Muestra el fondo de la textura especificada en el fondo modal
    /// </summary>
    /// <param name="txt"></param>
    public void MostrarFondo(Texture2D txt)
    {
        NGUITools.SetActive(spFondo.gameObject, true);
        spFondo.mainTexture = txt;
        // Resets alpha because MostrarFondoNegroAlpha leaves it at 0.75.
        spFondo.alpha = 1;
    }

    public void MostrarFondo(ImagenCacheable imagen)
    {
        // spFondo must carry a UIRemoteTexture for this overload.
        UIRemoteTexture uiRemote = spFondo.gameObject.GetComponent<UIRemoteTexture>();

        NGUITools.SetActive(spFondo.gameObject, true);
        uiRemote.LoadTexture(Config.CDN, imagen);
        spFondo.alpha = 1;
    }

    /// <summary>
    /// Muestra el fondo actual en el panel FullScreen.
    /// </summary>
    public void MostrarFondo()
    {
        NGUITools.SetActive(spFondo.gameObject, true);
        spFondo.alpha = 1;
    }

    /// <summary>
    /// Método encargado de esconder las imágenes de fondo
    /// </summary>
    public void OcultarFondo()
    {
        NGUITools.SetActive(spFondo.gameObject, false);
    }


    /// <summary>
    /// Muestra un fondo del color del pixel negro, con transparencia
    /// </summary>
    public void MostrarFondoNegroAlpha()
    {
        MostrarFondo(pixelNegro);
        // Set after MostrarFondo, which forces alpha to 1.
        spFondo.alpha = 0.75f;
    }
}

[Serializable]
public class ParejaPaneleMensaje
{
    public TiposPanelesMensajes tipo;
    public GUIPanelesFront panel;
}

/// <summary>
/// Imagen con la ruta y versión que UIRemoteTexture carga desde el CDN.
/// </summary>
public class ImagenCacheable
{
    public string ruta;
    public int version;
}
