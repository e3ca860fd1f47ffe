using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Mapa de la carrera: países con sus ciudades y trabajos, en el orden en que se recorren.
/// </summary>
public class Carrera
{
	public List<DatosPaisCarrera> paises;
	/// <summary>
	/// Resultado del último trabajo sin rival; lo pone el cliente.
	/// </summary>
	public ResolucionTrabajo ultimaResolucion;

	/// <summary>
	/// Enlaza cada ciudad con su país, cada trabajo con su ciudad y cada país con el siguiente.
	/// Hay que llamarlo tras cargar o cambiar datos.
	/// </summary>
	public void RevincularPaises()
	{
		if (paises == null)
		{
			return;
		}
		DatosPaisCarrera anterior = null;
		foreach (DatosPaisCarrera pais in paises)
		{
			pais.paisSiguiente = null;
			if (anterior != null)
			{
				anterior.paisSiguiente = pais;
			}
			anterior = pais;

			if (pais.ciudades == null)
			{
				continue;
			}
			foreach (DatosCiudadCarrera ciudad in pais.ciudades)
			{
				ciudad.pais = pais;
				if (ciudad.trabajos == null)
				{
					continue;
				}
				foreach (TrabajoCarrera trabajo in ciudad.trabajos)
				{
					trabajo.ciudad = ciudad;
				}
			}
		}
	}

	/// <summary>
	/// La primera ciudad sin completar; con todo completado, la última.
	/// </summary>
	public DatosCiudadCarrera GetCiudadActual()
	{
		DatosCiudadCarrera ultima = null;
		foreach (DatosCiudadCarrera ciudad in Ciudades())
		{
			if (!ciudad.IsCompletada())
			{
				return ciudad;
			}
			ultima = ciudad;
		}
		return ultima;
	}

	/// <summary>
	/// Pone los trabajos detallados (UtilidadesRedCarrera.GetDetallesTrabajo) en la ciudad del mismo
	/// id, que sigue siendo el mismo objeto para quien la tenga.
	/// </summary>
	public void ActualizarTrabajos(DatosCiudadCarrera detalle)
	{
		if (detalle == null)
		{
			return;
		}
		foreach (DatosCiudadCarrera ciudad in Ciudades())
		{
			if (ciudad.idciudad == detalle.idciudad)
			{
				ciudad.trabajos = detalle.trabajos ?? new List<TrabajoCarrera>();
				foreach (TrabajoCarrera trabajo in ciudad.trabajos)
				{
					trabajo.enDetalle = true;
					trabajo.ciudad = ciudad;
				}
				ciudad.InvalidarCache();
				return;
			}
		}
	}

	/// <summary>
	/// Pone el trabajo en el lugar del que tiene su id y recalcula el progreso de su ciudad.
	/// </summary>
	public void ActualizarTrabajo(TrabajoCarrera trabajo)
	{
		foreach (DatosCiudadCarrera ciudad in Ciudades())
		{
			if (ciudad.trabajos == null)
			{
				continue;
			}
			int indice = ciudad.trabajos.FindIndex(t => t.idtrabajo == trabajo.idtrabajo);
			if (indice >= 0)
			{
				ciudad.trabajos[indice] = trabajo;
				trabajo.ciudad = ciudad;
				ciudad.InvalidarCache();
				return;
			}
		}
	}

	IEnumerable<DatosCiudadCarrera> Ciudades()
	{
		if (paises == null)
		{
			yield break;
		}
		foreach (DatosPaisCarrera pais in paises)
		{
			if (pais.ciudades == null)
			{
				continue;
			}
			foreach (DatosCiudadCarrera ciudad in pais.ciudades)
			{
				yield return ciudad;
			}
		}
	}
}

/// <summary>
/// Un país del mapa. clave es el nombre de su malla en el mapamundi.
/// </summary>
public class DatosPaisCarrera
{
	public int idpais;
	public int indice;
	public string clave;
	public string nombre;
	public Coordenada coordenadas;
	/// <summary>
	/// Puntos de paso hacia el siguiente país y hacia la primera ciudad.
	/// </summary>
	public List<Coordenada> caminopais;
	public List<Coordenada> caminociudad;
	public List<DatosCiudadCarrera> ciudades;

	/// <summary>
	/// Lo enlaza Carrera.RevincularPaises.
	/// </summary>
	internal DatosPaisCarrera paisSiguiente;

	/// <summary>
	/// La ciudad que sigue a la dada: en este país o, tras la última, la primera del siguiente país
	/// con ciudades; null al final de la carrera.
	/// </summary>
	public DatosCiudadCarrera GetSiguienteCiudad(DatosCiudadCarrera ciudad)
	{
		if (ciudades != null)
		{
			int indiceCiudad = ciudades.FindIndex(c => c.idciudad == ciudad.idciudad);
			if (indiceCiudad >= 0 && indiceCiudad + 1 < ciudades.Count)
			{
				return ciudades[indiceCiudad + 1];
			}
		}
		for (DatosPaisCarrera pais = paisSiguiente; pais != null; pais = pais.paisSiguiente)
		{
			if (pais.ciudades != null && pais.ciudades.Count > 0)
			{
				return pais.ciudades[0];
			}
		}
		return null;
	}

	public bool IsCompletada()
	{
		if (ciudades == null || ciudades.Count == 0)
		{
			return false;
		}
		foreach (DatosCiudadCarrera ciudad in ciudades)
		{
			if (!ciudad.IsCompletada())
			{
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// Una ciudad del mapa con sus trabajos, que se hacen en orden.
/// </summary>
public class DatosCiudadCarrera
{
	public int idciudad;
	public int indice;
	public string nombre;
	public Coordenada coordenadas;
	/// <summary>
	/// Puntos de paso hacia la ciudad siguiente.
	/// </summary>
	public List<Coordenada> camino;
	public List<TrabajoCarrera> trabajos;

	/// <summary>
	/// País al que pertenece; lo enlaza Carrera.RevincularPaises.
	/// </summary>
	public DatosPaisCarrera pais { get; internal set; }

	private float? porcentajeCache;

	/// <summary>
	/// Progreso de 0 a 100: intentos hechos sobre los necesarios de todos sus trabajos. Se guarda
	/// hasta InvalidarCache.
	/// </summary>
	public float GetPorcentaje()
	{
		if (!porcentajeCache.HasValue)
		{
			int necesarios = 0;
			int realizados = 0;
			if (trabajos != null)
			{
				foreach (TrabajoCarrera trabajo in trabajos)
				{
					necesarios += Mathf.Max(0, trabajo.intentosnecesarios);
					realizados += Mathf.Clamp(trabajo.intentosrealizados, 0, Mathf.Max(0, trabajo.intentosnecesarios));
				}
			}
			porcentajeCache = necesarios > 0 ? 100f * realizados / necesarios : 0f;
		}
		return porcentajeCache.Value;
	}

	public void InvalidarCache()
	{
		porcentajeCache = null;
	}

	/// <summary>
	/// Todos sus trabajos acabados; una ciudad sin trabajos no está completada.
	/// </summary>
	public bool IsCompletada()
	{
		if (trabajos == null || trabajos.Count == 0)
		{
			return false;
		}
		foreach (TrabajoCarrera trabajo in trabajos)
		{
			if (!trabajo.Acabado())
			{
				return false;
			}
		}
		return true;
	}
}

/// <summary>
/// Un trabajo de una ciudad; con rival es el jefe que se juega como un reto.
/// </summary>
public class TrabajoCarrera
{
	public int idtrabajo;
	public string titulo;
	public ImagenCacheable imagen;
	public int creditos;
	public int energia;
	public int experiencia;
	public int intentosnecesarios;
	public int intentosrealizados;
	/// <summary>
	/// Lo que puede dar: materiales y objetos.
	/// </summary>
	public List<MaterialInventario> items;
	public List<Item> objetos;
	public Retos.Rival rival;

	/// <summary>
	/// Ya tiene los detalles de GetDetallesTrabajo; a false se vuelven a pedir.
	/// </summary>
	public bool enDetalle;

	/// <summary>
	/// Ciudad a la que pertenece; lo enlaza Carrera.RevincularPaises.
	/// </summary>
	public DatosCiudadCarrera ciudad { get; internal set; }

	public bool Acabado()
	{
		return intentosrealizados >= intentosnecesarios;
	}

	/// <summary>
	/// Es el último trabajo de su ciudad y no tiene rival, así que acabarlo completa la ciudad (con
	/// jefe, la completa ganarle).
	/// </summary>
	public bool UltimoTrabajoCiudadNoBoss()
	{
		if (rival != null || ciudad == null || ciudad.trabajos == null || ciudad.trabajos.Count == 0)
		{
			return false;
		}
		return ciudad.trabajos[ciudad.trabajos.Count - 1].idtrabajo == idtrabajo;
	}
}

/// <summary>
/// Punto del mapa; x e y se llevan al plano XZ con CoordenadasToPosition.
/// </summary>
public class Coordenada
{
	public float x;
	public float y;

	public Coordenada()
	{
	}

	public Coordenada(float x, float y)
	{
		this.x = x;
		this.y = y;
	}

	public static Coordenada operator -(Coordenada a, Coordenada b)
	{
		return new Coordenada(a.x - b.x, a.y - b.y);
	}

	public override string ToString()
	{
		return "(" + x + ", " + y + ")";
	}
}
