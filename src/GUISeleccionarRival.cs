/*
 * Drives the pre-match screen that shows the player and the rival side by side, each with its own
 * camera. It shows the player's name, level and stats with current equipment, the rival's name,
 * level, shield and looks, and the select and play buttons. State is shared through the static
 * Retos and Torneos classes. BeginState refreshes everything and clears _detallesPedidos; Update
 * then asks the server once for the selected rival's details, and ObtenerDetallesPersonaje stores
 * them in Retos.DetallesRival and redraws the rival side and buttons. Play loads the JugarReto
 * level once details exist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUISeleccionarRival : GUIEstadoBase
{
    public UnityEngine.Camera CamaraJugador1;
    public UnityEngine.Camera CamaraJugador2;
    public Transform Jugador1;
    public Transform Jugador2;

    public UILabel LabelTitulo;

    public GameObject LabelJugador;
    public GameObject LabelOponente;
    public GameObject LabelNivelJugador;
    public GameObject LabelNivelOponente;
    public GameObject LabelNombreNivelOponente;

    public GameObject CartelAtaque;
    public GameObject CartelDefensa;
    public GameObject CartelMoral;
    public GameObject CartelTecnica;
    public GameObject CartelVelocidad;

    public GameObject BotonJugar;
    public GameObject BotonSeleccionar;
    public GameObject LabelSeleccionarOponente;
    public GameObject ContenedorInferior;

    public GameObject EscudoOponente;
    public GameObject EscudoJugador;

    public GameObject SpinnerCargandoRival;

   ControlesJugador _rotarJugador1;
   ControlesJugador _rotarJugador2;

    /// <summary>
    /// Set once the rival-details request has started, so Update does not send it again every
    /// frame. BeginState clears it, and a failed request leaves it set, so there is no retry until
    /// the state is entered again.
    /// </summary>
    bool _detallesPedidos = false;

    public GUISeleccionarRival() { }


    public override void Start()
    {
        base.Start();

    }

    public override void Awake()
    {
        base.Awake();

        // Both character cameras stay off outside this state: BeginState turns them on and
        // EndState turns them off again.
        CamaraJugador1.enabled = false;
        CamaraJugador2.enabled = false;
    }



    public override void BeginState()
    {
        base.BeginState();

        CamaraJugador1.enabled = true;
        CamaraJugador2.enabled = true;
        
        if (Retos.DetallesRival == null)
        {
            // Si no hay rival, cambiamos el material del personaje
            // por defecto del equipaje del rival.
            Character character = Jugador2.GetComponentInChildren<Character>();
            if (character != null)
            {
                character.SetOverrideMaterial();
            }
        }
 
        
        ActualizarDetallesRival();
        ActualizarBotones(true);

        // Cleared after the rival panel is drawn, so that Update requests details for a selected
        // rival whose details are still missing.
        _detallesPedidos = false;

        DatosJugador.ActualizarHabilidades();
        DatosJugador.ActualizarEquipoYEquipamiento();
        
        _rotarJugador1 = Jugador1.GetComponent<ControlesJugador>();
        _rotarJugador2 = Jugador2.GetComponent<ControlesJugador>();

        // Both characters are framed with the camera position mapped from the shirt slot.
        _rotarJugador1.CambiarZoom(
            EInventarioSlot.Camiseta.ToPosicionCamara(), true
            );

        _rotarJugador2.CambiarZoom(
            EInventarioSlot.Camiseta.ToPosicionCamara(), true);

        pnFullScreen.OcultarFondo();

        // ActualizarDatosJugador waits until DatosJugador has no pending requests before reading
        // stats, so the values shown reflect any refresh still in progress.
        StartCoroutine(ActualizarDatosJugador());

        LabelTitulo.text = 
            Torneos.TorneoSeleccionado != null? 
                I18N.GetString("retos_torneo").ToUpper() : 
                I18N.GetString("retos_reto").ToUpper();

        NGUITools.SetActive(SpinnerCargandoRival, false);
    }

    public override void EndState()
    {
        base.EndState();

        CamaraJugador1.enabled = false;
        CamaraJugador2.enabled= false;

    }

    void GoPlayChallenge() {
        if (Retos.DetallesRival != null)
        {
            // Tickets are required only for a plain challenge. With no tournament, a negative
            // Retos.IdTrabajo and 0 tickets, the recharge message is queued; the same player
            // inside a tournament goes straight to JugarReto.
            if (Torneos.TorneoSeleccionado == null && Retos.IdTrabajo < 0 && DatosJugador.Jugador.recursos.ticketsactual <= 0)
            {
                ColaMensajes.EncolarMensajeRecargaTickets();
            }
            else
            {
                StateManager.Instance.LoadLevel("JugarReto");
            }
        }
        else
        {
            FTBDebug.LogError("No hay rival seleccionado !");
        }
    }


    void MostrarHabilidad(GameObject container, string jugador, bool hay_rival)
    {
        // Every UILabel under the container named exactly "Valor Jugador" receives the value;
        // other labels are left as they are.
        UILabel[] labels = container.GetComponentsInChildren<UILabel>();
        foreach (UILabel label in labels)
        {
            if (label.name == "Valor Jugador")
            {
                label.text = jugador;
            }
        }
        // An optional direct child named "Candado" is shown when a rival is selected and hidden
        // otherwise.
        var lockTransform = container.transform.Find("Candado");
        
        if (lockTransform)
        {
            NGUITools.SetActive(lockTransform.gameObject, hay_rival);
        }
    }

    /// <summary>
    /// Polls once per frame until DatosJugador has no pending requests. It then writes the account
    /// name (NONAME when Config.ConfigActual is null) and the level, and fills the five stat boxes
    /// from the stats with current equipment.
    /// </summary>
    IEnumerator ActualizarDatosJugador()
    {
        //Actualizamos datos del jugador
        while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            yield return null;
        }

        if (LabelJugador != null && DatosJugador.Jugador != null)
        {
            string nombre = "noname".ToUpper();
            if (Config.ConfigActual != null)
            {
                nombre = Config.ConfigActual.cuenta.nombreusuario.ToUpper();
            }
            string level = string.Format("{0}", DatosJugador.Jugador.recursos.nivel);

            LabelJugador.GetComponent<UILabel>().text = nombre;
            LabelNivelJugador.GetComponent<UILabel>().text = level;
        }

        Jugador_Habilidades habilidades;
        if (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            habilidades = new Jugador_Habilidades();
        }
        else
        {
            habilidades = DatosJugador.Jugador.GetHabilidadesConEquipoActual();
        }


        // Drives the Candado icon on each stat box; it depends on a rival being selected, not on
        // its details being loaded.
        bool hay_rival = false;
        if (Retos.RivalSeleccionado != null)
        {
            hay_rival = true;
        }

        MostrarHabilidad(CartelAtaque, habilidades.ataque.ToString(), hay_rival);
        MostrarHabilidad(CartelDefensa, habilidades.defensa.ToString(), hay_rival);
        MostrarHabilidad(CartelMoral, habilidades.moral.ToString(), hay_rival);
        MostrarHabilidad(CartelTecnica, habilidades.tecnica.ToString(), hay_rival);
        MostrarHabilidad(CartelVelocidad, habilidades.velocidad.ToString(), hay_rival);
    }

    /// <summary>
    /// Runs only when rival details exist. It loads the rival shield from the CDN, then rebuilds
    /// the rival character while its camera is off and the spinner is shown. It waits for the
    /// character to be ready both before applying the looks and after, and only then saves the
    /// configuration and turns the camera back on.
    /// </summary>
    IEnumerator ActualizarImagenRival()
    {
        if (Retos.DetallesRival != null)
        {
            if (Retos.DetallesRival.imagenescudo != null)
            {
                var tex = EscudoOponente.GetComponentInChildren<UIRemoteTexture>();
                if (tex != null)
                {
                    tex.LoadTexture(Config.CDN, Retos.DetallesRival.imagenescudo);
                }
            }
            else
            {
                Debug.LogWarning(
                   "GUISeleccionarRival:ActualizarImagenRival: Cargar escudo del jugador del CDN ajeno si es necesario!"
                    );
            }

            CamaraJugador2.enabled = false;

            NGUITools.SetActive(SpinnerCargandoRival, true);
            
            // Cambia el aspecto del personaje.
            Character char_oponente = Jugador2.GetComponentInChildren<Character>();
            if (char_oponente != null)
            {
                while (!char_oponente.IsCharacterReady)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Without physical data the rival gets a random skin from a random seed; without
                // equipment its outfit is left unchanged.
                var chars = Retos.DetallesRival.fisico;
                
                Equipo equipo = Retos.DetallesRival.equipacion;

                if(chars != null)
                {
                    Debug.Log("Cambiando fisico de oponente");
                    char_oponente.SetSkinOptions(
                        chars.cabeza,
                        chars.pelo,
                        chars.piel,
                        chars.colorpelo,
                        0,
                        0);
                }
                else
                {
                    Debug.LogWarning("El oponente no tiene fisico");
                    char_oponente.ShowRandomWithSkin(Random.Range(0, int.MaxValue));
                }

                if(equipo != null)
                {
                    Debug.Log("Cambiando equipo del oponente");
                    char_oponente.ShowFromEquipo(equipo);
                }
                else
                {
                    Debug.LogWarning("El oponente no tiene equipo");
                }

                while (!char_oponente.IsCharacterReady)
                {
                    yield return new WaitForEndOfFrame();
                }

                // Saved only after the second ready wait, so the stored configuration includes the
                // new skin and outfit.
                char_oponente.SaveConfig();
                    
            }

            // Also reached when no Character component is found, so the spinner and camera are
            // restored either way.
            NGUITools.SetActive(SpinnerCargandoRival, false);

            CamaraJugador2.enabled = true;
        }

       

        
    }

    /// <summary>
    /// Name and level come from Retos.RivalSeleccionado, which exists before the details do. With
    /// no rival, both labels become empty and the shield and level label are hidden.
    /// </summary>
    void ActualizarDetallesRival()
    {

        string nombre = string.Empty;
        string level = string.Empty;

        if (Retos.RivalSeleccionado != null)
        {
            nombre = Retos.RivalSeleccionado.nombre;
            level = Retos.RivalSeleccionado.nivel.ToString();

            
            NGUITools.SetActive(EscudoOponente, true);
            NGUITools.SetActive(LabelNombreNivelOponente, true);
          
        }
        else
        {
            NGUITools.SetActive(EscudoOponente, false);
            NGUITools.SetActive(LabelNombreNivelOponente, false);
        }

        UILabel labelNombre = LabelOponente.GetComponent<UILabel>();
        labelNombre.text = nombre.ToUpper();

        UILabel labelNivel = LabelNivelOponente.GetComponent<UILabel>();
        labelNivel.text = level;

        //Actualizamos la informacion del jugador por si han cambiado los detalles de los personajes:
        StartCoroutine(ActualizarDatosJugador());

        // The appearance coroutine does nothing until Retos.DetallesRival is set, which is why
        // ObtenerDetallesPersonaje calls this method again.
        StartCoroutine(ActualizarImagenRival());
    }

    void ObtenerDetallesPersonaje(ErrorRedBase error, Retos.DetalleRival status)
    {
        if (error.isOK)
        {
            Retos.DetallesRival = status;
            ActualizarDetallesRival();

            // Passing false keeps the bottom container tweens from replaying when details arrive
            // after the screen is already shown.
            ActualizarBotones(false);
            
        }
        else
        {
            Debug.LogWarning("ObtenerDetallesPersonaje: Error " + error.codigo);
            
        }
    }

    /// <summary>
    /// reset_container replays the bottom container tweens: BeginState passes true and the details
    /// callback passes false.
    /// </summary>
    void ActualizarBotones(bool reset_container)
    {
        if (BotonSeleccionar != null)
        {
            // The select button appears only for a plain challenge with no tournament id. Its
            // sprite is fully opaque before a rival is picked and transparent after.
            bool visible = Retos.IdTrabajo < 0 && Torneos.GetId() == null;

            NGUITools.SetActive(BotonSeleccionar.gameObject, visible);

            if (visible)
            {
                UISprite s = BotonSeleccionar.GetComponentInChildren<UISprite>();
                if (s != null)
                {
                    s.alpha = Retos.RivalSeleccionado == null ? 1 : 0;
                }
            }
        }

        if (BotonJugar != null)
        {
            // Play needs loaded details, not just a selected rival. The ticket icon and count show
            // only outside tournaments with a negative Retos.IdTrabajo, matching the ticket check
            // in GoPlayChallenge.
            bool visible = Retos.DetallesRival != null;
            Debug.Log("Activating play button " + visible);

            NGUITools.SetActive(BotonJugar.gameObject, visible);

            if (visible)
            {

                UtilidadesNGUI.PlayAllTweens(BotonJugar, true, true);

                var ticketIco = BotonJugar.transform.Find("IconoTicket");
                var ticketLab = BotonJugar.transform.Find("LabelTickets");
                var ticketsVisibles = Retos.IdTrabajo < 0 && Torneos.TorneoSeleccionado == null;
                
                if (ticketIco != null)
                {
                    NGUITools.SetActive(ticketIco.gameObject, ticketsVisibles);
                }
                
                if (ticketLab != null)
                {
                    NGUITools.SetActive(ticketLab.gameObject, ticketsVisibles);
                }
            }
        }

        if (ContenedorInferior != null && reset_container)
        {
            UtilidadesNGUI.PlayAllTweens(ContenedorInferior, true, true);
        }


        if (LabelSeleccionarOponente != null)
        {
            // Prompts the player to choose an opponent while none is selected, and only when
            // Retos.IdTrabajo is negative.
            bool visible = Retos.IdTrabajo < 0 && Retos.RivalSeleccionado == null;

            NGUITools.SetActive(LabelSeleccionarOponente, visible);
        }

    }

    public override void Update()
    {
        base.Update();

        // Fires once per entry into the state, on the first frame that has a selected rival
        // without details. The answer arrives in ObtenerDetallesPersonaje, whether it succeeds or
        // fails.
        if (!_detallesPedidos
            && Retos.RivalSeleccionado != null
            && Retos.DetallesRival == null)
            
        {
            _detallesPedidos = true;

            // A negative Retos.IdTrabajo requests a rival's details and any other value a boss's;
            // both use the rival's idpersonaje and idjuego.
            if (Retos.IdTrabajo < 0)
            {
                StartCoroutine(
            UtilidadesRedRetos.GetDetalleRival(
                Retos.RivalSeleccionado.idpersonaje,
                Retos.RivalSeleccionado.idjuego,
                ObtenerDetallesPersonaje)
                );
            }
            else 
            {
                 StartCoroutine(
                    UtilidadesRedRetos.GetDetalleBoss(
                    Retos.RivalSeleccionado.idpersonaje,
                    Retos.RivalSeleccionado.idjuego,
                    ObtenerDetallesPersonaje)
                    );
            }

        }
    }

    void BackButtonPressed()
    {
        Debug.Log("Back button pressed");

        // With a negative Retos.IdTrabajo, back returns to GUIRetos, or to GUIMenuRival inside a
        // tournament. Otherwise it loads the Carrera level instead of changing state.
        if (Retos.IdTrabajo < 0)
        {
            string state_name = "GUIRetos";
            if (Torneos.TorneoSeleccionado != null)
            {
                state_name = "GUIMenuRival";
            }

            Debug.Log("Back button will go to ..." + state_name);

            StateManager.Instance.currentState = state_name;

        }
        else
        {
            StateManager.Instance.LoadLevel("Carrera");
        }
    }

    void GoSelectRival()
    {
        // Opponent selection happens in the GUIMenuRival state.
        StateManager.Instance.currentState = "GUIMenuRival";
    }
}
