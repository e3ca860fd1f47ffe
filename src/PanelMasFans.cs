/*
 * Panel for getting more fans. Activating it shows the translated title and the player's fan code.
 * OnAgregar submits a typed code and sets GUIFans waiting for refreshed data, and OnEnviar hands
 * the mail body to the Android activity.
 */
using UnityEngine;

public class PanelMasFans : MonoBehaviour {

	public UIPanel pnPanel;

	public UILabel lbTitulo;
	public UILabel lbTuCodigo;
	public UIInput tbAgregable;

	public GUIFans Controlador;

	public void Activar (bool on)
	{
		NGUITools.SetActive (pnPanel.gameObject, on);

		if (on)
			RecargarDatos ();
	}

	public void RecargarDatos ()
	{
		lbTitulo.text = I18N.GetString ("conseguir mas fans").ToUpper ();
		lbTuCodigo.text = DatosJugador.Jugador.fans.codigofan;
	}

	public void OnEnviar ()
	{
		string cuerpo = DatosJugador.Jugador.fans.cuerpomail;
		string asunto = DatosJugador.Jugador.fans.asuntomail;

		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// Calls AbrirComposer on the current Android activity through the Unity player class; both
		// Java handles are disposed after the call.
		currentActivity.Call("AbrirComposer", cuerpo);
		currentActivity.Dispose();
		unityPlayer.Dispose();
	}

	public void OnAgregar ()
	{
		if (!string.IsNullOrEmpty (tbAgregable.text))
		{
			DatosJugador.AgregarFan (tbAgregable.text);
			// Sets GUIFans waiting, so its Update reloads the tabs once the player data has no
			// pending requests.
			Controlador.OnActualizandoDatos ();
		}
	}
}
