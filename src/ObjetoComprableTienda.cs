/*
 * One row in the clothing shop list. GUITiendaObjetos sets its controller and item, and
 * ActualizarComponenteSlot then fills the name, background, costs, level lock, icons and
 * increments from that item. Clicking the row asks the controller to preview the item; the buy
 * button asks it to start a confirmed purchase.
 */
using UnityEngine;

public class ObjetoComprableTienda : MonoBehaviour 
{  
    public WidgetsObjetoTienda widgets;
    public GUITiendaObjetos Controlador;

    public Item objetoMostrado;
    
    public void ActualizarComponenteSlot(Item objeto)
    {
        objetoMostrado = objeto;
        ActualizarComponenteSlot();     
    }

    /// <summary>
    /// Requires objetoMostrado to be set, either by the overload above or by assigning the field.
    /// </summary>
    public void ActualizarComponenteSlot()
    {
        // Asignar el nombre del objeto
        widgets.lbNombre.text = objetoMostrado.nombre.ToUpper();

        // Asignar la ruta del fondo
        widgets.spFondo.spriteName = (objetoMostrado.costeEscudos != 0) ? "celda-compra-objeto-con-escudos" : "celda-compra-mat";
        // Each cost block is shown only when that cost is nonzero, so a row can show money,
        // shields, both or neither.
        NGUITools.SetActive(widgets.CosteDinero, !(objetoMostrado.costeDinero == 0));
        NGUITools.SetActive(widgets.CosteEscudos, !(objetoMostrado.costeEscudos == 0));
        // "N0" inserts group separators according to the current culture and drops decimals.
        widgets.lbCosteDinero.text = objetoMostrado.costeDinero.ToString("N0");
        widgets.lbCosteEscudos.text = objetoMostrado.costeEscudos.ToString("N0");
        // The lock shows when the item's level is above the player's: an item at level 12 is
        // locked for a level-10 player, but not for a level-12 player.
        NGUITools.SetActive(widgets.BloqueNivel, (objetoMostrado.nivel > DatosJugador.Jugador.recursos.nivel));
        widgets.lbNivelBloqueo.text = I18N.GetString("nivel").ToUpper() + " " + objetoMostrado.nivel.ToString();

        // Texturas y demás cositas
        if(objetoMostrado.imagen != null)
        {
            widgets.spIconoItem.LoadTexture(Config.CDN, objetoMostrado.imagen);
        }
        widgets.spIconoEscudos.LoadTexture(Config.CDN, Config.Imagenes.iconoescudo);

        if(objetoMostrado.incrementos != null)
        {
            // Increments are configured only when present; otherwise the widget keeps its previous
            // state and a warning is logged.
            this.widgets.incrementos.Configurar(objetoMostrado.incrementos);
        }
        else
        {
            Debug.LogWarning("El objeto " + gameObject.name + " no tiene incrementos !");
        }
    }

    public void Resaltar(bool on)
    {
    }

    public void OnComprar()
    {
        // Buying goes through the controller's confirmation message, not straight to the server.
        Controlador.ComprarItem(objetoMostrado);
    }

    public void OnClick()
    {
        Controlador.ProbarItem(this);
    }


}

[System.Serializable]
public class WidgetsObjetoTienda
{
    public UILabel lbNombre;

    public UISprite spFondo;

    public UIRemoteTexture spIconoItem;

    public GameObject BloqueNivel;
    public UILabel lbNivelBloqueo;

    public GameObject btnComprar;

    public GameObject CosteEscudos;
    public UILabel lbCosteEscudos;

    public GameObject CosteDinero;
    public UILabel lbCosteDinero;
    
    public UIRemoteTexture spIconoEscudos;

    public UIIncrementos incrementos;
}
