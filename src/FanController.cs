/*
 * Fills one fan row: Asignar copies the Fan's name into a label, writes an uppercased level
 * caption, and starts loading the fan's shield texture from its CDN path.
 */
using UnityEngine;

public class FanController : MonoBehaviour {

	public WidgetsFans widgets;
	public PanelMisFans Controlador;

	public void Asignar (Fan fan)
	{
		widgets.nombre.text = fan.nombre;
		widgets.nivel.text = (I18N.GetStringCap ("nivel") + fan.nivel.ToString()).ToUpper();

		widgets.escudo.LoadTexture (fan.cdn, fan.escudo);
	}
}

[System.Serializable]
public class WidgetsFans{
	public UILabel nombre;
	public UILabel nivel;
	public UIRemoteTexture escudo;
}
