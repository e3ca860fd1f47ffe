/*
 * Lists the options of a MensajeGUISelector, one prefab row each, with the default highlighted. It
 * hands the clicked option to cbSelector, then closes.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIMensajeSelector : GUIPanelesFront
{
    public UITable tbOpciones;
    public GameObject PrefabOpcion;
    public Color colorActivo;

    private MensajeGUISelector mensajeReal;
    private Dictionary<GameObject, object> opciones;

	protected override void ConfigurarWidgets(MensajeGUI mensaje)
	{
		base.ConfigurarWidgets(mensaje);
        // Kept so OnSeleccionar can reach cbSelector; any other message type makes the cast throw.
        mensajeReal = (MensajeGUISelector)mensaje;
        GenerarListado(mensajeReal);
	}

    private void GenerarListado(MensajeGUISelector config)
    {
        //Primero limpiamos
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in tbOpciones.gameObject.transform) children.Add(child.gameObject);
        children.ForEach(child => DestroyImmediate(child));
        
        //Ahora generamos a saco
        opciones = new Dictionary<GameObject, object>();
        config.opciones.ForEach(opcion => 
            {
                GameObject goOpcion = NGUITools.AddChild(tbOpciones.gameObject, PrefabOpcion);
                goOpcion.name = opcion.ToString();
                UILabel texto = goOpcion.GetComponentInChildren<UILabel>();
                texto.text = opcion.ToString();

                // Equals picks the default, so an equal value is highlighted, not only the same
                // instance.
                if (config.defecto!=null && opcion.Equals(config.defecto))
                {
                    texto.color = colorActivo;
                }

                UIButtonMessage message = goOpcion.GetComponent<UIButtonMessage>();
                // Row clicks are sent to this panel and reach OnSeleccionar.
                message.target = base.gameObject;


                opciones.Add(goOpcion, opcion);
            });

        tbOpciones.Reposition();
    }


    void OnSeleccionar(GameObject go)
    {
        object seleccionado = opciones[go];
        if (seleccionado != null && mensajeReal.cbSelector!=null)
        {
            mensajeReal.cbSelector(seleccionado);            
        }
        // The panel closes even when the option is null or there is no callback.
        OnCerrar();
    }

   
}
