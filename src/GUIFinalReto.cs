/*
 * Shows the end-of-challenge results. On the first entry it refreshes player data and takes the
 * match result, rival and goal history from Retos, falling back to fixed sample values. It then
 * fills the score, rewards, tournament page, goal list, performance stars and side-by-side skill
 * comparison. On every entry the two player cameras are switched on and framed on their General
 * anchors; EndState switches them off. Prize display is sequenced through one counter that
 * external callbacks move and Update watches. Update first starts the prize tweens once every icon
 * has loaded, then shows the continue button again once every tween has played.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class GUIFinalReto : GUIEstadoBase {
	
	#region SetUp
	public Camera CamaraJugador1;
	public Camera CamaraJugador2;
	
	public Transform Jugador1;
	public Transform Jugador2;
	
	public RenderTexture TexturaJugador1;
	public RenderTexture TexturaJugador2;
	
	/// <summary>
	/// Taken from Jugador1 and Jugador2 on the first BeginState and used on every entry to reset
	/// the camera framing.
	/// </summary>
	private ControlesJugador _rotarJugador1;
	private ControlesJugador _rotarJugador2;

	/// <summary>
	/// Filled in order from _resultadosPartido.premios. Slots past the end of the list are hidden,
	/// and prizes beyond the number of slots are not shown.
	/// </summary>
	public WidgetPremioRetoCarrera[] ContenedoresPremio;
	public  WidgetPremioRetoCarrera RecompensaFama;
	public  WidgetPremioRetoCarrera RecompensaDinero;
	
	public UIPanelPageElement PaginaTorneo;
	public UIEstadisticasTorneo EstadisticasTorneo;
	public UILabel LabelPuntosTorneo;
	
	public GameObject LabelNombreJugador;
	public GameObject LabelNombreOponente;
	public GameObject ContenedorAtaque;
	public GameObject ContenedorDefensa;
	public GameObject ContenedorMoral;
	public GameObject ContenedorTecnica;
	public GameObject ContenedorVelocidad;
	public GameObject LabelResultadoJugador;
	public GameObject LabelResultadoOponente;
	public GameObject LabelResultadoFinal;
	public GameObject FondoNubesFinal;
	public GameObject BotonSiguiente;
	
	public UIPanelPageController ControladorTablero;
	public UIGrid TableroGoles;
	public UILabel lbCartelNoGoles;	
	public GameObject PrefabLineaGol;
	
	public UIEstrellasFinalReto EstrellasCalidad;
	public UIEstrellasFinalReto EstrellasAcierto;
	public UIEstrellasFinalReto EstrellasReaccion;
	public UILabel LabelActuacion;
	
	public Texture2D TexturaVictoria;
	public Texture2D TexturaDerrota;
	public Texture2D TexturaEmpate;
	
	public Color ColorVictoria;
	public Color ColorDerrota;
	public Color ColorEmpate;
	
	#endregion
	
	#region Propiedades
	/// <summary>
	/// Set from Retos.RivalSeleccionado on the first entry, or to a placeholder when that is null.
	/// The name labels read Retos.RivalSeleccionado directly, not this property.
	/// </summary>
	public Retos.Rival RivalActual {
		get;
		set;
	}
	
	/// <summary>
	/// Every Actualizar method reads this, so it must be assigned before ActualizarPantalla runs;
	/// BeginState does that.
	/// </summary>
	ResolucionTrabajo _resultadosPartido;
	
	#endregion
	
	public override void EndState ()
	{
		// Turning the cameras off stops them rendering the player models while another state is
		// shown.
		base.EndState();
		CamaraJugador2.enabled = false;
		CamaraJugador1.enabled = false;
	}
	
	/// <summary>
	/// Only ever set to false, so the data read on the first entry stays for the life of this
	/// component.
	/// </summary>
	private bool _firstTime = true;
	/// <summary>
	/// Set-up runs only on the first entry. Later entries only switch both cameras on again and
	/// snap them back to the General anchor.
	/// </summary>
	public override void BeginState ()
	{
		base.BeginState ();
		
		if (_firstTime)
		{
			_firstTime = false;
			_rotarJugador1 = Jugador1.GetComponent<ControlesJugador>();
			_rotarJugador2 = Jugador2.GetComponent<ControlesJugador>();

			_rotarJugador1.CambiarZoom(EPosicionesCamaraJugador.General, true);
			_rotarJugador2.CambiarZoom(EPosicionesCamaraJugador.General, true);
			
			// Ask DatosJugador to refresh skills, equipment and resources;
			// ActualizarDatosJugadores later reads the player's skills with equipment applied.
			DatosJugador.ActualizarHabilidades();
			DatosJugador.ActualizarEquipoYEquipamiento();
			
			DatosJugador.ActualizarRecursos();

			RivalActual = Retos.RivalSeleccionado;
			
			// Without a stored result, the sample branch also overwrites
			// Retos.HistorialGolesActual and Retos.IdTrabajo, so the goal list and prizes have
			// something to show.
			if (Retos.ResultadoPartido != null) {
				_resultadosPartido = Retos.ResultadoPartido;
            }
			else
			{
				// Mock 
				var mockItem = new List<PremioTrabajo>();
				var img = new ImagenCacheable{ruta= "objeto-camisa9.png", version=2 };
				mockItem.Add (new PremioTrabajo {nombre="Camiseta verde-azulada de campeon del mundo", cantidad=3, imagen=img});
				_resultadosPartido = new ResolucionTrabajo {
					creditos = 9001, fama=42, resultado="9-9", nivel = 42,
					premios = mockItem,
				};
				
				Retos.HistorialGolesActual = new Retos.HistoriaGoles();
				Retos.HistorialGolesActual.AddGol("Messias", 10, true, false);
				Retos.HistorialGolesActual.AddGol("Isaias", 25, false, false);
				Retos.HistorialGolesActual.AddGol("Yo", 90, true, true);
				// A non-negative IdTrabajo is what ActualizarResultadoFinal requires before it
				// shows prizes.
				Retos.IdTrabajo = 2;
			}
			
			if (RivalActual == null)
			{
				RivalActual = new Retos.Rival {
					nombre = "SINNOMBRE",
					nivel = 42
				};
			}
			
			pnFullScreen.MostrarFondo();
		
			// Runs only once; later entries reuse the widgets already filled.
			ActualizarPantalla();
		}
		
		// EndState switched both cameras off, so every entry switches them on again.
		CamaraJugador1.enabled = true;
		CamaraJugador2.enabled = true;
		_rotarJugador1.CambiarZoom(EPosicionesCamaraJugador.General, true);
		_rotarJugador2.CambiarZoom(EPosicionesCamaraJugador.General, true);
	}

	public override void Start ()
	{
		base.Start ();
	}
	#region GUI Jugador
	
	/// <summary>
	/// Hands a model, its camera and its render texture to the GUIDetallesJugador found under
	/// StateManager. If none is found, nothing is set.
	/// </summary>
	private void SetDetallesJugadorInfo(GameObject jugador, Camera camera, RenderTexture texture) {
		GUIDetallesJugador controlesJugador = StateManager.Instance.GetComponentInChildren<GUIDetallesJugador>();
		if (controlesJugador != null) {
			controlesJugador.CamaraJugador = camera;
			controlesJugador.Jugador = jugador;
			controlesJugador.TexturaCamaraJugador = texture;
		}
	}
	
	public void GoDetallesJugador() {
		// The state switch comes first, then the details screen is filled. EsJugador is true for
		// the own player; GoDetallesOponente sets it false for the rival.
		StateManager.Instance.currentState = "GUIDetallesJugador";
		this.SetDetallesJugadorInfo(Jugador1.gameObject, CamaraJugador1, TexturaJugador1);
		StateManager.Instance.GetComponentInChildren<GUIDetallesJugador>().EsJugador = true;
	}
	public void GoDetallesOponente() {
		StateManager.Instance.currentState = "GUIDetallesJugador";
		this.SetDetallesJugadorInfo(Jugador2.gameObject, CamaraJugador2, TexturaJugador2);
		StateManager.Instance.GetComponentInChildren<GUIDetallesJugador>().EsJugador = false;
	}	
	#endregion
	
	#region Métodos GUI
	public override void Update ()
	{
		base.Update();
		
		// First phase: wait until the resource bars report done and every prize icon has loaded,
		// bringing the counter back to 0. Then restart the tween of each visible prize slot and
		// count it, so that AnimadoItem can count the tweens back down.
		if (terminadaAnimacionRecursos && itemsPorCargar <= 0 && !empezadaAnimacionItems)
		{
			empezadaAnimacionItems = true;
			// Reset to 0 in case more load callbacks arrived than icons were counted, so the
			// second phase counts only the tweens started here.
			itemsPorCargar = 0;
			// With no prizes nothing is counted, so the check below shows the continue button in
			// this same Update.
			if (_resultadosPartido.premios != null && _resultadosPartido.premios.Count > 0)
			{
				foreach (var recompensa in ContenedoresPremio)
				{
					if (recompensa.Contenedor.active)
					{
						recompensa.twArranqueAnimacion.Reset();
						recompensa.twArranqueAnimacion.PlayForward();
						itemsPorCargar++;
					}
				}
			}
		}
		
		// Second phase: once every started tween has called AnimadoItem, the continue button comes
		// back.
		if (empezadaAnimacionItems && itemsPorCargar <= 0)
		{
			FinalizarAnimacionItems();
		}
	}

	/// <summary>
	/// A null object is ignored without a message. An object without a UILabel only logs a warning,
	/// so a missing widget does not stop the screen from filling.
	/// </summary>
	public void SetUILabelText(GameObject obj, string text, Color col) {
		if (obj != null) {
			UILabel label = obj.GetComponent<UILabel>();
			
			if (label != null) {
				label.text = text;
				label.color = col;
			}
			else {
				Debug.LogWarning("SetLabelText: UILabel: Label not found for object " + obj.name);
			}
		}
	}

	/// <summary>
	/// Same as the overload above, but keeps the label's current color.
	/// </summary>
	public void SetUILabelText(GameObject obj, string text) {
		if (obj != null) {
			UILabel label = obj.GetComponent<UILabel>();
			
			if (label != null) {
				label.text = text;
			}
			else {
				Debug.LogWarning("SetLabelText: UILabel: Label not found for object " + obj.name);
			}
		}
	}
	
	public void ActualizarResultadoFinal()
	{
		// Without a match history, both score labels keep whatever text they already held.
		if (Retos.HistorialPartido != null) {
			SetUILabelText(LabelResultadoJugador, Retos.HistorialPartido.golesfavor.ToString());
			SetUILabelText(LabelResultadoOponente, Retos.HistorialPartido.golescontra.ToString());
		}
		
		// A reward of 0 or less hides its slot; a positive amount gets a plus sign, for example
		// 150 credits shows as +150.
		if (_resultadosPartido.creditos > 0) {
			NGUITools.SetActive(RecompensaDinero.Contenedor, true);
			RecompensaDinero.lbCantidad.text = "+"+_resultadosPartido.creditos.ToString();
		}
		else {
			NGUITools.SetActive(RecompensaDinero.Contenedor, false);
		}	
		
		if (_resultadosPartido.fama > 0) {
			NGUITools.SetActive(RecompensaFama.Contenedor, true);
			RecompensaFama.lbCantidad.text = "+"+_resultadosPartido.fama.ToString();
		}
		else {
			NGUITools.SetActive(RecompensaFama.Contenedor, false);
		}
		
		// Without a history both counts stay 0, which takes the draw branch below.
		int golescontra = 0;
		int golesfavor = 0;
		
		if(Retos.HistorialPartido != null)
		{
			golescontra = Retos.HistorialPartido.golescontra;
			golesfavor = Retos.HistorialPartido.golesfavor;
		}
		
		string keyFinal = "empate";
		Texture2D textura = TexturaEmpate;
		Color color = ColorEmpate;
		
		if(golesfavor > golescontra)
		{
			keyFinal = "victoria";
			textura = TexturaVictoria;
			color = ColorVictoria;
		}
		else if(golesfavor < golescontra)
		{
			keyFinal = "derrota";
			textura = TexturaDerrota;
			color = ColorDerrota;
		}
		
		SetUILabelText(LabelResultadoFinal, I18N.GetString(keyFinal).ToUpper(), color);
		
		// FondoNubesFinal must carry a UITexture; the background takes the texture chosen for the
		// outcome.
		UITexture uitextura = FondoNubesFinal.GetComponent<UITexture>();
		uitextura.mainTexture = textura;
				
		// Prizes appear only for a non-negative Retos.IdTrabajo and a non-empty list. Each icon
		// that starts loading adds one to itemsPorCargar and CargadoItem takes it back, so Update
		// waits for every icon before animating.
		if (Retos.IdTrabajo >= 0 && _resultadosPartido.premios != null && _resultadosPartido.premios.Count > 0)
		{
			for (var i=0; i<ContenedoresPremio.Length; i++)
			{
				if(i < _resultadosPartido.premios.Count)
				{
					var recompensa = _resultadosPartido.premios[i];
					NGUITools.SetActive(ContenedoresPremio[i].Contenedor, true);
					ContenedoresPremio[i].lbCantidad.text =  recompensa.nombre.ToString();
					if (recompensa.imagen != null) {
						ContenedoresPremio[i].spIcono.LoadTexture(Config.CDN, recompensa.imagen);
						itemsPorCargar++;
					}
					ContenedoresPremio[i].spFondo.spriteName = recompensa.tipo == 1 ? "bg-item" :"bg-item-objeto";
                }
				else
				{
					NGUITools.SetActive(ContenedoresPremio[i].Contenedor, false);
				}
				
			}
		}
		else
		{
			for (var i=0; i<ContenedoresPremio.Length; i++)
			{
				NGUITools.SetActive(ContenedoresPremio[i].Contenedor, false);
			}
		}
		
		// On a win that granted credits, fame or prizes, the continue button is hidden until
		// FinalizarAnimacionItems shows it again. On other results its state is left as it was.
		if(golesfavor > golescontra)
		{
			if(_resultadosPartido.creditos != 0 || _resultadosPartido.fama != 0 || (_resultadosPartido.premios != null && _resultadosPartido.premios.Count > 0))
			{
				NGUITools.SetActive(BotonSiguiente, false);
			}
		}
	}

	public void ActualizarPantalla()
	{		
		ActualizarResultadoFinal();
		ActualizarEstadisticas();
		ActualizarDatosJugadores();
	}

	public float CalcularEstrellasCalidad() { 
		// Requires Retos.HistorialPartido to be set; ActualizarEstadisticas calls this only then.
		Jugador_Habilidades hab = DatosJugador.Jugador.habilidades;
		float valor = hab.ataque + hab.defensa + hab.moral + hab.tecnica + hab.velocidad;
	 	// Quality is the accumulated points as a percentage of the player's five skills summed,
	 	// clamped to ±100. For example, 30 points against skills adding up to 120 gives 25. The
	 	// config maps this to stars, which turn green from 2.5, and the method returns the
	 	// config's average rather than the star count.
	 	float resultado = (Retos.HistorialPartido.puntos_acumulados / valor) * 100;
		
		resultado = Mathf.Clamp(resultado, -100, 100);
		float media = 0;
		float estrellas = Config.ConfigActual.config.GetCalidad(resultado, out media);
		EstrellasCalidad.Actualizar(estrellas, estrellas >= 2.5f);
		
		Debug.Log (string.Format("CalcularEstrellasCalidad: Porcentaje {0} Estrellas {1} Media {2}", resultado, estrellas, media));
		return media;
	}
	
	public float CalcularEstrellasReaccion() {
		// Scales respuesta_acumulado by 100, so 0.8 becomes 80, before the config lookup. Star
		// colouring and return value work as for quality.
		float resultado = (Retos.HistorialPartido.respuesta_acumulado * 100);		
		float media = 0;
		
		float estrellas = Config.ConfigActual.config.GetReaccion(resultado, out media);
		EstrellasReaccion.Actualizar(estrellas, estrellas >= 2.5f);
		
		Debug.Log (string.Format("CalcularEstrellasReaccion: Porcentaje {0} Estrellas {1} Media {2}", resultado, estrellas, media));
		return media;
	}
	
	public float CalcularEstrellasAcierto() {
		float media = 0;
		// Passes ganadas as it is, without scaling, to the config lookup.
		float resultado = Retos.HistorialPartido.ganadas;
		
		float estrellas = Config.ConfigActual.config.GetAcierto(resultado, out media);
		EstrellasAcierto.Actualizar(estrellas, estrellas >= 2.5f);
		
		Debug.Log (string.Format("CalcularEstrellasAcierto: Acierto {0} Estrellas {1} Media {2}", resultado, estrellas, media));
		return media;
	}
	
	/// <summary>
	/// Refresca la página "EstadisticasTornero"
	/// </summary>
	public void ActualizarTorneos() {
		// Without a match history there is no result to score, so the page is left unfilled.
		if (Torneos.TorneoSeleccionado != null && Retos.HistorialPartido != null) {
			// Tournament points come from the match result; the nullable streak and win figures
			// fall back to 0 when they are absent.
			var puntos = _resultadosPartido.puntostorneo;
			
			// Starts as a draw and changes by goal comparison: 2-1 gives VICTORIA, 0-1 gives
			// DERROTA.
			UIEstadisticasTorneo.Resultado val = UIEstadisticasTorneo.Resultado.EMPATE;
			int contra =  Retos.HistorialPartido.golescontra;
            int favor = Retos.HistorialPartido.golesfavor;
        	if (favor > contra) {
				val = UIEstadisticasTorneo.Resultado.VICTORIA;
			}
			else if (favor < contra) {
				val = UIEstadisticasTorneo.Resultado.DERROTA;
			}
			
			EstadisticasTorneo.Actualizar(val, 
                puntos.partido,
                favor, puntos.goles, puntos.racha.cantidad??0,
				puntos.racha.puntos??0, puntos.puntosvictorias.cantidad??0, puntos.puntosvictorias.puntos??0);

            LabelPuntosTorneo.text = puntos.total.ToString();
		}
		
		// The board is moved to the tournament page even when that page was left unfilled.
		StartCoroutine(ReposicionarATorneos());
		
	}
	
	/// <summary>
	/// Coorrutina de delay para la tabla de torneoss
	/// </summary>
	IEnumerator ReposicionarATorneos()
	{
		// Waiting for the end of the frame makes the jump to page 3 land after
		// ActualizarEstadisticas, which calls this first, has rebuilt the goal rows and called
		// ControladorTablero.Reset.
		yield return new WaitForEndOfFrame();
		
		ControladorTablero.GotoPage(3, false);

		yield return null;
	}
	
	/// <summary>
	/// Actualiza la pageControl de "Partido"
	/// </summary>
	public void ActualizarEstadisticas() 
	{
		// The tournament page is visible only while a tournament is selected.
		NGUITools.SetActive(PaginaTorneo.gameObject, Torneos.TorneoSeleccionado != null);
		if (Torneos.TorneoSeleccionado != null) {
			ActualizarTorneos();
		}
		// Old rows are destroyed immediately, not at the end of the frame, so the grid no longer
		// holds them when the new rows are added and Reset runs.
		var chunks = TableroGoles.GetComponentsInChildren<UILineaGolFinReto>();

		foreach (var chunk in chunks) {
			DestroyImmediate(chunk.gameObject);
		}
		
		if (Retos.HistorialGolesActual != null)
		{
			int i = 0;
			foreach (var gol in Retos.HistorialGolesActual.goles)
			{
				var newGol = (GameObject)Instantiate(PrefabLineaGol);
				// Suffixes each clone with its index, so the third row's name ends in _2 and every
				// row gets a distinct name.
				newGol.name = string.Format("{0}_{1}", newGol.name, i++);
				UILineaGolFinReto goliano = newGol.GetComponent<UILineaGolFinReto>();

				goliano.LabelMinuto.text = gol.minuto.ToString()+"'";

				// Each row keeps only the icon for its side: a goal for the player removes the
				// against icon, and a goal against removes the for icon.
				Destroy(gol.afavor ? goliano.IconoContra.gameObject : goliano.IconoFavor.gameObject);
				
				if (gol.afavor)
				{
					goliano.LabelJugadorFavor.text = gol.autor.ToUpper();
					goliano.LabelJugadorContra.text = string.Empty;
					
					// Goals for the player that carry the propio flag are tinted with the draw
					// color.
					if (gol.propio)
					{
						goliano.LabelJugadorFavor.color = ColorEmpate;
					}
				}
				else 
				{
					goliano.LabelJugadorFavor.text = string.Empty;
					goliano.LabelJugadorContra.text = gol.autor.ToUpper();
				}
				
				// The row is reparented first, then its local position and scale are set, so it
				// sits at depth -1 inside the grid at unit scale whatever the prefab held.
				newGol.transform.parent = TableroGoles.transform;
				newGol.transform.localPosition = new Vector3(0f, 0f, -1f);
				newGol.transform.localScale = Vector3.one;
			}
			
			ControladorTablero.Reset();
			
			// The no-goals notice shows only for an empty list; otherwise it is cleared.
			lbCartelNoGoles.text = (Retos.HistorialGolesActual.goles.Count == 0) 
									? I18N.GetString("retos_resultados_nogoles").ToUpper() 
									: string.Empty;
		}
		
		if (Retos.HistorialPartido != null) {
			
			float estrellasCalidad = CalcularEstrellasCalidad();
			float estrellasReaccion = CalcularEstrellasReaccion();
			float estrellasAcierto = CalcularEstrellasAcierto();
			
			// The performance figure is the mean of the three averages rounded to one decimal:
			// 3.0, 2.5 and 4.2 give 9.7/3 = 3.233, which times 10 rounds to 32 and shows as 3.2.
			float total = (estrellasCalidad + estrellasReaccion + estrellasAcierto)/3;
			
			total = Mathf.RoundToInt(total * 10) / 10f;
			
			LabelActuacion.text = total.ToString();
		}
	}
	
	private void MostrarHabilidad(GameObject container, int jugador, int oponente) {
		// Writes into the child labels named Valor Jugador and Valor Oponente; other child labels
		// are left alone.
		var pack = container.GetComponentsInChildren<UILabel>();
		foreach (var label in pack) {
			if (label.name == "Valor Jugador") {
				label.text = jugador.ToString();
			} 
			else if (label.name == "Valor Oponente") {
				label.text = oponente.ToString();
			}
		}
	}

	/// <summary>
	/// Actualiza la pageControl de "Jugadores"
	/// </summary>
	public void ActualizarDatosJugadores() {
		Jugador_Habilidades jh = DatosJugador.Jugador.GetHabilidadesConEquipoActual();
		// Default skills stand in when there are no rival details. Otherwise the rival's base
		// skills are copied and its equipment bonuses are applied through the ref argument.
		Jugador_Habilidades rhb = new Jugador_Habilidades();
		
		if (Retos.DetallesRival != null) {
			rhb = new Jugador_Habilidades(Retos.DetallesRival.habilidades);
			if (Retos.DetallesRival.equipacion != null) {
				Retos.DetallesRival.equipacion.AplicarIncrementos(ref rhb);
			}
		}
		
		// The player's attack is shown against the rival's defence and the player's defence
		// against the rival's attack; the other three skills are compared like for like.
		MostrarHabilidad(ContenedorAtaque, jh.ataque, rhb.defensa);
		MostrarHabilidad(ContenedorDefensa, jh.defensa, rhb.ataque);
		MostrarHabilidad(ContenedorMoral, jh.moral, rhb.moral);
		MostrarHabilidad(ContenedorTecnica, jh.tecnica, rhb.tecnica);
		MostrarHabilidad(ContenedorVelocidad, jh.velocidad, rhb.velocidad);
		
		string nOponente = string.Empty;
		// Uses Retos.RivalSeleccionado rather than RivalActual, so the placeholder rival name does
		// not appear here; the name stays blank when no rival is selected.
		if (Retos.RivalSeleccionado != null) 
		{
			nOponente = Retos.RivalSeleccionado.nombre.ToUpper();
		}
		
		string nJugador = "noname";
		// The name falls back to noname while Config.ConfigActual is null.
		if(Config.ConfigActual != null)
		{
			nJugador = Config.ConfigActual.cuenta.nombreusuario;
		}
		SetUILabelText(LabelNombreJugador, nJugador.ToUpper());
		SetUILabelText(LabelNombreOponente, nOponente);
	}
	
	/// <summary>
	/// Pasa a la pantalla de extras del final del reto
	/// </summary>
	public void GoContinuar()
	{
		StateManager.Instance.currentState = "GUIExtrasFinalReto";
	}

	#endregion
	
	#region Métodos de control de tweens
	
	/// <summary>
	/// Indica al sistema que la animación de las barras de recurso ya han acabado
	/// </summary>
	public void FinalizarAnimacionRecursos() {
		terminadaAnimacionRecursos = true;
	}
	
	/// <summary>
	/// Indica que se ha cargado un ITEM desde el CDN
	/// </summary>
	public void CargadoItem() {
		// Called once per loaded prize icon, during the first phase that Update watches.
		itemsPorCargar--;
	}
	
	/// <summary>
	/// Indica que un ITEM se ha terminado de animar
	/// </summary>
	public void AnimadoItem() {
		// Called once per finished prize tween, during the second phase that Update watches.
		itemsPorCargar--;
	}

	/// <summary>
	/// Informa al sistema de que se han terminado las animaciones de los items
	/// </summary>
	public void FinalizarAnimacionItems() {
		// Update keeps calling this on every frame once all prize tweens are done.
		NGUITools.SetActive(BotonSiguiente, true);
	}
	
	#endregion
	
	#region Variables para el control de animaciones de los premios
	
	/// <summary>
	/// Variable que indica si las animaciones de todos los recursos han acabado
	/// </summary>
	private bool terminadaAnimacionRecursos;
	
	/// <summary>
	/// Variable que indica cuantos items hay por cargar
	/// </summary>
	private int itemsPorCargar;
	
	/// <summary>
	/// Variable que indica si ya se ha empezado la animación de los items
	/// </summary>
	private bool empezadaAnimacionItems;
	
	#endregion
};

/// <summary>
/// Serializable so the prize slots and the single reward fields of GUIFinalReto can be assigned in
/// the inspector. spIcono receives the prize image, and twArranqueAnimacion is the tween that
/// Update restarts.
/// </summary>
[System.Serializable]
public class WidgetPremioRetoCarrera	//Estructura que contempla los widget de premio en el GUIFinalReto y GUIFinalRacreo
{
	public GameObject Contenedor;
	public UILabel lbCantidad;
	public UIRemoteTexture spIcono;
	public UISprite spFondo;
	public UITweener twArranqueAnimacion;
}
