/*
 * Shows an inventory message with its shield cost, closes on accept or cancel and reports true or
 * false to the message callback.
 */
using UnityEngine;
using System;


public class GUIMensajeInventario : GUIPanelesFront
{
    public WidgetsMensajeInventario widgets;


    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);               
        // The cost appears as the plain number from ToString.
        widgets.lbCosteEscudos.text = mensaje.CosteEscudos.ToString();
    }



    public void OnAceptar()
    {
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
public class WidgetsMensajeInventario
{
    public UILabel lbMensaje;
    public UILabel lbTitulo;
    public UILabel lbCosteEscudos;
}
