/*
 * Loads the scene of the player's current house additively once player data is ready, and sets
 * CasaCargada when the load finishes.
 */
using UnityEngine;
using System.Collections;

public class CargaCasaJugador : MonoBehaviour {
	
	public int casaACargar = 1;
	public	string[] CasasDisponibles;
	
	private AsyncOperation _loadOp = null;
	public bool CasaCargada = false;

	void	Start () {
		if(DatosJugador.Jugador.propiedades == null)
		{
			DatosJugador.ActualizarPropiedades ();
		}
		Recargar();
	}
	IEnumerator CargaCasa() {
		// Polls once a second until DatosJugador has no pending requests and the properties exist.
		while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones || DatosJugador.Jugador.propiedades == null)
		{
			yield return new WaitForSeconds(1);
		}
		
		CasaCargada = false;
		
		// With no scenes configured, nothing loads and CasaCargada stays false.
		if (CasasDisponibles.Length > 0)
		{
			// GetCasaActual counts from 1, so house 1 uses index 0; a value of 0 or below also
			// falls back to index 0.
			int casaActual = DatosJugador.Jugador.propiedades.GetCasaActual()-1;
			casaActual = (casaActual < 0) ? 0 : casaActual;
			string escenaCasa = CasasDisponibles[casaActual];
			
			_loadOp = Application.LoadLevelAdditiveAsync(escenaCasa);
			
			yield return _loadOp;
			CasaCargada = true;
		}
		
		yield return null;
	}
	
	private float ProgresoCarga
	{
		get
		{
			// Reads 0 until the load has started.
			if(_loadOp == null)
			{
				return 0;
			}
			return _loadOp.progress;
		}
	}
	void Recargar()
	{
		StartCoroutine(CargaCasa());
	}
}
