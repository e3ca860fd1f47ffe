using System.Collections.Generic;

/// <summary>
/// Resultado de un partido o de un trabajo de la carrera (setPartido, AvanzarTrabajo, SetTrabajoFinal).
/// </summary>
public class ResolucionTrabajo
{
	public string resultado;
	public int creditos;
	public int fama;
	/// <summary>
	/// Nivel nuevo si el jugador ha subido; 0 si no.
	/// </summary>
	public int nivel;
	public List<PremioTrabajo> premios;
	/// <summary>
	/// Inventario tras los premios; null si no ha cambiado.
	/// </summary>
	public Inventario inventario;
	/// <summary>
	/// Intentos del trabajo tras este (intactual de inttotal).
	/// </summary>
	public int intactual;
	public int inttotal;
	public ImagenCacheable imagenciudadcompletada;
	public ImagenCacheable imagenciudaddesbloqueada;
	public ImagenCacheable imagenpais;
	/// <summary>
	/// Puesto en el torneo antes y después del partido, y sus puntos.
	/// </summary>
	public int oldposicion;
	public int newposicion;
	public ResolucionTrabajo.PuntosTorneo puntostorneo;

	/// <summary>
	/// Puntos de torneo de un partido: por jugarlo, por goles, por racha y por victorias.
	/// </summary>
	public class PuntosTorneo
	{
		public int partido;
		public int goles;
		public ResolucionTrabajo.PuntosRacha racha = new ResolucionTrabajo.PuntosRacha();
		public ResolucionTrabajo.PuntosRacha puntosvictorias = new ResolucionTrabajo.PuntosRacha();
		/// <summary>
		/// Puntos de este partido y los acumulados en el torneo.
		/// </summary>
		public int total;
		public int totalacumulado;
	}

	/// <summary>
	/// Cuántas veces seguidas y los puntos que dan; el servidor puede omitirlos.
	/// </summary>
	public class PuntosRacha
	{
		public int? cantidad;
		public int? puntos;
	}
}

/// <summary>
/// Un premio de un trabajo o partido. nocaben son las unidades que no han entrado en el inventario.
/// </summary>
public class PremioTrabajo
{
	public int idpremio;
	public string nombre;
	public ImagenCacheable imagen;
	public int cantidad;
	public int nocaben;
	/// <summary>
	/// 1 es un material; lo demás, un objeto de equipación.
	/// </summary>
	public int tipo;
	public int? creditos;
	public int? escudos;
}
