/*
 * Inventory management screen that rebuilds its tables from DatosJugador.Jugador when the state
 * begins and after each finished server request. The tables show owned items, empty slots up to
 * inventario.total, and items waiting because they did not fit. Buying slots, deleting and
 * incorporating each send a request and set cargaProcesandose. Update then waits until
 * ResolviendoPeticiones is false, reports any incorporation result and redraws. Accepting discards
 * the waiting items, after confirmation if any remain, and returns to estadoRetorno; ending the
 * state clears the player's temporary inventory data.
 */
using UnityEngine;
using System.Collections.Generic;

public class GestionInventarioController : GUIInventarioInterface {
	public UILabel lbCosteCompraSlots;
	public UITable grListaItems;
	public UITable grListaItemsSobrantes;
	public UITable grTablaGeneral;
	
	public GameObject PrefabItem;
	public GameObject PrefabSloVacio;
	public GameObject PrefabItemSobrante;
	
	public string estadoRetorno;
	
	/// <summary>
	/// Set when a request is sent and cleared by Update once the player data has no requests left
	/// to resolve.
	/// </summary>
	private bool cargaProcesandose=false;
	/// <summary>
	/// Marks the outstanding request as an incorporation, so Update reports its result instead of
	/// setting cambiosRealizados.
	/// </summary>
	private bool cargaIncorporacionProcesandose = false;
	/// <summary>
	/// Becomes true after a finished buy or delete request. Until then OnIncorporar refuses and
	/// shows the "incorporation impossible" message.
	/// </summary>
	private bool cambiosRealizados = false;
	
	public override void BeginState ()
	{
		base.BeginState ();
		ActualizarInterfaz();
	}

	public override void EndState ()
	{
		base.EndState ();
		DatosJugador.Jugador.ClearDatosTemporalesInventario();
	}
	
	public override void Update ()
	{
		base.Update ();
		
		// Checking cargaProcesandose first means ResolviendoPeticiones is only queried while one
		// of this screen's requests is pending.
		if(cargaProcesandose && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			if(cargaIncorporacionProcesandose)
			{
				if(DatosJugador.Jugador.resultadoUltimaIncorporacion == ResultadosIncorporacionItemsEspera.AlgunosCupieron)
				{
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("gestorinventario_incorporacionparcial"));
				}
				else if(DatosJugador.Jugador.resultadoUltimaIncorporacion == ResultadosIncorporacionItemsEspera.NoCupoNinguno)
				{
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("gestorinventario_incorporacionimposible"));
				}
				else
				{
					ColaMensajes.EncolarMensajeBasico(I18N.GetString("gestorinventario_incorporacioncompletada"));
					// When every waiting item fitted, the screen accepts at once, which discards
					// any remainder and closes.
					RealmenteAceptar(true);
				}
				cargaIncorporacionProcesandose = false;
			}
			else
			{
				cambiosRealizados = true;
			}
			ActualizarInterfaz();
			cargaProcesandose = false;
		}
	}
	
	public void ActualizarInterfaz()
	{
		List<GameObject> hijos = new List<GameObject>();
		
		//destruyo totalmente los controles que ya no me sirven
		foreach (Transform child in grListaItems.gameObject.transform) 
			hijos.Add(child.gameObject);

		// Children are collected into a list before destruction, so the transform's child list is
		// not changed while it is being enumerated.
		hijos.ForEach(child => GameObject.DestroyImmediate(child));
		
		hijos = new List<GameObject>();
		
		//destruyo totalmente los controles que ya no me sirven
		foreach (Transform child in grListaItemsSobrantes.gameObject.transform) 
			hijos.Add(child.gameObject);
		
		hijos.ForEach(child => GameObject.DestroyImmediate(child));
		
		grListaItems.repositionNow = true;
		grTablaGeneral.repositionNow = true;
		grListaItemsSobrantes.repositionNow = true;
		
		//pongo los items esperando a incorporar (si los habia)
		if(DatosJugador.Jugador.ItemsNoCaben!=null)
		foreach (MaterialInventario itemEspera in DatosJugador.Jugador.ItemsNoCaben) {
			GameObject goItem = NGUITools.AddChild(grListaItemsSobrantes.gameObject, PrefabItemSobrante);
			goItem.name = itemEspera.nombre;
			ItemInventarioController itemCont = goItem.GetComponent<ItemInventarioController>();
			itemCont.CargarDatosDePendientes(itemEspera);
			itemCont.Controlador = this;
		}
		
		//pongo los items del inventario
		if(DatosJugador.Jugador.inventario!=null)
		{
			Inventario inventario = DatosJugador.Jugador.inventario;
			
			foreach (MaterialInventario item in inventario.items) {
				GameObject goItem = NGUITools.AddChild(grListaItems.gameObject, PrefabItem);
				goItem.name = item.nombre;
				ItemInventarioController itemCont = goItem.GetComponent<ItemInventarioController>();
				itemCont.CargarDatos(item);
				itemCont.Controlador = this;
			}
			
			//caculo cuantos huecos vacios toca poner
			int vacios = inventario.total - inventario.items.Count;
			
			for(int i=0;i<vacios;i++)
			{
				GameObject goItem = NGUITools.AddChild(grListaItems.gameObject, PrefabSloVacio);
				
				goItem.name = "slot vacio";
				
				ItemInventarioController itemCont = goItem.GetComponent<ItemInventarioController>();
				itemCont.SetVacio();
				itemCont.Controlador = this;
			}
			
			//me aseguro que queda conforme con la nueva info
			grListaItems.Reposition();
			grListaItems.repositionNow = true;
			grTablaGeneral.repositionNow = true;
			grListaItemsSobrantes.repositionNow = true;
			
			//pongo el valor de amplacion del inventario
			lbCosteCompraSlots.text = inventario.escudosAumento.ToString();
		}
		
	}

	public void OnCerrar()
	{
		StateManager.Instance.currentState = estadoRetorno;
	}
	
	public void OnAceptar()
	{
		// When items are waiting, a confirmation message taken from the server configuration is
		// shown and its answer goes to RealmenteAceptar; otherwise acceptance is immediate.
		if(DatosJugador.Jugador.ItemsNoCaben.Count>0)
			ColaMensajes.EncolarMensajeBasicoServerConfirmacion(Config.ConfigActual.config.GetMensaje("inventario_setVaciarItemsEspera_confirmacion"),RealmenteAceptar);
		else
			RealmenteAceptar(true);
	}
	
	public void RealmenteAceptar(bool confirmacion)
	{
		if(confirmacion)
		{
			// The discard coroutine is only started, and the screen closes right away without
			// waiting for it to finish.
			StartCoroutine(UtilidadesRedInventario.DescartarRestantes(null));
			OnCerrar();
		}
	}
	
	public void OnComprarSlots()
	{
		DatosJugador.ComprarSlotsInventario();
		cargaProcesandose=true;
	}
	
	/// <summary>
	/// Item chosen in OnBorrar, kept until the confirmation callback runs. A second OnBorrar before
	/// the answer replaces it.
	/// </summary>
	MaterialInventario materialActual;
	public override void OnBorrar (MaterialInventario item)
	{
		materialActual = item;
		ColaMensajes.EncolarMensajeConfirmacion(
						string.Format(I18N.GetString("inventario_confirmacionborrado_titulo"), item.nombre, item.cantidad),
						string.Format(I18N.GetString ("inventario_confirmacionborrado_cuerpo"), item.nombre, item.cantidad),
						string.Empty, OnBorrarConfirmado);
		
	}
	
	public void OnBorrarConfirmado(bool aceptado)
	{
		if(aceptado)
		{
			DatosJugador.BorrarItemInventario(materialActual);
			cargaProcesandose=true;
		}
	}
	
	public override void OnIncorporar (MaterialInventario item)
	{
		if(cambiosRealizados)
		{
			DatosJugador.IncorporarItemInventario(item);
			cargaProcesandose=true;
			cargaIncorporacionProcesandose = true;
		}
		else
			ColaMensajes.EncolarMensajeBasico(I18N.GetString("gestorinventario_incorporacionimposible"));
	}
}
