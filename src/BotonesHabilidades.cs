/*
 * Holds the serializable up and down buttons for six skills; the skills panel enables or disables
 * each one from the remaining points and the baseline values.
 */
using UnityEngine;

[System.Serializable]
public class BotonesHabilidades {
    // Botones habilidades
	public UIImageButton btnAtaqueUp;
	public UIImageButton btnDefensaUp;
	public UIImageButton btnMoralUp;
	public UIImageButton btnTecnicaUp;
	public UIImageButton btnVelocidadUp;
    public UIImageButton btnEnergiaUp;
	
	// Botones habilidades
	public UIImageButton btnAtaqueDown;
	public UIImageButton btnDefensaDown;
	public UIImageButton btnMoralDown;
	public UIImageButton btnTecnicaDown;
	public UIImageButton btnVelocidadDown;
    public UIImageButton btnEnergiaDown;
}
