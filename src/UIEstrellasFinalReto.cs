/*
 * Draws a star rating on a row of fillable sprites, all green or all red.
 */
using UnityEngine;

public class UIEstrellasFinalReto : MonoBehaviour {
	public string NombreEstrellaVerde;
	public string NombreEstrellaRoja;
	
	public UIFilledSprite[] Estrellas;
	
	public void Actualizar(float estrellas, bool positivo) {
		
		// Shifting by one lets each index compare directly: 2.5 becomes 1.5, which fills stars 0
		// and 1, half of star 2 and none of star 3.
		estrellas--;
	
		for (int i=0; i<Estrellas.Length; i++) {
			string estrella = positivo ? NombreEstrellaVerde : NombreEstrellaRoja;
			
			Estrellas[i].spriteName = estrella;
			if (i < estrellas) {
				Estrellas[i].fillAmount = 1;
			}
			else {
				float fillAmount = Mathf.Clamp (1 + (estrellas - i), 0, 1);
				Estrellas[i].fillAmount = fillAmount;
			}
		}
	}
}
