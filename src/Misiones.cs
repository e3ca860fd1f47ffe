using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Misiones del jugador (misionesgame/getMisionesActuales y getEstadoMision).
/// </summary>
public class Misiones
{
	public List<Mision> listado = new List<Mision>();

	/// <summary>
	/// Misiones que el jugador aún no ha visto.
	/// </summary>
	public int GetNuevasCount()
	{
		int nuevas = 0;
		if (listado != null)
		{
			foreach (Mision mision in listado)
			{
				if (mision.nueva)
				{
					nuevas++;
				}
			}
		}
		return nuevas;
	}

	/// <summary>
	/// Saca la primera misión nueva y la da por vista; null si no queda ninguna.
	/// </summary>
	public Mision PopMisionNueva()
	{
		if (listado != null)
		{
			foreach (Mision mision in listado)
			{
				if (mision.nueva)
				{
					mision.nueva = false;
					return mision;
				}
			}
		}
		return null;
	}
}

/// <summary>
/// Una misión; seccion y subseccion llevan a la parte del juego donde se cumple.
/// </summary>
public class Mision
{
	public int id;
	public string titulo;
	public string texto;
	public Recompensa recompensa;
	/// <summary>
	/// El servidor la marca nueva mientras el jugador no la ha visto.
	/// </summary>
	public bool nueva;
	public string seccion;
	public string subseccion;

	/// <summary>
	/// La misión acabada deja de estar entre las actuales del jugador.
	/// </summary>
	public void MarcarAcabada()
	{
		nueva = false;
		Misiones actuales = DatosJugador.Jugador.misiones;
		if (actuales != null && actuales.listado != null)
		{
			actuales.listado.RemoveAll(m => m.id == id);
		}
	}

	/// <summary>
	/// Como en los mensajes de correo: si se acepta, lleva a la sección y subsección de la misión.
	/// </summary>
	public void OnCambiarSeccion(bool aceptado)
	{
		if (!aceptado || string.IsNullOrEmpty(seccion))
		{
			return;
		}

		if (Application.loadedLevelName == seccion)
		{
			if (!string.IsNullOrEmpty(subseccion))
			{
				StateManager.Instance.currentState = subseccion;
			}
		}
		else
		{
			// La escena nueva empieza en la subsección guardada antes de cargarla.
			if (!string.IsNullOrEmpty(subseccion))
			{
				PlayerPrefs.SetString("StateManager_InitialState", subseccion);
			}
			StateManager.Instance.LoadLevel(seccion);
		}
	}
}

/// <summary>
/// Recompensa de una misión o de un torneo, en el orden de UIBloqueRecompensas.Configurar.
/// </summary>
public class Recompensa
{
	public int escudos;
	public int creditos;
	public int fama;
	public List<Item> objetos;
	public List<MaterialInventario> materiales;
}
