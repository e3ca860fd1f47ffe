/*
 * Runs the mail inbox: the list is rebuilt from the player's stored messages, filtered by
 * category, and a popup card opens for one message. CategoriaActual holds the filter and
 * mensajeEnProceso holds the opened message, which the delete and go-to actions later use. Opening
 * a message marks it read locally and tells the server. Deletions ask for confirmation, then call
 * the server, and only on success remove the same messages locally and rebuild the list.
 * ListaMensajesMail holds the messages and answers category queries. MensajeMail formats elapsed
 * time and jumps to the scene or state a message points to.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIMail : GUIEstadoBase 
{
	public UITweener AnimacionVentana;
	public GameObject PrefabMail;
	public UIGrid ListadoMails;
	public WidgetsCartaMail cartaEmergente;
	public WidgetsPanelIzquierdo panelIzquierdo;
	public GameObject btnAtras;
	public GameObject btnBorrarTodo;
    public GameObject btnBorrarMensaje;

	public GameObject lbSinMensajes;

	/// <summary>
	/// Null means every category is shown.
	/// </summary>
	private CategoriasMensajesMail? CategoriaActual = null;

    /// <summary>
    /// Set when a message is opened and used by the delete and go-to handlers. It is cleared after
    /// a successful delete.
    /// </summary>
    private MensajeMail mensajeEnProceso = null;

    #region GUIEstadoBase
	public override void BeginState() 
	{		
		base.BeginState();

        // Each entry into the state starts unfiltered.
        CategoriaActual = null;

        NGUITools.SetActive(cartaEmergente.Carta.gameObject, false);
		
		NGUITools.SetActive(btnAtras, false);

        NGUITools.SetActive(btnBorrarTodo, true);

        NGUITools.SetActive(btnBorrarMensaje, false);
        
		ConfigurarComponentes();
	}
	#endregion

    #region MANEJADORES

    public void ConfigurarComponentes()
    {
        List<GameObject> lista = new List<GameObject>();
        // Children are gathered first and destroyed afterwards, so the transform is not changed
        // while it is being enumerated; DestroyImmediate removes them before the new rows are
        // added and positioned.
        foreach (Transform child in ListadoMails.gameObject.transform)
		{
			lista.Add(child.gameObject);
		}
		lista.ForEach(child => GameObject.DestroyImmediate(child));
		ListadoMails.repositionNow = true;
        
        //Listado de mensajes
        List<MensajeMail> mensajes = CategoriaActual.HasValue ? DatosJugador.Jugador.mensajesMail.GetMensajesCategoria(CategoriaActual.Value) : DatosJugador.Jugador.mensajesMail.mensajes;

        // Ascending by fecha. Since Fecha reads that value as elapsed time, the smallest and most
        // recent comes first.
        mensajes.Sort((a, b) => { return a.FechaSpan.CompareTo(b.FechaSpan); });

        foreach (MensajeMail msg in mensajes)
        {
            GameObject go = NGUITools.AddChild(ListadoMails.gameObject, PrefabMail);

			go.name = msg.id.ToString();
            MensajeMailController comp = go.GetComponent<MensajeMailController>();
            comp.Asignar(msg);
			// Lets the row's OnClick call back into OnAbrirMail.
			comp.Controlador = this; 
        }
        ListadoMails.repositionNow = true;

        NGUITools.SetActive(lbSinMensajes, mensajes.Count == 0);

        NGUITools.SetActive(btnBorrarTodo, !(mensajes.Count == 0));

        // The counters always cover all stored messages, whatever the current filter.
        panelIzquierdo.lbMensajesNotifiaciones.text = DatosJugador.Jugador.mensajesMail.GetCuentaMensajes(CategoriasMensajesMail.Notificacion).ToString();
        panelIzquierdo.lbMensajesRetos.text = DatosJugador.Jugador.mensajesMail.GetCuentaMensajes(CategoriasMensajesMail.Retos).ToString();
        panelIzquierdo.lbTotalMensajes.text = DatosJugador.Jugador.mensajesMail.GetCuentaMensajes(null).ToString();

		// The marker slides from where it is now to the anchor of the active filter; Reset before
		// PlayForward restarts the tween on every rebuild.
		panelIzquierdo.twMarcador.from = panelIzquierdo.twMarcador.transform.localPosition;
		panelIzquierdo.twMarcador.to = !CategoriaActual.HasValue ? panelIzquierdo.PosicionTodos.transform.localPosition :
			CategoriaActual.Value == CategoriasMensajesMail.Notificacion ? panelIzquierdo.PosicionNotificaciones.transform.localPosition :
            panelIzquierdo.PosicionRetos.transform.localPosition;
		panelIzquierdo.twMarcador.Reset();
		panelIzquierdo.twMarcador.PlayForward();
    }    
	#endregion

    #region CONTROLLERS
	public void OnFiltrarTodos() 
	{
		CategoriaActual = null;
        ConfigurarComponentes();
	}

    public void OnFiltrarRetos()
    {
		CategoriaActual = CategoriasMensajesMail.Retos;
        ConfigurarComponentes();
    }

    public void OnFiltrarNotificaciones()
    {
		CategoriaActual = CategoriasMensajesMail.Notificacion;
        ConfigurarComponentes();
    }

    public void OnCerrar()
    {
        StateManager.Instance.currentState = "GUIPrincipal";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    /// <summary>
    /// Swaps the delete-all button for the single-delete button and fills the card from the clicked
    /// row. The read flag is set locally before the request and stays set whatever the reply.
    /// </summary>
    public void OnAbrirMail(MensajeMailController mensaje)
    {
        NGUITools.SetActive(cartaEmergente.Carta.gameObject, true);
        NGUITools.SetActive(btnAtras, true);
		cartaEmergente.Carta.PlayForward();
        NGUITools.SetActive(btnBorrarTodo, false);
        NGUITools.SetActive(btnBorrarMensaje, true);
        mensaje.Asignar(cartaEmergente);

        mensajeEnProceso = mensaje.msg;

        if (!mensaje.msg.leido)
        {
			mensaje.msg.leido = true;
            StartCoroutine(UtilidadesRedMail.SetMailLeido(mensaje.msg, OnLeidoAceptado));
        }
    }

    public void OnLeidoAceptado(ErrorRedBase error, string dummy)
    {
        //Si no se procesa el error no se hace nada, no es importante.
    }

    /// <summary>
    /// Rebuilding the list refreshes the row backgrounds with the new read state.
    /// </summary>
    public void OnCerrarMail()
    {
		cartaEmergente.Carta.PlayReverse();
        NGUITools.SetActive(btnAtras, false);
        NGUITools.SetActive(btnBorrarTodo, true);
        NGUITools.SetActive(btnBorrarMensaje, false);
        ConfigurarComponentes();
  
    }

    public void OnIntentoBorrarMensaje()
    {
        ColaMensajes.EncolarMensajeConfirmacion(I18N.GetString("confirmacionborradomensajemail"), string.Empty, OnBorrarMensaje);
    }

    /// <summary>
    /// Receives the confirmation answer; a refusal does nothing.
    /// </summary>
    public void OnBorrarMensaje(bool aceptado)
    {
        if (aceptado)
        {
            StartCoroutine(UtilidadesRedMail.BorrarMensaje(mensajeEnProceso, OnMensajeBorrado));
        }
    }

    /// <summary>
    /// On failure the message and card stay as they are; on success the local copy is removed and
    /// closing the card rebuilds the list.
    /// </summary>
    public void OnMensajeBorrado(ErrorRedBase error, string dummy)
    {
        if (!error.isOK)
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
        }
        else
        {
			DatosJugador.Jugador.mensajesMail.mensajes.Remove(mensajeEnProceso);
            mensajeEnProceso = null;            
            OnCerrarMail();
        }
    }

    public void OnIntentoBorrarTodos()
    {
        ColaMensajes.EncolarMensajeConfirmacion(I18N.GetString("confirmacionborradotodomensajemail"), string.Empty, OnBorrarTodos);
    }

    public void OnBorrarTodos(bool aceptado)
    {
        if (aceptado)
        {
            // Sends the current filter, so a null filter asks to delete every category.
            StartCoroutine(UtilidadesRedMail.BorrarTodos(CategoriaActual, OnTodosBorrados));
        }
    }

    public void OnTodosBorrados(ErrorRedBase error, string dummy)
    {
        if (!error.isOK)
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
        }
        else
        {
			// Mirrors the server deletion with the same filter, then resets to the unfiltered
			// list.
			DatosJugador.Jugador.mensajesMail.Remove(CategoriaActual);
            OnFiltrarTodos();
        }
    }

	/// <summary>
	/// Needs a message opened by OnAbrirMail first. Passing true skips the refusal check in
	/// OnCambiarSeccion.
	/// </summary>
	public void OnIrA()
	{
		this.mensajeEnProceso.OnCambiarSeccion(true);
	}
    #endregion
}

/// <summary>
/// Categories are stored as int on each message and compared to the enum cast to int.
/// </summary>
public class ListaMensajesMail
{
    public List<MensajeMail> mensajes;

    public ListaMensajesMail()
    {
        mensajes = new List<MensajeMail>();
    }

    public List<MensajeMail> GetMensajesCategoria(CategoriasMensajesMail categoria)
    {
        List<MensajeMail> ret = new List<MensajeMail>();
        foreach (MensajeMail mail in mensajes)
        {
            if (mail.categoria == (int)categoria)
            {
                ret.Add(mail);
            }
        }
        return ret;
    }

    /// <summary>
    /// A null category counts every message.
    /// </summary>
    public int GetCuentaMensajes(CategoriasMensajesMail? categoria)
    {
        if (!categoria.HasValue)
        {
            return mensajes.Count;
        }
        int c = 0;
        foreach (MensajeMail mail in mensajes)
        {
            if (mail.categoria == (int)categoria.Value)
            {
                c++;
            }
        }
        return c;
    }

    public int GetCuentaMensajesSinLeer()
    {
        int c = 0;
        foreach (MensajeMail mail in mensajes)
        {
            if (!mail.leido)
            {
                c++;
            }
        }
        return c;
    }

    public void Remove(MensajeMail msg)
    {
        mensajes.Remove(msg);
    }

    /// <summary>
    /// Null empties the whole list; a value removes only that category.
    /// </summary>
    public void Remove(CategoriasMensajesMail? categoria)
    {
        if (categoria.HasValue)
        {
			mensajes.RemoveAll((mail) => { return mail.categoria == (int)categoria.Value; });
        }
        else
        {
			mensajes.Clear();
        }
    }
}

public class MensajeMail
{
    public int id;
    public int idmensaje;
    public string titulo;
    public string cuerpo;
	public int categoria;
    public bool leido;
    public long fecha;
    public ImagenCacheable imagen;
    public string seccion;
    public string subseccion;

    #region RESUMENES
    public string resumen
    {
        get 
        { 
            return this.cuerpo;
        }
    }

    /// <summary>
    /// Reads fecha as seconds and shows only the largest nonzero unit, passed to the localized
    /// format as quantity and unit. 90000 s is 1 day 1 hour, so it gives "1" with the singular day
    /// key; 7200 s gives "2" with the plural hours key. Anything under a minute, including negative
    /// values, shows 1 minute.
    /// </summary>
    public string Fecha
    {
        get
        {
            System.TimeSpan transcurrido = new System.TimeSpan(System.TimeSpan.TicksPerSecond * fecha);
            string formato = I18N.GetString("formatofechamensajesmail");
            string unidad = string.Empty;
            string cantidad = string.Empty;
            if (transcurrido.Days > 0)
            {
                cantidad = transcurrido.Days.ToString();

                unidad = (transcurrido.Days > 1 ? I18N.GetStringCap("dias") : I18N.GetStringCap("dia"));
            }
            else if (transcurrido.Hours > 0)
            {
                cantidad = transcurrido.Hours.ToString();

                unidad = (transcurrido.Hours > 1 ? I18N.GetStringCap("horas") : I18N.GetStringCap("hora"));
            }
            else if (transcurrido.Minutes > 0)
            {
                cantidad = transcurrido.Minutes.ToString();

                unidad = (transcurrido.Minutes > 1 ? I18N.GetStringCap("minutos") : I18N.GetStringCap("minuto"));
            }            
            else
            {
                cantidad = "1";

                unidad = I18N.GetStringCap("minuto");
            }
            
            return string.Format(formato, cantidad, unidad);
        }
    }

    /// <summary>
    /// Same seconds-to-TimeSpan conversion as Fecha, used as the sort key.
    /// </summary>
    public System.TimeSpan FechaSpan
    {
        get
        {
            return new System.TimeSpan(System.TimeSpan.TicksPerSecond * fecha);            
        }
    }
    #endregion

    #region MENSAJES DINÁMICOS
    /// <summary>
    /// Does nothing without a section. In the loaded scene it only switches to the subsection
    /// state, if any. Otherwise the subsection is written under the StateManager_InitialState
    /// preference before the scene is loaded.
    /// </summary>
    public void OnCambiarSeccion(bool aceptado)
    {
        if (!aceptado)
        {
            return;
        }

        if (!string.IsNullOrEmpty(this.seccion))
        {         
            if (Application.loadedLevelName == this.seccion)
            {
                if (!string.IsNullOrEmpty(this.subseccion))
                {                    
					StateManager.Instance.currentState = this.subseccion;                    
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(this.subseccion))
                {
                    PlayerPrefs.SetString("StateManager_InitialState", this.subseccion);                    
                }
				StateManager.Instance.LoadLevel(this.seccion);
            }
        }
    }
    #endregion
}

#region PANELES_CONTROLADORES
[System.Serializable]
public class WidgetsCartaMail
{
    public UILabel lbTitulo;
    public UILabel lbCuerpo;
    public UILabel lbFecha;
    public UISprite spIconoCategoria;
	public UIRemoteTexture spImagenMail;

    public GameObject btnIrA;

	/// <summary>
	/// Tween that opens and closes the popup card; GUIMail plays it forward or in reverse.
	/// </summary>
	public UITweener Carta;
}

[System.Serializable]
public class WidgetsPanelIzquierdo
{
	public UILabel lbTotalMensajes;
	public UILabel lbMensajesRetos;
	public UILabel lbMensajesNotifiaciones;

	/// <summary>
	/// Moves between the three position objects below, one per filter.
	/// </summary>
	public TweenPosition twMarcador;
	public GameObject PosicionTodos;
	public GameObject PosicionNotificaciones;
	public GameObject PosicionRetos;
}
#endregion
