/*
 * Holds the labels and icons of one goal row, which GUIFinalReto fills.
 */
using UnityEngine;

public class UILineaGolFinReto : MonoBehaviour {
	public UILabel LabelJugadorFavor;
	public UILabel LabelJugadorContra;
	public UILabel LabelMinuto;
	public UISprite IconoFavor;
	public UISprite IconoContra;
	
	
}
