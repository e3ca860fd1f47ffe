using System.Collections.Generic;

/// <summary>
/// Torneo elegido (compartido como en Retos) y los datos de torneos/getListado.
/// </summary>
public class Torneos
{
	/// <summary>
	/// null fuera de un torneo.
	/// </summary>
	public static Torneos.Torneo TorneoSeleccionado;

	/// <summary>
	/// Id del torneo elegido para las peticiones de retos, con el sufijo "t" de torneo (por ejemplo
	/// "12t"); null si no hay torneo.
	/// </summary>
	public static string GetId()
	{
		if (TorneoSeleccionado == null)
		{
			return null;
		}
		return TorneoSeleccionado.idtorneo + "t";
	}

	public static void LimpiarDatos()
	{
		TorneoSeleccionado = null;
	}

	public class Torneo
	{
		public int idtorneo;
		public string nombre;
		public ImagenCacheable imagen;
		public bool finalizado;
		public int costetickets;
		/// <summary>
		/// Tiempo que le queda al torneo.
		/// </summary>
		public int dias;
		public int horas;
		public int minutos;
		/// <summary>
		/// Puesto y puntos del jugador; 0 si aún no ha jugado.
		/// </summary>
		public int posicion;
		public int puntos;
		public List<Torneos.PremioTorneo> premios;
		public List<Torneos.RequisitoTorneo> requisitos;

		/// <summary>
		/// Se cumplen todos los requisitos (o no hay).
		/// </summary>
		public bool GetCumplido()
		{
			if (requisitos != null)
			{
				foreach (Torneos.RequisitoTorneo requisito in requisitos)
				{
					if (!requisito.cumplido)
					{
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Premio que corresponde al puesto del jugador; null sin puesto o fuera de todo rango.
		/// </summary>
		public Torneos.PremioTorneo GetPremio()
		{
			if (premios == null || posicion <= 0)
			{
				return null;
			}
			foreach (Torneos.PremioTorneo premio in premios)
			{
				if (posicion >= premio.posmin && (premio.posmax == 0 || posicion <= premio.posmax))
				{
					return premio;
				}
			}
			return null;
		}

		/// <summary>
		/// Puesto que hay que alcanzar desde posicion para el siguiente premio mejor: el peor puesto
		/// (posmax) de los rangos que quedan por delante. Por ejemplo, con rangos 1, 2-5 y 6-20,
		/// desde el 30 es 20 y desde el 4 es 1; desde el 1, null. Sin puesto (0) vale el rango más
		/// bajo. Los rangos abiertos (posmax 0) no son meta.
		/// </summary>
		public int? GetNextRango(int posicion)
		{
			int? rango = null;
			if (premios != null)
			{
				foreach (Torneos.PremioTorneo premio in premios)
				{
					if (premio.posmax <= 0)
					{
						continue;
					}
					bool porDelante = posicion <= 0 || premio.posmax < posicion;
					if (porDelante && (!rango.HasValue || premio.posmax > rango.Value))
					{
						rango = premio.posmax;
					}
				}
			}
			return rango;
		}
	}

	/// <summary>
	/// Premio de los puestos posmin a posmax; posmax 0 es "de posmin en adelante".
	/// </summary>
	public class PremioTorneo : Recompensa
	{
		public int posmin;
		public int posmax;
	}

	public class RequisitoTorneo
	{
		public string texto;
		public bool cumplido;
	}
}
