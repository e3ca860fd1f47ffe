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
