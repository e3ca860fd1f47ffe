/*
 * Runs the clothing shop screen. Entering the state records the character's current outfit and
 * requests fresh shop data, plus team and equipment data when the team is empty. Update then polls
 * until the player data has no pending requests and rebuilds the list for the selected slot.
 * Clicking a row previews that item on the character, with a spinner shown until the character is
 * ready again; clearing the preview or leaving the state restores the recorded outfit. A confirmed
 * purchase and a paid refresh both reload the list the same way, while Update counts down to the
 * next automatic refresh.
 */
using UnityEngine;

public class GUITiendaObjetos : GUIEstadoBase
{
    public UITweener AnimacionVentana;

    public UIGrid ListadoItems;
    public UIDraggablePanel PanelItems;
    public GameObject PrefabItems;

    public UILabel lbTiempoRestante;
    public UILabel lbCosteActualizar;
    public UIRemoteTexture spIconoEscudos;

    public UILabel lbNombreObjetoActual;

    public GameObject Incremento1;
    public UILabel lbIncremento1;
    public UISprite spIncremento1;
    public GameObject Incremento2;
    public UILabel lbIncremento2;
    public UISprite spIncremento2;
    public GameObject Incremento3;
    public UILabel lbIncremento3;
    public UISprite spIncremento3;

    public Character PersonajeVestible;

    public UILabel lbSinElementos;

    public GameObject SpinnerEquipando;
    public GameObject TexturaJugador;

    private ControlesJugador _controlesJugador;

    /// <summary>
    /// Slot whose shop items are listed. It starts at Camiseta and is changed only by the On*
    /// buttons, each of which also moves the camera.
    /// </summary>
    private EInventarioSlot filtroActual = EInventarioSlot.Camiseta;

    /// <summary>
    /// Time left until the shop list refreshes. MostrarItemsTienda resets it from the server value,
    /// and Update lowers it every frame.
    /// </summary>
    private System.TimeSpan restante;

    /// <summary>
    /// Set after each request to DatosJugador. Update clears it and rebuilds the list once
    /// ResolviendoPeticiones is false, so the list is never built from half-loaded data.
    /// </summary>
    private bool cargandoDatos;

    private string CabeceraActualizacion;

    /// <summary>
    /// Outfit config captured in BeginState, before any preview, and reapplied whenever the preview
    /// is cleared or the state ends.
    /// </summary>
    private string strRopaOriginalPersonaje;

    /// <summary>
    /// Item currently being previewed. Assign it through probandoActual so the highlight and the
    /// character are updated.
    /// </summary>
    private ObjetoComprableTienda _probando;
    /// <summary>
    /// Item held between ComprarItem and the confirmation callback.
    /// </summary>
    private Item comprando;

    /// <summary>
    /// Started and stopped by name so StopCoroutine can cancel it. It returns at once if nothing is
    /// being previewed or the character is still busy.
    /// </summary>
    private System.Collections.IEnumerator RutinaProbarItem()
    {
        if(PersonajeVestible.IsCharacterReady && (this._probando != null))
        {
            NGUITools.SetActive(SpinnerEquipando, true);
            NGUITools.SetActive(TexturaJugador, false);

            PersonajeVestible.ShowItem(this._probando.objetoMostrado);
            // Polls once per frame. The spinner stays visible and the player texture hidden until
            // the character reports ready.
            while(!PersonajeVestible.IsCharacterReady)
            {
                yield return new WaitForEndOfFrame();
            }

            NGUITools.SetActive(SpinnerEquipando, false);
            NGUITools.SetActive(TexturaJugador, true);
        }
    }

    /// <summary>
    /// The setter unhighlights the previous row when the value changes. A non-null value restarts
    /// the preview coroutine, and null puts the recorded outfit back.
    /// </summary>
    private ObjetoComprableTienda probandoActual
    {
        get { return this._probando; }
        set 
        {
            if(this._probando != null && this._probando != value)
            {
                this._probando.Resaltar(false);
            }
            this._probando = value;
            if(value != null)
            {
                // Stopping first keeps only one preview coroutine running when rows are clicked
                // quickly.
                StopCoroutine("RutinaProbarItem");
                StartCoroutine("RutinaProbarItem");
            }
            else
            {
                PersonajeVestible.ShowFromConfig(this.strRopaOriginalPersonaje);
            }
        }
    }

    public override void Start()
    {
        base.Start();
        // The camera controls are taken from the character; the On* handlers use them to zoom.
        this._controlesJugador = this.PersonajeVestible.GetComponent<ControlesJugador>();
        this.CabeceraActualizacion = I18N.GetStringCap("tienda_actualizaciondelista").ToUpper();
    }

    public override void BeginState()
    {
        base.BeginState();

        // Taken here, on each entry, so a preview is always undone back to the outfit worn when
        // the shop opened.
        this.strRopaOriginalPersonaje = this.PersonajeVestible.GetConfigString();
        NGUITools.SetActive(SpinnerEquipando, false);
        NGUITools.SetActive(TexturaJugador, true);
        
        DatosJugador.ActualizarDatosTiendaObjetos();
        // Equipment is requested only when the team is empty. MostrarItemsTienda reads the
        // equipped item for the current slot.
        if(DatosJugador.Jugador.equipo.IsVacio())
        {
            DatosJugador.ActualizarEquipoYEquipamiento();
        }

        // The list is not built here; Update builds it after the requests above resolve.
        this.cargandoDatos = true;

        this.pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondotienda"]);
    }

    public override void EndState()
    {
        // Restored before the base EndState so a preview never outlives the shop.
        this.PersonajeVestible.ShowFromConfig(this.strRopaOriginalPersonaje);

        base.EndState();
    }

    public void OnCerrar()
    {
        // Switches back to the main shop state and plays the window tween in the opposite
        // direction. Clearing eventReceiver afterwards stops that tween from notifying this
        // object.
        StateManager.Instance.currentState = "GUITienda";
        AnimacionVentana.Toggle();
        AnimacionVentana.eventReceiver = null;
    }

    public override void Update()
    {
        base.Update();

        if(this.cargandoDatos && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
        {
            this.cargandoDatos = false;
            MostrarItemsTienda();
        }

        // deltaTime in seconds is turned into ticks. For example, 0.02 s times 10,000,000 ticks
        // per second is 200,000 ticks. Once the value goes negative, ToStringFormatShort prints no
        // components.
        this.restante -= new System.TimeSpan((long)(Time.deltaTime * System.TimeSpan.TicksPerSecond));
        // The [FFFFFF]…[-] markup colours the remaining time white and then restores the previous
        // colour.
        this.lbTiempoRestante.text = this.CabeceraActualizacion + " [FFFFFF]" + this.restante.ToStringFormatShort() + "[-]";
    }

    public void MostrarItemsTienda()
    {
        // Any running preview is stopped and the spinner reset, because the rows it refers to are
        // about to be destroyed.
        StopCoroutine("RutinaProbarItem");
        NGUITools.SetActive(SpinnerEquipando, false);
        NGUITools.SetActive(TexturaJugador, true);

        PanelItems.ResetPosition();

        // Children are first copied into a list so the transform is not changed while it is being
        // enumerated.
        var children = new System.Collections.Generic.List<GameObject>();
        foreach(Transform child in ListadoItems.gameObject.transform)
        {
            children.Add(child.gameObject);
        }
        // DestroyImmediate removes the old rows at once, before the new ones are added and the
        // grid repositions.
        children.ForEach(child => DestroyImmediate(child));
        ListadoItems.repositionNow = true;
        PanelItems.ResetPosition();

        var hayElementos = false;
        // Only items whose category equals filtroActual get a row. Each row is given this screen
        // as its controller.
        foreach(Item item in DatosJugador.Jugador.tienda.objetos)
        {
            if(item.GetCategoria() != this.filtroActual)
            {
                continue;
            }
            var go = NGUITools.AddChild(ListadoItems.gameObject, this.PrefabItems);
            go.name = item.nombre;
            var comp = go.GetComponent<ObjetoComprableTienda>();
            comp.Controlador = this;
            comp.ActualizarComponenteSlot(item);
            hayElementos = true;
        }
        ListadoItems.repositionNow = true;
        PanelItems.ResetPosition();

        // The server value is in seconds; for example, 3600 gives a countdown of one hour.
        this.restante = new System.TimeSpan(DatosJugador.Jugador.tienda.tiemporecargaobjetos * System.TimeSpan.TicksPerSecond);
        this.lbCosteActualizar.text = DatosJugador.Jugador.tienda.costerecargaobjetos.ToString();
        // Setting this to null clears the last highlight and puts the recorded outfit back on the
        // character.
        probandoActual = null;
        // Vamos a ir actualizando la info sobre la caja del equipo/item actual
        var objeto = DatosJugador.Jugador.equipo.GetItemSlot(this.filtroActual);
        lbNombreObjetoActual.text = objeto.nombre;
        // Up to three base increments (indices 0, 1 and 2) are shown, and each missing one hides
        // its box. Non-negative values get a plus sign: 5 becomes "+5", 0 becomes "+0" and -2
        // stays "-2".
        var inc = objeto.GetIncrementoBase(0);
        if(inc != null)
        {
            NGUITools.SetActive(Incremento1, true);
            lbIncremento1.text = ((inc.Mejora >= 0) ? "+" : string.Empty) + inc.Mejora.ToString();
            spIncremento1.spriteName = "icono-habilidad-" + inc.Atributo;
        }
        else
        {
            NGUITools.SetActive(Incremento1, false);    
        }
        inc = objeto.GetIncrementoBase(1);
        if(inc != null)
        {
            NGUITools.SetActive(Incremento2, true);
            lbIncremento2.text = ((inc.Mejora >= 0) ? "+" : string.Empty) + inc.Mejora.ToString();
            spIncremento2.spriteName = "icono-habilidad-" + inc.Atributo;
        }
        else
        {
            NGUITools.SetActive(Incremento2, false);    
        }
        inc = objeto.GetIncrementoBase(2);
        if(inc != null)
        {
            NGUITools.SetActive(Incremento3, true);
            lbIncremento3.text = ((inc.Mejora >= 0) ? "+" : string.Empty) + inc.Mejora.ToString();
            spIncremento3.spriteName = "icono-habilidad-" + inc.Atributo;
        }
        else
        {
            NGUITools.SetActive(Incremento3, false);
        }

        // The empty-list label appears only when no item matched. Its key carries the slot name,
        // for example "tienda_sinelementos_Botas".
        NGUITools.SetActive(lbSinElementos.gameObject, !hayElementos);
        if(!hayElementos)
        {
            lbSinElementos.text = I18N.GetString("tienda_sinelementos_" + filtroActual.ToString());
        }
    }

    public void ComprarItem(Item aComprar)
    {
        // The item is stored so the confirmation callback knows what to buy. The message title and
        // text are formatted with the item name before the message is queued.
        comprando = aComprar;
        var mensaje = Config.ConfigActual.config.GetMensaje("tienda_confirmacioncompra");
        mensaje.titulo = string.Format(mensaje.titulo, comprando.nombre);
        mensaje.mensaje = string.Format(mensaje.mensaje, comprando.nombre);
        mensaje.imagen = comprando.imagen;
        ColaMensajes.EncolarMensajeBasicoServerConfirmacion(mensaje, ComprarItemConfirmado);     
    }

    public void ComprarItemConfirmado(bool aceptar)
    {
        // Declining does nothing more; comprando keeps its value until the next purchase starts.
        if(!aceptar)
        {
            return;
        }
        DatosJugador.ComprarObjetoTienda(comprando.idobjeto);
        // The list reloads through Update once the purchase request resolves.
        cargandoDatos = true;
    }

    public void ProbarItem(ObjetoComprableTienda obj)
    {
        probandoActual = obj;
    }

    public void ActualizarLista()
    {
        // After this refresh request, Update rebuilds the list once the request resolves.
        DatosJugador.ActualizarObjetosTiendaConEscudos();
        cargandoDatos = true;
    }

    /// <summary>
    /// Each slot handler zooms the camera to the matching position and then rebuilds the list for
    /// that slot.
    /// </summary>
    public void OnCamisetas()
    {
        this._controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Camiseta, false);
        this.filtroActual = EInventarioSlot.Camiseta;
        this.MostrarItemsTienda();
    }

    public void OnPantalones()
    {
        this._controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Pantalon, false);
        this.filtroActual = EInventarioSlot.Pantalon;
        this.MostrarItemsTienda();
    }

    public void OnMedias()
    {
        this._controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Medias, false);
        this.filtroActual = EInventarioSlot.Medias;
        this.MostrarItemsTienda();
    }
    
    public void OnBotas()
    {
        this._controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Botas, false);
        this.filtroActual = EInventarioSlot.Botas;
        this.MostrarItemsTienda();
    }

    public void OnAmuletos()
    {
        this._controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Amuleto, false);
        this.filtroActual = EInventarioSlot.Amuleto;
        this.MostrarItemsTienda();
    }

    public void OnBalones()
    {
        // Same pattern as the other slot handlers: EPosicionesCamaraJugador and EInventarioSlot
        // share the value for each slot.
        this._controlesJugador.CambiarZoom(EPosicionesCamaraJugador.Balon, false);
        this.filtroActual = EInventarioSlot.Balon;
        this.MostrarItemsTienda();
    }
}
