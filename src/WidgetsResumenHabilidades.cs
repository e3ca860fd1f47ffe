/*
 * Holds the five skill labels the summary fills, plus its panel object.
 */
using UnityEngine;

[System.Serializable]
public class WidgetsResumenHabilidades {
	public UILabel lbAtaque;
	
	public UILabel lbDefensa;
	
	public UILabel lbMoral;
	
	public UILabel lbTecnica;
	
	public UILabel lbVelocidad;
	
	public GameObject PanelResumenHabilidades;
}
