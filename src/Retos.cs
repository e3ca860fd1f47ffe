/*
 * Holds shared static state for one challenge flow, along with the plain data classes that state
 * uses. That state is the selected Rival, the played match as StatusGetPartido, a DataSetPartido,
 * the running goal history, a ResolucionTrabajo, the rival details and a franchise list. Any code
 * can read or write these fields. Values set during one flow stay visible until LimpiarDatos runs.
 * GetInfoFranquicia reads ListadoFranquicias, so it only finds entries after that array has been
 * assigned.
 */
using JsonFx.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Retos
{
	/// <summary>
	/// -1 is both the starting value and the value LimpiarDatos restores.
	/// </summary>
	public static int IdTrabajo = -1;
	public static Retos.Rival RivalSeleccionado;
	public static Retos.StatusGetPartido PartidoJugado;
	public static Retos.DataSetPartido HistorialPartido;
	public static Retos.HistoriaGoles HistorialGolesActual;
	public static ResolucionTrabajo ResultadoPartido;
	public static Retos.DetalleRival DetallesRival;
	public static Retos.InfoFranquicia[] ListadoFranquicias;

	/// <summary>
	/// Linear search that returns the first entry whose idjuego matches, so with duplicate ids the
	/// earlier one wins. It returns null when the list is unset, empty or has no match.
	/// </summary>
	public static Retos.InfoFranquicia GetInfoFranquicia(int idjuego)
	{
		if (Retos.ListadoFranquicias != null)
		{
			foreach (Retos.InfoFranquicia infoFranquicia in Retos.ListadoFranquicias)
			{
				if (infoFranquicia.idjuego == idjuego)
				{
					return infoFranquicia;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Resets every static field, including ListadoFranquicias, so GetInfoFranquicia returns null
	/// until a new list is assigned.
	/// </summary>
	public static void LimpiarDatos()
	{
		Retos.RivalSeleccionado = null;
		Retos.DetallesRival = null;
		Retos.PartidoJugado = null;
		Retos.HistorialPartido = null;
		Retos.ResultadoPartido = null;
		Retos.IdTrabajo = -1;
		Retos.HistorialGolesActual = null;
		Retos.ListadoFranquicias = null;
	}

	public enum TipoLinea
	{
		FIJA,
		GOL,
		ACCION,
		CONSEJO
	}

	public class Rival
	{
		public int idpersonaje; // 1,
		public string nombre;
		public int nivel; // 22,
		public string CDN;
		public int idjuego; // 1,
		public int idposicion; // 1
		public int? posicion;
		public Retos.FisicoRival fisico;
		public Equipo equipo;
        public ImagenCacheable escudo;
	}

	public class FisicoRival
	{
		public int cabeza; // 3,
		public int pelo; // 7,
		public int piel; // 32,
		public int barba; // 0,
		public int colorpelo; // 4
	}

	public class DetalleRival
	{
		public Retos.FisicoRival fisico;
		public Jugador_Habilidades habilidades;
		public Equipo equipacion;
		public ImagenCacheable imagenlow;
		public ImagenCacheable imagenultralow;
		public ImagenCacheable imagenescudo;
	}

	/// <summary>
	/// A non-null instance of this on a LineaPartido is what makes calcularTipo choose ACCION.
	/// </summary>
	public class AccionesPartido
	{
			public float jugador11;
			public float jugador12;
			public float jugador21;
			public float jugador22;
			public int? idjugada1;
			public int? idjugada2;
	}

	public class LineaPartido
	{
		//parsed fields
		public Retos.TipoLinea tipo;

		public int minuto;

		public string textofijo;

		public int zona;

		public string[] resultado;

		public Retos.AccionesPartido acciones;

		public string prejugada;

		public int? accion;

		public int? zonasiguiente;

		public bool? gol;

		public string afavor;

		public string encontra;

		public string companero;

		public string rival;

		public string fallogol;

		public string texto;

		public string titulo;

		public int consejo;

		public string imagentutorial;

		/// <summary>
		/// Precedence is acciones, then consejo, then gol. For example, a line with acciones set
		/// and gol true becomes ACCION, not GOL. A gol of null or false falls through to FIJA,
		/// which is also the value tipo holds until this runs.
		/// </summary>
		public void calcularTipo()
		{
			if (acciones != null)
				tipo = TipoLinea.ACCION;
			else if (consejo != 0)
				tipo = TipoLinea.CONSEJO;
			else if (gol == true)
				tipo = TipoLinea.GOL;
			else
				tipo = TipoLinea.FIJA;
		}
	}

	public class JugadorPartido
	{
		public string nombre;
		public int numero;//: 1,
		public int dorsalalternativo;//: 1,
		public int portero;//: 1,
		public int posicion;
		public ImagenCacheable imagen;
		public ImagenCacheable imagenhd;
	}

	public class StatusGetPartido
	{
		public int error;
		public int idpartido;
		public Retos.LineaPartido[] partido;
		public Retos.JugadorPartido[] alineacion;
	}

	/// <summary>
	/// Goals are kept in the order AddGol was called, so the last element is always the most recent
	/// goal.
	/// </summary>
	public class HistoriaGoles
	{
			public List<Retos.HistoriaGoles.Gol> goles;

			public HistoriaGoles()
		{
			goles = new List<Retos.HistoriaGoles.Gol>();
		}

		public void AddGol(string autor, int minuto, bool afavor, bool propio)
		{
			Retos.HistoriaGoles.Gol item = new Retos.HistoriaGoles.Gol
			{
				autor = autor,
				minuto = minuto,
				afavor = afavor,
				propio = propio
			};

			goles.Add(item);
		}

		/// <summary>
		/// Overwrites only the author of the most recently added goal. It does nothing when no
		/// goals exist.
		/// </summary>
		public void UltimoGolDe(string autor)
		{
			if (goles.Count <= 0)
			{
				return;
			}

			goles[goles.Count - 1].autor = autor;
		}

		public class Gol
		{
				public int minuto;
				public string autor;
				public bool afavor;
				public bool propio;
		}
	}

	public class DataSetPartido
	{
			public int ganadas;
			public int perdidas;
			public int golesfavor;
			public int golescontra;
			public float respuesta_acumulado;
			public float puntos_acumulados;

	}

	public class OpcionSetPartido
	{
		public int idopcion;
		public int opcionelegida;
		public float puntos;
		public bool acierto;
	}

	public class ImagenesFranquicia
	{
		public ImagenCacheable iconoescudocolor;
		public ImagenCacheable equipo_oficial_camisa;
		public ImagenCacheable equipo_oficial_pantalon;
		public ImagenCacheable equipo_oficial_medias;
		public ImagenCacheable equipo_oficial2_camisa;
		public ImagenCacheable equipo_oficial2_pantalon;
		public ImagenCacheable equipo_oficial2_medias;
		public ImagenCacheable equipo_low;
		public ImagenCacheable equipo_low2;
		public ImagenCacheable equipo_ultralow;
		public ImagenCacheable equipo_ultralow2;
	}

	public class InfoFranquicia
	{
		public int idjuego;
		public Retos.ImagenesFranquicia imagenes;
	}

	public class ListaRivales
	{
		public Retos.Rival[] rivales;
		public Retos.InfoFranquicia[] franquicias;
	}
}
