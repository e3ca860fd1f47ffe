/*
 * Shop row for a pack. ActualizarComponenteSlot shows name, description, icon and a single price,
 * and OnComprar hands the shown pack to the GUITiendaItems controller.
 */
using UnityEngine;

public class SobreComprableTienda : MonoBehaviour 
{   
    public WidgetsSobreTienda widgets;
    
    public GUITiendaItems Controlador;

    private Sobre sobreMostrado;

    /// <summary>
    /// Stores the pack for later purchase and redraws. The parameterless overload needs
    /// sobreMostrado already set.
    /// </summary>
    public void ActualizarComponenteSlot(Sobre sb)
    {
        sobreMostrado = sb;
        ActualizarComponenteSlot();
    }

    public void ActualizarComponenteSlot()
    {
        widgets.lbNombre.text = sobreMostrado.nombre;
        widgets.lbDescripcion.text = sobreMostrado.descripcion;

        if(sobreMostrado.imagen != null)
        {
            widgets.spIcono.LoadTexture(Config.CDN, sobreMostrado.imagen);
        }

        // A positive money cost wins, with only the money icon shown. Otherwise the shield icon
        // and shield cost are shown, even when that cost is 0.
        if(sobreMostrado.costeDinero > 0)
        {
            NGUITools.SetActive(this.widgets.spIconoEscudos.gameObject, false);
            NGUITools.SetActive(this.widgets.spIconoDinero.gameObject, true);
            widgets.lbCoste.text = sobreMostrado.costeDinero.ToString();

        }
        else
        {
            NGUITools.SetActive(this.widgets.spIconoEscudos.gameObject, true);
            NGUITools.SetActive(this.widgets.spIconoDinero.gameObject, false);
            widgets.spIconoEscudos.LoadTexture(Config.CDN, Config.Imagenes.iconoescudo);
            widgets.lbCoste.text = sobreMostrado.costeEscudos.ToString();   
        }   
    }

    public void OnComprar()
    {
        Controlador.ComprarSobre(sobreMostrado);
    }

}

[System.Serializable]
public class WidgetsSobreTienda
{
    public UILabel lbNombre;
    public UILabel lbDescripcion;
    
    public UISprite spFondo;

    public UIRemoteTexture spIcono;

    public UILabel lbCoste;
    public UIRemoteTexture spIconoEscudos;
    public UISprite spIconoDinero;
}
