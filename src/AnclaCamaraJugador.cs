/*
 * Pairs a camera position with the Transform the camera moves to.
 */
using UnityEngine;

[System.Serializable]
public class AnclaCamaraJugador {
	public EPosicionesCamaraJugador ParteAnclada;
	public Transform Ancla;
}
