using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Script que controla la sección de Fans y Premios
/// </summary>
public class PanelPremios : MonoBehaviour
{
	/// <summary>
	/// Panel principal de la sección de fans
	/// </summary>
	public UIPanel pnPanel = null;

	/// <summary>
	/// Etiqueta que contiene el título de sección
	/// </summary>
	public UILabel lbTitulo = null;

	/// <summary>
	/// Prefab para generar un nuevo elemento del listado de premios.
	/// </summary>
	public GameObject PrefabPremios = null;

	/// <summary>
	/// Tabla que contiene los premios.
	/// </summary>
	public UITable ListaElementos;

	/// <summary>
	/// Controlador de la escena.
	/// </summary>
	public GUIFans Controlador;

	/// <summary>
	/// Activa o desactiva el panel.
	/// </summary>
	/// <param name="on">Si se quiere activar el panel.</param>
	public void Activar( bool on )
	{
		// The panel is shown before the data reload, so the rebuilt rows are created under an
		// active hierarchy.
		NGUITools.SetActive( pnPanel.gameObject, on );

		if( on )
		{
			RecargarDatos();
		}
	}

	/// <summary>
	/// Recarga los datos de pantalla, reordenando, recargando, y actualizando todos los elementos referentes a los 
	/// premios.
	/// </summary>
	public void RecargarDatos()
	{
		// Actualizamos el título
		this.lbTitulo.text = I18N.GetString("fans_premios").ToUpper();

		// Eliminamos los elementos antiguos
		List<GameObject> losHijos = new List<GameObject>();
		// Children are collected into a list first and destroyed afterwards, because destroying
		// while enumerating the transform would change the collection being iterated.
		foreach( Transform child in ListaElementos.gameObject.transform )
		{
			losHijos.Add( child.gameObject );
		}
		losHijos.ForEach
		(
			delegate(GameObject child )
			{
				// DestroyImmediate is used so the old rows are gone before the new ones are added
				// and the table repositions in the same frame.
				GameObject.DestroyImmediate( child );
			}
		);
		this.ListaElementos.repositionNow = true;

		// Every prize row is compared against this one fan count, so it is read once before the
		// loop.
		int numFans = DatosJugador.Jugador.fans.fans.Count;

		// Añadimos todos los elementos necesarios
		foreach( Premio premioActual in DatosJugador.Jugador.fans.premios )
		{
			GameObject objPremio = NGUITools.AddChild( this.ListaElementos.gameObject, this.PrefabPremios );
			// The row is named after the required fan count; UITable sorts children by name when
			// sorting is enabled, so this name sets the row order.
			objPremio.name = premioActual.sociosnecesarios.ToString();
			PremioController controladorPremio = objPremio.GetComponent<PremioController>();

			controladorPremio.Controlador = this;
			controladorPremio.Asignar( premioActual, numFans );
		}

		// Repositioning is requested again after adding rows, so the table lays out the new
		// children and not only the emptied state.
		this.ListaElementos.repositionNow = true;
	}	
}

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
