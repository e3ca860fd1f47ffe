/*
 * Holds the loft scene's anchors, photo objects, TV panel and camera pan limits.
 */
using System.Collections.Generic;

using UnityEngine;


public class LoftControl : MonoBehaviour
{
    public AnclasCasa Anclas;

    public List<GameObject> Fotos;
    public GameObject PanelTele;
    public float limitePanCamaraIzda, limitePanCamaraDrcha;
}
