/*
 * Card for a currency package in the shield purchase screen. Asignar fills it from a CambioPaquete
 * and keeps that package for OnComprar, which hands it to the controller when one is set. Bloquear
 * enables or disables the buy button.
 */
using UnityEngine;

public class PaqueteEscudos : MonoBehaviour
{   
    public WidgetsPaquete widgets;

    public GUICompraEscudos Controlador;

    private CambioPaquete paqueteActual;

    public void Asignar(CambioPaquete paquete)
    {
        paqueteActual = paquete;
        var strNombre = "PRODUCTO SINNOMBRE";
        if(!string.IsNullOrEmpty(paquete.nombre))
        {
            strNombre = paquete.nombre;
        }

        var cantidad = 0;
        // The headline quantity is the shields when nonzero, otherwise the money.
        if(paquete.escudos != 0)
        {
            cantidad = paquete.escudos;
        }
        else
        {
            cantidad = paquete.dinero;
        }
            
        widgets.lbCantidad.text = cantidad.ToString("N0");
        widgets.lbPrecio.text = paquete.precio;
        // The base amount is shields minus the free part; for example, 120 shields with 20 free
        // shows "100".
        widgets.lbCantidadBase.text = (paquete.escudos - paquete.gratis).ToString();
        widgets.lbGratis.text = paquete.gratis.ToString();
        widgets.lbNombre.text = strNombre;

        if(paquete.icono != null)
        {
            widgets.spTextura.LoadTexture(Config.CDN, paquete.icono);
        }
    }

    public void Bloquear(bool estado)
    {
        widgets.btComprar.isDisabled = estado;

        // On unblocking, the button target sprite's alpha is set back to 1 so it shows at full
        // opacity.
        if(!estado)
        {
            var boton = widgets.btComprar.GetComponentInChildren<UIImageButton>();
            
            var sprite = boton.target;
            var colorChild = sprite.color;
            colorChild.a = 1f;
            sprite.color = colorChild;   
        }
    }

    public void OnComprar()
    {
        if(Controlador != null)
        {
            Controlador.OnComprar(paqueteActual);
        }
    }
}

[System.Serializable]
public class WidgetsPaquete
{
    public UILabel lbCantidad;
    public UIRemoteTexture spTextura;
    public UILabel lbPrecio;
    public UILabel lbCantidadBase;
    public UILabel lbNombre;
    public UILabel lbGratis;
    public UIImageButton btComprar;
}
