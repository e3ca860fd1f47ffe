/*
 * Holds the active game configuration in static state and offers lookups over it. Assigning
 * ConfigActual also rebuilds DiccionarioImagenes from the config's named image list, so that
 * dictionary always matches the latest assignment. CDN and Imagenes read through ConfigActual and
 * fall back to an empty string or null while none is set. ConfigData's methods turn match values
 * into bonuses, increments and star ratings by scanning ordered threshold tables from
 * DatosPartido. They also pick random play texts and look up messages by key.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;
using System;

public class Config
{
	private static ConfigStatus _configActual;
	public static ConfigStatus ConfigActual 
	{
		get { return _configActual; }
		set 
		{
			_configActual = value;
			// The dictionary is replaced before the null check, so assigning null also clears it.
			// A repeated nombre makes Dictionary.Add throw, leaving a partly filled dictionary.
			DiccionarioImagenes = new Dictionary<string, ImagenCacheable>();
			if (value != null)
			{
				if (value.config.imagenesdiccionario != null)
				{
					foreach (ImagenDict entrada in _configActual.config.imagenesdiccionario)
					{
						DiccionarioImagenes.Add(entrada.nombre, entrada.imagen);
					}
				}
				else
				{
					Debug.LogWarning ("SetConfig: Diccionario de imagenes estáticas vacío !");
				}
			}
		}
	}
	
	public static string CDN 
	{
		get 
		{ 
			// Stays empty when no configuration has been assigned yet.
			string val = string.Empty;
			if (ConfigActual != null)
				val = ConfigActual.config.config_cdn_ruta;
			return val; 
		}
	}
	
	public static ImagenesEstaticas Imagenes
	{
		get
		{
			if (ConfigActual != null)
				return ConfigActual.config.imagenesestaticas;
			return null;
		}
	}
	
	public class ConfigData
	{
		public int idjuego;
		public string config_cdn_ruta;
		public string identificador;
		public string URL_FTBACCOUNT;
		public string URL_FTBACCOUNT_CREATE;
		public bool version_obsoleta;
		public Jugada[] jugadas;
		public TapJoyData tapjoy;
		public DatosPartido partido;
		public List<Idioma> idiomas;
		
		public ImagenesEstaticas imagenesestaticas;
		public ImagenDict[] imagenesdiccionario;
		
		public int costerecargatickets;
		public int costerecargaenergia;
		
		public SetInicial[] setsiniciales;
		
		public Dictionary<string, ErrorRedBase> mensajes;
		
		public string GetJugadaPositiva()
		{
			if (partido.npositiva.Length > 0)
			{
				// The int overload of Random.Range excludes its upper bound, so index runs from 0
				// to Length - 1; an empty array returns string.Empty instead.
				int index = UnityEngine.Random.Range(0, partido.npositiva.Length);
				return partido.npositiva[index];
			}
			return string.Empty;
		}
		
		public string GetJugadaNegativa()
		{
			if (partido.nnegativa.Length > 0)
			{
				int index = UnityEngine.Random.Range(0, partido.nnegativa.Length);
				return partido.nnegativa[index];
			}
			return string.Empty;
		}
		
		public float GetBonusTiempo(float tiempo)
		{
			float bonus = 0;
			// Assumes tiempos is ordered. Each entry whose min is at or below tiempo overwrites
			// bonus, and the loop stops at the first entry whose max is above tiempo. With
			// {0,30,1},{30,60,2} and tiempo 45 the result is 2. A tiempo past every max keeps the
			// last bonus that matched.
			for (int n = 0; n < this.partido.tiempos.Length; ++n)
			{
				TiempoPartido tp = this.partido.tiempos[n];
				if (tp.min <= tiempo)
					bonus = tp.bonus;
				
				if (tiempo < tp.max)
				{
					break;
				}
			}
			return bonus;
		}
		
		public float GetIncrementoDiferencial(float dif)
		{
			float incremento = 0;
			// Returns the incremento of the last entry whose diferencial is at or below dif and
			// stops at the first larger one, so the table must be ascending. With
			// {0,0.1},{5,0.2},{10,0.3} and dif 7 the result is 0.2. A dif below the first
			// threshold gives 0.
			for (int n = 0; n < this.partido.diferencial.Length; ++n)
			{
				DiferencialHabilidades dh = this.partido.diferencial[n];
				if (dh.diferencial <= dif)
					incremento = dh.incremento;
				else
					break;
			}
			return incremento;
		}
		
		private float GetMinCalidad(DatosCalidad[] datoscalidad, float val, out float media)
		{
			// Sorts the caller's array in place, so the config tables stay reordered afterwards. A
			// null min sorts as if it were 0.
			Array.Sort(datoscalidad, (a, b) => a.min.GetValueOrDefault().CompareTo(b.min.GetValueOrDefault()));
			
			int count = datoscalidad.Length;
			float ret = 0;
			media = 0;
			if (count > 0)
			{
				// The first entry's values are the default, even when val is below its min.
				ret = datoscalidad[0].estrellas;
				media = datoscalidad[0].media;
				for (int n = 0; n < count; ++n)
				{
					DatosCalidad dc = datoscalidad[n];
					// The scan stops at the first entry that has a null min or a min above val.
					// With mins 0, 50 and 80 and val 60, the entry with min 50 supplies the stars
					// and the media.
					if ((dc.min.HasValue) && (dc.min <= val))
					{
						media = dc.media;
						ret = dc.estrellas;
					}
					else
						break;
				}
			}
			
			return ret;
		}
		
		/// <summary>
		/// Reaction, quality and accuracy all share GetMinCalidad, each with its own table from
		/// partido.puntos.
		/// </summary>
		public float GetReaccion(float val, out float media)
		{
			return GetMinCalidad(partido.puntos.reaccion, val, out media);
		}
		
		public float GetCalidad(float val, out float media)
		{
			return GetMinCalidad(partido.puntos.calidad, val, out media);
		}
		
		public float GetAcierto(float val, out float media)
		{
			return GetMinCalidad(partido.puntos.acierto, val, out media);
		}
		
		public ErrorRedBase GetMensaje(string clave)
		{
			// A missing key yields a new ErrorRedBase whose titulo wraps the key, so "login" shows
			// as "[*login*]".
			if (mensajes.ContainsKey(clave))
				return mensajes[clave].Clonar();
			else
				return new ErrorRedBase() { titulo = "[*" + clave + "*]" };
		}
	}
	
	public class Jugada
	{
		public int idjugada;
		public int tipo;
		public string nombre;
		public string escena;
		public string[] habilidades;
		public int portero;
		public int gol;
		public ImagenCacheable imagen;
		public ImagenCacheable imagenhd;
	}
	
	public class TiempoPartido
	{
		public float min;
		public float max;
		public float bonus;
	}
	
	public class DiferencialHabilidades
	{
		public float diferencial;
		public float incremento;
	}
	
	public class DatosCalidad
	{
		/// <summary>
		/// Nullable bounds: a null min sorts as 0 but ends the scan in GetMinCalidad.
		/// </summary>
		public float? min;
		public float? max;
		public float estrellas;
		public float media;
	}
	
	public class DatosPuntuacion
	{
		public DatosCalidad[] reaccion;
		public DatosCalidad[] calidad;
		public DatosCalidad[] acierto;
	}

	public class DatosPartido
	{
		public TiempoPartido[] tiempos;
		public DiferencialHabilidades[] diferencial;
		public DatosPuntuacion puntos;
		
		public string[] npositiva;
		public string[] nnegativa;
		
		public int porcentajebasemarcargol;
	}
	
	public class TapJoyData
	{
		public int open;
		public string id;
		public string key;
	}
	
	public class ImagenDict
	{
		public string nombre;
		public ImagenCacheable imagen;
	}
	
	public class BundleFile
	{
		public string fichero;
		public int version;
	}

	public class BundleInfo
	{
		public string nombre;
		public BundleFile fichero;
	}

	public class SetInicial
	{
		public ImagenCacheable imagen;
		public ImagenCacheable textura;
	}
	
	public class ConfigStatus
	{
		public ConfigData config;
		public Dictionary<string, string> diccionario;
		public string idioma;
		public DatosCuenta cuenta;
		public BundleInfo[] bundles;
	}
	
	public class DatosCuenta
	{
		public string nombreusuario;
		public string codigosocio;
		public string idusuario;
		public string edadpersonaje;
		public string posiciondorsal;
		public string paispersonaje;
		
		public int idposicion;
		public int dorsal;
		
		public string emailregistrado;
		public bool cuentaanonima;
	}
	
	/// <summary>
	/// Null until ConfigActual is first assigned. It is then refilled from
	/// config.imagenesdiccionario on every assignment.
	/// </summary>
	public static Dictionary<string, ImagenCacheable> DiccionarioImagenes;
	
	public class ImagenesEstaticas
	{
		public ImagenCacheable escudomenu;
		public ImagenCacheable defaultmail;
		public ImagenCacheable iconoescudo;
		public ImagenCacheable iconoescudocolor;
		public ImagenCacheable managerrecibemision;
		public ImagenCacheable managerterminamision;
	}
}
