/*
 * Fans screen with three tabs: own fans, getting more, and rewards. BeginState asks for a fans
 * refresh and hides all three panels. Update then waits until the player data has no pending
 * requests, picks a tab from the fan count, and calls ActualizarComponentes, which slides the tab
 * marker and activates only the chosen panel. Panels call OnActualizandoDatos after changing fans,
 * so the same wait-and-refresh path runs again.
 */
using FTB;
using UnityEngine;

public class GUIFans : GUIEstadoBase 
{
	public UITweener AnimacionVentana;

	public TweenPosition twMarcador;

	public GameObject headMisFans;
	public PanelMisFans MisFans;

	public GameObject headConsigueMas;
	public PanelMasFans MasFans;

	public GameObject headPremios;
	public PanelPremios Premios;

	public UILabel lbTotalFans;

	/// <summary>
	/// Nombre del estado que debe mostrarse al cerrar los fans
	/// </summary>
	public string EstadoRetorno = "GUIOpciones";

	private bool esperaPeticion;
	private TabsFans SeccionActual;
	private int fansPrev;

	public override void BeginState ()
	{
		base.BeginState ();

		DatosJugador.ActualizarFans ();
		esperaPeticion = true;

		MisFans.Activar (false);
		MasFans.Activar (false);
		Premios.Activar (false);

		pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondocrearavatar"]);
	}

	public void OnCerrar ()
	{
		StateManager.Instance.currentState = EstadoRetorno;

		AnimacionVentana.Toggle ();
		AnimacionVentana.eventReceiver = null;
	}

	public override void Update ()
	{
		base.Update ();

		if (esperaPeticion && !DatosJugador.ObtenerDatosJugador ().ResolviendoPeticiones) 
		{
			esperaPeticion = false;

			int count = DatosJugador.Jugador.fans.fans.Count;

			if (count > 0) {
				// fansPrev starts at 0, so the first load that finds fans opens the own-fans tab.
				// Later, a changed count (say 3 to 4 after adding one) switches back to that tab,
				// while an unchanged count keeps the current tab and only refreshes it.
				if (fansPrev != count) {
					OnCambiarTusFans ();
				} else {
					ActualizarComponentes ();
				}
			} else {
				// With no fans, the screen falls back to the tab for getting more.
				OnCambiarMasFans ();
			}

			fansPrev = count;

			// The own-fans tab header stays hidden while the list is empty.
			NGUITools.SetActive (headMisFans.gameObject, count > 0);
		}
	}

	public void ActualizarComponentes ()
	{
		// The marker tweens from where it is now to the header of the selected tab; Reset before
		// PlayForward restarts the tween from the new from value.
		twMarcador.from = twMarcador.transform.localPosition;
		twMarcador.to = (SeccionActual == TabsFans.MisFans) ? 
			headMisFans.transform.localPosition: 
			(SeccionActual == TabsFans.ConseguirMas? headConsigueMas.transform.localPosition:headPremios.transform.localPosition);

		twMarcador.Reset ();
		twMarcador.PlayForward ();

		MisFans.Activar (SeccionActual == TabsFans.MisFans);
		MasFans.Activar (SeccionActual == TabsFans.ConseguirMas);
		Premios.Activar (SeccionActual == TabsFans.Premios);

		lbTotalFans.text = DatosJugador.Jugador.fans.fans.Count.ToString ();
	}

	public void OnCambiarTusFans ()
	{
		SeccionActual = TabsFans.MisFans;
		ActualizarComponentes ();
	}

	public void OnCambiarMasFans ()
	{
		SeccionActual = TabsFans.ConseguirMas;
		ActualizarComponentes ();
	}

	public void OnCambiarPremios ()
	{
		SeccionActual = TabsFans.Premios;
		ActualizarComponentes ();
	}

	public void OnActualizandoDatos ()
	{
		esperaPeticion = true;
	}
}
