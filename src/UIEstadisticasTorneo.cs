/*
 * Fills the four tournament result pages. The outcome page gets the sprite and text for a win,
 * draw or loss; the description and bonus labels of every page are written through
 * ActualizarPagina.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIEstadisticasTorneo : MonoBehaviour {
	public string SpriteVictoria;
	public string SpriteEmpate;
	public string SpriteDerrota;
	
	public GameObject PaginaVictoria;
	public GameObject PaginaGoles;
	public GameObject PaginaVictoriasSeguidas;
	public GameObject PaginaVictoriasTotales;
		
	private static Dictionary<string, int> ew;

	void Start () {
	
	}
	
	/// <summary>
	/// Writes only child labels named LabelDesc and LabelPuntos. The description formats total into
	/// formato, and the points label shows the bonus with a plus sign, so 10 becomes +10.
	/// </summary>
	private void ActualizarPagina(GameObject pagina, int total, int bonus, string formato) 
	{
		var labels = pagina.GetComponentsInChildren<UILabel>();
		foreach (var label in labels)
		{
			switch(label.name)
			{
				case "LabelDesc":
					label.text = string.Format(formato, total).ToUpper();
					break;
				case "LabelPuntos":
					label.text = string.Format("+{0}", bonus).ToUpper();
					break;
			}
		}
	}
	
	public enum Resultado {VICTORIA, EMPATE, DERROTA};
	
	public void Actualizar(Resultado resultado, int bonus_victoria, int goles, int bonus_goles, 
		int victorias_seguidas, int bonus_victorias_seguidas,
		int victorias_totales, int bonus_victorias_totales) {
		
		var sprite = PaginaVictoria.GetComponentInChildren<UISprite>();
		
		string dVictoria = string.Empty;
		
		// When the outcome page has no UISprite, its description stays empty.
		if (sprite != null) {
			switch (resultado)
			{
			case Resultado.DERROTA:
				{
					sprite.spriteName = SpriteDerrota;
					dVictoria = I18N.GetString("finalreto_torneos_resultado_derrota");
					break;
				}
				
			case Resultado.VICTORIA:
				{
					dVictoria = I18N.GetString("finalreto_torneos_resultado_victoria");
					sprite.spriteName = SpriteVictoria;
					break;
				}
					
			case Resultado.EMPATE:
				{
					dVictoria = I18N.GetString("finalreto_torneos_resultado_empate");
					sprite.spriteName = SpriteEmpate;
					break;
				}
			}
		}
		
		string dGoles = I18N.GetString("finalreto_torneos_goles");
		string dVictoriasSeguidas = I18N.GetString("finalreto_torneos_racha");
		string dVictoriasTotales = I18N.GetString("finalreto_torneos_totales");
		
		// The outcome page passes 0 as total. The streak and total-wins pages append their count
		// in brackets, so a streak of 3 gives a description ending in (3).
		ActualizarPagina(PaginaVictoria, 0, bonus_victoria, dVictoria);
		ActualizarPagina(PaginaGoles, goles, bonus_goles, dGoles);
		ActualizarPagina(PaginaVictoriasSeguidas, victorias_seguidas, bonus_victorias_seguidas, dVictoriasSeguidas+" ({0})");
		ActualizarPagina(PaginaVictoriasTotales, victorias_totales, bonus_victorias_totales, dVictoriasTotales+" ({0})");
	}
}
