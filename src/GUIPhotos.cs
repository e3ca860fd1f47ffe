/*
 * Controls the photo state: entering shows the photo panel with the album hidden and turns on the
 * player camera. The album panel is opened and closed by button handlers.
 */
using UnityEngine;

public class GUIPhotos : GUIEstadoBase 
{
	public UITweener AnimacionVentana;
	public UITweener AnimacionAlbum;
	
	public GameObject pnAlbum;
	public GameObject pnFotos;
	
	
	public Camera CamaraJugador;
	
	public void OnCerrar()
	{
        StateManager.Instance.currentState = "GUIPrincipal";
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver =null;
	}
	
	public void OnCerrarAlbum()
	{
		NGUITools.SetActive(pnAlbum,false);
		
		// Toggle plays the album tween in the other direction; clearing eventReceiver stops it
		// from notifying anything when it ends.
		AnimacionAlbum.Toggle();
		AnimacionAlbum.eventReceiver =null;
	}
	
	
	public void OnAbrirAlbum()
	{
		if(pnAlbum)
		{
			NGUITools.SetActive(pnAlbum,true);
		}
	}
	
	
	public override void BeginState()
	{
		base.BeginState();
		NGUITools.SetActive(pnAlbum,false);
		NGUITools.SetActive(pnFotos,true);
		
		CamaraJugador.enabled = true;
		
		
	}
	
	
	
	public void OnCambioPose()
	{
		Debug.Log("Cuack");
	}
	
	public void OnTomaFoto()
	{
		Debug.Log("Quark");
	}
}
