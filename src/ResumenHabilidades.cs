/*
 * Shows five skills (ataque, defensa, moral, tecnica, velocidad) with equipment bonuses applied,
 * either for the player or for skills and equipment passed in. Both Actualizar overloads compare
 * the new totals with the last values shown, kept in actuales, and float the difference over each
 * changed label before writing the totals. Because actuales is shared, switching from one source
 * to the other also animates the gap between them.
 */
using UnityEngine;

public class ResumenHabilidades : MonoBehaviour {
	
    public WidgetsResumenHabilidades widgets;

	// Habilidades actuales
	private Jugador_Habilidades actuales;
	

	/// <summary>
	/// Uses DatosJugador's skills and equipment; without equipment, it logs an error and shows the
	/// raw skills.
	/// </summary>
	public void Actualizar() {
		Debug.Log("Calculando habilidades incrementadas ...");
		
		// Actualizamos valores
		Jugador_Habilidades habilidadesIncrementadas = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
		if (DatosJugador.Jugador.equipo != null)
		{
        	DatosJugador.Jugador.equipo.AplicarIncrementos(ref habilidadesIncrementadas);
		}
		else
		{
			PRINOTRADebug.LogError("PanelEquiparRepararController: Equipo es null !");
		}
		
		// Calculamos diferencias e incrementos efecto
		if (actuales != null)
		{
			// Skipped on the first call, when nothing was shown before. Example: ataque shown as
			// 12 and now 15 floats "+3" upward; now 10 floats "-2" downward; equal values show
			// nothing.
			int diferencia = habilidadesIncrementadas.ataque - actuales.ataque;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbAtaque, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbAtaque, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.defensa - actuales.defensa;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbDefensa, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbDefensa, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.moral - actuales.moral;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbMoral, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbMoral, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.tecnica - actuales.tecnica;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbTecnica, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbTecnica, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.velocidad - actuales.velocidad;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbVelocidad, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbVelocidad, diferencia);
			}
		}
		
		widgets.lbAtaque.text = habilidadesIncrementadas.ataque.ToString();
		widgets.lbDefensa.text = habilidadesIncrementadas.defensa.ToString();
		widgets.lbMoral.text = habilidadesIncrementadas.moral.ToString();
		widgets.lbTecnica.text = habilidadesIncrementadas.tecnica.ToString();
		widgets.lbVelocidad.text = habilidadesIncrementadas.velocidad.ToString();
		
		// Kept as the reference for the differences on the next call.
		actuales = habilidadesIncrementadas;
	}
	
	/// <summary>
	/// Applies bonuses on a copy, so the caller's skills object is not changed.
	/// </summary>
	public void Actualizar(Jugador_Habilidades habilidadesIncrementadas, Equipo equipacion)
	{
		Debug.Log("Calculando habilidades incrementadas ...");
		habilidadesIncrementadas = new Jugador_Habilidades(habilidadesIncrementadas);
		// With null equipment, the skills are shown without bonuses.
		if (equipacion != null)
		{
			equipacion.AplicarIncrementos(ref habilidadesIncrementadas);
		}
		
		// Calculamos diferencias e incrementos efecto
		if (actuales != null)
		{
			int diferencia = habilidadesIncrementadas.ataque - actuales.ataque;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbAtaque, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbAtaque, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.defensa - actuales.defensa;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbDefensa, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbDefensa, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.moral - actuales.moral;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbMoral, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbMoral, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.tecnica - actuales.tecnica;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbTecnica, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbTecnica, diferencia);
			}
			
			diferencia = habilidadesIncrementadas.velocidad - actuales.velocidad;
			if (diferencia > 0)
			{
				CrearEfectoAumento(widgets.lbVelocidad, diferencia);
			}
			else if (diferencia < 0)
			{
				CrearEfectoDisminucion(widgets.lbVelocidad, diferencia);
			}
		}
		
		widgets.lbAtaque.text = habilidadesIncrementadas.ataque.ToString();
		widgets.lbDefensa.text = habilidadesIncrementadas.defensa.ToString();
		widgets.lbMoral.text = habilidadesIncrementadas.moral.ToString();
		widgets.lbTecnica.text = habilidadesIncrementadas.tecnica.ToString();
		widgets.lbVelocidad.text = habilidadesIncrementadas.velocidad.ToString();
		
		// Kept as the reference for the next call of either overload.
		actuales = habilidadesIncrementadas;
		
	}
	
	private void CrearEfectoAumento(UILabel clon, int valor) {
        UIEffect.PresetAnimacionSubiendo(clon, "+"+valor.ToString(),30f);
	}
	
	private void CrearEfectoDisminucion(UILabel clon, int valor) {
        // The value is already negative, so ToString supplies the minus sign.
        UIEffect.PresetAnimacionBajando(clon, valor.ToString(), 30f);
	}
}
