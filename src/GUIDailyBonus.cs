/*
 * Runs the daily bonus screen: entering the state starts a server request and shows a loading
 * indicator, and the reply callback fills five prize slots before the panel appears. The prize
 * list received is kept in premios and shared by the slot-filling code. It is used twice: once
 * hidden, when the data arrives, and once revealed, when the player presses collect. RellenarDia
 * decides per slot what to draw from the mode and from whether the prize was obtained today.
 * OnRecoger depends on CargarDatos having stored the data first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIDailyBonus:GUIEstadoBase
{
	public GameObject Panel;
	public WidgetsPremiosDailyBonus[] widgetsPremios;
	public GameObject btnSalir;
	public GameObject btnRecoger;
    public GameObject RecompensaHoy;
    public WidgetsPremiosDailyBonus widgetsPremioHoy;    
	public GameObject anDesvelar;

	private DatosDailyBonus premios;
	/// <summary>
	/// Number of slots drawn; widgetsPremios is indexed by slot, so it needs at least this many
	/// entries.
	/// </summary>
	private const int totalPremios = 5;

	#region GUIEstadoBase
	/// <summary>
	/// Keeps the panel hidden until the server reply has been loaded.
	/// </summary>
	public override void Awake()
	{
		base.Awake ();
		if (Panel != null)
		{
			NGUITools.SetActive(Panel, false);
		}
	}

	public override void BeginState() 
	{		
		base.BeginState();

        // The callback runs later, when the request finishes; until then the loading indicator
        // shown below stays up, and CargarDatos turns it off on success.
        this.StartCoroutine(GUIDailyBonus.GetDailyBonus(CargarDatos));

		pnFullScreen.MostrarLoading(true);
	}

	public override void EndState() 
	{		
		base.EndState();
		// Removes the background that CargarDatos may have shown.
		pnFullScreen.OcultarFondo();
		
        if (Panel != null)
        {
            NGUITools.SetActive(Panel.gameObject, false);
        }
	}
	#endregion

	public void OnCerrar()
	{
		StateManager.Instance.currentState = "GUIPrincipal";
	}

	/// <summary>
	/// Both a failed request and a null payload leave this screen for the main state; only a
	/// failure queues a message to the player.
	/// </summary>
	private void CargarDatos(ErrorRedBase error, DatosDailyBonus datos)
	{
		if (error.isOK)
		{           
            if (datos == null)
            {
                this.OnCerrar();
            }
            else
            {
                this.premios = datos;

                pnFullScreen.MostrarLoading(false);

                if (Config.DiccionarioImagenes != null && Config.DiccionarioImagenes.ContainsKey("fondoestadiopuntos"))
                {
                    pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondoestadiopuntos"]);
                }

                if (Panel != null)
                {
                    NGUITools.SetActive(Panel.gameObject, true);
                }

                // Starting layout: only the collect button is offered, and today's reward panel
                // stays hidden until OnRecoger.
                NGUITools.SetActive(btnRecoger, true);
                NGUITools.SetActive(btnSalir, false);
                NGUITools.SetActive(RecompensaHoy, false);
                this.RecargarDias(true);
            }
        }
		else
		{
			ColaMensajes.EncolarMensajeBasicoServer(error);
            this.OnCerrar();
		}
    }

    /// <summary>
    /// The last server prize always fills the last slot; the others fill the earlier slots in
    /// order. With 3 prizes slots 0 and 1 get prizes 0 and 1, slots 2 and 3 stay empty and slot 4
    /// gets prize 2. An empty list leaves every slot empty.
    /// </summary>
    private void RecargarDias(bool sinMostrar)
    {
        int cuenta = premios.premios.Count;

        for (int i = 0; i < totalPremios; i++)
        {
            PremioDailyBonus premio = null;
		
            // Excludes the last prize so it only lands in the final slot, and with an empty list
            // the test (i < -1) never passes. With 7 prizes, slots 0 to 3 get prizes 0 to 3, slot
            // 4 gets prize 6, and prizes 4 and 5 are not shown.
            if (i < (cuenta - 1))
            {
                premio = premios.premios[i];
            }
            
            if (i == (totalPremios - 1) && cuenta > 0)
            {
                premio = premios.premios[cuenta - 1];
            } 

            // The final flag is true only for slot 4, whose seal is handled differently in
            // RellenarDia.
            this.RellenarDia(this.widgetsPremios[i], premio, sinMostrar, i == (totalPremios - 1));
        }
    }

    private void RellenarDia(WidgetsPremiosDailyBonus widget, PremioDailyBonus premio, bool sinMostrar, bool final)
    {
        if (premio == null)
        {
            widget.lbNombre.text = string.Empty;
            if (widget.spResalteDia != null)
            {
                NGUITools.SetActive(widget.spResalteDia, false);
            }
            NGUITools.SetActive(widget.anSello.gameObject, false);
            return;
        }

        // True when sinMostrar differs from obtenidohoy. In the hidden pass it draws prizes not
        // obtained today, and in the reveal pass only today's prize. In the reveal pass, slots
        // with other prizes keep what the hidden pass wrote.
        if ((sinMostrar && !premio.obtenidohoy) || (!sinMostrar && premio.obtenidohoy))
        {
            widget.lbNombre.text = premio.nombre;

            if (premio.imagen != null)
            {
                widget.spImagen.LoadTexture(Config.CDN, premio.imagen);
            }

            // Earlier slots always show their seal; the final slot shows it only once its prize is
            // today's.
            if (!final || premio.obtenidohoy)
            {
                NGUITools.SetActive(widget.anSello.gameObject, true);

                if (premio.obtenidohoy)
                {
                    widget.anSello.enabled = true;
                }
            }
            else
            {
                NGUITools.SetActive(widget.anSello.gameObject, false);
            }
        }
		
        // In the hidden pass, today's prize slot is blanked and its name and image go to the
        // separate today widget, which OnRecoger later makes visible.
        if (sinMostrar && premio.obtenidohoy)
        {
            widget.lbNombre.text = string.Empty;
            NGUITools.SetActive(widget.anSello.gameObject, false);

            widgetsPremioHoy.lbNombre.text = premio.nombre;
            widgetsPremioHoy.spImagen.LoadTexture(Config.CDN, premio.imagen);
        }

        // The highlight marks today's prize in both passes.
        if (widget.spResalteDia != null)
        {
            NGUITools.SetActive(widget.spResalteDia, premio.obtenidohoy);
        }        
    }

    /// <summary>
    /// Only changes the display; no request is made here. It swaps collect for exit, redraws the
    /// slots in reveal mode and plays the reveal tweens.
    /// </summary>
    public void OnRecoger()
    {
        NGUITools.SetActive(btnRecoger, false);
        NGUITools.SetActive(btnSalir, true);
		NGUITools.SetActive(RecompensaHoy, true);
        this.RecargarDias(false);

		if (anDesvelar != null)
		{
            UtilidadesNGUI.PlayAllTweens(anDesvelar, true, true);
		}
    }

	#region DATOS
    /// <summary>
    /// Filled from the JSON reply parsed by GetJSONCallback in GetDailyBonus.
    /// </summary>
    public class DatosDailyBonus
    {
        public List<PremioDailyBonus> premios;
        
    }
    
    public class PremioDailyBonus
    {
        public string nombre;
        public ImagenCacheable imagen;
        public bool obtenidohoy;
    }
    #endregion

    #region CORRUTINAS
    /// <summary>
    /// Returns the enumerator from ComunRed.GetDatos for the "home"/"getDailyBonus" request, so the
    /// caller has to run it with StartCoroutine, as BeginState does.
    /// </summary>
    public static IEnumerator GetDailyBonus(ComunRed.CallbackGen<DatosDailyBonus> callback)
    {
        return ComunRed.GetDatos("home", "getDailyBonus", ComunRed.GetJSONCallback<DatosDailyBonus>(callback));
    }
    #endregion

    #region WIDGETS
	[System.Serializable]
	public class WidgetsPremiosDailyBonus{
		public UILabel lbNombre; 
		public UIRemoteTexture spImagen;
		public UITweener anSello;
        public GameObject spResalteDia;
	}
    #endregion
}
