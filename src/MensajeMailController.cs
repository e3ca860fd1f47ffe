/*
 * Drives one row of the mail list. Asignar(mail) stores the message and fills the row. A click
 * hands the row to GUIMail.OnAbrirMail, which calls the card overload of Asignar to fill the popup
 * from the same stored message.
 */
using UnityEngine;

public class MensajeMailController : MonoBehaviour
{
    #region Widgets del formulario
    public UILabel lbTitulo;
    public UILabel lbCuerpoResumido;
    public UILabel lbFecha;
    public UISprite spFondo;
    public UISprite spIconoCategoria;
    #endregion

    #region Manejadores
    public GUIMail Controlador;
    #endregion

    #region Miembros Datos
	public MensajeMail msg;
    #endregion

    #region Miembros Funcionales
    public void Asignar(MensajeMail mail)
    {               
		this.msg = mail;

        lbTitulo.text = mail.titulo;        
        lbCuerpoResumido.text = mail.resumen;
        lbFecha.text = mail.Fecha;
        // Row background reflects the read state at the time the row was filled; GUIMail rebuilds
        // rows to refresh it.
        spFondo.spriteName = mail.leido ? "bg-celda-leido" : "bg-celda-sin-leer";
        // Any category other than Notificacion gets the challenge icon.
        spIconoCategoria.spriteName = mail.categoria == (int)CategoriasMensajesMail.Notificacion ? "icon-peq-msgs-manager" : "icon-peq-msgs-reto";
    }

    #endregion

    #region Manejadores de Eventos
    public void OnClick()
    {
        this.Controlador.OnAbrirMail(this);        
    }

    #region Cortinilla
    public void Asignar(WidgetsCartaMail cartaEmergente)
    {
        cartaEmergente.lbTitulo.text = this.msg.titulo;
        cartaEmergente.lbCuerpo.text = this.msg.cuerpo;
        cartaEmergente.lbFecha.text = this.msg.Fecha;
        cartaEmergente.spIconoCategoria.spriteName = (this.msg.categoria == (int)CategoriasMensajesMail.Notificacion ? "icon-peq-msgs-manager" : "icon-peq-msgs-reto");
        // Messages without an image use the configured default mail image.
        cartaEmergente.spImagenMail.LoadTexture(Config.CDN, this.msg.imagen == null ? Config.Imagenes.defaultmail : this.msg.imagen);
        
        // The go-to button appears only when the message names a section to open.
        bool hayAccion = !string.IsNullOrEmpty(this.msg.seccion);
        NGUITools.SetActive(cartaEmergente.btnIrA, hayAccion);
    }
    #endregion
    #endregion
}
