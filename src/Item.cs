using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Un objeto de equipación: de la tienda, del jugador o puesto.
/// </summary>
public class Item
{
	/// <summary>
	/// id es el objeto del jugador; idobjeto, el modelo que vende la tienda.
	/// </summary>
	public int id;
	public int idobjeto;
	public int idcategoria;
	public string nombre;
	public int nivel;
	public ImagenCacheable imagen;
	public ImagenCacheable textura;
	public int costeDinero;
	public int costeEscudos;
	public int duracionactual;
	public int duracionmaxima;
	public Incremento incrementos;

	/// <summary>
	/// Como en RecetaObjeto, idcategoria lleva los números de EInventarioSlot.
	/// </summary>
	public EInventarioSlot GetCategoria()
	{
		return (EInventarioSlot)idcategoria;
	}

	/// <summary>
	/// Sin duración máxima el objeto no se desgasta y cuenta como perfecto.
	/// </summary>
	public EEstadoDuracion GetEstadoDuracion()
	{
		if (duracionmaxima <= 0 || duracionactual >= duracionmaxima)
		{
			return EEstadoDuracion.Perfecto;
		}
		return duracionactual <= 0 ? EEstadoDuracion.Roto : EEstadoDuracion.Deteriorado;
	}

	/// <summary>
	/// Escudos de la reparación: uno por punto de duración perdido.
	/// </summary>
	public int ObtenerPuntosReparacion()
	{
		return Mathf.Max(0, duracionmaxima - duracionactual);
	}

	/// <summary>
	/// Incremento tal como viene, sin contar el desgaste.
	/// </summary>
	public DatoIncremento GetIncrementoBase(int index)
	{
		if (incrementos == null)
			return null;

		return incrementos.GetIncremento(index);
	}

	/// <summary>
	/// Incremento que aplica ahora: el de base, o una mejora de 0 si el objeto está roto.
	/// </summary>
	public DatoIncremento GetIncremento(int index)
	{
		DatoIncremento dato = GetIncrementoBase(index);
		if (dato != null && GetEstadoDuracion() == EEstadoDuracion.Roto)
		{
			return new DatoIncremento() { Atributo = dato.Atributo, Mejora = 0 };
		}
		return dato;
	}

	/// <summary>
	/// Respuesta al aviso de objeto comprado o fabricado: si se acepta, abre el equipo del jugador
	/// en la categoría del objeto y con él a la vista.
	/// </summary>
	public void CompradoCallback(bool aceptado)
	{
		if (!aceptado)
		{
			return;
		}

		// PanelEquiparRepararController y GUIJugador leen y borran estas claves.
		PlayerPrefs.SetInt("ultimo_item_categoria", idcategoria);
		PlayerPrefs.SetInt("ultimo_item_manipulado", id);

		if (Application.loadedLevelName == "Home")
		{
			StateManager.Instance.currentState = "GUIJugador";
		}
		else
		{
			PlayerPrefs.SetString("StateManager_InitialState", "GUIJugador");
			StateManager.Instance.LoadLevel("Home");
		}
	}
}

/// <summary>
/// Mejora fija de un atributo.
/// </summary>
public class DatoIncremento
{
	public string Atributo;
	public int Mejora;
}

/// <summary>
/// Incrementos de un objeto; gemelo de IncrementosVariables con valores fijos.
/// </summary>
public class Incremento
{
	public int ataque;
	public int defensa;
	public int tecnica;
	public int velocidad;
	public int moral;
	public int energia;

	/// <summary>
	/// Solo cuentan los atributos distintos de 0, en el orden ataque, defensa, moral, tecnica,
	/// velocidad, energia; pasado el último devuelve null.
	/// </summary>
	public DatoIncremento GetIncremento(int index)
	{
		List<DatoIncremento> incrementos = new List<DatoIncremento>();
		if (ataque != 0)
			incrementos.Add(new DatoIncremento() { Atributo = "ataque", Mejora = ataque });
		if (defensa != 0)
			incrementos.Add(new DatoIncremento() { Atributo = "defensa", Mejora = defensa });
		if (moral != 0)
			incrementos.Add(new DatoIncremento() { Atributo = "moral", Mejora = moral });
		if (tecnica != 0)
			incrementos.Add(new DatoIncremento() { Atributo = "tecnica", Mejora = tecnica });
		if (velocidad != 0)
			incrementos.Add(new DatoIncremento() { Atributo = "velocidad", Mejora = velocidad });
		if (energia != 0)
			incrementos.Add(new DatoIncremento() { Atributo = "energia", Mejora = energia });

		if (index >= 0 && index < incrementos.Count)
			return incrementos[index];

		return null;
	}
}
