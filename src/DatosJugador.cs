/*
 * Keeps one in-memory copy of the player's state for the whole game and keeps it in step with the
 * server. A lazily created singleton owns one Jugador, survives scene loads, and refills energy
 * and tickets locally on timers. Its static request methods start a network coroutine from the
 * UtilidadesRed helper classes and pass one of the private callbacks. Most callbacks copy the
 * reply into the matching part of Jugador only when the error reports success, queue player
 * messages through ColaMensajes, and often chain a further refresh. PeticionesPendientes counts
 * requests in flight, so callers can poll ResolviendoPeticiones until the replies have landed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Init runs only from ObtenerDatosJugador. An instance added by other means therefore has no
/// Jugador and no refill timers, and it is not the instance the static methods use.
/// </summary>
public class DatosJugador : MonoBehaviour {
	
	private Jugador _jugador;
	/// <summary>
	/// Counts requests started but not yet answered. Most static request methods increment it right
	/// after starting their coroutine, and the matching callback decrements it once, whether the
	/// request succeeded or failed. ActualizarRecursos and GetRecursos stay outside this count.
	/// </summary>
	int PeticionesPendientes;
	
	/// <summary>
	/// Seconds between one-point energy refills in RecargadorEnergía.
	/// </summary>
	float intervaloEnergia = 120f;
	/// <summary>
	/// Seconds between one-point ticket refills in RecargadorTickets.
	/// </summary>
	float intervaloTickets = 6000f;
	
	public bool CambiosMisiones;
	
	/// <summary>
	/// Reading this creates the singleton on first use, and Init has already filled _jugador by the
	/// time the value is returned.
	/// </summary>
	public static Jugador Jugador {
		get { return ObtenerDatosJugador()._jugador; }
	}
	/// <summary>
	/// Stays true while any counted request still waits for its callback.
	/// </summary>
	public bool ResolviendoPeticiones {
		get { return ( PeticionesPendientes != 0); }
	}
	
	/// <summary>
	/// The first call builds a GameObject marked DontDestroyOnLoad, so it survives scene changes.
	/// It then attaches this component and calls Init. Later calls return the same instance.
	/// </summary>
	public static DatosJugador ObtenerDatosJugador() {
		if (_instancia == null) {
			GameObject singleton = new GameObject();
			DontDestroyOnLoad(singleton);
			_instancia = singleton.AddComponent<DatosJugador>();
			singleton.name = "SingletonDatosJugador";
			_instancia.Init();
		}
		return _instancia;
	}
	
	/// <summary>
	/// Destroys the singleton at once. Coroutines started on it stop with it, including the refill
	/// timers and unfinished requests, so their callbacks never run. The next access builds a
	/// fresh, empty Jugador.
	/// </summary>
	public static void ClearDatosJugador() {
		if (_instancia != null ) {
			DestroyImmediate(_instancia.gameObject);
			_instancia = null;
		}
	}
	
	/// <summary>
	/// _jugador is created before the timers start, although the timers also skip their work while
	/// it is null.
	/// </summary>
	void Init() {
		_jugador = new Jugador();
		StartCoroutine(RecargadorEnergía());
		StartCoroutine(RecargadorTickets());
	}
	
	/// <summary>
	/// Each interval adds one energy point while the current value is below recursos.energia. For
	/// example, at 3 of 5 it reaches 5 after 240 seconds and then only waits. When GetRecursos
	/// replaces recursos, these local ticks are overwritten.
	/// </summary>
	IEnumerator RecargadorEnergía() {
		while(true) {
			yield return new WaitForSeconds(intervaloEnergia);
			if( _jugador != null && _jugador.recursos.energiaactual < (_jugador.recursos.energia)) {
				_jugador.recursos.energiaactual++;
			}
		}
	}
	
	/// <summary>
	/// Works the same way as the energy refill but on the ticket fields. With 6000 seconds per
	/// point, going from 0 to 2 takes 12000 seconds.
	/// </summary>
	IEnumerator RecargadorTickets() {
		while(true) {
			yield return new WaitForSeconds(intervaloTickets);
			if( _jugador != null && _jugador.recursos.ticketsactual < (_jugador.recursos.ticketsmaxima)) {
				_jugador.recursos.ticketsactual++;
			}
		}
	}
	
	/// <summary>
	/// Queues the server message only for failed replies. Callers still check isOK themselves
	/// before touching state.
	/// </summary>
	private void OnError(ErrorRedBase err){
		if (!err.isOK){
			ColaMensajes.EncolarMensajeBasicoServer(err);
		}
	}
	
	#region Habilidad
	/// <summary>
	/// The server receives increments, not totals. Each field is the target value minus the current
	/// one; for example, ataque 10 raised to 13 sends 3. A null argument is only logged, and no
	/// request is counted.
	/// </summary>
	public static void IncrementarHabilidades(Jugador_Habilidades nuevasHabilidades){
		if(nuevasHabilidades != null){
			DatosJugador dj = DatosJugador.ObtenerDatosJugador();
			
			Jugador_Habilidades habilidadesIncrementadas = new Jugador_Habilidades();
			
			habilidadesIncrementadas.ataque = nuevasHabilidades.ataque - dj._jugador.habilidades.ataque;
			habilidadesIncrementadas.defensa = nuevasHabilidades.defensa - dj._jugador.habilidades.defensa;
			habilidadesIncrementadas.tecnica = nuevasHabilidades.tecnica - dj._jugador.habilidades.tecnica;
			habilidadesIncrementadas.moral = nuevasHabilidades.moral - dj._jugador.habilidades.moral;
			habilidadesIncrementadas.velocidad = nuevasHabilidades.velocidad - dj._jugador.habilidades.velocidad;
			habilidadesIncrementadas.energia = nuevasHabilidades.energia - dj._jugador.habilidades.energia;
			
			dj.StartCoroutine(UtilidadesRedJugador.SetPuntosHabilidades(habilidadesIncrementadas, dj.SetPuntosHabilidadCallback));
			++dj.PeticionesPendientes;
		}else{
			PRINOTRADebug.LogError("DatosJugador:IncrementarHabilidades: nuevasHabilidades == null!");
		}
	}
	
	/// <summary>
	/// On success this refetches the skills. ActualizarHabilidades increments the counter before
	/// this decrement runs, so ResolviendoPeticiones stays true until the refetch returns as well.
	/// Failures queue no message here.
	/// </summary>
	void SetPuntosHabilidadCallback(ErrorRedBase error, string dummy){
		if(error.isOK){
			ActualizarHabilidades();
		}
		--PeticionesPendientes;
	}
	
	public static void ActualizarHabilidades(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedJugador.GetHabilidades(dj.GetHabilidades));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// A failed fetch keeps the skills known so far.
	/// </summary>
	void GetHabilidades(ErrorRedBase error, Jugador_Habilidades nuevasHabilidades){
		if(error.isOK){
			_jugador.habilidades = nuevasHabilidades;
		}
		--PeticionesPendientes;
	}
	#endregion
	
	#region Recursos
	/// <summary>
	/// Not counted in PeticionesPendientes, so ResolviendoPeticiones can turn false before this
	/// reply arrives. Many callbacks call it after a success to resync shields and other resources.
	/// </summary>
	public static void ActualizarRecursos(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedJugador.GetRecursos(dj.GetRecursos));
	}

	/// <summary>
	/// A failed reply silently keeps the old resources, and there is no counter to decrement.
	/// </summary>
	void GetRecursos(ErrorRedBase error, Jugador_Recursos nuevosRecursos){
		if(error.isOK){
			_jugador.recursos = nuevosRecursos;
		}
	}
	#endregion
	
	#region Equipamiento
	
	/// <summary>
	/// Two independent counted requests. Each callback writes only its own field, so the replies
	/// may arrive in either order.
	/// </summary>
	public static void ActualizarEquipoYEquipamiento(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedEquipamiento.GetEquipo(dj.GetEquipo));
		++dj.PeticionesPendientes;
		dj.StartCoroutine(UtilidadesRedEquipamiento.GetEquipamiento(dj.GetEquipamiento));
		++dj.PeticionesPendientes;
	}
	
	private void GetEquipo(ErrorRedBase error, Equipo nuevoEquipo){
		// Like every equipment callback here, it reports failures through OnError before deciding
		// whether to copy data.
		OnError(error);
		if(error.isOK){
			_jugador.equipo = nuevoEquipo;
		}
		--PeticionesPendientes;
	}
	
	private void GetEquipamiento(ErrorRedBase error, Equipamiento nuevoEquipamiento){
		OnError(error);
		if(error.isOK){
			_jugador.equipamiento = nuevoEquipamiento;
		}
		--PeticionesPendientes;
	}
	
	public static void EquiparObjeto(Item objeto){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedEquipamiento.EquiparObjeto(objeto.id, dj.ObjetoEquipadoCallback));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// After a successful equip, both equipment lists are reloaded from the server instead of being
	/// changed locally.
	/// </summary>
	private void ObjetoEquipadoCallback(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			ActualizarEquipoYEquipamiento();
		}
		--PeticionesPendientes;
	}
	
	public static void RomperObjeto(Item objeto){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedEquipamiento.RomperObjeto(objeto.id, dj.ObjetoRotoCallback));
		// Only one item is remembered. A second break started before the first reply replaces it,
		// and the callback then reports whichever was stored last.
		dj.itemRompiendose = objeto;
		++dj.PeticionesPendientes;
	}
	
	Item itemRompiendose = null;
	/// <summary>
	/// On success this queues a message with the obtained items and the broken item. Inventory and
	/// the overflow list are replaced only when the reply carries an inventory, and equipment is
	/// always reloaded.
	/// </summary>
	private void ObjetoRotoCallback(ErrorRedBase error, ContenidoSobre enEspera){
		OnError(error);
		if(error.isOK){
			ColaMensajes.EncolarMensajeObtencionesRotura(enEspera.items, itemRompiendose);
			if(enEspera.inventario!=null) {
				_jugador.inventario = enEspera.inventario;
				_jugador.ItemsNoCaben = enEspera.GetItemsNoCaben();
			}
			ActualizarEquipoYEquipamiento();
		}
		--PeticionesPendientes;
	}
	
	public static void RepararObjeto(Item objeto){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedEquipamiento.RepararObjeto(objeto.id, dj.RepararCallback));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Shares RepararCallback with RepararObjeto, so both follow the same refresh path.
	/// </summary>
	public static void RepararTodo(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedEquipamiento.RepararTodo(dj.RepararCallback));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// On success this reloads both equipment lists and also the resources, the latter uncounted.
	/// </summary>
	private void RepararCallback(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			ActualizarEquipoYEquipamiento();
			ActualizarRecursos();
		}
		--PeticionesPendientes;
	}
	
	#endregion //Equipamiento
	
	#region Inventario
	/// <summary>
	/// Used directly and as the follow-up refresh for every inventory-changing callback below.
	/// </summary>
	public static void ActualizarInventario(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedInventario.GetInventario(dj.GetInventario));
		++dj.PeticionesPendientes;
	}
	
	private void GetInventario(ErrorRedBase error, Inventario nuevoInventario){
		OnError(error);
		if(error.isOK){
			_jugador.inventario = nuevoInventario;
		}
		--PeticionesPendientes;
	}
	
	public static void ComprarSlotsInventario(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedInventario.ComprarSlots(dj.GetSlotsComprados));
		++dj.PeticionesPendientes;
	}
	
	public static void ComprarSlotsInventarioYGuardarMateriales(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedInventario.ComprarSlotsYGuardarMateriales(dj.GetSlotsCompradosMaterialesGuardados));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// On success this subtracts inventario.escudosAumento from the local shield count without
	/// waiting for a resources refresh. It then queues the server's message, which OnError only
	/// does for failures, and reloads the inventory.
	/// </summary>
	private void GetSlotsComprados(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			_jugador.recursos.escudos-=_jugador.inventario.escudosAumento;
			ColaMensajes.EncolarMensajeBasicoServer(error);
			ActualizarInventario();
		}
		--PeticionesPendientes;
	}
	
	/// <summary>
	/// On success the last pack contents and temporary inventory data are cleared before the
	/// inventory is reloaded.
	/// </summary>
	private void GetSlotsCompradosMaterialesGuardados(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			ColaMensajes.EncolarMensajeBasicoServer(error);
			_jugador.tienda.contenidoUltimoSobre = null;
			_jugador.ClearDatosTemporalesInventario();
			ActualizarInventario();
		}
		--PeticionesPendientes;
	}
	
	public static void BorrarItemInventario(MaterialInventario item){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedInventario.BorrarObjeto(item, dj.GetElementoBorrado));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// A deletion changes nothing locally; the inventory comes fresh from the server.
	/// </summary>
	private void GetElementoBorrado(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			ActualizarInventario();
		}
		--PeticionesPendientes;
	}
	
	public static void IncorporarItemInventario(MaterialInventario item){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedInventario.IncorporarItemsInventario(item, dj.GetElementosIncorporados));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// The reply replaces inventory, the overflow list and the incorporation result as a whole.
	/// </summary>
	private void GetElementosIncorporados(ErrorRedBase error, InventarioEnEspera listados){
		OnError(error);
		if(error.isOK){
			_jugador.inventario = listados.inventario;
			_jugador.ItemsNoCaben = listados.itemspendientes;
			_jugador.resultadoUltimaIncorporacion = listados.resultadoIncorporacion;
		}
		--PeticionesPendientes;
	}
	
	#endregion //Inventario
	
	#region Carrera
	public static void ActualizarCarreraCompleta(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedCarrera.GetCarreraCompleta(dj.GetCarreraCompleta));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// The whole career is replaced, then RevincularPaises runs on the new object.
	/// </summary>
	private void GetCarreraCompleta(ErrorRedBase error, Carrera nuevaCarrera){
		OnError(error);
		if(error.isOK){
			_jugador.carrera = nuevaCarrera;
			_jugador.carrera.RevincularPaises();
		}
		--PeticionesPendientes;
	}
	
	public static void ActualizarDetallesTrabajos(DatosCiudadCarrera ciudad){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedCarrera.GetDetallesTrabajo(ciudad.idciudad, dj.GetTrabajoDetallado));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Job details are merged into the existing career through ActualizarTrabajos rather than
	/// replacing it. Here Jugador is the static property, so it reaches the same _jugador.
	/// </summary>
	private void GetTrabajoDetallado(ErrorRedBase error, DatosCiudadCarrera nuevosDatos){
		OnError(error);
		if(error.isOK){
			Jugador.carrera.ActualizarTrabajos(nuevosDatos);
			_jugador.carrera.RevincularPaises();
		}
		--PeticionesPendientes;
	}
	
	public static void RealizarTrabajo(TrabajoCarrera trabajo){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedCarrera.AvanzarTrabajo(trabajo.idtrabajo, dj.GetResultadoTrabajo));
		++dj.PeticionesPendientes;
	}
	
	private void GetResultadoTrabajo(ErrorRedBase error, ResolucionTrabajo resultado){
		// Cleared first, so a failed request leaves ultimaResolucion null instead of showing the
		// previous result.
		_jugador.carrera.ultimaResolucion = null;
		OnError(error);
		if(error.isOK){
			// The overflow list is rebuilt only when the reply carries an inventory. Prizes with
			// nocaben 0 are skipped. For example, prizes with nocaben 0 and 2 yield one entry with
			// nocaben 2.
			if( resultado.inventario != null ) {
				_jugador.inventario = resultado.inventario;
				Jugador.ItemsNoCaben = new List<MaterialInventario>();
				foreach( PremioTrabajo premio in resultado.premios) {
					if( premio.nocaben > 0) {
						MaterialInventario nuevoitemnocabe = new MaterialInventario() { iditem = premio.idpremio, imagen = premio.imagen, nocaben = premio.nocaben, nombre = premio.nombre };
						Jugador.ItemsNoCaben.Add(nuevoitemnocabe);
					}
				}
			}
			_jugador.carrera.ultimaResolucion = resultado;
		}
		--PeticionesPendientes;
	}
	#endregion //Carrera
	
	#region Crafting
	
	/// <summary>
	/// Fetches both halves of the recipe index as two counted requests.
	/// </summary>
	public static void ActualizarRecetas(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedCrafting.GetRecetasMateriales(dj.GetRecetasMateriales));
		++dj.PeticionesPendientes;
		dj.StartCoroutine(UtilidadesRedCrafting.GetRecetasObjetos(dj.GetRecetasObjetos));
		++dj.PeticionesPendientes;
	}
	
	public static void ActualizarRecetasMateriales(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedCrafting.GetRecetasMateriales(dj.GetRecetasMateriales));
		++dj.PeticionesPendientes;
	}
	
	public static void ActualizarRecetasObjetos(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedCrafting.GetRecetasObjetos(dj.GetRecetasObjetos));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// An empty recetario is created even on failure, so later code can read it. Each recipe
	/// callback replaces only its own half.
	/// </summary>
	private void GetRecetasMateriales(ErrorRedBase error, IndiceCrafting nuevoIndice){
		OnError(error);
		if(_jugador.recetario == null){
			_jugador.recetario = new IndiceCrafting();
		}
		if(error.isOK){
			_jugador.recetario.recetasMateriales = nuevoIndice.recetasMateriales;
		}
		--PeticionesPendientes;
	}
	
	private void GetRecetasObjetos(ErrorRedBase error, IndiceCrafting nuevoIndice){
		OnError(error);
		if(_jugador.recetario == null){
			_jugador.recetario = new IndiceCrafting();
		}
		if(error.isOK){
			_jugador.recetario.recetasObjetos = nuevoIndice.recetasObjetos;
		}
		--PeticionesPendientes;
	}
	
	/// <summary>
	/// A tipo of 1 crafts an object. Any other value crafts a material, and only that path records
	/// materialFabricandose for the callback.
	/// </summary>
	public static void CrearObjeto(Receta receta, int tipo){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		if(tipo == 1){
			dj.StartCoroutine(UtilidadesRedCrafting.CrearObjeto(receta.idReceta, dj.GetResultadoCraftingObjeto));
		}else{
			dj.StartCoroutine(UtilidadesRedCrafting.CrearMaterial(receta.idReceta, dj.GetResultadoCraftingMaterial));
			dj.materialFabricandose = receta;
		}
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Follows the same tipo split and callbacks as CrearObjeto, through the buy-then-craft
	/// requests.
	/// </summary>
	public static void ComprarYCrearObjeto(Receta receta, int tipo){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		if(tipo == 1){
			dj.StartCoroutine(UtilidadesRedCrafting.ComprarYCrearObjeto(receta.idReceta, dj.GetResultadoCraftingObjeto));
		}else{
			dj.StartCoroutine(UtilidadesRedCrafting.ComprarYCrearMaterial(receta.idReceta, dj.GetResultadoCraftingMaterial));
			dj.materialFabricandose = receta;
		}
		++dj.PeticionesPendientes;
	}
	
	Receta materialFabricandose;
	
	private void GetResultadoCraftingMaterial(ErrorRedBase error, Inventario inventario){
		OnError(error);
		if(error.isOK){
			ColaMensajes.EncolarMensajeObtencionesMaterial(materialFabricandose);
			_jugador.recetario.ConsumirMateriales(materialFabricandose);
			if(inventario!=null) {
				_jugador.resultadoUltimaIncorporacion = ResultadosIncorporacionItemsEspera.NoCupoNinguno;
				_jugador.inventario = inventario;	
			} else {
				_jugador.resultadoUltimaIncorporacion = ResultadosIncorporacionItemsEspera.TodosCupieron;
			}
		}
		ActualizarRecursos();
		--PeticionesPendientes;
	}
	
	/// <summary>
	/// On success the reply goes to GetRecetasObjetos, which replaces the object recipes and makes
	/// the single decrement. Only the failure path decrements here, so each request still
	/// decrements once.
	/// </summary>
	private void GetResultadoCraftingObjeto(ErrorRedBase error, IndiceCrafting crafting){
		OnError(error);
		if(error.isOK){
			GetRecetasObjetos(error, crafting);
		}else{
			--PeticionesPendientes;
		}
	}
	
	public static void ComprarReceta(ref Receta receta){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		// Only one recipe purchase is remembered at a time; the callback marks this stored recipe
		// as owned.
		dj.RecetaComprandose = receta;
		dj.StartCoroutine(UtilidadesRedCrafting.ComprarReceta(receta.idReceta, dj.GetRecetasMateriales));
		++dj.PeticionesPendientes;
	}
	
	Receta RecetaComprandose;
	
	/// <summary>
	/// This overload is the one picked for ComprarReceta because its callback takes a string. On
	/// success it sets enPropiedad on the stored recipe, queues the message, and reloads both
	/// recipe lists.
	/// </summary>
	private void GetRecetasMateriales(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			RecetaComprandose.enPropiedad = true;
			ColaMensajes.EncolarMensajeObtencionesEsquema(RecetaComprandose);
			ActualizarRecetas();
		}
		--PeticionesPendientes;
	}
	
	/// <summary>
	/// Shares RecetaRecogiendose and the callback with TerminarObjetoFabricacion, so only the
	/// latest of either call is remembered.
	/// </summary>
	public static void RecogerObjetoFabricado(ref Receta receta){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.RecetaRecogiendose = receta;
		dj.StartCoroutine(UtilidadesRedCrafting.RecogerObjetoFabricado(receta.idReceta, dj.GetFabricacionObjetoFinalizada));
		++dj.PeticionesPendientes;
	}
	
	public static void TerminarObjetoFabricacion(ref Receta receta){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.RecetaRecogiendose = receta;
		dj.StartCoroutine(UtilidadesRedCrafting.TerminarObjetoFabricacion(receta.idReceta, dj.GetFabricacionObjetoFinalizada));
		++dj.PeticionesPendientes;
	}
	
	Receta RecetaRecogiendose;
	
	/// <summary>
	/// On success this queues the obtained item with its CompradoCallback and clears
	/// tiempofabricacion on the stored recipe.
	/// </summary>
	private void GetFabricacionObjetoFinalizada(ErrorRedBase error, Item objeto){
		OnError(error);
		if(error.isOK){
			ColaMensajes.EncolarMensajeObtenciones(objeto, objeto.CompradoCallback);
			RecetaRecogiendose.tiempofabricacion = null;
		}
		--PeticionesPendientes;
	}
	
	#endregion //Crafting
	
	#region Tienda
	/// <summary>
	/// Shop objects are always fetched. The pack list is fetched only when nothing is loaded yet,
	/// meaning no shop, no list or an empty list, so once filled it stays cached. Either one or two
	/// requests are counted.
	/// </summary>
	public static void ActualizarDatosTienda(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedTienda.GetObjetosTienda(dj.GetObjetosTienda));
		++dj.PeticionesPendientes;
		if(Jugador.tienda == null || Jugador.tienda.sobres == null || Jugador.tienda.sobres.Count == 0){
			dj.StartCoroutine(UtilidadesRedTienda.GetListaSobres(dj.GetSobresTienda));
			++dj.PeticionesPendientes;
		}
	}
	
	public static void ActualizarDatosTiendaObjetos(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedTienda.GetObjetosTienda(dj.GetObjetosTienda));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Fetches only the pack list, and only under the same not-yet-loaded test.
	/// </summary>
	public static void ActualizarDatosTiendaItems(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		if(Jugador.tienda == null || Jugador.tienda.sobres == null || Jugador.tienda.sobres.Count == 0){
			dj.StartCoroutine(UtilidadesRedTienda.GetListaSobres(dj.GetSobresTienda));
			++dj.PeticionesPendientes;
		}
	}
	
	/// <summary>
	/// A Tienda is created even on failure, so the later field writes have a target.
	/// </summary>
	private void GetObjetosTienda(ErrorRedBase error, Tienda nuevosDatos){
		OnError(error);
		if(_jugador.tienda == null){
			_jugador.tienda = new Tienda();
		}
		if(error.isOK){
		_jugador.tienda.objetos = nuevosDatos.objetos;
		
		// Sorts by shield cost descending, then by money cost descending. For example, (escudos 5,
		// dinero 0), (0, 300) and (0, 100) stay in that order.
		_jugador.tienda.objetos.Sort((Item x, Item y) => {
		if (y.costeEscudos!=x.costeEscudos) return y.costeEscudos.CompareTo(x.costeEscudos);
			return y.costeDinero.CompareTo(x.costeDinero);
	});	
			
			_jugador.tienda.tiemporecargaobjetos = nuevosDatos.tiemporecargaobjetos;
			_jugador.tienda.costerecargaobjetos = nuevosDatos.costerecargaobjetos;
		}
		--PeticionesPendientes;
	}
	
	/// <summary>
	/// Copies packs plus the recharge time and cost, the same two fields the objects reply also
	/// sets.
	/// </summary>
	private void GetSobresTienda(ErrorRedBase error, Tienda nuevosDatos){
		OnError(error);
		if(_jugador.tienda == null){
			_jugador.tienda = new Tienda();
		}
		if(error.isOK){
			_jugador.tienda.sobres = nuevosDatos.sobres;
			_jugador.tienda.tiemporecargaobjetos = nuevosDatos.tiemporecargaobjetos;
			_jugador.tienda.costerecargaobjetos = nuevosDatos.costerecargaobjetos;
		}
		--PeticionesPendientes;
	}
	
	public static void ActualizarObjetosTiendaConEscudos(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedTienda.ActualizarObjetosConEscudos(dj.GetActualizacionObjetosPorEscudos));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Follows the same copy and sort as GetObjetosTienda, and then also resyncs resources after
	/// the shield-paid refresh.
	/// </summary>
	private void GetActualizacionObjetosPorEscudos(ErrorRedBase error, Tienda nuevosDatos){
		OnError(error);
		if(_jugador.tienda == null){
			_jugador.tienda = new Tienda();
		}
		if(error.isOK){
		_jugador.tienda.objetos = nuevosDatos.objetos;
		
		_jugador.tienda.objetos.Sort((Item x, Item y) => {
		if (y.costeEscudos!=x.costeEscudos) return y.costeEscudos.CompareTo(x.costeEscudos);
			return y.costeDinero.CompareTo(x.costeDinero);
	});	
			
			_jugador.tienda.tiemporecargaobjetos = nuevosDatos.tiemporecargaobjetos;
			_jugador.tienda.costerecargaobjetos = nuevosDatos.costerecargaobjetos;
			ActualizarRecursos();
		}
		--PeticionesPendientes;
	}
	
	public static void ComprarObjetoTienda(int idObjeto){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedTienda.ComprarObjetoTienda(idObjeto, dj.GetComprarObjetoTienda));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// On success this queues the bought item with its CompradoCallback and resyncs resources.
	/// </summary>
	private void GetComprarObjetoTienda(ErrorRedBase error, Item objeto){
		OnError(error);
		if(error.isOK){
			ColaMensajes.EncolarMensajeObtencionesTienda(objeto, objeto.CompradoCallback);
			ActualizarRecursos();
		}
		--PeticionesPendientes;
	}
	
	public static void ComprarSobre(int idSobre){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedTienda.ComprarSobre(idSobre, dj.GetComprarSobre));
		++dj.PeticionesPendientes;
	}
	
	private void GetComprarSobre(ErrorRedBase error, ContenidoSobre contenido){
		// Cleared first, so a failed purchase leaves no stale pack contents.
		_jugador.tienda.contenidoUltimoSobre = null;
		OnError(error);
		if(error.isOK){
			_jugador.tienda.contenidoUltimoSobre = contenido;
			_jugador.tienda.contenidoUltimoSobre = contenido;
			_jugador.ItemsNoCaben = contenido.GetItemsNoCaben();
			_jugador.inventario = contenido.inventario;
			ActualizarRecursos();
		}
		--PeticionesPendientes;
	}
	
	#endregion //Tienda
	
	#region Energía y Tickets
	
	public static void RecargarEnergia(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedJugador.RecargaEnergia(dj.GetRecargaEnergia));
		++dj.PeticionesPendientes;
	}
	
	public static void RecargarTickets(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedJugador.RecargaTickets(dj.GetRecargaTickets));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// On success energy is filled to its maximum and the configured shield cost is subtracted
	/// locally, with no resources refetch.
	/// </summary>
	private void GetRecargaEnergia(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			ColaMensajes.EncolarMensajeBasicoServer(error);
			_jugador.recursos.energiaactual = _jugador.recursos.energia;
			_jugador.recursos.escudos -= Config.ConfigActual.config.costerecargaenergia;
		}
		--PeticionesPendientes;
	}
	
	/// <summary>
	/// Fills tickets to ticketsmaxima and subtracts the configured cost locally, like the energy
	/// recharge.
	/// </summary>
	private void GetRecargaTickets(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			_jugador.recursos.ticketsactual = _jugador.recursos.ticketsmaxima;
			_jugador.recursos.escudos -= Config.ConfigActual.config.costerecargatickets;
			ColaMensajes.EncolarMensajeBasicoServer(error);
		}
		--PeticionesPendientes;
	}
	
	#endregion //EnergíayTickets
	
	#region Fans
	public static void ActualizarFans(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedFans.GetInfoFans(dj.GetInfoFans));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Like the other fan handlers, the stored info changes only on success.
	/// </summary>
	private void GetInfoFans(ErrorRedBase error, InfoFans info){
		OnError(error);
		if(error.isOK){
			_jugador.fans = info;
		}
		--PeticionesPendientes;
	}
	
	public static void AgregarFan(string codigo){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedFans.AgregarFan(codigo, dj.GetAgregadoFan));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// The reward check runs before ActualizarFans refreshes the local list, so the new fan is
	/// counted as +1. For example, with 4 fans and a next prize needing 5, the reward message is
	/// queued; otherwise the generic server message is.
	/// </summary>
	private void GetAgregadoFan(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			Premio premiogenerado = Jugador.fans.GetProximoPremio();
			if(premiogenerado !=null && premiogenerado.sociosnecesarios == (Jugador.fans.fans.Count + 1)){
				ColaMensajes.EncolarMensajeObtencionesPremioFans(premiogenerado);
			}else{
			  ColaMensajes.EncolarMensajeBasicoServer(error);
			}
			ActualizarFans();
		}
		--PeticionesPendientes;
	}
	
	public static void InvitarAmigo(string email){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedFans.InvitarEmail(email, dj.GetInvitacionMandada));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Queues the reply message for success and failure alike and changes no state.
	/// </summary>
	private void GetInvitacionMandada(ErrorRedBase error, string dummy){
		ColaMensajes.EncolarMensajeBasicoServer(error);
		--PeticionesPendientes;
	}
	#endregion //Fans
	
	#region Resto
	
	public static void ActualizarPropiedades(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedPropiedades.GetPropiedades(dj.GetPropiedades));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// Replaces the player's properties only when the reply succeeded.
	/// </summary>
	private void GetPropiedades(ErrorRedBase error, PropiedadesJugador prop){
		OnError(error);
		if(error.isOK){
			Jugador.propiedades = prop;
		}
		--PeticionesPendientes;
	}
	
	/// <summary>
	/// Only one purchase is tracked at a time; GetPropiedadComprada reads this id.
	/// </summary>
	int idPropiedadenCompra;
	
	public static void ComprarPropiedad(int idPropiedad){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.idPropiedadenCompra = idPropiedad;
		dj.StartCoroutine(UtilidadesRedPropiedades.ComprarPropiedad(idPropiedad, dj.GetPropiedadComprada));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// On success this updates properties locally through ActualizarPostCompra and then resyncs
	/// resources.
	/// </summary>
	private void GetPropiedadComprada(ErrorRedBase error, string dummy){
		OnError(error);
		if(error.isOK){
			Jugador.propiedades.ActualizarPostCompra(idPropiedadenCompra);
			ActualizarRecursos();
		}
		--PeticionesPendientes;
	}
	
	
	
	public static void ActualizarFisico(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedJugador.GetFisico(dj.GetFisico));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// This checks codigo against NO_ERROR instead of isOK and never calls OnError, so a failure
	/// leaves caracteristicas unchanged with no message.
	/// </summary>
	private void GetFisico(ErrorRedBase error, Jugador_Caracteristicas caracteristicas){
		if(error.codigo == ErrorJuego.NO_ERROR){
			_jugador.caracteristicas = caracteristicas;
		}
		--PeticionesPendientes;
	}
	
	#endregion //Resto
	
	#region Misiones
	
	public static void ActualizarMisiones(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedMisiones.GetListadoMisiones(dj.GetDatosMisiones));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// After any reply, misiones is guaranteed to be non-null.
	/// </summary>
	private void GetDatosMisiones(ErrorRedBase error, Misiones misiones){
		OnError(error);
		if(error.isOK){
			_jugador.misiones = misiones;
		}
		if(_jugador.misiones == null){
			_jugador.misiones = new Misiones();
		}
		--PeticionesPendientes;
	}
	
	public static void RecibirMisionesAcabadas(){
		DatosJugador dj = DatosJugador.ObtenerDatosJugador();
		dj.StartCoroutine(UtilidadesRedMisiones.GetMisionesAcabadas(dj.GetMisionesAcabadas));
		++dj.PeticionesPendientes;
	}
	
	/// <summary>
	/// On success this marks each returned mission finished, queues its message with its
	/// OnCambiarSeccion handler and false, then resyncs resources.
	/// </summary>
	private void GetMisionesAcabadas(ErrorRedBase error, Misiones misiones){
		OnError(error);
			if(error.isOK){
				foreach(Mision m in misiones.listado){
					m.MarcarAcabada();
					ColaMensajes.EncolarMensajeObtencionesMisiones(m, m.OnCambiarSeccion, false);
				}
				ActualizarRecursos();
			}
		if(_jugador.misiones == null){
			_jugador.misiones = new Misiones();
		}
		--PeticionesPendientes;
	}
	
	#endregion //Misiones
	
	/// <summary>
	/// The sole instance, set in ObtenerDatosJugador and cleared in ClearDatosJugador.
	/// </summary>
	private static DatosJugador _instancia;

	
}
