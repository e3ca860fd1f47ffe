/*
 * Challenges menu that starts loading the stadium scene additively when created. Each time it is
 * entered, it clears tournament and challenge data and sets the background from the config. It
 * then waits until the player's level is known before showing the tournaments and challenges
 * buttons according to section locks.
 */
using System.Collections;
using UnityEngine;

public class GUIRetos : GUIEstadoBase
{
	public GameObject btnRetos;
	public GameObject btnTorneos;
	
	public override void Awake()
	{
		base.Awake();
		
		Application.LoadLevelAdditiveAsync("Estadio");
	}

	public void GoRetos()
	{
		StateManager.Instance.currentState = "GUISeleccionarRival";
	}
	
	public void GoTorneos()
	{
		StateManager.Instance.currentState = "GUISeleccionarTorneo";
	}
	

	public override void BeginState()
	{
		base.BeginState();

		Torneos.LimpiarDatos();
		Retos.LimpiarDatos();

		if (Config.DiccionarioImagenes != null && Config.DiccionarioImagenes.ContainsKey("fondoretos"))
		{
			// The background is shown only when the config image dictionary has the "fondoretos"
			// key; otherwise it is only logged.
			pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondoretos"]);
		}
		else
		{
			Debug.Log("No hay imagen de fondo en la config");
		}

		StartCoroutine(OcultarBotonesBloqueados());
	}
	
	public override void EndState()
	{
		base.EndState();
	}

	IEnumerator OcultarBotonesBloqueados()
	{
		// Polls once per second while the player's level is 0; the buttons keep their current
		// visibility until then.
		while (DatosJugador.Jugador.recursos.nivel == 0)
		{
			yield return new WaitForSeconds(1.0f);
		}

		// Revisamos los bloqueos de la escena
		NGUITools.SetActive(btnTorneos.gameObject, BloqueoSubsecciones.CheckPermitido("SCENE_Retos_SUB_Torneos"));
		NGUITools.SetActive(btnRetos.gameObject, BloqueoSubsecciones.CheckPermitido("SCENE_Retos_SUB_Retos"));
	}
}
