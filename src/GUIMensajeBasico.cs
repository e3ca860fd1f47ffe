/*
 * Shows a simple titled message with an optional icon, offering cancel only for confirmations, and
 * reports accept or cancel to the message callback.
 */
using System;
using UnityEngine;

public class GUIMensajeBasico : GUIPanelesFront
{
    public WidgetsMensajes widgetsMensajes;
    public Texture2D IconoPorDefecto;

    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);

        NGUITools.SetActive(widgetsMensajes.btnCancelar.gameObject, mensaje.EsMensajeConfirmacion());
        widgetsMensajes.lbTitulo.text = mensaje.titulo.ToUpper();
        widgetsMensajes.lbMensaje.text = mensaje.mensaje;

        if (widgetsMensajes.TexturaIcono != null)
        {
            // The default icon is set first. A direct icon overrides it; otherwise a dictionary
            // remote icon is loaded, or failing that a remote image.
            widgetsMensajes.TexturaIcono.mainTexture = IconoPorDefecto;

            if (mensaje.IconoDirecto != null)
            {
                widgetsMensajes.TexturaIcono.mainTexture = mensaje.IconoDirecto;
            }
            else if (!string.IsNullOrEmpty(mensaje.DictIconoRemoto) && widgetsMensajes.TexturaRemotaIcono != null)
            {
                widgetsMensajes.TexturaRemotaIcono.LoadFromDictionary(mensaje.DictIconoRemoto);
            }
            else if (mensaje.IconoRemoto != null && widgetsMensajes.TexturaRemotaIcono != null)
            {
                widgetsMensajes.TexturaRemotaIcono.LoadTexture(Config.CDN, mensaje.IconoRemoto);
            }
        }
    }

    public void OnAceptar()
    {
        // Closing before the callback means anything the callback opens is not undone by this
        // close.
        OnCerrar();

        if (this.mensajeActual.callback != null)
        {
            this.mensajeActual.callback(true);
        }
    }

    public void OnCancelar()
    {
        OnCerrar();

        if (this.mensajeActual.callback != null)
        {
            this.mensajeActual.callback(false);
        }
    }
}

[Serializable]
public class WidgetsMensajes
{
    public UILabel lbMensaje;
    public UILabel lbTitulo;
    public UIImageButton btnCancelar;
    public UIImageButton btnAceptar;
    public UITexture TexturaIcono;
    public UIRemoteTexture TexturaRemotaIcono;
}
