using System;
using UnityEngine;

/// <summary>
/// Clase que controla un elemento del listado de premios.
/// </summary>
public class PremioController : MonoBehaviour
{

	/// <summary>
	/// Widgets que contiene la carta del premio
	/// </summary>
	public WidgetsPremios widgets = null;

	/// <summary>
	/// Controlador principal de la escena
	/// </summary>
	public PanelPremios Controlador;

	/// <summary>
	/// Asigna a los datos(widgets) de la UI un elemento premio.
	/// </summary>
	/// <param name="premio">Premio que se quiere asignar a los widgets.</param>
	public void Asignar( Premio premio, int numFans )
	{
		widgets.descripcion.text	= premio.descripcion;
		widgets.cantidad.text	= premio.sociosnecesarios.ToString();
		// A reached prize (fan count at or above the requirement) gets "bg-celda-sin-leer"; an
		// unreached one gets "bg-celda-ya-leido".
		widgets.fondo.spriteName = 	numFans >= premio.sociosnecesarios ? "bg-celda-sin-leer" : "bg-celda-ya-leido";
		widgets.icono.LoadTexture( Config.CDN, premio.imagen );

		// Se pone la barra de progreso...
		if( numFans >= premio.sociosnecesarios )
		{
			NGUITools.SetActive( widgets.pbProgreso.gameObject, false );
		}
		else
		{
			NGUITools.SetActive( widgets.pbProgreso.gameObject, true );
			// Only reached while numFans is below sociosnecesarios, so the ratio stays under 1;
			// for example 30 fans of 120 needed gives 0.25 and the label shows "25%".
			float progreso = ((float)numFans / (float)premio.sociosnecesarios); 
			widgets.pbProgreso.sliderValue = progreso;
			// Capped at 99, so a prize not yet reached never shows "100%": 199 of 200 gives 0.995,
			// which shows "99%".
			widgets.lbProgreso.text = Mathf.Min(Mathf.RoundToInt(progreso * 100f), 99) + "%";

		}
	}

	
}


/// <summary>
/// Clase que contiene los widgets que forman parte del premio a mostrar en lista.
/// </summary>
[Serializable]
public class WidgetsPremios
{

	/// <summary>
	/// Etiqueta que contiene la cantidad de socios de la que se compone el premio.
	/// </summary>
	public UILabel cantidad = null;

	/// <summary>
	/// Etiqueta que contiene la descripción del premio.
	/// </summary>
	public UILabel descripcion = null;

	/// <summary>
	/// Icono con la imagen correspondiente con el premio
	/// </summary>
	public UIRemoteTexture icono = null;

	/// <summary>
	/// Sprite de fondo para representar visualmente el premio del que se ha alcanzado el número de socios necesario
	/// </summary>
	public UISprite fondo;

	/// <summary>
	/// Barra de progreso de premios
	/// </summary>
	public UISlider pbProgreso;

	/// <summary>
	/// Etiqueta que indica el porcentaje exacto de progreso del premio.
	/// </summary>
	public UILabel lbProgreso;
}
