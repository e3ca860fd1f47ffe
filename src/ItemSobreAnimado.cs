/*
 * One animated entry in a pack-opening result. Asignar fills icon, quantity and name from a
 * material, Animar plays the intro tween forward, and OnNextAnimado only forwards the call to the
 * GUIResultadosSobre controller.
 */
using UnityEngine;

public class ItemSobreAnimado : MonoBehaviour 
{
    public GUIResultadosSobre Controlador;

    public WidgetsItemSobre widgets;

    public void Asignar(MaterialInventario material)
    {
        widgets.spItem.LoadTexture(Config.CDN, material.imagen);
        // The quantity is shown as a gain; for example, 3 becomes "+3".
        widgets.lbItem.text = "+" + material.cantidad.ToString();
        widgets.lbNombre.text = material.nombre;               
    }

    public void Animar()
    {
        widgets.twInicioAnimacion.PlayForward();
    }

    public void OnNextAnimado()
    {
        Controlador.OnNextAnimado();
    }
}

[System.Serializable]
public class WidgetsItemSobre
{
    public UITweener twInicioAnimacion;
    
    public UIRemoteTexture spItem;
    public UILabel lbItem;
    public UILabel lbNombre;

    public GameObject goItem;
}
