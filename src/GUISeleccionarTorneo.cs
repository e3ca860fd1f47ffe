/*
 * Lists tournaments as swipeable pages, one WidgetsTorneo card each, and handles playing, claiming
 * rewards and viewing prizes. BeginState asks the server for the list when there is no cached list
 * or no tournament selected; otherwise it rebuilds from the cache. The callback sorts the array
 * and builds the pages, and after a rebuild the page of Torneos.TorneoSeleccionado is restored one
 * frame later. OnSeleccionarTorneo remembers the tournament on screen and sets up the play button,
 * OnJugar acts on it, and a claimed reward removes it from the list. WidgetsPremioTorneo and
 * WidgetsTorneo fill prize rows and tournament cards.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;


/// <summary>
/// Tournament list, one page per tournament. The page index passed to OnSeleccionarTorneo is also
/// the index into _listaTorneos, so the list is sorted by name as the pages are.
/// </summary>
public class GUISeleccionarTorneo : GUIEstadoBase
{
    public UIPanelPageController pcListado;
    public UIGrid grListado;

    public GameObject PrefabTorneo;

    public UILabel lbBotonJugar;
    public GameObject goBotonJugar;
    public GameObject goCosteTiquets;
    public UILabel lbCosteTiquets;

    private Torneos.Torneo[] _listaTorneos;
    /// <summary>
    /// The tournament on the current page, set by OnSeleccionarTorneo and used by OnJugar; it is
    /// copied into Torneos.TorneoSeleccionado only when play is pressed.
    /// </summary>
    private Torneos.Torneo _torneoSeleccionado;
    
    /// <summary>
    /// Play button captions, loaded upper-cased on each BeginState.
    /// </summary>
    string msgRecoger;
	string msgContinuar;
	string msgJugar;


    public GUISeleccionarTorneo() {}

    public override void BeginState()
    {
        base.BeginState();

        

        // The cached list is reused only when a tournament is already selected, for example after
        // OnPremios or OnJugar set one.
        if (Torneos.TorneoSeleccionado == null || _listaTorneos == null)
        {
            StartCoroutine(UtilidadesRedTorneos.GetTorneos(GetListaTorneos));
            pnFullScreen.MostrarLoading(true);
        }
        else
        {
            ConfigurarElementos();
        }

		msgRecoger	= I18N.GetString("torneos_recoger").ToUpper();
		msgContinuar= I18N.GetString("torneos_continuar").ToUpper();
		msgJugar	= I18N.GetString("torneos_jugar").ToUpper();
    }


    public void OnVolver()
    {
        StateManager.Instance.currentState = "GUIRetos";
        //Esto forzara a que la siguiente vez que entremos debamos recargar la lista de torneos
        Torneos.LimpiarDatos();
    }

    /// <summary>
    /// A failed request brings no list: its message is shown instead of the pages.
    /// </summary>
    void GetListaTorneos(ErrorRedBase error, Torneos.Torneo[] status)
    {
        _listaTorneos = status;
        if (_listaTorneos != null)
        {
            Array.Sort(_listaTorneos, (a, b) => a.nombre.CompareTo(b.nombre));

            ConfigurarElementos();
        }
        else
        {
            ColaMensajes.EncolarMensajeBasicoServer(error);
        }
        // The loading overlay shown by BeginState is hidden on both success and failure.
        pnFullScreen.MostrarLoading(false);
    }



    void ConfigurarElementos()
    {
        // Old cards are gathered first and then destroyed immediately, so the grid lays out only
        // the new ones.
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in grListado.gameObject.transform)
        {
            children.Add(child.gameObject);
        }
        children.ForEach(child => GameObject.DestroyImmediate(child));
        

        foreach (Torneos.Torneo tor in _listaTorneos)
        {
            GameObject obj = NGUITools.AddChild(grListado.gameObject, PrefabTorneo);
            obj.name = tor.nombre;

            WidgetsTorneo wid = obj.GetComponent<WidgetsTorneo>();
            wid.Controlador = this;
            wid.Asignar(tor);
        }

        grListado.repositionNow = true;
        pcListado.Reset();


        // With no selected tournament, the page controller stays where Reset left it.
        if (Torneos.TorneoSeleccionado != null)
        {
            StartCoroutine(Reposicionar());
        }
      
    }


    /// <summary>
    /// Waits one frame so the grid has repositioned the new cards, then goes to the page whose card
    /// holds the selected tournament's idtorneo, searching inactive pages too. If no card matches,
    /// it falls back to the last page: with four pages left, that is page 3.
    /// </summary>
    IEnumerator Reposicionar()
    {
        yield return null;

        var lObjetos = new List<UIPanelPageElement>(pcListado.Grid.transform.GetComponentsInChildren<UIPanelPageElement>(true));

        var page = lObjetos.Find(obj =>
            {
                var widget = obj.GetComponent<WidgetsTorneo>();
                return widget != null ? widget.torneoActual.idtorneo == Torneos.TorneoSeleccionado.idtorneo : false;
            }
        );

        var idPage = page != null ? page.PageNumber : lObjetos.Count - 1;
        pcListado.GotoPage(idPage, false);

        yield return null;
    }


    public void OnPremios(Torneos.Torneo torneo)
    {
        Torneos.TorneoSeleccionado = torneo;

        StateManager.Instance.currentState = "GUIPremiosTorneo";
    }

    /// <summary>
    /// Finished tournaments are claimed on the server, tournaments whose requirements are met lead
    /// to GUIMenuRival, and any other queues a requirements message. Nothing happens before a page
    /// has been selected.
    /// </summary>
    public void OnJugar()
    {
        if (_torneoSeleccionado != null)
        {
            Torneos.TorneoSeleccionado = _torneoSeleccionado;

            if (Torneos.TorneoSeleccionado.finalizado)
            {
                StartCoroutine(UtilidadesRedTorneos.RecogerRecomensaTorneo(Torneos.TorneoSeleccionado.idtorneo, OnRecompensaRecogida));
                pnFullScreen.MostrarLoading(true);

            }
            else if (Torneos.TorneoSeleccionado.GetCumplido())
            {
                StateManager.Instance.currentState = "GUIMenuRival";
            }
            else
            {
                ColaMensajes.EncolarMensajeBasico(I18N.GetString("torneos_requisitosnocumplidos"));
            }
        }
    }

    public void OnSeleccionarTorneo(int pagina)
    {
        // Out-of-range pages are ignored and leave the previous selection and button state as they
        // were.
        if (_listaTorneos != null && pagina >= 0 && pagina < _listaTorneos.Length)
        {
            _torneoSeleccionado = _listaTorneos[pagina];
            bool finalizado = _listaTorneos[pagina].finalizado;
            bool gratis = _listaTorneos[pagina].costetickets == 0;
            
            bool puedeJugar = _listaTorneos[pagina].GetCumplido();
            
            // The play button shows only when requirements are met. With costetickets 5 and not
            // finished, it shows the cost "5" and msgJugar; with costetickets 0, it shows
            // msgContinuar and no cost; a finished tournament shows msgRecoger and no cost.
            NGUITools.SetActive(goBotonJugar, puedeJugar);
            if (puedeJugar)
            {
                NGUITools.SetActive(goCosteTiquets, !finalizado && !gratis);

                lbCosteTiquets.text = _listaTorneos[pagina].costetickets.ToString();

                lbBotonJugar.text = finalizado ? msgRecoger :
                                            (gratis ? msgContinuar : msgJugar);
            }

        }
    }



    public void OnRecompensaRecogida(ErrorRedBase error, ContenidoSobre enEspera)
    {
        // The server's message is queued whether or not the claim succeeded.
        ColaMensajes.EncolarMensajeBasico(error.mensaje);

        pnFullScreen.MostrarLoading(false);
        

        if (error.isOK)
        {
            // A claimed tournament is removed from the local list and its pages so it cannot be
            // claimed twice.
            List<Torneos.Torneo> lTorneos = new List<Torneos.Torneo>(_listaTorneos);
            lTorneos.Remove(_torneoSeleccionado);
            _listaTorneos = lTorneos.ToArray();
            _torneoSeleccionado = null;
            // Torneos.TorneoSeleccionado still holds the claimed tournament, so Reposicionar finds
            // no card for it and moves to the last page.
            ConfigurarElementos();

            // The player's answer to the inventory message goes to
            // OnRespuestaMensajeInventarioLleno, which either buys slots or leaves for
            // GUIGestionInventario.
            if (!enEspera.CabeTodo())
            {
                //Volcamos el inventario del servidor actualizado para ver lo que cabe y presentarselo al jugador.
                DatosJugador.Jugador.inventario = enEspera.inventario;
                DatosJugador.Jugador.ItemsNoCaben = enEspera.GetItemsNoCaben();
                ColaMensajes.EncolarMensajeInventario(enEspera.inventario.escudosAumento, OnRespuestaMensajeInventarioLleno);
            }
        }
    }

    public void OnRespuestaMensajeInventarioLleno(bool respuesta)
    {
        if (respuesta == true)
        {
            //El usuario ha aceptado pagar el sobre
            DatosJugador.ComprarSlotsInventarioYGuardarMateriales();
        }
        else
        {
            //Ha dicho que no quiere comprar.
            StateManager.Instance.currentState = "GUIGestionInventario";
        }
    }
}


public class WidgetsPremioTorneo : MonoBehaviour
{
    public WidgetsElementoPremioTorneo widgets;

    public Torneos.PremioTorneo premioActual;

    public void Asignar(Torneos.PremioTorneo _premio)
    {
        // Checked in this order: equal bounds use the single-position format, so 0 and 0 also land
        // here. A posmax of 0 uses the open-ended format with posmin only, and anything else, such
        // as 2 and 5, uses the range format.
        if (_premio.posmin == _premio.posmax)
        {
            widgets.lbRango.text = string.Format(I18N.GetString("torneos_premios_formatorangounico"), _premio.posmin.ToString());
        }
        else if (_premio.posmax == 0)
        {
            widgets.lbRango.text = string.Format(I18N.GetString("torneos_premios_formatorangoindefinidomax"), _premio.posmin.ToString());
        }
        else
        {
            widgets.lbRango.text = string.Format(I18N.GetString("torneos_premios_formatorangos"), _premio.posmin.ToString(), _premio.posmax.ToString());
        }


        widgets.rRecompensas.Configurar(_premio.escudos, _premio.creditos, _premio.fama, _premio.objetos, _premio.materiales);
    }
}

/// <summary>
/// Inspector-assigned references for one tournament card; WidgetsTorneo.Asignar always toggles
/// dtEnMarcha and dtARecoger as opposites.
/// </summary>
[System.Serializable]
public class WidgetsPiezaTorneo
{
    public UILabel lbNombre;
    public UILabel lbDias;
    public UILabel lbHoras;
    public UILabel lbMins;
    public UILabel lbPosicion;
    public UILabel lbPuntos;
    public UILabel lbRequisitos;
    public UIRemoteTexture spIcono;

    public GameObject dtEnMarcha;
    public GameObject dtARecoger;

    public UIBloqueRecompensas brTusPremios;
}

public class WidgetsTorneo : MonoBehaviour
{
    public WidgetsPiezaTorneo widgets;

    public GUISeleccionarTorneo Controlador;

    public Torneos.Torneo torneoActual;

    /// <summary>
    /// A zero position or zero points show as "-". Other values use N0, so 12345 shows with the
    /// current culture's group separator, such as 12,345.
    /// </summary>
    public void Asignar(Torneos.Torneo _tor)
    {
        torneoActual = _tor;
        widgets.lbNombre.text = _tor.nombre;
        widgets.lbPosicion.text = _tor.posicion != 0 ? _tor.posicion.ToString("N0") : "-";
        widgets.lbPuntos.text = _tor.puntos != 0 ? _tor.puntos.ToString("N0") : "-";

        if (_tor.imagen != null)
        {
            widgets.spIcono.LoadTexture(Config.CDN, _tor.imagen);
        }


        // A finished tournament shows the claim section with its prize; a running one shows its
        // requirements and time left.
        NGUITools.SetActive(widgets.dtARecoger, _tor.finalizado);
        NGUITools.SetActive(widgets.dtEnMarcha, !_tor.finalizado);

        if (!_tor.finalizado)
        {
            string cad = string.Empty;
            
            // Each requirement becomes one line wrapped in an NGUI colour tag, one colour for met
            // and another for unmet, and closed by [-].
            foreach (Torneos.RequisitoTorneo req in _tor.requisitos)
            {
                if (!req.cumplido)
                {
                    cad += "[" + "E75262" + "]" + req.texto + "[-]" + "\n";
                }
                else
                {
                    cad += "[" + "82BB5A" + "]" + req.texto + "[-]" + "\n";
                }
            }
     
            widgets.lbRequisitos.text = cad;

            // Padded to two digits, so 7 days shows as 07.
            widgets.lbDias.text = _tor.dias.ToString("00");
            widgets.lbHoras.text = _tor.horas.ToString("00");
            widgets.lbMins.text = _tor.minutos.ToString("00");
        }
        else
        {
            Torneos.PremioTorneo premioMiTorneo = _tor.GetPremio();
            
            if (premioMiTorneo != null)
            {
                widgets.brTusPremios.Configurar(premioMiTorneo.escudos, premioMiTorneo.creditos, premioMiTorneo.fama, premioMiTorneo.objetos, premioMiTorneo.materiales);
            }
            else
            {
                // Without a prize for this player, the block is configured with zeros and null
                // lists.
                widgets.brTusPremios.Configurar(0, 0, 0, null, null);
            }
            
        
        }
       
    }

    public void OnPremios()
    {
        Controlador.OnPremios(torneoActual);
    }
}

[System.Serializable]
public class WidgetsElementoPremioTorneo
{
    public UILabel lbRango;
    public UIBloqueRecompensas rRecompensas;
}
