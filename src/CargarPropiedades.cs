using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Script que maneja la carga de las propiedades de la escena
/// </summary>
public class CargarPropiedades : MonoBehaviour
{
	/// <summary>
	/// Lista de nombres de niveles del tipo casa
	/// </summary>
	public string[] CasasDisponibles = null;

	/// <summary>
	/// Lista de nombres de niveles del tipo patio
	/// </summary>
	public string[] PatiosDisponibles = null;

	/// <summary>
	/// Lista de nombres de niveles del tipo jardín
	/// </summary>
	public string[] JardinesDisponibles = null;

	/// <summary>
	/// Lista de nombres de niveles del tipo vehículo
	/// </summary>
	public string[] VehiculosDisponibles = null;

	/// <summary>
	/// Comprueba si el elemento ya está cargado o se está resolviendo la petición de carga
	/// </summary>
	public bool CasaCargada = false;

	/// <summary>
	/// Comprueba si el elemento ya está cargado o se está resolviendo la petición de carga
	/// </summary>
	public bool PatioCargado = false;

	/// <summary>
	/// Comprueba si el elemento ya está cargado o se está resolviendo la petición de carga
	/// </summary>
	public bool JardinCargado = false;

	/// <summary>
	/// Comprueba si el elemento ya está cargado o se está resolviendo la petición de carga
	/// </summary>
	public bool VehiculoCargado = false;


	/// <summary>
	/// Objeto de manejo asíncrono de carga del nivel del espacio propiedades casa
	/// </summary>
	private AsyncOperation _loadOpCasa;

	/// <summary>
	/// Objeto de manejo asíncrono de carga del nivel del espacio propiedades patio
	/// </summary>
	private AsyncOperation _loadOpPatio;

	/// <summary>
	/// Objeto de manejo asíncrono de carga del nivel del espacio propiedades jardín
	/// </summary>
	private AsyncOperation _loadOpJardin;

	/// <summary>
	/// Objeto de manejo asíncrono de carga del nivel del espacio propiedades vehículo
	/// </summary>
	private AsyncOperation _loadOpVehiculo;


	/// <summary>
	/// Espera hasta obtener los datos del jugador para cargar las estancias propiedad
	/// </summary>
	private IEnumerator CargarElemento( ETiposPropiedad elemento )
	{
		// Polls once a second until the player data has finished loading and the properties exist;
		// with no player data it never ends.
		while( DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones 
			|| DatosJugador.Jugador.propiedades == null )
		{
			yield return new WaitForSeconds(1f);
		}

		// The current index must be below the array length or nothing loads, and the loaded flag
		// then stays false.
		if( elemento == ETiposPropiedad.casa && CasasDisponibles.Length > DatosJugador.Jugador.propiedades.GetCasaActual() )
		{
			string casa = CasasDisponibles[ DatosJugador.Jugador.propiedades.GetCasaActual() ];
			// An empty name in the array loads nothing, but the element still counts as loaded.
			if( !string.IsNullOrEmpty( casa ) )
			{
				_loadOpCasa = Application.LoadLevelAdditiveAsync( casa );
				yield return _loadOpCasa;
			}	
			// The flag is set only after the additive load has finished.
			CasaCargada = true;
		}

		if( elemento == ETiposPropiedad.patio && PatiosDisponibles.Length > DatosJugador.Jugador.propiedades.GetPatioActual() )
		{
			string patio = PatiosDisponibles[ DatosJugador.Jugador.propiedades.GetPatioActual() ];
			if( !string.IsNullOrEmpty( patio ) )
			{
				_loadOpPatio = Application.LoadLevelAdditiveAsync( patio );
				yield return _loadOpPatio;
			}	
			PatioCargado = true;
		}

		if( elemento == ETiposPropiedad.jardin &&  JardinesDisponibles.Length > DatosJugador.Jugador.propiedades.GetJardinActual() )
		{
			string jardin = JardinesDisponibles[ DatosJugador.Jugador.propiedades.GetJardinActual() ];
			if( !string.IsNullOrEmpty( jardin ) )
			{
				_loadOpJardin = Application.LoadLevelAdditiveAsync( jardin );
				yield return _loadOpJardin;
			}	
			JardinCargado = true;
		}

		if( elemento == ETiposPropiedad.vehiculo && VehiculosDisponibles.Length > DatosJugador.Jugador.propiedades.GetVehiculoActual() )
		{
			string vehiculo = VehiculosDisponibles[ DatosJugador.Jugador.propiedades.GetVehiculoActual() ];
			if( !string.IsNullOrEmpty( vehiculo ) )
			{
				_loadOpVehiculo = Application.LoadLevelAdditiveAsync( vehiculo );
				yield return _loadOpVehiculo;
			}	
			VehiculoCargado = true;
		}

		yield return null;
	}

	/// <summary>
	/// devuelve la información del progreso de la carga de la escena
	/// </summary>
	private float ProgresoCarga
	{
		// Only the house load is reported; the other three operations are not counted in progress.
		get { return _loadOpCasa == null? 0: _loadOpCasa.progress; }
	}

				
	void Start()
	{
		Cargar();
	}

	/// <summary>
	/// Evento para cargar los elementos de la escena
	/// </summary>
	private void Cargar( ETiposPropiedad? tipo = null )
	{
		// With no type, all four elements load in parallel coroutines that share one wait for
		// player data.
		if( tipo != null )
		{
			if( tipo == ETiposPropiedad.casa )
			{
				CasaCargada = false;
				StartCoroutine( CargarElemento( ETiposPropiedad.casa ) );
			}

			if( tipo == ETiposPropiedad.patio )
			{
				PatioCargado = false;
				StartCoroutine( CargarElemento( ETiposPropiedad.patio ) );
			}

			if( tipo == ETiposPropiedad.jardin )
			{
				JardinCargado = false;
				StartCoroutine( CargarElemento( ETiposPropiedad.jardin ) );
			}

			if( tipo == ETiposPropiedad.vehiculo )
			{
				VehiculoCargado = false;
				StartCoroutine( CargarElemento( ETiposPropiedad.vehiculo ) );
			}
		}
		else {
			CasaCargada = false;
			StartCoroutine( CargarElemento( ETiposPropiedad.casa ) );
			PatioCargado = false;
			StartCoroutine( CargarElemento( ETiposPropiedad.patio ) );
			JardinCargado = false;
			StartCoroutine( CargarElemento( ETiposPropiedad.jardin ) );
			VehiculoCargado = false;
			StartCoroutine( CargarElemento( ETiposPropiedad.vehiculo ) );
		}
	}

	/// <summary>
	/// Recarga el elemento con el tipo indicado
	/// </summary>
	public void Recargar( ETiposPropiedad tipo )
	{
		// Borramos la escena actual
		string etiqueta = string.Empty;

		switch( tipo )
		{
			case ETiposPropiedad.casa:
				// These tags must be set on the root objects of each property scene, or the old
				// scene is not removed before the reload.
				etiqueta = "propiedades_casa";
				break;
			case ETiposPropiedad.jardin:
				etiqueta = "propiedades_jardin";
				break;
			case ETiposPropiedad.patio:
				etiqueta = "propiedades_patio";
				break;
			case ETiposPropiedad.vehiculo:
				etiqueta = "propiedades_coche";
				break;
		}

		GameObject[] objetosEscena = GameObject.FindGameObjectsWithTag( etiqueta );
		foreach( GameObject objeto in objetosEscena )
		{
			// The old scene is destroyed at once so that its objects are gone before the new
			// additive load adds a second copy.
			GameObject.DestroyImmediate( objeto );
		}

		Cargar( tipo );
	}

}
