/*
 * Draws one inventory cell. CargarDatos shows a material with its quantity,
 * CargarDatosDePendientes shows the quantity that didn't fit, and SetVacio marks an empty slot.
 * Delete and incorporate are passed to Controlador only when a material is loaded. OnComprar opens
 * the shop scene when a controller is set and the materials shop is allowed.
 */
using UnityEngine;

public class ItemInventarioController : MonoBehaviour
{
    public UILabel lbCantidad;
    public UILabel lbNombre;
    public UIRemoteTexture spImagen;

    public GUIInventarioInterface Controlador;

    public GameObject btnBorrar;

    MaterialInventario materialActual;

    public void CargarDatos(MaterialInventario item)
    {
        materialActual = item;

        // The quantity is prefixed with "x", so 12 shows as "x12".
        lbCantidad.text = "x" + materialActual.cantidad;
        lbNombre.text = materialActual.nombre;
        if (materialActual.imagen != null)
        {
            spImagen.LoadTexture(Config.CDN, materialActual.imagen);
        }

        if (btnBorrar != null)
        {
            NGUITools.SetActive(btnBorrar, true);
        }        
    }

    public void CargarDatosDePendientes(MaterialInventario item)
    {
        materialActual = item;

        // Shows nocaben, the amount left over, not the stored quantity.
        lbCantidad.text = "x" + materialActual.nocaben;
        lbNombre.text = materialActual.nombre;
        if (materialActual.imagen != null)
        {
            spImagen.LoadTexture(Config.CDN, materialActual.imagen);
        }
        
    }

    public void SetVacio()
    {
        // Clearing the material makes OnBorrar and OnIncorporar do nothing on an empty slot.
        materialActual = null;
    }

    public void OnBorrar()
    {
        if (materialActual != null)
        {
            Controlador.OnBorrar(materialActual);
        }
    }
    public void OnComprar()
    {
        if(Controlador != null && BloqueoSubsecciones.CheckPermitido("SCENE_Tienda_SUB_Materiales"))
        {
            // The initial state key is written before the scene load starts.
            PlayerPrefs.SetString("StateManager_InitialState", "GUITiendaItems");
            StateManager.Instance.LoadLevel("Tienda");
        }
    }

    public void OnIncorporar()
    {
        if (materialActual != null)
        {
            Controlador.OnIncorporar(materialActual);
        }

    }
}
