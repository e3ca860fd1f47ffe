/*
 * Properties screen that refreshes the player's properties on entry. When a refresh changes the
 * owned set, it reloads the changed category in the loading module. Its category buttons set the
 * purchase window's category and then switch to that window, which reads the category in its own
 * BeginState.
 */
using UnityEngine;

public class GUIPropiedades : GUIEstadoBase 
{
	public CargarPropiedades ModuloCarga;
	
	GUICompraPropiedades ventanaCompra=null;
	
	bool enCarga = false;
	
	PropiedadesPoseidas poseidasPrevias = null;
	
	public override void BeginState()
	{
		base.BeginState();
		
		// Keeps the purchase window's state object so the category buttons can set it before
		// switching.
		ventanaCompra = (GUICompraPropiedades)StateManager.Instance.GetStateObject("GUICompraPropiedades");
		
		DatosJugador.ActualizarPropiedades();
		enCarga = true;
	}
	
	public override void Update() 
	{
		base.Update();

		// Nos fijamos en si se han actualizado las propiedades
		if (enCarga && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			enCarga = false;
			// No comparison happens before the first snapshot, so the first load never triggers a
			// reload.
			if (poseidasPrevias != null)
			{
				ETiposPropiedad? cambios = DatosJugador.Jugador.propiedades.actuales.GetDiferente(poseidasPrevias);
				if (cambios != null)
				{
					ModuloCarga.Recargar((ETiposPropiedad)cambios);
				}
			}
			// Refreshes the snapshot after every completed load so the next change is measured
			// against it.
			poseidasPrevias = new PropiedadesPoseidas(DatosJugador.Jugador.propiedades.actuales);
		}
	}
	
	public void OnPista()
	{
		ventanaCompra.elementoActual = ETiposPropiedad.patio;
		StateManager.Instance.currentState = "GUICompraPropiedades";
	}
	
	public void OnJardin()
	{
		ventanaCompra.elementoActual = ETiposPropiedad.jardin;
		StateManager.Instance.currentState = "GUICompraPropiedades";
	}
	
	public void OnCoche()
	{
		ventanaCompra.elementoActual = ETiposPropiedad.vehiculo;
		StateManager.Instance.currentState = "GUICompraPropiedades";
	}
	
	public void OnCasa()
	{
		ventanaCompra.elementoActual = ETiposPropiedad.casa;
		StateManager.Instance.currentState = "GUICompraPropiedades";
	}
}
