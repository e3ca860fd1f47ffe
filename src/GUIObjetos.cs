/*
 * Lists the player's item recipes as cards under four tabs: special, craftable, own and in
 * fabrication. A slot filter such as shirts or boots narrows every tab. Any request, including a
 * craft, finish-now or collect, sets esperandoPeticiones. Update then waits for DatosJugador to
 * finish, rebuilds the list, and shows the in-fabrication tab only while some recipe is being
 * made. If any recipe is in fabrication, Update jumps to that tab. Cards call back through the On*
 * handlers.
 */
using UnityEngine;
using System.Collections.Generic;
using JsonFx.Json;

public class GUIObjetos : GUIEstadoBase 
{
	public UITweener AnimacionVentana;
	public TweenPosition twMarcador;
	public UITweener headBloqueadas;
	public UITweener headCreables;
	public UITweener headMisRecetas;
	public UITweener headFabricando;
	
	public UII18N lbTituloSeccion;
	public UITable ListaRecetas;
	public UIDraggablePanel PanelDraggable;
	public GameObject goBotonIrATienda;
	public UILabel lbNingunElemento;
	//prefab
	public GameObject PrefabReceta;
	
	//privadas
	private GameObject seccionActual;
	private GameObject seccionPrevia;
	private bool esperandoPeticiones = false;
	
	/// <summary>
	/// Only recipes whose slot equals this value are listed on any tab; its enum name is also
	/// appended to the title key.
	/// </summary>
	private EInventarioSlot filtroActual = EInventarioSlot.Camiseta;


	
	
	//al entrar en el estado
	public  override void BeginState ()
	{
		base.BeginState ();
		// The first list build waits on this refresh through esperandoPeticiones.
		DatosJugador.ActualizarRecetasObjetos();
        esperandoPeticiones = true;
		seccionActual = headCreables.gameObject;
		
		pnFullScreen.MostrarFondo(Config.DiccionarioImagenes["fondocrafting"]);
		
	}

	public void OnCerrar(){
		StateManager.Instance.currentState = "GUICraft";

		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
	}
	
	public void ActualizarComponentes(){
		
		List<GameObject> hijos=new List<GameObject>(); 
		foreach(Transform child in ListaRecetas.gameObject.transform){
			hijos.Add(child.gameObject);
		}
		
		// DestroyImmediate clears the old cards this frame so Reposition lays out only the new
		// ones.
		hijos.ForEach(child => {GameObject.DestroyImmediate(child);});
		
		ListaRecetas.repositionNow=true;
		
		//creamos los objetos sin completar
		bool recetasCreadas = false;
		// Special recipes show only on the special tab. On the craftable tab a recipe short of
		// materials is kept only if it is in fabrication, but the next test removes in-fabrication
		// recipes from every tab except the fabrication one.
		foreach(RecetaObjeto receta in DatosJugador.Jugador.recetario.recetasObjetos )
		{
			if(seccionActual == headBloqueadas.gameObject &&
				!receta.isEspecial)
				continue;
			if(seccionActual != headBloqueadas.gameObject &&
				receta.isEspecial)
				continue;
			if(seccionActual == headCreables.gameObject &&
				!receta.MaterialesSuficientes() &&
				receta.tiempofabricacion == null)
				continue;
			// && binds tighter than ||, so this skips a recipe not in fabrication on the
			// fabrication tab, and a recipe in fabrication on any other tab.
			if(seccionActual == headFabricando.gameObject &&
				receta.tiempofabricacion == null ||
				seccionActual != headFabricando.gameObject &&
				receta.tiempofabricacion != null)
				continue;
			
			// The slot filter applies after the tab filters, so an empty result may come from the
			// tab or from the slot.
			if(receta.slot != filtroActual)
				continue;
			
			//creamos la receta
			GameObject objReceta=NGUITools.AddChild(ListaRecetas.gameObject, PrefabReceta);
			objReceta.name = receta.nombreResultado;
			RecetaCrafteableController controlReceta = objReceta.GetComponent<RecetaCrafteableController>();
			controlReceta.ControladorObjetos = this;
			controlReceta.Asignar(receta);
			
			recetasCreadas = true;
		}
		
		ListaRecetas.Reposition();
		PanelDraggable.ResetPosition();
		NGUITools.SetActive(lbNingunElemento.gameObject, !recetasCreadas);
		// Hidden by default and re-enabled only below, when the craftable tab came out empty.
		NGUITools.SetActive(goBotonIrATienda, false);
		
		string key = string.Empty;
		
		if (seccionActual == headCreables.gameObject)
		{
			lbNingunElemento.text = I18N.GetString("crafting_ningunesquemacreableobjeto").ToUpper();
			key = "esquemas_creables";
			NGUITools.SetActive(goBotonIrATienda, !recetasCreadas);
		}
		if (seccionActual == headBloqueadas.gameObject)
		{
			lbNingunElemento.text = I18N.GetString("crafting_ningunesquemabloqueadoobjeto").ToUpper();
			key = "esquemas_bloqueados";
		}
		if (seccionActual == headMisRecetas.gameObject)
		{
			lbNingunElemento.text = I18N.GetString("crafting_ningunesquemamioobjeto").ToUpper();
			key = "esquemas_misesquemas";
		}
		if (seccionActual == headFabricando.gameObject)
		{
			lbNingunElemento.text = I18N.GetString("crafting_ningunesquemafabricando").ToUpper();
			key = "esquemas_fabricacion";
		}
		
		// The enum name is appended directly; for example, the craftable tab with the shirt filter
		// gives "esquemas_creablesCamiseta".
		lbTituloSeccion.key = key + filtroActual.ToString();
		lbTituloSeccion.Localize();
		
		twMarcador.from = twMarcador.transform.localPosition;
		twMarcador.to = seccionActual.transform.localPosition;
		twMarcador.Reset();
		twMarcador.PlayForward();
		
		// Each header replays only when entering (forward) or leaving (Play(false), reverse).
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
		
		if(headFabricando.gameObject == seccionActual || headFabricando.gameObject == seccionPrevia)
		{
			headFabricando.Reset();
			headFabricando.enabled = true;
			headFabricando.Play(seccionActual == headFabricando.gameObject);
		}
		
		
		// Cleared so filter changes and Update rebuilds replay only the current header.
		seccionPrevia = null;
	}
	
	public override void Update ()
	{
		base.Update ();
		// After every round trip the list is rebuilt. If anything is in fabrication, the view then
		// moves to that tab, rebuilding a second time. If nothing is and that tab was open, the
		// view falls back to the player's own recipes, because its header is about to be hidden.
		if(esperandoPeticiones && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones )
		{
			ActualizarComponentes();
			esperandoPeticiones = false;
			
			bool hayRecetasEnFabricacion = DatosJugador.Jugador.recetario.HayRecetasEnFabricacion();
			
			NGUITools.SetActive(headFabricando.gameObject, hayRecetasEnFabricacion);
			
			//Si no hay fabricaciones y estamos en fabricando pasamos a todos
			if(hayRecetasEnFabricacion)
			{
				OnFabricando();
			}
			else if(seccionActual == headFabricando.gameObject)
			{
				OnTodos();
			}
			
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
	
	public void OnFabricando(){
		seccionPrevia = seccionActual;
		seccionActual = headFabricando.gameObject;
		ActualizarComponentes();
	}

	
	public void OnDesbloqueoEspecial(Receta receta)
	{
		DatosJugador.ComprarReceta(ref receta);

        esperandoPeticiones = true;
	}
	
	public void OnFabricar(Receta receta)
	{	
		//Pedimos peticion de crear receta
		DatosJugador.CrearObjeto(receta, 1);
		
        esperandoPeticiones = true;

	}
	
	public void OnComprarYFabricar(Receta receta)
	{
		DatosJugador.ComprarYCrearObjeto(receta, 1);
		esperandoPeticiones = true;
	}
	
	public void OnTerminarYa(Receta receta)
	{
		// Only issued by cards whose remaining time is still above zero; the refresh then updates
		// the fabrication state.
		DatosJugador.TerminarObjetoFabricacion(ref receta);
		esperandoPeticiones = true;
	}
	
	/// <summary>
	/// Used once the local countdown has reached zero; the wait and refresh update the tab and
	/// header.
	/// </summary>
	public void OnRecoger(Receta receta)
	{
		DatosJugador.RecogerObjetoFabricado(ref receta);

		esperandoPeticiones = true;
	}
	/// <summary>
	/// Filter handlers keep the current tab; seccionPrevia is null, so only the current header
	/// replays.
	/// </summary>
	public void OnCamisetas()
	{
		filtroActual = EInventarioSlot.Camiseta;
		ActualizarComponentes();
	}
	public void OnPantalones()
	{
		filtroActual = EInventarioSlot.Pantalon;
		ActualizarComponentes();
	}
	public void OnMedias()
	{
		filtroActual = EInventarioSlot.Medias;
		ActualizarComponentes();
	}
	public void OnBotas()
	{
        filtroActual = EInventarioSlot.Botas;
        ActualizarComponentes();
	}
	public void OnAmuletos()
	{
        filtroActual = EInventarioSlot.Amuleto;
        ActualizarComponentes();
	}
	public void OnBalones()
	{
        filtroActual = EInventarioSlot.Balon;
        ActualizarComponentes();
	}
	public void OnIrATiendaSobres()
	{
        PlayerPrefs.SetString("StateManager_InitialState", "GUITiendaItems");
		StateManager.Instance.LoadLevel ("Tienda");
	}
	
}
