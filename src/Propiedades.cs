using System.Collections.Generic;

/// <summary>
/// Propiedades a la venta y las que tiene el jugador (propiedadesgame/getListado). Las de cada tipo
/// se compran en el orden de la lista, una tras otra.
/// </summary>
public class PropiedadesJugador
{
	public List<Propiedad> propiedades = new List<Propiedad>();
	public PropiedadesPoseidas actuales = new PropiedadesPoseidas();

	/// <summary>
	/// Número de orden (desde 1) de la propiedad actual de cada tipo; 0 si no tiene ninguna.
	/// </summary>
	public int GetCasaActual()
	{
		return Orden(ETiposPropiedad.casa, actuales.casa);
	}

	public int GetJardinActual()
	{
		return Orden(ETiposPropiedad.jardin, actuales.jardin);
	}

	public int GetPatioActual()
	{
		return Orden(ETiposPropiedad.patio, actuales.patio);
	}

	public int GetVehiculoActual()
	{
		return Orden(ETiposPropiedad.vehiculo, actuales.vehiculo);
	}

	public bool IsActual(Propiedad propiedad)
	{
		return propiedad.idpropiedad == actuales.GetId(propiedad.tipo);
	}

	/// <summary>
	/// Es la siguiente de su tipo que se puede comprar.
	/// </summary>
	public bool IsNext(Propiedad propiedad)
	{
		return Orden(propiedad.tipo, propiedad.idpropiedad) == Orden(propiedad.tipo, actuales.GetId(propiedad.tipo)) + 1;
	}

	/// <summary>
	/// Es anterior a la actual de su tipo.
	/// </summary>
	public bool IsPasada(Propiedad propiedad)
	{
		return Orden(propiedad.tipo, propiedad.idpropiedad) < Orden(propiedad.tipo, actuales.GetId(propiedad.tipo));
	}

	/// <summary>
	/// Tras comprarla, la propiedad pasa a ser la actual de su tipo.
	/// </summary>
	public void ActualizarPostCompra(int idpropiedad)
	{
		foreach (Propiedad propiedad in propiedades)
		{
			if (propiedad.idpropiedad == idpropiedad)
			{
				actuales.SetId(propiedad.tipo, idpropiedad);
				return;
			}
		}
	}

	int Orden(ETiposPropiedad tipo, int idpropiedad)
	{
		int orden = 0;
		foreach (Propiedad propiedad in propiedades)
		{
			if (propiedad.tipo != tipo)
			{
				continue;
			}
			orden++;
			if (propiedad.idpropiedad == idpropiedad)
			{
				return orden;
			}
		}
		return 0;
	}
}

/// <summary>
/// Id de la propiedad que tiene el jugador de cada tipo; 0 si ninguna.
/// </summary>
public class PropiedadesPoseidas
{
	public int casa;
	public int jardin;
	public int patio;
	public int vehiculo;

	public PropiedadesPoseidas()
	{
	}

	/// <summary>
	/// Copia, para comparar después con GetDiferente; con null, ninguna.
	/// </summary>
	public PropiedadesPoseidas(PropiedadesPoseidas origen)
	{
		if (origen == null)
		{
			return;
		}
		casa = origen.casa;
		jardin = origen.jardin;
		patio = origen.patio;
		vehiculo = origen.vehiculo;
	}

	/// <summary>
	/// Primer tipo (casa, jardin, patio, vehiculo) cuya propiedad no es la misma en las dos; null si
	/// no cambia ninguno.
	/// </summary>
	public ETiposPropiedad? GetDiferente(PropiedadesPoseidas otras)
	{
		otras = otras ?? new PropiedadesPoseidas();
		foreach (ETiposPropiedad tipo in new ETiposPropiedad[] { ETiposPropiedad.casa, ETiposPropiedad.jardin, ETiposPropiedad.patio, ETiposPropiedad.vehiculo })
		{
			if (GetId(tipo) != otras.GetId(tipo))
			{
				return tipo;
			}
		}
		return null;
	}

	internal int GetId(ETiposPropiedad tipo)
	{
		switch (tipo)
		{
			case ETiposPropiedad.casa: return casa;
			case ETiposPropiedad.jardin: return jardin;
			case ETiposPropiedad.patio: return patio;
			case ETiposPropiedad.vehiculo: return vehiculo;
		}
		return 0;
	}

	internal void SetId(ETiposPropiedad tipo, int idpropiedad)
	{
		switch (tipo)
		{
			case ETiposPropiedad.casa: casa = idpropiedad; break;
			case ETiposPropiedad.jardin: jardin = idpropiedad; break;
			case ETiposPropiedad.patio: patio = idpropiedad; break;
			case ETiposPropiedad.vehiculo: vehiculo = idpropiedad; break;
		}
	}
}

/// <summary>
/// Casa, jardín, patio o vehículo a la venta; se paga en escudos o, si no tiene, en créditos.
/// </summary>
public class Propiedad
{
	public int idpropiedad;
	public ETiposPropiedad tipo;
	public string nombre;
	public string descripcion;
	public ImagenCacheable imagen;
	public int escudos;
	public int creditos;
	/// <summary>
	/// Lo que suma al jugador.
	/// </summary>
	public int moral;
	public int tickets;
}
