/*
 * Holds text as fragments tagged h1, h2, h3 or p, and CargarTabla renders them into an NGUI
 * UITable. It destroys the table's children, adds one child per fragment from the prefab mapped to
 * its format, writes the fragment text into that child's label, and flags the table to reposition.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class TextoFormateado {

    [Serializable]
    public enum EFormatosTexto {
        h1,
        h2,
        h3,
        p
    }

    [Serializable]
    public class FragmentoTextoFormateado {
        public EFormatosTexto formato;
        public string texto;
    }

    public List<FragmentoTextoFormateado> fragmentos;
    public string url;

    public void CargarTabla(UITable tTabla, List<ReferenciasFormato> refFormatos) {
        /*
         * Se eliminan todos los componentes existentes
         */
        List<GameObject> childs = new List<GameObject>();
        // Children are collected first and destroyed afterwards, so the transform is not modified
        // while it is being enumerated.
        foreach (Transform child in tTabla.gameObject.transform) {
            childs.Add(child.gameObject);
        }

        childs.ForEach(child => GameObject.DestroyImmediate(child));
        /*
         * Se genera el nuevo.
         */
        var offset = 0;
        Dictionary<TextoFormateado.EFormatosTexto, GameObject> referencias = new Dictionary<EFormatosTexto, GameObject>();
        foreach (ReferenciasFormato rf in refFormatos) {
            referencias.Add(rf.formato, rf.Prefab);
        }

        foreach (TextoFormateado.FragmentoTextoFormateado ftf in fragmentos) {
            // Each fragment's format needs a prefab in refFormatos, or the lookup throws; a
            // duplicated format throws earlier, when the map is built.
            GameObject nuevoitem = NGUITools.AddChild(tTabla.gameObject, referencias[ftf.formato]);
            nuevoitem.name = (offset++).ToString() +" - "+ftf.formato.ToString();
            nuevoitem.GetComponentInChildren<UILabel>().text = ftf.texto;
        }
        tTabla.repositionNow = true;
    }
}

[Serializable]
public class ReferenciasFormato {
    public TextoFormateado.EFormatosTexto formato;
    public GameObject Prefab;
}
