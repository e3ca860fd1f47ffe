using System;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Clase que representa el controlador de las secciones de Noticias de la Aplicación.
/// </summary>
public class GUINews : GUIEstadoBase
{

	/// <summary>
	/// Animación de la ventana de News
	/// </summary>
	public UITweener AnimacionVentana;

	/// <summary>
	/// Etiqueta para mostrar la fecha de las noticias
	/// </summary>
	public UILabel lbFecha;

	/// <summary>
	/// Listado de noticias a mostrar
	/// </summary>
	public ListaNoticias noticias;

	/// <summary>
	/// Nombre del estado actual del controlador de estados que debe mostrarse cuando se retorne a la pantalla de home
	/// </summary>
	public string EstadoRetorno = string.Empty;

	/// <summary>
	/// Lanza la configuración de componentes de pantalla al comienzo de la pantalla.
	/// </summary>
    public override void BeginState()
    {
        base.BeginState();
		// Components are filled once with the prefab's own data so the window is not empty while
		// the request runs.
		ConfigurarComponentes();
		StartCoroutine( UtilidadesRedNews.GetListaNoticias( CargarNoticias ) );
		pnFullScreen.MostrarFondoNegroAlpha();
    }
	
	/// <summary>
	/// Lanza los eventos de finalización del State.
	/// </summary>
	public override void EndState ()
	{
		base.EndState ();
		pnFullScreen.OcultarFondo();
	}
    
	/// <summary>
	/// Callback a la petición de noticias realizada a la red que renderiza las noticias y eventos de banner
	/// </summary>
	/// <param name="error">Error al realizar la petición</param>
	/// <param name="recibidas">Lista de noticias actualizadas</param>
	public void CargarNoticias( ErrorRedBase error, ListaNoticias recibidas )
	{
		// The update is accepted only when the server returns exactly as many news items as there
		// are slots in the prefab; a count mismatch is reported through the error queue even when
		// the request itself succeeded.
		if( !error.isOK || recibidas.listado.Count != this.noticias.listado.Count )
		{
			ColaMensajes.EncolarMensajeBasicoServer( error );
			return;
		}
		this.noticias.RellenarDatos( recibidas );
		ConfigurarComponentes();
	}

	/// <summary>
	/// Asigna los componentes de las lista de noticias y la fecha de hoy
	/// </summary>
	public void ConfigurarComponentes()
	{
		// When no language is set, the current thread's culture formats the date.
		CultureInfo culture = null;
		if( I18N.ObtenerI18N().idiomaActual != null )
			culture = CultureInfo.CreateSpecificCulture( I18N.ObtenerI18N().idiomaActual.locale );
		
		if( culture != null )
		{
			lbFecha.text = DateTime.Today.ToString(culture.DateTimeFormat.ShortDatePattern);
		}
		else
		{
			lbFecha.text = DateTime.Today.ToShortDateString();
		}
		this.noticias.ActualizarComponentes();
	}

	/// <summary>
	/// Callback al evento de click para cerrar news
	/// </summary>
	public void OnCerrar()
	{
		StateManager.Instance.currentState = EstadoRetorno;
		// The window animation is toggled so it plays back, and its event receiver is cleared so
		// the end of the animation sends no callback.
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
	}
}



/// <summary>
/// Clase que contiene todas las noticias y el banner de publicidad
/// </summary>
[Serializable]
public class ListaNoticias
{
	/// <summary>
	/// Listado de noticias a mostrar
	/// </summary>
	public List<NoticiaNews> listado;

	/// <summary>
	/// Objeto que contiene los datos del banner a mostrar
	/// </summary>
	public BannerPublicidadNoticias banner;

	/// <summary>
	/// Sprite para la representación del banner
	/// </summary>
	public UIRemoteTexture spBanner;

	/// <summary>
	/// Objeto que contiene los datos de los eventos de pulsar sobre el banner
	/// </summary>
	public AccionesNoticia btnBanner;

	/// <summary>
	/// Función que actualiza los textos y la imagen de la noticia
	/// </summary>
	public void ActualizarComponentes()
	{
		foreach( NoticiaNews noticia in listado )
		{
			noticia.ActualizarComponentes();
		}
		// The banner image loads only when the banner and its image are both set, but the click
		// handler always takes the banner, which may be null.
		if( banner != null && banner.imagen != null )
			spBanner.LoadTexture( Config.CDN, banner.imagen );
		btnBanner.BannerAsociado = banner;
	}

	/// <summary>
	/// Asigna una noticia a sus componentes
	/// </summary>
	/// <param name="listaCopia">Datos asociados a la noticia</param>
	public void RellenarDatos( ListaNoticias listaCopia )
	{
		// Loops over the slot count, so listaCopia must have at least as many items;
		// CargarNoticias ensures the counts match.
		for( int i = 0; i < listado.Count; i++ )
		{
			listado[i].RellenarDatos( listaCopia.listado[i] );
		}
		// Only the data is copied; the widgets of this list and its items stay the same.
		this.banner = listaCopia.banner;
	}
}

/// <summary>
/// Clase que contiene los datos asociados al banner de publicidad
/// </summary>
public class BannerPublicidadNoticias
{
	/// <summary>
	/// Imagen a descargar del banner
	/// </summary>
	public ImagenCacheable imagen;

	/// <summary>
	/// URL asociada al evento click del banner
	/// </summary>
	public string enlace;
}




/// <summary>
/// Clase que contiene los datos asociados a la noticia y los componentes del prefab
/// </summary>
[Serializable]
public class NoticiaNews
{
	/// <summary>
	/// Etiqueta para la representación del título
	/// </summary>
	public UILabel lbTitulo;

	/// <summary>
	/// Etiqueta para la representación del texto descriptivo de la noticia
	/// </summary>
	public UILabel lbTexto;

	/// <summary>
	/// Componente para renderizar la imagen de la noticia
	/// </summary>
	public UIRemoteTexture spImagen;

	/// <summary>
	/// Componente para manejar los datos a los que se accede pulsando sobre la noticia
	/// </summary>
	public AccionesNoticia btnNoticia;

	/// <summary>
	/// Identificador único de la noticia
	/// </summary>
	public int idnoticia;

	/// <summary>
	/// Texto de la noticia
	/// </summary>
	public string texto;

	/// <summary>
	/// Título de la noticia
	/// </summary>
	public string titulo;

	/// <summary>
	/// Imagen descargable asociada a la noticia
	/// </summary>
	public ImagenCacheable imagen;

	/// <summary>
	/// Sección a la que dirigirse
	/// </summary>
	public string seccion;

	/// <summary>
	/// Subsección a la que dirigirse
	/// </summary>
	public string subseccion;

	/// <summary>
	/// Enlace de la URL
	/// </summary>
	public string enlace;

	/// <summary>
	/// Función que actualiza los textos y la imagen de la noticia
	/// </summary>
	public void ActualizarComponentes()
	{
		lbTitulo.text = titulo;
		if( lbTexto != null ) 
		lbTexto.text = texto;
		if( imagen != null )
			spImagen.LoadTexture( Config.CDN, imagen );
		// The click handler gets this slot, so it uses the data most recently copied into it.
		btnNoticia.NoticiaAsociada = this;
	}

	/// <summary>
	/// Asigna una noticia a sus componentes
	/// </summary>
	/// <param name="noticiaCopia">Datos asociados a la noticia</param>
	public void RellenarDatos( NoticiaNews noticiaCopia )
	{
		titulo = noticiaCopia.titulo;
		texto = noticiaCopia.texto;
		imagen = noticiaCopia.imagen;
		idnoticia = noticiaCopia.idnoticia;
		seccion = noticiaCopia.seccion;
		subseccion = noticiaCopia.subseccion;
		enlace = noticiaCopia.enlace;
	}
}
