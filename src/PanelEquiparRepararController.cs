/*
 * Drives the equip/repair panel, which shows either the six equipment slots with their current
 * items or the inventory items for one chosen slot, and switches the title key, back button and
 * camera zoom to match. Each frame, Update waits while aLaEspera is set and the player's data is
 * still resolving requests, then Reset rebuilds the view from DatosJugador or, for a rival, from
 * Retos.DetallesRival. Equip, repair, repair-all and break actions change the data through
 * DatosJugador and set aLaEspera again, so the view is rebuilt only after synchronisation. Two
 * PlayerPrefs keys carry the last slot and the last item between rebuilds.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PanelEquiparRepararController : MonoBehaviour {
	
	public UILabel lbTituloGeneral;
	// Resúmen habilidades
	public ResumenHabilidades resumenHabilidades;
	// Botón Reparar Todo
	public WidgetsBotonRepararTodo RepararTodo;
	
	// Incrementos
    public WidgetsObjeto Camiseta;
	public WidgetsObjeto Pantalon;
	public WidgetsObjeto Medias;
	public WidgetsObjeto Botas;
	public WidgetsObjeto Balon;
	public WidgetsObjeto Amuleto;
	
	// Prefab botones items
	public GameObject PrefabItems;
	
	// Listado items
	public UIGrid ListadoSlots;
	
	// Listado items
	public UIGrid ListadoItems;
	
	// Botón back
	public GameObject btnBack;
	
	// Ningún elemento listado
	public UILabel lbNingunElementoListado;
	
	// Indica si se abre el panel como menú de equipar
	public bool isMenuEquipar = false;
	
	// Indica si se abre el panel en el final de un reto donde solo se muestra equipo
	public bool isFinalReto = false;
	
	// Indica si el panel muestra los datos del jugador o del rival
	public bool isJugador = true;

	// Prefab del jugador
	public GameObject Jugador;
	
	/// <summary>
	/// Parent screen that owns the equipping spinner and the player texture toggled while an item
	/// is swapped; it is also told of a possible inventory conflict after an item is broken.
	/// </summary>
	public GUIJugador Padre;
	
	/// <summary>
	/// Rival skills with the rival's equipment bonuses applied, rebuilt in Reset whenever the panel
	/// shows a rival.
	/// </summary>
	private Jugador_Habilidades habilidadesIncrementadas;
	
	// Identifica el slot donde se ha hecho click
	private EInventarioSlot? slotActual = null;
	
	// Indica si está la pantalla a la espera de sincronizar con inventario
	private bool aLaEspera = true;
	
	/// <summary>
	/// Item waiting for break confirmation; OnRomper sets it and OnRomperConfirmado reads it,
	/// because the callback only receives the yes/no answer.
	/// </summary>
	private Item objetoActual;
	
	// Propiedades internas
	
	private void Reactivar() {
		// Marca el panel que debe regargar
		aLaEspera = true;
	}
	
	/// <summary>
	/// The rival view skips the wait because it does not depend on the player's pending requests.
	/// The flag is cleared before Reset, so Reset runs once each time the flag is set, even when it
	/// returns early.
	/// </summary>
	private void Update() {
        if (aLaEspera)
        {
            if (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones == false || !isJugador)
            {
                aLaEspera = false;
                Reset();
            }
        }
	}
	
	private void Reset() {
        // Restores the slot saved under ultimo_item_categoria and deletes the key, so the saved
        // slot applies to one rebuild only.
        if (PlayerPrefs.HasKey("ultimo_item_categoria"))
        {
            slotActual = (EInventarioSlot)PlayerPrefs.GetInt("ultimo_item_categoria");
            PlayerPrefs.DeleteKey("ultimo_item_categoria");
        }

        if (isJugador)
        {
            // Control defensivo. 
            if (DatosJugador.Jugador == null || DatosJugador.Jugador.habilidades == null)
            {
                return;
            }
            resumenHabilidades.Actualizar();
        }
        else
        {
            // Without rival details the panel keeps whatever it showed before.
            if (Retos.DetallesRival == null)
            {
                Debug.LogWarning("PanelEquiparRepararController:Reset: No hay información sobre el rival ");
                return;
            }

            // Rival skills plus equipment bonuses; the summary below recomputes its own totals
            // from the raw skills and equipment.
            habilidadesIncrementadas = new Jugador_Habilidades(Retos.DetallesRival.habilidades);
            if (Retos.DetallesRival.equipacion != null)
            {
                Retos.DetallesRival.equipacion.AplicarIncrementos(ref habilidadesIncrementadas);
            }
            else
            {
                Debug.LogWarning("PanelEquiparRepararController:Reset: El rival no tiene equipo " + Retos.RivalSeleccionado.idpersonaje);
            }
            resumenHabilidades.Actualizar(Retos.DetallesRival.habilidades, Retos.DetallesRival.equipacion);
        }

        // At the end of a match (isFinalReto) the slot overview is shown even when a slot was
        // saved.
        if (!isFinalReto && slotActual != null)
        {
            MostrarItemsInventario(slotActual.Value);
        }
        else
        {
            MostrarListaSlots();
        }
	}
	
	public void MostrarItemsCamiseta() {
		MostrarItemsInventario(EInventarioSlot.Camiseta);
	}

	public void MostrarItemsMedias() {
		MostrarItemsInventario(EInventarioSlot.Medias);
	}

	public void MostrarItemsPantalon() {
		MostrarItemsInventario(EInventarioSlot.Pantalon);
	}

	public void MostrarItemsBotas() {
		MostrarItemsInventario(EInventarioSlot.Botas);
	}

	public void MostrarItemsBalon() {
		MostrarItemsInventario(EInventarioSlot.Balon);
	}

	public void MostrarItemsAmuleto() {
		MostrarItemsInventario(EInventarioSlot.Amuleto);
	}

	/// <summary>
	/// Lists the inventory items of one slot. In repair mode, items in Perfecto state are skipped
	/// and the repair-all button is hidden. When isFinalReto is set, only slotActual and the camera
	/// zoom change. Example: repair mode, slot Botas, two boots of which one is perfect, gives one
	/// row and the title key "Reparar Botas".
	/// </summary>
	public void MostrarItemsInventario(EInventarioSlot slot) {
		slotActual = slot;
		if (!isFinalReto)
		{
			GetComponentInChildren<UIDraggablePanel>().ResetPosition();
			NGUITools.SetActive(ListadoSlots.gameObject, false);
			NGUITools.SetActive(ListadoItems.gameObject, true);
			NGUITools.SetActive(btnBack.gameObject, true);
			if (!isMenuEquipar)
			{
				NGUITools.SetActive(RepararTodo.btnRepararTodo.gameObject, false);
			}

			// Children are collected first and destroyed afterwards, because destroying them while
			// enumerating the transform would change the collection being walked; DestroyImmediate
			// removes them before the new rows are added.
			List<GameObject> children = new List<GameObject>();
			foreach (Transform child in ListadoItems.gameObject.transform)
			{
				children.Add(child.gameObject);
			}
			children.ForEach(child => DestroyImmediate(child));

			ListadoItems.repositionNow = true;

			GetComponentInChildren<UIDraggablePanel>().ResetPosition();
			
			List<Item> items = new List<Item>();
			GameObject objeto = null;
			
			bool hay_items = false;
			
			foreach (Item it in DatosJugador.Jugador.equipamiento.objetos)
			{
				if (it.GetCategoria() == slotActual.Value)
				{
					if (!isMenuEquipar && it.GetEstadoDuracion() == EEstadoDuracion.Perfecto) continue; // no se pueden reparar los que están en perfecto estado
					items.Add(it);
					// Each row gets a reference to this panel and the current mode, so its
					// controller can reach the panel and knows whether it is equipping or
					// repairing.
					GameObject go = NGUITools.AddChild(ListadoItems.gameObject, PrefabItems);
					go.name = it.nombre;
					ItemEquipableReparableController controlItem = go.GetComponent<ItemEquipableReparableController>();
					controlItem.panelEquiparRomper = this;
					controlItem.isEquipar = isMenuEquipar;
					controlItem.ActualizarComponenteSlot(it);
					hay_items = true;
					
					// Remembers the row of the last manipulated item so the list can be scrolled
					// to it.
					if (PlayerPrefs.HasKey("ultimo_item_manipulado") && PlayerPrefs.GetInt("ultimo_item_manipulado") == it.id)
					{
						objeto = go;
					}
				}
			}
			
			ListadoItems.repositionNow = true;

			UIDraggablePanel panel = ListadoItems.transform.parent.gameObject.GetComponentInChildren<UIDraggablePanel>();
			panel.ResetPosition();
			
			// Deleted after one use, so later listings start at the top.
			PlayerPrefs.DeleteKey("ultimo_item_manipulado");
			
			if (objeto != null)
			{
				// Runs as a coroutine so the scroll happens after the grid has applied
				// repositionNow.
				StartCoroutine(MoverScroll(panel,objeto));
			}
			
			if (lbNingunElementoListado != null)
			{
				// The empty-list label is shown only when no row was created.
				NGUITools.SetActive(lbNingunElementoListado.gameObject, !hay_items);
			}
			
			UII18N lb = lbTituloGeneral.GetComponent<UII18N>();
			// The enum name completes the key, for example "Equipar Camiseta" in equip mode.
			lb.key = (isMenuEquipar ? "Equipar" : "Reparar") + " " + slotActual.Value; 
			lb.Localize();
        }
        // The camera zooms to the slot even when the list itself is not shown.
        ControlesJugador controles_jugador = (ControlesJugador)Jugador.GetComponent(typeof(ControlesJugador));
		controles_jugador.CambiarZoom(slotActual.Value.ToPosicionCamara(), false);
	}
	
    /// <summary>
    /// Desplaza la lista para que el objeto seleccionado se situe en el centro de la lista
    /// </summary>
    /// <param name="drag">Panel desplazable que contiene la lista</param>
    /// <param name="current">Identifica al elemento a centrar</param>
    /// <returns>IEnumerator</returns>
	private IEnumerator MoverScroll(UIDraggablePanel drag, GameObject current) {
		// Waits until the end of the frame so the new rows have their final positions.
		yield return new WaitForEndOfFrame();
		
		Vector4 clip = drag.panel.clipRange;
		Transform dt = drag.panel.cachedTransform;
		
		// Calculamos el centro de la lista
		Vector3 center = dt.localPosition;
		// clipRange x/y is the clip centre inside the panel; adding it to the panel's local
		// position and transforming through the parent gives the world-space centre of the visible
		// area.
		center.x += clip.x;
		center.y += clip.y;
		center = dt.parent.TransformPoint(center);
		
		// Calculamos offset a aplicar parar centrar
		Vector3 cp = dt.InverseTransformPoint(current.transform.position);
		Vector3 cc = dt.InverseTransformPoint(center);
		// Example: visible centre at local y -100 and item at y -300 give offset y 200, which
		// moves the item into the centre.
		Vector3 offset = cc-cp;
		// Axes the panel cannot drag along (scale 0) are left unmoved.
		if (drag.scale.x == 0f) offset.x = 0f;
		if (drag.scale.y == 0f) offset.y = 0f;
		if (drag.scale.z == 0f) offset.z = 0f;

		drag.MoveRelative(offset);
	}
	
    /// <summary>
    /// Returns to the six-slot overview. It clears slotActual, hides the item list and back button,
    /// shows repair-all in repair mode, refreshes the slot widgets and zooms the camera out to the
    /// general view.
    /// </summary>
    public void MostrarListaSlots()
    {
        slotActual = null;
        NGUITools.SetActive(ListadoSlots.gameObject, true);
        NGUITools.SetActive(ListadoItems.gameObject, false);
        if (lbNingunElementoListado != null)
        {
            NGUITools.SetActive(lbNingunElementoListado.gameObject, false);
        }
        NGUITools.SetActive(btnBack.gameObject, false);
        if (!isMenuEquipar)
        {
            NGUITools.SetActive(RepararTodo.btnRepararTodo.gameObject, true);
        }

        ActualizarComponentes();
        GetComponentInChildren<UIDraggablePanel>().ResetPosition();

        UII18N lb = lbTituloGeneral.GetComponent<UII18N>();
        if (isFinalReto)
        {
            // La pantalla es equipo rival
            lb.key = "Equipo";
        }
        else
        {
            lb.key = isMenuEquipar ? "Equipar" : "Reparar";
        }
        lb.Localize();

        ControlesJugador controles_jugador = (ControlesJugador)Jugador.GetComponent(typeof(ControlesJugador));
        controles_jugador.CambiarZoom(EPosicionesCamaraJugador.General, true);
    }
	
	/// <summary>
	/// Asks for confirmation before breaking the item; nothing changes until the answer arrives.
	/// </summary>
	public void OnRomper(Item objeto)
    {
		ColaMensajes.EncolarMensajeConfirmacion(I18N.GetString("jugador_romper_confirmarroturatitulo"), I18N.GetString("jugador_romper_confirmarroturacuerpo"), 
		                                        new MensajeGUI.CallBackMensajeConfirmacion(OnRomperConfirmado));
		objetoActual = objeto;
	}
	
	/// <summary>
	/// On yes, breaks the stored item, schedules a rebuild and warns the parent of a possible
	/// inventory conflict; on no, nothing happens.
	/// </summary>
	public void OnRomperConfirmado(bool confirmacion) {
		if (confirmacion)
		{
			DatosJugador.RomperObjeto(objetoActual);
			aLaEspera = true;
			Padre.OnPosibilidadConflictoInventario(true);
		}
	}
	
	/// <summary>
	/// Coroutine that swaps the item on the 3D character. It waits until the character is ready and
	/// the player texture is visible, hides the texture behind the equip spinner while ShowItem
	/// runs, then reverses both once the character is ready again. Either of Padre's widgets may be
	/// null and is then skipped.
	/// </summary>
	public IEnumerator EquiparObjeto(Character char_player, Item it)
	{
			// Esperamos a que el personaje esté listo antes del cambio de ropa
			while (!char_player.IsCharacterReady)
			{
				yield return new WaitForEndOfFrame();
			}
			
			// Mostramos el spinner y actualizamos pantalla
			if (Padre.TexturaJugador != null)
			{
				while(!Padre.TexturaJugador.active)
				{
					yield return new WaitForEndOfFrame();
				}
			}
			
			if (Padre.SpinnerEquipando != null)
			{
				NGUITools.SetActive(Padre.SpinnerEquipando,true);
			}
			
			if (Padre.TexturaJugador != null)
			{
				NGUITools.SetActive(Padre.TexturaJugador,false);
			}
			 
			// The second readiness wait below relies on ShowItem making the character not ready
			// until the swap is done.
			char_player.ShowItem(it);
			
			// Esperamos a que el objeto se haya intercambiado en pantalla
			while (!char_player.IsCharacterReady)
			{
				yield return new WaitForEndOfFrame();
			}
			
			
			if (Padre.SpinnerEquipando != null)
			{
				NGUITools.SetActive(Padre.SpinnerEquipando,false);
			}
			
			if (Padre.TexturaJugador != null)
			{
				NGUITools.SetActive(Padre.TexturaJugador,true);
			}
    }
	
	/// <summary>
	/// Equips the item locally first, then animates the character only if one exists and the item
	/// has a texture; the panel is rebuilt after sync in every case.
	/// </summary>
	public void OnEquipar(Item objeto)
    {
        // Actualizamos el jugador de manera local, y esperamos que servidor sincronize
		DatosJugador.EquiparObjeto(objeto);
		
		// Mostramos el objeto equipado sobre el personaje
		Character char_player = Jugador.GetComponentInChildren<Character>();
		if (char_player != null)
		{
			if (objeto.textura != null)
			{
				StartCoroutine(EquiparObjeto(char_player,objeto));
			}
			else
			{
				Debug.LogWarning("Objeto " + objeto.nombre + " (" + objeto.id + ") no tiene textura!");
			}
		}
		
		aLaEspera = true;
    }
	
	/// <summary>
	/// Repairs every item and schedules a rebuild once the data has synchronised.
	/// </summary>
	public void OnRepararTodo()
    {
        DatosJugador.RepararTodo();
		aLaEspera = true;
    }
	
	/// <summary>
	/// Repairs one item and schedules a rebuild after sync.
	/// </summary>
	public void OnReparar(Item objeto)
    {
        DatosJugador.RepararObjeto(objeto);
		aLaEspera = true;
    }
	
	/// <summary>
	/// Fills the six slot widgets from the player's or the rival's equipment; with no equipment,
	/// the widgets keep their previous contents. The repair-all cost always comes from the player's
	/// equipment.
	/// </summary>
	private void ActualizarComponentes() {
		Equipo equipo_mostrar = null;
		
		// Obtenemos el equipo del jugador o el equipo del rival
		if (isJugador)
		{
			equipo_mostrar = DatosJugador.Jugador.equipo;
		}
		else
		{
			if (Retos.DetallesRival != null)
			{
				equipo_mostrar = Retos.DetallesRival.equipacion;
			}
			else
			{
				Debug.LogWarning("PanelEquiparRepararController:ActualizarComponentes: Detalles rival inválidos " + Retos.RivalSeleccionado.idpersonaje);
			}
		}
		
		if (!isMenuEquipar)
		{
			RepararTodo.lbEscudos.text = DatosJugador.Jugador.equipamiento.GetCosteReparacion().ToString();
		}
		
		if (equipo_mostrar != null)
		{
			ActualizarComponenteSlot(Camiseta, equipo_mostrar.camiseta);
			ActualizarComponenteSlot(Pantalon, equipo_mostrar.pantalon);
			ActualizarComponenteSlot(Medias, equipo_mostrar.medias);
			ActualizarComponenteSlot(Botas, equipo_mostrar.botas);
			ActualizarComponenteSlot(Balon, equipo_mostrar.balon);
			ActualizarComponenteSlot(Amuleto, equipo_mostrar.amuleto);
		}
	}
	
	/// <summary>
	/// A null item leaves its widget unchanged. In equip mode up to three bonuses (indices 0 to 2)
	/// are shown, each hidden when GetIncremento returns null; a Mejora of 3 shows "+3", 0 shows
	/// "+0" and -2 shows "-2".
	/// </summary>
	private void ActualizarComponenteSlot(WidgetsObjeto widgets, Item objeto)
    {
        if (objeto != null)
        {
            if (isMenuEquipar)
            {
                DatoIncremento incremento = objeto.GetIncremento(0);
                if (incremento != null)
                {
                    NGUITools.SetActive(widgets.Incremento1, true);
                    widgets.lbIncremento1.text = (incremento.Mejora >= 0 ? "+" : string.Empty) + incremento.Mejora.ToString();
                    widgets.spIncremento1.spriteName = "icono-habilidad-" + incremento.Atributo;
                }
                else
                {
                    NGUITools.SetActive(widgets.Incremento1, false);
                }

                incremento = objeto.GetIncremento(1);
                if (incremento != null)
                {
                    NGUITools.SetActive(widgets.Incremento2, true);
                    widgets.lbIncremento2.text = (incremento.Mejora >= 0 ? "+" : string.Empty) + incremento.Mejora.ToString();
                    widgets.spIncremento2.spriteName = "icono-habilidad-" + incremento.Atributo;
                }
                else
                {
                    NGUITools.SetActive(widgets.Incremento2, false);
                }

                incremento = objeto.GetIncremento(2);
                if (incremento != null)
                {
                    NGUITools.SetActive(widgets.Incremento3, true);
                    widgets.lbIncremento3.text = (incremento.Mejora >= 0 ? "+" : string.Empty) + incremento.Mejora.ToString();
                    widgets.spIncremento3.spriteName = "icono-habilidad-" + incremento.Atributo;
                }
                else
                {
                    NGUITools.SetActive(widgets.Incremento3, false);
                }
            }

            // Deteriorado uses the deteriorated corner sprite, any other state uses the destroyed
            // one, and Perfecto hides the icon.
            widgets.spIconoRotura.spriteName = objeto.GetEstadoDuracion() == EEstadoDuracion.Deteriorado ? "icono-esquina-deteriodado" : "icono-esquina-destruido";
            NGUITools.SetActive(widgets.spIconoRotura.gameObject, objeto.GetEstadoDuracion() == EEstadoDuracion.Perfecto ? false : true);
            if (objeto.imagen != null)
            {
                // The icon texture is loaded from Config.CDN only when the item has an image.
                widgets.spIconoItem.LoadTexture(Config.CDN, objeto.imagen);
            }
        }
    }
}
