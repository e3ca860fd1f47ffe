using UnityEngine;
using System.Collections;

/// <summary>
/// Behavior asociado a los componentes de la barra de recursos.
/// </summary>
public class BarraRecursosBehavior : MonoBehaviour {
	/// <summary>
	/// Variable que almacena el ejemplar de barra de recursos actual.
	/// </summary>
	public static BarraRecursosBehavior barraActual = null;
	
	/// <summary>
	/// Label dinero 
	/// </summary>
	public UILabel ValorDinero;
	
	/// <summary>
	/// Label escudos.
	/// </summary>
	public UILabel ValorEscudos;

	/// <summary>
	/// Label energia.
	/// </summary>
	public UILabel ValorEnergia;

	/// <summary>
	/// Label de los tickets.
	/// </summary>
	public UILabel ValorTiquets;
	
	/// <summary>
	/// Label de la fama.
	/// </summary>
	public UILabel ValorFama;
	
	/// <summary>
	/// Objeto de tipo UI, slider que muestra la fama y su relación con la fama del nivel.
	/// </summary>
	public UISlider ObjetoFama;

	/// <summary>
	/// Label del nivel.
	/// </summary>
	public UILabel ValorNivel;
	
	/// <summary>
	/// Tiempo en segundos que transcurre antes de realizar una comprobación de datos en el jugador.
	/// </summary>
	public float IntervaloActualizacion = 5.0f;

	/// <summary>
	/// Requests a resource refresh before registering as the shared bar; display updates come from
	/// the coroutine started in OnEnable.
	/// </summary>
	void Start () 
	{
		DatosJugador.ActualizarRecursos();
		BarraRecursosBehavior.barraActual = this;
	}
	
	/// <summary>
	/// Método para actualizar los datos mostrados por los carteles del HUD.
	/// </summary>
	private IEnumerator ActualizaCarteles()
	{
		// Debido a problemas con tiempos de carga de datos y actualizaciones consecutivas
		// mientras se está trabajando con la interfaz (por ejemplo, el nombre va por detrás de la configuración),
		// en esta función sí se controla que no se trabaje con los datos de jugadro nulos. Si el jugador o los recursos del
		// jugador son nulos, espera hasta el siguiente cuadro para comprobar y actualizar la barra.
		
		while(true)
		{
			// Player and resources can arrive late from the network, so each is awaited separately
			// before any field is read.
			while(DatosJugador.Jugador == null) {
				yield return new WaitForEndOfFrame();
			}
			
			while(DatosJugador.Jugador.recursos == null) {
				yield return new WaitForEndOfFrame();
			}
			
			Jugador_Recursos recursosJugador = DatosJugador.Jugador.recursos;

			if(ValorDinero != null)
			{
				// Format "#,0" gives thousands separators and no decimals, e.g. 1234567 becomes
				// 1,234,567 in an en-US culture.
				ValorDinero.text = string.Format("{0:#,0}", recursosJugador.dinero);
			}
			
			if(ValorEscudos!=null)
			{
				ValorEscudos.text = recursosJugador.escudos.ToString("N0");
			}

			if(ValorEnergia != null) {
				ValorEnergia.text = recursosJugador.energiaactual.ToString("N0") + "/" + recursosJugador.energia.ToString("N0");
			}

			if(ValorTiquets != null) {
				ValorTiquets.text = recursosJugador.ticketsactual.ToString("N0") + "/" + recursosJugador.ticketsmaxima.ToString("N0");
			}
			
			if(ObjetoFama != null)
			{
				// Fame progress within the current level: with famanivel 1000, famasnivel 3000 and
				// fama 1500, the slider shows 500/2000 = 0.25.
				float curr = recursosJugador.fama - recursosJugador.famanivel;
				float next = recursosJugador.famasnivel - recursosJugador.famanivel;
				// If famasnivel equals famanivel (e.g. at the top level) the bar shows full.
				ObjetoFama.sliderValue = next != 0 ? curr / next : 1f;
			}
			
			if(ValorFama != null)
			{
				ValorFama.text = string.Format("{0:#,0} / {1:#,0}", recursosJugador.fama, recursosJugador.famasnivel);
			}

			if(ValorNivel != null) {
				ValorNivel.text = string.Format(I18N.GetStringCap("nivel").ToUpper() + " {0:#,0}", recursosJugador.nivel);
			}
			
			// Refreshes once per second for as long as the object stays enabled.
			yield return new WaitForSeconds(1f);
		}
	}
	
	void OnEnable()
	{
		// Started by name so it can be stopped by name; disabling the object also ends it.
		StartCoroutine("ActualizaCarteles");
	}
}
