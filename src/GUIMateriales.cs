/*
 * Lists the player's material recipes as cards under three tabs: special, craftable now, and all
 * of the player's own recipes. Each tab switch, and each finished server round trip, rebuilds the
 * list through ActualizarComponentes. BeginState starts a recipe refresh. Update waits for
 * DatosJugador to stop reporting pending requests before it rebuilds, and before it checks whether
 * the last craft overflowed the inventory. Cards call back into OnFabricar, OnComprarYFabricar and
 * OnDesbloqueoEspecial, which issue the request and re-arm one of the two waiting flags.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;

public class GUIMateriales : GUIEstadoBase{
	public UITweener AnimacionVentana;
	public TweenPosition twMarcador;
	public UITweener headBloqueadas;
	public UITweener headCreables;
	public UITweener headMisRecetas;
	
	public UII18N lbTituloSeccion;
	public UITable ListaRecetas;
	public UIDraggablePanel PanelDraggable;
	public UILabel lbNingunElemento;
	
	public GameObject goBotonIrATienda;
	
	//prefab
	public GameObject PrefabReceta;
	
	//privadas
	private GameObject seccionActual;
	/// <summary>
	/// Set only by the tab handlers and cleared at the end of ActualizarComponentes, so the header
	/// of the tab being left plays in reverse once and later rebuilds leave it alone.
	/// </summary>
	private GameObject seccionPrevia;
	/// <summary>
	/// Set after a request is issued; Update rebuilds the list once DatosJugador no longer reports
	/// ResolviendoPeticiones, then clears it.
	/// </summary>
	private bool esperandoPeticiones = false;
	
	/// <summary>
	/// Set on entry, after each craft and after a slot purchase; Update acts on it only when no
	/// request is pending, no message is showing and none is queued.
	/// </summary>
	private bool resolviendoConflictoInventario = false;
	/// <summary>
	/// Last recipe passed to OnFabricar or OnComprarYFabricar; stays null on entry, so the overflow
	/// check then keeps the recorded leftover list.
	/// </summary>
	Receta recetaActual;
		
	
	//al entrar en el estado
	public  override void BeginState ()
	{
		base.BeginState ();
		// The first list build waits on this refresh through esperandoPeticiones instead of
		// running here.
		DatosJugador.ActualizarRecetasMateriales();
        esperandoPeticiones = true;
		// Opens on the craftable tab; seccionPrevia is still null, so only this header animates.
		seccionActual = headCreables.gameObject;
		
		pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondocrafting"]);
		
		// Armed on entry too, so an overflow left over from an earlier action is reported when
		// this window opens.
		resolviendoConflictoInventario = true;
		
	}

	public void OnCerrar(){
		StateManager.Instance.currentState = "GUICraft";
		AnimacionVentana.Toggle();
		// Cleared after Toggle so the closing tween sends no finish event back to a receiver.
		AnimacionVentana.eventReceiver = null;
	}
	
	public void ActualizarComponentes(){
		
		// Children are gathered first because destroying them while enumerating the transform
		// would change the collection being walked.
		List<GameObject> hijos=new List<GameObject>(); 
		foreach(Transform child in ListaRecetas.gameObject.transform){
			hijos.Add(child.gameObject);
		}
		
		// DestroyImmediate removes the old cards this frame, so Reposition below lays out only the
		// new ones.
		hijos.ForEach(child => {GameObject.DestroyImmediate(child);});
		
		ListaRecetas.repositionNow=true;
		
		//creamos los materiales sin completar
		bool recetasCreadas = false;
		// Special recipes appear only on the special tab and never elsewhere; the craftable tab
		// also drops recipes without enough materials. For example, a normal recipe that is short
		// of materials shows under the player's own recipes but not under craftable.
		foreach(RecetaMaterial receta in DatosJugador.Jugador.recetario.recetasMateriales )
		{
			if(seccionActual == headBloqueadas.gameObject &&
				!receta.isEspecial)
				continue;
			if(seccionActual != headBloqueadas.gameObject &&
				receta.isEspecial)
				continue;
			if(seccionActual == headCreables.gameObject &&
				!receta.MaterialesSuficientes())
				continue;
			
			//creamos la receta
			GameObject objReceta=NGUITools.AddChild(ListaRecetas.gameObject, PrefabReceta);
			objReceta.name = receta.nombreResultado;
			RecetaCrafteableController controlReceta = objReceta.GetComponent<RecetaCrafteableController>();
			// The screen reference tells the card where to route its buttons; ControladorObjetos
			// stays null, which is how the card picks this screen.
			controlReceta.ControladorMateriales = this;
			controlReceta.Asignar(receta);
			
			recetasCreadas = true;
		}

		ListaRecetas.Reposition();
		PanelDraggable.ResetPosition();
		
		NGUITools.SetActive(lbNingunElemento.gameObject, !recetasCreadas);
		// The shop button appears only when the craftable tab came out empty.
		NGUITools.SetActive(goBotonIrATienda, seccionActual == headCreables.gameObject && !recetasCreadas);
		
		if (seccionActual == headCreables.gameObject)
		{
			lbNingunElemento.text = I18N.GetString("crafting_ningunesquemacreablematerial").ToUpper();
		}
		else if (seccionActual == headBloqueadas.gameObject)
		{
			lbNingunElemento.text = I18N.GetString("crafting_ningunesquemabloqueadomaterial").ToUpper();
		}
		else
		{
			lbNingunElemento.text = I18N.GetString("crafting_ningunesquemamiomaterial").ToUpper();
		}
		
		// Uses the same three-way test as the empty-text choice above, with the player's own
		// recipes as the fallback.
		lbTituloSeccion.key = (seccionActual == headCreables.gameObject) ? "esquemas_creables" : ((seccionActual == headBloqueadas.gameObject) ? "esquemas_bloqueados" : "esquemas_misesquemas");
		lbTituloSeccion.Localize();
		
		// Starts from the marker's current position, so switching tabs mid-tween continues
		// smoothly instead of jumping.
		twMarcador.from = twMarcador.transform.localPosition;
		twMarcador.to = seccionActual.transform.localPosition;
		twMarcador.Reset();
		twMarcador.PlayForward();
		
		// A header is replayed only if it is entering (forward) or leaving (Play(false), reverse);
		// untouched headers keep their state.
		if(headBloqueadas.gameObject == seccionActual || headBloqueadas.gameObject == seccionPrevia)
		{
			headBloqueadas.Reset();
			headBloqueadas.enabled = true;
			headBloqueadas.Play(seccionActual == headBloqueadas.gameObject);
		}
		
		if(headCreables.gameObject == seccionActual || headCreables.gameObject == seccionPrevia)
		{
			headCreables.Reset();
			headCreables.enabled = true;
			headCreables.Play(seccionActual == headCreables.gameObject);
		}
		
		if(headMisRecetas.gameObject == seccionActual || headMisRecetas.gameObject == seccionPrevia)
		{
			headMisRecetas.Reset();
			headMisRecetas.enabled = true;
			headMisRecetas.Play(seccionActual == headMisRecetas.gameObject);
		}
		
		seccionPrevia = null;
	}
	
	public override void Update ()
	{
		base.Update ();
		if(esperandoPeticiones && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones )
		{
			ActualizarComponentes();
			esperandoPeticiones = false;
		}
		
		// Waits until the server work is done and every message has been dismissed, so the
		// overflow prompt never stacks on another message.
		if(resolviendoConflictoInventario && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones && 
			!pnFullScreen.IsMostrandoMensaje() && !ColaMensajes.TieneMensajesPendientes() ) {
			resolviendoConflictoInventario = false;
			//miramos para ver si lo anterior fue el inventario lleno 
			
			if(DatosJugador.Jugador.ItemsNoCaben != null && DatosJugador.Jugador.ItemsNoCaben.Count > 0 ||
			   DatosJugador.Jugador.resultadoUltimaIncorporacion == ResultadosIncorporacionItemsEspera.NoCupoNinguno )
			{
				
				// An overflow shows the buy-slots prompt and, after a craft in this window
				// (OnFabricar or OnComprarYFabricar), replaces the leftover list with a single
				// entry for the last crafted result; on entry the recorded list stays.
				ColaMensajes.EncolarMensajeInventario(DatosJugador.Jugador.inventario.escudosAumento,new MensajeGUI.CallBackMensajeConfirmacion(OnRespuestaMensajeInventarioLleno));
				if(recetaActual != null)
				{
					DatosJugador.Jugador.ItemsNoCaben = new List<MaterialInventario>();
					DatosJugador.Jugador.ItemsNoCaben.Add(new MaterialInventario(){iditem= recetaActual.idResultado,imagen=recetaActual.imagen,nocaben=1});
				}
			}
			
			// Rebuilds even with no overflow, since a craft changes the available materials and
			// costs on the cards.
			ActualizarComponentes();
		}
		
		
	}
	
	
	
	
	public void OnEspeciales(){
		seccionPrevia = seccionActual;
		seccionActual = headBloqueadas.gameObject;
		ActualizarComponentes();
	}
	public void OnCreables(){
		seccionPrevia = seccionActual;
		seccionActual = headCreables.gameObject;
		ActualizarComponentes();
	}
	public void OnTodos(){
		seccionPrevia = seccionActual;
		seccionActual = headMisRecetas.gameObject;
		ActualizarComponentes();
	}
	

	
	public void OnDesbloqueoEspecial(Receta receta)
	{
		// The buy request is followed by a wait for the refreshed recipe book before rebuilding.
		DatosJugador.ComprarReceta(ref receta);

        esperandoPeticiones = true;
	}
	
	public void OnFabricar(Receta receta)
	{
		recetaActual = receta;
		resolviendoConflictoInventario = true;
		// The rebuild after this craft comes from the resolviendoConflictoInventario branch in
		// Update, not from esperandoPeticiones.
		DatosJugador.CrearObjeto(receta, 2);
	}
	
	
	public void OnComprarYFabricar(Receta receta)
	{
		recetaActual = receta;
		resolviendoConflictoInventario = true;
		DatosJugador.ComprarYCrearObjeto(receta, 2);
	}
	
	
	/// <summary>
	/// Yes buys slots and re-arms the overflow check so the result is examined again; no switches
	/// to the inventory management state.
	/// </summary>
	public void OnRespuestaMensajeInventarioLleno(bool respuesta){
		if(respuesta){
			//Efectuamos compra escudos
			DatosJugador.ComprarSlotsInventarioYGuardarMateriales();
			//esperamos respuesta		
			resolviendoConflictoInventario = true;	
		} else {
			StateManager.Instance.currentState = "GUIGestionInventario";
		}
	}
	
	public void OnIrATiendaSobres()
	{
        // The key is written before LoadLevel so it is already stored when the Tienda level
        // starts.
        PlayerPrefs.SetString("StateManager_InitialState", "GUITiendaItems");
		StateManager.Instance.LoadLevel ("Tienda");
	}
	
}
