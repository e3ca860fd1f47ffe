using System;
using System.Collections;
using System.Collections.Generic;
using FTB;
using JsonFx.Json;

using UnityEngine;

/// <summary>
/// Plays a match line by line from Retos.PartidoJugado. It shows a scene per line type, takes the
/// player's choice on ACCION lines, resolves wins and goals, and sends the result after the last
/// action.
/// </summary>
public class GUIJugarReto : GUIEstadoBase
{
	#region vars

	// constructor
	public
	GUIJugarReto ()
		: base ()
	{
	}
	// configuración
	
	// el personaje del jugador
	public Transform		PersoJugador;
	// el personaje del oponente
	public Transform		PersoOponente;
	// la camara principal
	public Camera			Camara;
	
	// el contenedor del subtítulo ¿para animar ?
    public GameObject 		LabelMensaje;
	// label de la zona narracion
	public GameObject 		ContenedorNarracion;
	// el label del botón del botón de accion izquierda
	public GameObject 		LabelOpcion1;
	// el label del botón de accion derecha
	public GameObject 		LabelOpcion2;
	// flecha izquierda de la interfaz inferior
	public GameObject		FlechaIzquierda;
	// flecha derecha de la interfaz de abajo
	public GameObject		FlechaDerecha;
	// label del nombre del jugador
	public GameObject 		LabelJugador;
	// label del nombre del oponente
	public GameObject 		LabelOponente;
	// cajetin de la foto del jugador
	public GameObject		FotoJugador;
	// cajetin de la foto del oponente
	public GameObject		FotoOponente;
	// los botones de las acciones inferiroes
	public GameObject		BotonOpcion1; 
	public GameObject		BotonOpcion2;
	// iconos de las acciones
	public GameObject		IconoOpcion1;
	public GameObject		IconoOpcion2;
	
	
	// el faders que para el fadeout
	public GameObject			BlackFaderBack;
	// el fader que se pone en segunda capa NGUI para otros fades
	public GameObject			WhiteFaderFront;
	
	// el cartel negro con los nombres
	public GameObject			ContenedorSuperior;
	// contenedor de los botones de abajo
	public GameObject			ContenedorInferior;
	// contenedor del mensaje éxito
	public GameObject			ContenedorExito;
	// container del mensaje de gol
	public GameObject			ContenedorGol;
	// el contenedor de los labels de reloj y marcador de evento
	public GameObject			ContenedorReloj;
	// los destellos de gol
	public GameObject			BrilloGolJugador;
	
	// el brillo de los brochazos del gol
	public GameObject			BrilloGolOponente;
	
	// el escudo del oponente
	public GameObject			EscudoOponente;
	public UIPanel 				PanelTutorial;
	public UILabel 				TextoTutorial;
	public UIRemoteTexture 		TexturaTutorial;
	public GameObject 			BotonTutorial;
	public GameObject			SpinnerTutorial;
	
	// label del temporizador del evento
	public UILabel				TemporizadorEvento;
	// idem del temporizador el partido
	public UILabel				TemporizadorPartido;
	
	// label de cuantos llevo
	public UILabel 				LabelGolesJugador;
	// label de cuantos llevo
	public UILabel				LabelGolesOponente;
	
	// el destello izquierdo
	public ContenedorDestellos 	DestellosIzquierda;
	// el destello derecho
	public ContenedorDestellos	DestellosDerecha;
	
	// velocidad del mensaje fijo
	public float 			SegundosEscena = 3.5f;
	// segundos escena del tutorial
	public float			SegundosEscenaInicial = 5.0f;
	// retardo inicial antes de mostrar interfaz
	public float			RetardoInicialInterfaz = 2.0f;
	// retardo final
	public float			RetardoFinalInterfaz = 2.0f;
	// retardo antes de mostrar la narracion de la jugada
	public float			RetardoMensajeJugada = 2.5f;
	// retardo antes del mensaje final
	public float			RetardoMensajeFinal = 2.0f;
	// duracion del mensaje final de la jugada
	public float			DuracionMensajeExito = 1.0f;
	// retardo entre la narración de la prejugada y de la jugada
	public float			IntervaloJugadas = 0.2f;
	//  retardo entre las narraciones
	public float			IntervaloNarracion = 0.2f;
	// tiempo del fadein inicial
	public float			TiempoFadeInicial = 0.5f;
	// activar las variables dump
	public bool				ActivarDebug;
	// label del dump
	public UILabel			LabelDebug;
	// color victoria
	public Color			ColorVictoria;
	// color derrota
	public Color			ColorDerrota;
	// color empate
	public Color			ColorEmpate;
	
	// sonidos aleatorios
	public AudioClip		SonidoAplausos;
	public AudioClip		SonidoPitoInicial;
	public AudioClip		SonidoPitoFinal;
	public AudioClip[]		SonidosRandom;
	
	// intervalo de sonidos aleatorios
	public float			RandomSonidoMax = 10.0f;
	public float			RandomSonidoMin = 20.0f;

	// Tiempo de respuesta del jugador a un evento de decisión
	public float			TiempoRespuestaEvento = 5.0f;
	
	// ancla de la prejugada
	private RetosPlayer.AnclasJugada 	_anclaPrejugada;
	
	private Retos.StatusGetPartido 	_partido;
	// tiempo para el siguiente evento si es del tipo accion
	private float 				_segundosEvento;
	// verdadero si ya he procesado el JSON
	private bool 				_eventosProcesados;
	// si ya he escogido
	private bool				_opcionEscogida;
	// evento actual
	private int 				_numeroEvento;
	// cuantas jugadas totales
	private int 				_accionesTotales;
	// si todavía quedan acciones por procesar, para avisar de que los eventos han terminado
	private int 				_accionesRestantes;
	// total de eventos a procesar
	private int 				_totalEventos;
	// los ganados
	private int					_eventosGanados;
	// los perdidos
	private int					_eventosPerdidos;
	// los golesafavor
	private int					_golesAFavor;
	// los goles en contra
	private int					_golesEnContra;
	// la respuesta acumulada
	private float				_respuestaAcumulada;
	// la puntuacion acumulada
	private float				_puntosAcumulados;
	// si el ultimo evento lo ganamos
	private bool				_ultimoGanado;
	// si el último evento fué un gol
	private bool				_ultimoGol;
	// si el último gol fue en propia puerta
	private bool				_golPropio;
	// si el contador de minutos está corriendo
	private bool				_cuentaMinutos;
	// minuto actual
	private int					_minutoActual;
	// minuto anterior
	private int					_minutoAnterior;
	
	// para saber cuando desbloquear los botones 
	private bool				_desbloquearBotones;
	
	
	// skip del tutorial	
	private bool				_tutorialSkip;
	
	// el porcentaje actual de probablidad de gol del jugador
	private float 				_porcentajeGolJugador;
	// el porcentaje actual de probablidad de gol del oponente
	private float				_porcentajeGolOponente;
	
	// la probabilidad de marcar gol base
	public float				ProbabilidadGolBase = 25.0f;
	
	// el personaje
	Character 						_characterJugador;
	// el oponente
	Character 						_characterOponente;
	
	// diccionario con todas las jugadas
	Dictionary<int, Config.Jugada>	_jugadas;
	
	// ultim jugada seleccionada
	Config.Jugada					_ultimaJugada;
	// ultima prejugada seleccionada
	bool							_ultimaAtaque;
	
	// manejador de escenas
	RetosPlayer						_retosPlayer;
	
	// el tiempo minimo de exibición de la narracion fija
	public float 			TiempoMensajeFijo = 5.0f;
	
	// el tiempo minimo de exibición de la narracion para la linea de "inicial"
	public float 			TiempoMensajeInicial = 3.0f;
	
	// la linea actual
	Retos.LineaPartido 			_lineaPartidoActual;
	
	// tiempo de animacion del flash en el gol evento acciones
	// tiempo fadein del flash en el momento de gol
	public float 			FlashGolAtaque = 0.1f;
	// tiempo de decaimiento del flash en el momento de gol
	public float 			FlashGolDecay = 0.25f;
	// tiempo de sostenimiento del flash en el momento de gol
	public float 			FlashGolSostenido = 0.2f;
	// retardo antes de mostrar y ocultar el promotor de gol con el marcador
	public float 			RetardoGolMarcador = 1.0f;
	// el lapso en el que se oscurece y se hace translucido el marcador
	public float 			TiempoFadeBrillo = 0.25f;
	
	
	// booleano para decidir animar el popup o no
	bool 					_fadePopup = false;
	// segundos de timeout del tutorial
	public float 			TimeoutTutorial = 3.0f;
	#endregion

	#region estados
	// Start. Animaciones de inicio, teniendo en cuenta la posición SXS del jugador y el oponente
	public override void Start()
	{
		base.Start();
		
		// inicializar vars del reto
		_numeroEvento = 0;
		_eventosProcesados = false;
		
		_eventosGanados = 0;
		_eventosPerdidos = 0;
		
		_golesAFavor = 0;
		_golesEnContra = 0;
		
		_ultimoGanado = false;
		
		_accionesRestantes = 0;
		
		_respuestaAcumulada = 0.0f;
		_puntosAcumulados = 0.0f;
		
		_porcentajeGolJugador = 0.0f;
		_porcentajeGolOponente = 0.0f;
		
		// Random sounds loop for the life of this object.
		StartCoroutine("RutinaSonidosAleatorios");

	}
	
	void SeleccionaOpcionRandomOrNext()
	{
		Debug.Log("Seleccionando opcion random con evento en "+_segundosEvento);
		
		Retos.LineaPartido linea = GetLineaActual();
		
		if (linea != null)
		{
			if (linea.tipo == Retos.TipoLinea.ACCION && _opcionEscogida == false)
			{
				// Range(0, 2) with ints gives 0 or 1, an even split between the two options.
				if ( UnityEngine.Random.Range(0,2) != 0 )
				{
					SeleccionarOpcion1();
				}
				else
				{
					SeleccionarOpcion2();
				}
			}
			else
			{
				// Non-action lines, or an action already chosen, just move to the next event.
				SiguienteEvento();
			}
		}
	}
		
	public override void Update()
	{
		base.Update();
		
		// Escape picks a random option on an open action, or advances otherwise.
		if ( Input.GetKeyDown(KeyCode.Escape) )
		{
			SeleccionaOpcionRandomOrNext();
		}
		
		if ( Input.GetKeyDown(KeyCode.F8) )
		{
			if ( LabelDebug != null )
			{
				NGUITools.SetActive( LabelDebug.gameObject, !LabelDebug.gameObject.active );
			}
		}
			
		// This waits until Retos.PartidoJugado exists, then reads and counts the lines once.
		if ( _eventosProcesados == false  )
		{
			// procesar eventos
			if ( Retos.PartidoJugado != null )
			{
				_partido = Retos.PartidoJugado;
				_totalEventos = _partido.partido.Length;
				
				foreach (Retos.LineaPartido linea in _partido.partido )
				{
					if ( linea.tipo == Retos.TipoLinea.ACCION )
					{
						_accionesRestantes ++;
					}
				}
				// The action count is kept for averaging response times in EnviarDatosPartido.
				_accionesTotales = _accionesRestantes;
				
				_eventosProcesados= true;			
				_numeroEvento = 0;
				
				// This starts the first event, and from here the chain advances itself.
				ReproducirEventoActual();
			}
		}
		// si guardo segundos verificar tiempo
		else if ( _lineaPartidoActual != null && 
			 _lineaPartidoActual.tipo == Retos.TipoLinea.ACCION &&
			 _segundosEvento > 0 
		    )
		{
			// The countdown runs only during an ACCION line, after RutinaEventoAccion has set
			// _segundosEvento when unlocking the buttons.
			_segundosEvento = _segundosEvento - Time.deltaTime;
			ActualizarTemporizadorEvento();
			
			if ( _segundosEvento <= 0 )
			{
				// Clamped to 0 so the timeout fires once. The random pick then arrives with the
				// full limit as response time and loses.
				_segundosEvento = 0;
				Debug.LogWarning("Tiempo para evento agotado !");
	
				SeleccionaOpcionRandomOrNext();
			}
		}
	}
	
	
	// Inicio de estado
	public override void BeginState()
	{
		base.BeginState();
		
		// obtener los personajes del jugador y del oponente
		_characterJugador = PersoJugador.GetComponentInChildren<Character>();
		_characterOponente = PersoOponente.GetComponentInChildren<Character>();
		
		// inicializar el actor de player
		_retosPlayer = gameObject.GetComponentInChildren<RetosPlayer>();

		_characterJugador.StopIdle();
		_characterOponente.StopIdle();
		
		// mapear de idjugada a la jugada
		if (_jugadas == null )
		{
			// Built once per instance. A repeated idjugada keeps the last entry.
			_jugadas = new Dictionary<int, Config.Jugada>();
				
			foreach( Config.Jugada jugada in Config.ConfigActual.config.jugadas )
			{
				_jugadas[jugada.idjugada] = jugada;
			}
		}
		
		OcultarTutorial();
		ActivarInterfazBotones( false );
		OcultarExito(false);
		OcultarGol(false);
		MostrarMensajePopup(string.Empty, 0);

		// desactivar el fader blanco
		NGUITools.SetActive( WhiteFaderFront, false );

		// Each match starts a new goal history.
		Retos.HistorialGolesActual = new Retos.HistoriaGoles();
		
		ProbabilidadGolBase = (float) Config.ConfigActual.config.partido.porcentajebasemarcargol;
		Debug.LogWarning("La probabilidad de marcar Gol base es "+ProbabilidadGolBase );
		
		// inicilizar porcentajes a los iniciales
		_porcentajeGolJugador = ProbabilidadGolBase;
		// Both sides restart from the configured base each time the state begins, and increments
		// then build up per side.
		_porcentajeGolOponente = ProbabilidadGolBase;
	}
	
	void ActivarPulsosReloj( bool activ )
	{
		if ( activ )
		{
			UtilidadesNGUI.PlayAllTweens( ContenedorReloj, true, true, 3 );
		}
		else
		{
			UtilidadesNGUI.StopAllTweens( ContenedorReloj, true, 3 );	
			TemporizadorPartido.alpha = 0xFF;
		}
	}
		
	void ActivarInterfazBotones( bool activ )
	{
		NGUITools.SetActive(ContenedorSuperior, activ);
		NGUITools.SetActive(ContenedorInferior, activ);
		
		DestellosDerecha.Desactivar();
		DestellosIzquierda.Desactivar();
	}
	
	void ActivarInterfazSuperior( bool activ )
	{
		NGUITools.SetActive(ContenedorSuperior, activ);
	}
	
	float AnimarInterfazSuperior( bool dir, bool reset )
	{
		// animar la interfaz de arriba
		return UtilidadesNGUI.PlayAllTweens(ContenedorSuperior, dir, reset, 2);
	}
	
	void ActivarInterfazInferior( bool activ )
	{
		// mostrar la interfazbotones
		NGUITools.SetActive(ContenedorInferior, activ);
		
		DestellosDerecha.Desactivar();
		DestellosIzquierda.Desactivar();
	}
	
	
	float OcultarInterfazBotones()
	{
		// animar la interfaz de abajo
		UtilidadesNGUI.PlayAllTweens(ContenedorSuperior, false, false, 2);
		return UtilidadesNGUI.PlayAllTweens(ContenedorInferior, false, false, 2 );
	}
	
	float AnimarBotonesInferiores( bool direccion )
	{
		return UtilidadesNGUI.PlayAllTweens(ContenedorInferior, direccion, false, 2);
	}
	
	float MostrarExito( string cadena, Color color, bool flash )
	{
		NGUITools.SetActive( ContenedorExito, true );
		
		UILabel tag = ContenedorExito.GetComponentInChildren<UILabel>();
		
		if ( tag != null )
		{
			tag.text = cadena;
			tag.color = color;
		}
		
		if ( flash == true )
		{
			UtilidadesNGUI.PlayAllTweens( ContenedorExito, true, true, 1 );
		}
		
		return UtilidadesNGUI.PlayAllTweens( ContenedorExito, true, false );
	}
	
	float MostrarGol( string cadena, Color color, bool flash, int minuto , string jugador )
	{
		NGUITools.SetActive( ContenedorGol, true );
		
		UILabel[] tags = ContenedorGol.GetComponentsInChildren<UILabel>();
	
		foreach ( UILabel tag in tags )
		{
			tag.color = color;
			
			switch (tag.name )
			{
				// This label gets text like "(NAME 37')", and every other label gets the message.
				case "LabelJugadorMinutoGol":
					tag.text = string.Format("({0} {1}')", jugador, minuto );
					break;
				
				default:
					tag.text = cadena;
					break;
			}
		}
		
		if ( flash == true )
		{
			UtilidadesNGUI.PlayAllTweens( ContenedorGol, true, true, 1 );
		}
		return UtilidadesNGUI.PlayAllTweens( ContenedorGol, true, false );
	}
	
	float OcultarExito( bool anim )
	{
		// ocultarlo 
		if ( anim )
		{
			return UtilidadesNGUI.PlayAllTweens( ContenedorExito, false, false );
		}
		else
		{
			NGUITools.SetActive( ContenedorExito, false );
			return 0;
		}
	}
	
	float OcultarGol( bool anim )
	{
		// Efecto de aparecer y desaparecer mostrando el quien ha metido el gol
		if ( anim )
		{
			return UtilidadesNGUI.PlayAllTweens( ContenedorGol, false, false );
		}
		else
		{
			NGUITools.SetActive( ContenedorGol, false );
			return 0;
		}
	}
	
	// fade desde el valor actual a 0
	float FadeIn()
	{
		// The black fader is disabled once clear. FadeOut below leaves it active and opaque.
		return FadeFromCurrent(BlackFaderBack, true, 0, 0.3f, true);
	}
	
	// fade desde el valor actual a 1
	float FadeOut()
	{
		return FadeFromCurrent(BlackFaderBack, true, 1.0f, 0.3f, false);
	}
	
	void DesactivarObjeto( Component comp )
	{
		// This is the finish callback registered in Fade. It disables the GameObject of the
		// component it receives.
		NGUITools.SetActive( comp.gameObject, false );
	}
	
	float FadeFromCurrent( GameObject Fader, bool reset, float to, float time, bool deactivate )
	{
		NGUITools.SetActive( Fader, true );
		UIWidget widget = Fader.GetComponentInChildren<UIWidget>();
		
		// Starting from the widget's present alpha lets a fade begin mid-way without a jump.
		float from = widget.alpha;
		
		return Fade(Fader ,reset, from, to, time, deactivate );
		
	}
	
	float Fade( GameObject Fader, bool reset, float from, float to, float time, bool deactivate)
	{
		NGUITools.SetActive( Fader, true );
		
		// With reset, alpha is set to from before the tween starts.
		if ( reset )
		{
			UIWidget widget = Fader.GetComponentInChildren<UIWidget>();
		
			widget.alpha = from;
		}
		
		TweenAlpha tw = Fader.GetComponent<TweenAlpha>();
		
		if ( tw != null )
		{
			tw.from = from;
			tw.to = to;
			tw.duration = time;
			
			// The same TweenAlpha is reused by every fade on this object, so the finish callback
			// is set or cleared each time. A leftover DesactivarObjeto would otherwise hide the
			// fader after a later fade.
			if ( deactivate )
			{
				tw.eventReceiver = this.gameObject;
				tw.callWhenFinished = "DesactivarObjeto";
			}
			else
			{
				tw.eventReceiver = null;
				tw.callWhenFinished = string.Empty;
			}
			
		
		}
		
		// The tween time is returned, and callers use it as their wait.
		return UtilidadesNGUI.PlayAllTweensNoRec(Fader, true, reset );
	}
		
	Retos.LineaPartido GetLineaActual()
	{
		// seleccinar la jugada
		return _lineaPartidoActual;
	}
	
	
	// animacion del mensaje popup
	IEnumerator RutinaAnimacionPopup( float tiempo_sostenido )
	{
		// Tween group 0 animates in, and group 1 is the hold, whose duration is set here. Group 2
		// animates out, and each step waits for the previous one.
		foreach( UITweener twr in LabelMensaje.GetComponentsInChildren<UITweener>())
		{
			if ( twr.tweenGroup == 1 )
			{
				twr.duration = tiempo_sostenido;
			}
		}
		
		float t1 = UtilidadesNGUI.PlayAllTweens( LabelMensaje, true, true, 0 );
		
		yield return new WaitForSeconds(t1);
		
		// dejar aparecido, sin necesidad de actualizar, durante el tiempo de la propia escena
		
		float t2 = UtilidadesNGUI.PlayAllTweens( LabelMensaje, true, true, 1 );
		
		yield return new WaitForSeconds(t2);
		
		// ocultar mensaje
		
		float t3 = UtilidadesNGUI.PlayAllTweens( LabelMensaje, true, true, 2 );
		
		yield return new WaitForSeconds(t3);
		
	}
	
	
	IEnumerator RutinaSonidosAleatorios()
	{
		while( true )
		{
			if ( SonidosRandom.Length > 0 )
			{
				AudioClip rndclip = SonidosRandom[ UnityEngine.Random.Range( 0, SonidosRandom.Length ) ];
				NGUITools.PlaySound( rndclip );
			}
			
			yield return new WaitForSeconds( UnityEngine.Random.Range( RandomSonidoMin, RandomSonidoMax ) );
		}
	}
	
	// animar la inicializacion cuando ya se han dicho cosicas
	IEnumerator AnimacionInicioPartido()
	{
		// ocultar los 2 label y hacer el fadein
		MostrarOpcion1(string.Empty);
		MostrarOpcion2(string.Empty);
		
		yield return new WaitForSeconds( 2.0f );
		
		
		FadeIn();
	}
	
	IEnumerator RutinaEventoTutorial( Retos.LineaPartido linea )
	{
		_tutorialSkip = false;
		
		NGUITools.SetActive( PanelTutorial.gameObject, true );
		
		// ocultar el boton siguiente
		NGUITools.SetActive( BotonTutorial, false );
		// The spinner replaces the continue button for the entry tween plus TimeoutTutorial, so
		// the tip cannot be skipped earlier.
		NGUITools.SetActive( SpinnerTutorial, true );
		
		TextoTutorial.text  = linea.texto;
		
		if (!string.IsNullOrEmpty( linea.imagentutorial ) )
		{
			TexturaTutorial.LoadFromDictionary( linea.imagentutorial );
		}
		else
		{
			// Tips without an image get " [NOIMG]" appended.
			TextoTutorial.text += " [NOIMG]";
		}
		
		// animar entrada y esperar
		yield return new WaitForSeconds( UtilidadesNGUI.PlayAllTweens( PanelTutorial.gameObject, true, true, 2 ) );

		yield return new WaitForSeconds( TimeoutTutorial );
		
		NGUITools.SetActive( BotonTutorial, true );
		NGUITools.SetActive( SpinnerTutorial, false );
		
		// Only OnBotonContinuarTutorial sets _tutorialSkip.
		while ( !_tutorialSkip )
		{
			yield return new WaitForEndOfFrame();
		}
		
		// animar salida y esperar
		yield return new WaitForSeconds( UtilidadesNGUI.PlayAllTweens( PanelTutorial.gameObject, false, false, 2 ) );
		
		// ocultar panel
		OcultarTutorial();
	}
	
	IEnumerator RutinaEventoAccion( Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla  )
	{
		string nombrescena = string.Empty;
		
		// por defecto bloqueados hasta que termine el mensaje
		_desbloquearBotones = false;
		
		// no mostrar nada hasta terminar el fade in
		MostrarMensajePopup( string.Empty, 0 );

		yield return new WaitForSeconds( FadeFromCurrent(BlackFaderBack, true, 1.0f, 0.3f, false ) );
				
		nombrescena = linea.prejugada;
		
		Debug.Log("Cargando prejugada "+ nombrescena );
		
		// A null or 0 accion counts as attack. The flag is passed inverted to LoadEscena.
		_ultimaAtaque = ( linea.accion.GetValueOrDefault() == 0);
		
		Debug.LogWarning("La prejugada es de ataque ? "+ _ultimaAtaque + " valor accion "+ linea.accion+ " null "+linea.accion.HasValue );
		
		if ( string.IsNullOrEmpty(nombrescena) )
		{
			Debug.LogWarning("RetosPlayer: Prejugada de linea "+_numeroEvento+" sin escena asignada ");
			
			// si no hay ninguna escena para la jugada cargar una aleatoria
			int numzona = UnityEngine.Random.Range(4,10);
			
			ancla = RetosPlayer.AnclasJugada.CENTRO;
			
			// Random.Range with ints excludes the upper bound, so the fallback zone is 4 to 9.
			_retosPlayer.LoadEscena("prejugada", numzona.ToString(), ancla, !_ultimaAtaque, false, SegundosEscena, false );
		}
		else
		{
			// por ahora cojo siempre el ancla central
			RetosPlayer.EscenaReto esc = RetosPlayer.GetEscenaReto( nombrescena.ToLower() );
			ancla = RetosPlayer.AnclasJugada.CENTRO;
			
			_retosPlayer.LoadEscena( esc.categoria, esc.escena, ancla, !_ultimaAtaque, false, SegundosEscena, false  );
		}
		
		// ocultar cualquier exito anterior
		OcultarExito(false);
		
		FadeFromCurrent(BlackFaderBack, true, 0.25f, 0.1f, false );

		// Mostrar reloj con los pulsos de comienzo de evento, pero no bajar el .. se queda en la posición de mostrar
		yield return new WaitForSeconds(AnimarRelojPartido(false)*2);
		
		ActivarPulsosReloj( true );
		
		// guardar localmente el ancla de la prejugada reproducida para usarla en la respuesta
		_anclaPrejugada = linea.zona != 0 ? (RetosPlayer.AnclasJugada) (linea.zona-1) : _retosPlayer.GetAnclaRandom();
		
		yield return new WaitForSeconds( MostrarExito(linea.textofijo.ToUpper(), Color.white, false) );
		
		yield return new WaitForSeconds( IntervaloNarracion );
		
		yield return new WaitForSeconds( OcultarExito(true) );
		
		ActivarPulsosReloj( false );
		
		// FadeOut neutral e inicio de la escena
		FadeIn();
		
		// Mostrar interfaces para mostrar las jugada y las dos opiones a elegir
		ActivarInterfazBotones( true );
		
		// Ocultar iconos de la jugada
		OcultarIconosAccion();

		// ocultar mensaje
		MostrarOpcion1( string.Empty );
        MostrarOpcion2( string.Empty );
		
		// ocultar los label del temporizador
		MostrarMarcadorTiempo( false );
		
		ActualizarBotonesRadiales( BotonOpcion1, null, true );
		ActualizarBotonesRadiales( BotonOpcion2, null, true );
		
		// mostrar el panel inferior
		AnimarBotonesInferiores(true);
		
		// The options appear staggered: half an interval, then option 1, one interval, option 2,
		// one more interval, then the timer.
		yield return new WaitForSeconds( IntervaloJugadas / 2 );
		
		// mostrar opciones de la jugada 1
		MostrarOpcionesJugada1(linea);
		
		yield return new WaitForSeconds( IntervaloJugadas );
		
		// mostrar opciones de la jugada 2
		MostrarOpcionesJugada2(linea);
		
		yield return new WaitForSeconds( IntervaloJugadas );
		
		// mostrar los label del temporizador
		MostrarMarcadorTiempo( true );
		
		// desbloquear los botones
		_desbloquearBotones = true;
		
		// establecer los segundos de respuesta del usuario
		_segundosEvento = TiempoRespuestaEvento;
		
		// This copy keeps the log naming this event even if _numeroEvento has moved on.
		int numevento = _numeroEvento;
		Debug.Log("Poniendo los segundos de respuesta del evento a ... "+_segundosEvento+" para "+numevento);

		// The coroutine running this routine is stopped by ReproducirEventoAccion in the same call
		// that sets _opcionEscogida.
		while ( !_opcionEscogida )
		{
			yield return null;
		}
		Debug.Log("Finalze el tiempo de respuesta al evento para "+numevento);
	}
	
	IEnumerator RutinaEventoFijoResultado ( Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla )
	{
		yield return new WaitForSeconds(FadeOut());

		if ( _ultimaJugada == null )
		{
			Debug.LogWarning("No encontré jugada, usando la 1 por defecto");
			// The fallback is jugada id 1, which must exist in the configuration.
			_ultimaJugada = _jugadas[1];
		}
		
		string nombrescena = _ultimaJugada.escena;
		Debug.Log("Cargando jugada "+ _ultimaJugada.escena );
		
		if ( string.IsNullOrEmpty(nombrescena) )
		{
			Debug.LogWarning("RetosPlayer: Jugada con id "+_ultimaJugada.idjugada+" nombre "+_ultimaJugada.nombre+" sin escena válida !");
			_retosPlayer.LoadEscenaRandom("jugada", ancla );
		}
		else
		{
			// Result scenes play at _anclaPrejugada, stored by RutinaEventoAccion from zona minus
			// one or at random, not at the ancla argument.
			RetosPlayer.EscenaReto esc = RetosPlayer.GetEscenaReto( nombrescena.ToLower() );
			
			// cargar la escena de la jugada
			
			if ( _ultimoGanado )
			{
				// cargar la escena de la jugada ganadora
				_retosPlayer.LoadEscena( esc.categoria, esc.escena, _anclaPrejugada, false, !_ultimaAtaque, SegundosEscena, false );
			}
			else
			{
				// comprobar si existe una reinterpretación de la jugada de oponente 
				if ( _retosPlayer.ExisteEscena("fallo", "mal" + esc.escena ) )
				{
					// A lost play first tries a "fallo" scene named "mal" plus the jugada scene,
					// then a random "oponente" scene.
					_retosPlayer.LoadEscena("fallo", "mal" + esc.escena, _anclaPrejugada, false, !_ultimaAtaque, SegundosEscena, false);
				}
				else // cargar la escena de aleatoria de oponente incorrecta
				{
					_retosPlayer.LoadEscenaRandom("oponente", _anclaPrejugada, true, !_ultimaAtaque, SegundosEscena );
				}
			}
		}
		
		// FadeIn y jugada del jugador
		FadeIn();
		
		yield return new WaitForSeconds( RetardoMensajeJugada );
		
		string mensaje = string.Empty;

		if ( _ultimoGanado )
		{
			mensaje = Config.ConfigActual.config.GetJugadaPositiva();
			
			// A won jugada with gol 1 that did not score shows the line's fallogol text instead of
			// the generic positive one.
			if ( _ultimaJugada.gol == 1 )
			{
				if ( _golPropio == false )
				{
					// se marca gol, pero por culpa del oponente
					mensaje = _lineaPartidoActual.fallogol;
				}
			}
		}
		else
		{
			mensaje = Config.ConfigActual.config.GetJugadaNegativa();
		}
		
		// mostrar la narración del resultado
		if ( _ultimoGanado  )
		{
			MostrarExito(mensaje.ToUpper(), ColorVictoria, true );
		}
		else
		{
			MostrarExito(mensaje.ToUpper(), ColorDerrota, false );
		}
		
		if ( _ultimoGanado )
		{
			NGUITools.PlaySound( SonidoAplausos );
		}
		
		yield return new WaitForSeconds( DuracionMensajeExito );
		
		// ocultar narracion de exito
		yield return new WaitForSeconds( OcultarExito( true ) );
		
		// This second call disables the container after the animated hide.
		OcultarExito(false);
		
	}
	
	IEnumerator RutinaEventoInicial( Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla )
	{
		// Fading from 1 to 1 holds the black fader opaque for 0.1 s while the kickoff scene loads.
		yield return new WaitForSeconds(Fade(BlackFaderBack, true, 1.0f, 1.0f, 0.1f, false));
		
		_retosPlayer.LoadEscena("saque", "inical", RetosPlayer.AnclasJugada.CENTRO, false, false, SegundosEscenaInicial, false );
		
		MostrarMensajePopup( linea.textofijo.ToUpper(), TiempoMensajeInicial );
		
		yield return new WaitForSeconds( TiempoMensajeInicial );
		
		FadeIn();
		
		yield return new WaitForSeconds( RetardoInicialInterfaz );
		
		// mostrar los personajes con su información
		NGUITools.PlaySound( SonidoPitoInicial, 0.2f );
		ActivarInterfazSuperior(true);
		ActualizarMarcadorGol();
		MostrarMarcadorTiempo(false);
		ActualizarDatosJugadores();
	}
	
	// Subir el marcador y bajarlo
	float AnimarRelojPartido( bool direccion )
	{
		return UtilidadesNGUI.PlayAllTweens(ContenedorReloj, !direccion, false);
	}
	
	// rutina de contador de minuto de partido
	IEnumerator ContadorRelojPartido( float time )
	{
		// RutinaEventoResultado waits on this flag before hiding the interface.
		_cuentaMinutos = true;
		
		int inicio = _minutoAnterior;
		int fin = _minutoActual;
		int total = _minutoActual - _minutoAnterior;
		
		// With no minute change, a zero time or a clock going backwards, the final minute is shown
		// at once.
		if ( total > 0 && time > 0 ) // hay veces que en un evento hay varios minutos seguidos (gol por ej.)
		{
			// esperar el tiempo que se decida
			float interval = time / total;
			// Both ends are drawn, so the count lasts one interval longer than time. For example,
			// 10 to 13 over 3.5 s shows 10, 11, 12, 13 about 1.17 s apart.
			for ( int i = inicio; i <= fin; ++i )
			{
				TemporizadorPartido.text = string.Format("{0}'", i);
				yield return new WaitForSeconds(interval);
				
			}
		}
		else
		{
			TemporizadorPartido.text = string.Format("{0}'", _minutoActual );
		}
		
		_cuentaMinutos = false;
	}

	
	IEnumerator RutinaEventoFijo( Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla )
	{
		// FadeOut neutral e inicio de la escena
		yield return new WaitForSeconds(FadeOut());
		
		// reproducir algo de fondo OJO 2 lineas seguidas son 2 escenas, y cuando acabe poner la siguiente
		_retosPlayer.LoadEscena("prejugada", "bucle", RetosPlayer.AnclasJugada.CENTRO, false, false, SegundosEscenaInicial, true );
		
		AnimarRelojPartido(true);
		
		AnimarBotonesInferiores(false);
		
		// y 0.7 de fade
		float t_fade = Fade( BlackFaderBack, true, 1.0f, 0.7f, 0.25f, false );
		
		// The fader dims from black to 0.7 so the looping scene shows behind the fixed message.
		yield return new WaitForSeconds( t_fade );
		
		MostrarMensajePopup( linea.textofijo.ToUpper(),  TiempoMensajeFijo );

		yield return new WaitForSeconds( TiempoMensajeFijo );
		
		// luego 0 de fade y cortar broadcast
		FadeIn();
		
		// mostrar los datos generales del partido
		ActivarInterfazSuperior(true);
		
		MostrarMarcadorTiempo(false);
		
		OcultarExito(false);
	}
	
	
	
	// mostrar el resultado después de haber escogido opcion y todo eso
	IEnumerator RutinaEventoGol( Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla )
	{

		AnimarInterfazSuperior( false, false );
		MostrarMarcadorTiempo(false);
		
		OcultarIconosAccion();
		AnimarBotonesInferiores(false);
				
		// fadeinblanco + escena de fade in de la jugada
		yield return new WaitForSeconds( FadeFromCurrent(WhiteFaderFront, true, 1.0f, FlashGolAtaque, false ) );
		
		// fade in de la escena e inicio de la escena y mensaje de jugada
		FadeFromCurrent(BlackFaderBack, true, 1.0f, FlashGolAtaque, false );
		
		_retosPlayer.LoadEscena("prejugada", "bucle", RetosPlayer.AnclasJugada.CENTRO, false, false, SegundosEscenaInicial, true );
	
		// FadeOut blanco y aparición de mensaje de gol
		string mensaje_gol = "NO HAY GOLES, ELIMINAR ESCENA";
		// These placeholder texts are only kept when _ultimoGol is false.
		string jugador = "GUMERSINDO";
		
		if ( _ultimoGol )
		{
			if ( _ultimoGanado )
			{
				// A null line comes from RutinaResultadoAccion after an own goal.
				if ( linea != null )
				{
					mensaje_gol = linea.afavor.ToUpper();
					jugador = linea.companero.ToUpper();
				}
				else
				{
					mensaje_gol = I18N.GetString("retos_gol_de").ToUpper();
					jugador = "JUGADOR";
					if ( Config.ConfigActual != null )
					{
						jugador = Config.ConfigActual.cuenta.nombreusuario;
					}
				}

			}
			else
			{
				mensaje_gol = linea.encontra.ToUpper();
				jugador = linea.rival.ToUpper();
				
				// si es reto reemplazo por nombre personalizado
				if ( Retos.IdTrabajo >= 0 )
				{
					// In a career job (IdTrabajo 0 or more), the scorer is replaced by the
					// selected rival's name.
					jugador = Retos.RivalSeleccionado.nombre.ToUpper();
				}
			}
		}
		
		// guardar los datos del historial de golees sobreescribiendo el jugador
		Retos.HistorialGolesActual.UltimoGolDe( jugador );
		
		// The history call above overwrites the empty scorer name that AddGol stored in
		// SeleccionaOpcion. The white flash then holds before decaying.
		yield return new WaitForSeconds( FlashGolSostenido );
		
		yield return new WaitForSeconds( FadeFromCurrent(WhiteFaderFront, true, 0.0f, FlashGolDecay, true) );

		if ( _ultimoGanado )
		{
			// "$1" in the line text is replaced by the scorer's name.
			MostrarGol( mensaje_gol.Replace("$1", jugador).ToUpper(), ColorVictoria, true, _minutoActual, jugador );
			
		}
		else
		{
			MostrarGol( mensaje_gol.Replace("$1", jugador).ToUpper(), ColorDerrota, false, _minutoActual, jugador );
		}

		// Retardo antes de mostrar los marcadores actualizados y el letrero del gol
		yield return new WaitForSeconds( RetardoGolMarcador );
		
		// mostrar barra igual que en el inicio y animar el cambio de gol con destello
		ActivarInterfazSuperior(true);
		
		MostrarMarcadorTiempo(false);
			
		// animar interface superior y esperar
		float t_interfaz = AnimarInterfazSuperior(true, false);
		
		yield return new WaitForSeconds( t_interfaz );
		
		// hacer fade in de brillo cuando animo el marcador
		GameObject faderBrillo = null;
		
		// activar brillo
		if ( _ultimoGanado )
		{
			// Only the scoring side's glow is used, and the other one is switched off.
			faderBrillo = BrilloGolJugador;
			
			// desactivar el otro
			NGUITools.SetActive(BrilloGolOponente, false);
		}
		else
		{
			faderBrillo = BrilloGolOponente;
			
			// desactivar el otro
			NGUITools.SetActive(BrilloGolJugador, false);
		}
	
		// activar objeto fader
		NGUITools.SetActive( faderBrillo, true );
	
		// animacion fadein
		float t_fadein = Fade( faderBrillo, true, 0.0f, 1.0f, TiempoFadeBrillo, false );
		
		// The score text changes while the glow is at full, which hides the swap.
		yield return new WaitForSeconds( t_fadein );
		
		// cambiar el  marcador
		ActualizarMarcadorGol();
		
		// animacion fadeout
		float t_fadeout = Fade( faderBrillo, true, 1.0f, 0.0f, TiempoFadeBrillo, true );
		
		yield return new WaitForSeconds( t_fadeout );		
		
		yield return new WaitForSeconds( RetardoInicialInterfaz - (RetardoGolMarcador + t_interfaz) );
		// ocultar gol
		OcultarGol( true );
		
		// The black fader goes from 1 to 0 and is disabled when done.
		yield return new WaitForSeconds( Fade( BlackFaderBack, true, 1.0f, 0.0f, 0.25f, true ) );
	}
	
	
	// Jugada final mostrar usuario y su resultado
	
	IEnumerator RutinaEventoResultado( Retos.LineaPartido linea, RetosPlayer.AnclasJugada ancla )
	{
		
		yield return new WaitForSeconds(FadeOut());

		_retosPlayer.LoadEscenaRandom("final", RetosPlayer.AnclasJugada.CENTRO);
		
		FadeIn();
		
		MostrarOpcion1( string.Empty );
        MostrarOpcion2( string.Empty );
		
		ActualizarBotonesRadiales( BotonOpcion1, null, true );
		ActualizarBotonesRadiales( BotonOpcion2, null, true );
		
		OcultarIconosAccion();
		
		NGUITools.PlaySound( SonidoPitoFinal, 0.2f );
		
		yield return new WaitForSeconds( MostrarExito(linea.textofijo.ToUpper(), Color.white, false) );
		
		yield return new WaitForSeconds( RetardoFinalInterfaz );

		OcultarExito(true);
		
		// This waits for the minute counter so the clock reaches the final minute before the
		// interface hides.
		while( _cuentaMinutos )
		{
			yield return new WaitForEndOfFrame();
		}
		
		yield return new WaitForSeconds( OcultarInterfazBotones() );
	}
			
	IEnumerator RutinaSiguienteEvento()
	{
		float tiempo_min_escena = 0;
		_segundosEvento = 0;
		
		// The first and last lines get the longer SegundosEscenaInicial minimum. The switch below
		// can lower it to 0.
		if ( _numeroEvento == 0 || _numeroEvento == _totalEventos - 1 )
		{
			tiempo_min_escena = SegundosEscenaInicial;
		}
		else
		{
			tiempo_min_escena = SegundosEscena;
		}
		
		// _numeroEvento is in range here because ReproducirEventoActual ends the match before
		// starting this coroutine once it reaches _totalEventos.
		Retos.LineaPartido linea = _partido.partido[_numeroEvento];
		
		// guardar la línea actual
		_lineaPartidoActual = linea;
		
		// seleccionar la zona random si se diera el caso
		RetosPlayer.AnclasJugada ancla =  _retosPlayer.GetAnclaRandom();
		
		if ( linea.zona != 0 )
		{
			// zona counts from 1, and 0 means random. For example, zona 3 selects anchor value 2.
			ancla = (RetosPlayer.AnclasJugada) ( linea.zona - 1 );
		}
		
		// asegurarnos que paran los personajes para que no se queden en medio de una animacion antes de correr cualquier comando
		_characterJugador.StopAllAnims();
		_characterOponente.StopAllAnims();
		
		MostrarMensajePopup(string.Empty,0);
		
		// ocultar siempre el marcador inicialmente
		MostrarMarcadorTiempo(false);
		
		float tiempo_inicial = Time.time;
		
		// actualizar los minutos del partido
		if ( linea.tipo != Retos.TipoLinea.CONSEJO )
		{
			// CONSEJO lines leave the match clock untouched, so a tip between two plays does not
			// reset the minute range.
			_minutoAnterior = _minutoActual;
			_minutoActual = linea.minuto;
		}
		
		Debug.Log("RutinaSiguienteEvento: Evento "+ _numeroEvento +" tipo "+ linea.tipo +" minuto "+ linea.minuto );
		
		IEnumerator rutina = null;
		// Ejecutar rutina de evento según su tipo ( FIJA, ACCION, GOL, CONSEJO )
		switch( linea.tipo )
		{
			case Retos.TipoLinea.FIJA:
			
				// si es el primero o el ultimo ejecutar una rutina diferente
				
				if ( _numeroEvento == 0 )
				{
					rutina = RutinaEventoInicial( linea, ancla );
				}
				else if ( _numeroEvento == _totalEventos-1)
				{
					rutina = RutinaEventoResultado( linea, ancla );
				}
				else
				{
					rutina = RutinaEventoFijo( linea, ancla );
				}
				
				break;			
			
			case Retos.TipoLinea.ACCION:
				// cuando es de accion el tiempo inicial es cero por defecto
				tiempo_min_escena = 0; 
				
				// An action has no minimum scene time. Its length is set by the player's response.
				rutina = RutinaEventoAccion( linea, ancla );
			
				break;

			case Retos.TipoLinea.GOL:
				// A GOL line only plays a scene when the last action produced a goal. Otherwise it
				// passes with no routine and no wait.
				if ( _ultimoGol )
				{
					rutina = RutinaEventoGol( linea, ancla );
				}
				else
				{
					// sin gol no hay escena
					tiempo_min_escena = 0; 
				}
				break;
			
			case Retos.TipoLinea.CONSEJO:
				
				rutina = RutinaEventoTutorial( linea );
				// tiempo 0 para que salga ya
				tiempo_min_escena = 0;
				break;
		
		} // switch
		
		if ( rutina != null)
		{
			// The clock counts from the previous minute to the current one over the minimum scene
			// time. ACCION, CONSEJO and silent GOL lines pass 0, so the clock jumps straight to
			// the line's minute.
			StartCoroutine( ContadorRelojPartido(tiempo_min_escena) );
			
			// The nested routine is stepped by hand inside this coroutine, so stopping
			// "RutinaSiguienteEvento" by name also stops the event routine it is running.
			yield return rutina.Current;
						
			while ( rutina.MoveNext() )
			{
				yield return rutina.Current;
			}
		}
		
		// calcular el tiempo transcurrido en la escena y descontarlo al tiempo de escena para llevarlo a cero 
		// y evitar desincronías
		float tiempo_trans = Time.time - tiempo_inicial;

		// Only the rest of the minimum scene time is waited. For example, a 3.5 s minimum after a
		// routine that took 2 s waits 1.5 s, and a routine that overran waits nothing.
		float wait = tiempo_min_escena - tiempo_trans;
		
		if ( wait >= 0 )
		{
			yield return new WaitForSeconds( wait );
		}
	
		// ACCION lines do not normally reach this point. Their routine waits for a choice, and
		// ReproducirEventoAccion stops this coroutine, so RutinaResultadoAccion advances instead.
		SiguienteEvento();
	
	}
	
	
	// Rutina de resultado de acción
	IEnumerator RutinaResultadoAccion()
	{

		ActivarPulsosReloj(false);
		
		IEnumerator rutina = RutinaEventoFijoResultado(_lineaPartidoActual, RetosPlayer.AnclasJugada.CENTRO);
		
		if ( rutina != null)
		{
			yield return rutina.Current;
						
			while ( rutina.MoveNext() )
			{
				yield return rutina.Current;
			}
		}

		// _golPropio is set only when the player scored with a jugada whose gol is 1. The goal
		// scene plays here with a null line, and SiguienteEvento then skips the next GOL line so
		// the goal is not shown twice.
		if ( _golPropio )
		{
			// With a null line, RutinaEventoGol uses the generic translated text and the account
			// name. _golPropio implies _ultimoGanado, so the branch reading linea.encontra is not
			// taken.
			rutina = RutinaEventoGol( null, RetosPlayer.AnclasJugada.CENTRO);
			
			// y esperar a que termine
			yield return rutina.Current;
			while ( rutina.MoveNext() )
			{
				yield return rutina.Current;
			}
		}
		
		SiguienteEvento();		
	}

	void ReproducirEventoActual( )
	{
		// This is cleared before every event so RutinaEventoAccion waits for a fresh choice.
		_opcionEscogida = false;
		
		// Past the last line the match ends by loading "FinalReto", and no further event coroutine
		// starts.
		if ( _numeroEvento >= _totalEventos )
		{
			// fin de partido
			StateManager.Instance.LoadLevel("FinalReto");
			return;
		}
		
		// ejecutar la rutina en la posición del número actual
		StopCoroutine("RutinaResultadoAccion");
		// Both flows are stopped first so only one event chain runs. StopCoroutine by name only
		// reaches coroutines started by name, so these are started with strings.
		StopCoroutine("RutinaSiguienteEvento");
		StartCoroutine("RutinaSiguienteEvento");
	}
	
	void ReproducirEventoAccion( )
	{
		StopCoroutine("RutinaSiguienteEvento");
		
		// ejecutar rutina de accion
		StopCoroutine("RutinaResultadoAccion");
		StartCoroutine("RutinaResultadoAccion");
	}
	
	void SiguienteEvento()
	{
		// ir al siguiente evento ...
		_numeroEvento++;
		
		// The lookahead only runs after an own goal while lines remain. If the next line is not
		// GOL, _golPropio stays set until the next choice clears it.
		if ( _golPropio && _numeroEvento < _totalEventos )
		{
			_lineaPartidoActual = _partido.partido[_numeroEvento];
			
			if ( _golPropio && _lineaPartidoActual.tipo == Retos.TipoLinea.GOL )
			{
				Debug.Log("Saltando evento de gol por ser propio");
				
				_golPropio = false;
				_numeroEvento ++;
			}
		}
		
		ReproducirEventoActual();
	}
	
	// mostrar los datos de los jugadores 
	void ActualizarDatosJugadores()
	{
		string nombrejugador = "noname";
		
		if ( Config.ConfigActual != null )
		{
			nombrejugador = Config.ConfigActual.cuenta.nombreusuario;
		}
		
		string nombreoponente = Retos.RivalSeleccionado.nombre;
		
		LabelJugador.GetComponentInChildren<UILabel>().text = nombrejugador.ToUpper();
		LabelOponente.GetComponentInChildren<UILabel>().text = nombreoponente.ToUpper();
		
		PedirFotosJugadores();
		
		// mostrar el escudo del rival si está disponible
		if (  Retos.DetallesRival != null && Retos.DetallesRival.imagenescudo != null)
		{
			UIRemoteTexture rt = EscudoOponente.GetComponentInChildren<UIRemoteTexture>();
			
			if ( rt != null )
			{
				
				rt.LoadTexture(Config.CDN, Retos.DetallesRival.imagenescudo);
			}
		}
	}
	
	// mostrar marcador de gol
	void ActualizarMarcadorGol()
	{
		string v1 = _golesAFavor.ToString();
		// Only a changed score plays its tween, so the unchanged side stays still.
		if ( v1.CompareTo( LabelGolesJugador.text ) != 0 )
		{
			UtilidadesNGUI.PlayAllTweens( LabelGolesJugador.gameObject, true, true );
			LabelGolesJugador.text = _golesAFavor.ToString();
		}
		
		string v2 = _golesEnContra.ToString();
		if ( v2.CompareTo( LabelGolesOponente.text ) != 0 )
		{
			UtilidadesNGUI.PlayAllTweens( LabelGolesOponente.gameObject, true, true );
			LabelGolesOponente.text = _golesEnContra.ToString();
		}
	}
	
	// ocultar el icono de la jugada
	void OcultarIconosAccion()
	{
		OcultarIconoAccion1();
		OcultarIconoAccion2();
	}
	
	// ocultar el icono de la jugada
	void OcultarIconoAccion1()
	{
		UtilidadesNGUI.PlayAllTweens(IconoOpcion1, false, false);
	}
	
	// ocultar el icono de la jugada
	void OcultarIconoAccion2()
	{
		UtilidadesNGUI.PlayAllTweens(IconoOpcion2, false, false);
	}
		
	// muestra la opcion 1
	void MostrarOpcion1( string opcion1 )
	{
		// Empty text plays the hide tween and leaves the previous text on the label.
		if ( !string.IsNullOrEmpty(opcion1) )
		{
			LabelOpcion1.GetComponentInChildren<UILabel>().text = opcion1.ToUpper();
			UtilidadesNGUI.PlayAllTweens(LabelOpcion1, true, false);
		}
		else
		{
			UtilidadesNGUI.PlayAllTweens(LabelOpcion1, false, false);
		}
	}
	
	// muestra la opcion 2
	void MostrarOpcion2( string opcion2 )
	{
		
		if ( !string.IsNullOrEmpty(opcion2) )
		{
			LabelOpcion2.GetComponentInChildren<UILabel>().text = opcion2.ToUpper();
			UtilidadesNGUI.PlayAllTweens(LabelOpcion2, true, false);
		}
		else
		{
			UtilidadesNGUI.PlayAllTweens(LabelOpcion2, false, false);
		}
	}
			
	void ActualizarBotonesRadiales( GameObject boton, Config.Jugada jugada, bool anim )
	{
		UIBotonRadialReto brr = boton.GetComponent<UIBotonRadialReto>();
		
		if ( jugada != null && brr != null )
		{
			int habilidades = 0;
			float ataque = 0;
			float defensa = 0;
			float moral = 0;
			float velocidad = 0;
			float tecnica = 0;
			
			
			Dictionary<string, bool> habjug = new Dictionary<string, bool>();
			
			foreach( string hab in jugada.habilidades)
			{
				// Dictionary.Add throws on a repeated skill name, so each skill must appear only
				// once per jugada.
				habjug.Add(hab, true);
			}
			
			if ( habjug.ContainsKey("ataque") )
			{
				habilidades ++;
				// Each present skill gets its rank in the fixed order ataque, defensa, moral,
				// tecnica, velocidad, divided by the count. For example, defensa and tecnica alone
				// give 0.5 and 1.0.
				ataque = habilidades;
			}
			
			if ( habjug.ContainsKey("defensa") )
			{
				habilidades ++;
				defensa = habilidades;
			}

			if ( habjug.ContainsKey("moral") )
			{
				habilidades ++;
				moral = habilidades;
			}

			if ( habjug.ContainsKey("tecnica") )
			{
				habilidades ++;
				tecnica = habilidades;
			}

			if ( habjug.ContainsKey("velocidad") )
			{
				habilidades ++;
				velocidad = habilidades;
			}
			
			float inv = 0;
			
			if ( habilidades != 0 )
			{
				inv = 1.0f / (float)habilidades;
			}
			
			brr.Actualizar( ataque * inv, defensa * inv, moral * inv, tecnica * inv, velocidad * inv , anim);
			
		}
		else
		{
			// A null jugada resets all five axes to zero.
			brr.Actualizar(0,0,0,0,0, anim);
		}
		
	}
	
	void MostrarOpcionesJugada1( Retos.LineaPartido linea )
	{
		// A null idjugada1 becomes 0, and the lookup throws if that id is missing from _jugadas.
		Config.Jugada jugada = _jugadas[ linea.acciones.idjugada1.GetValueOrDefault() ];
		
		MostrarOpcion1( jugada.nombre );
		
        ActualizarBotonesRadiales( BotonOpcion1, jugada, true );
		
		// y mostrar el icono de la instrucción
		NGUITools.SetActive(IconoOpcion1, true);
		
		// obtener la textura
		UIRemoteTexture ut = IconoOpcion1.GetComponent<UIRemoteTexture>();
		
		if ( ut != null )
		{
			ut.LoadTexture(Config.CDN, _jugadas[ linea.acciones.idjugada1.GetValueOrDefault() ].imagen);
		}
		
		UtilidadesNGUI.PlayAllTweensNoRec( IconoOpcion1, true, false);
	}
	
	void MostrarOpcionesJugada2( Retos.LineaPartido linea )
	{
		Config.Jugada jugada = _jugadas[ linea.acciones.idjugada2.GetValueOrDefault() ];
		
		MostrarOpcion2( jugada.nombre );
		
        ActualizarBotonesRadiales( BotonOpcion2, jugada, true);
		
		// y mostrar el icono de la instrucción
		NGUITools.SetActive(IconoOpcion2, true);
		
		// obtener la textura
		UIRemoteTexture ut = IconoOpcion2.GetComponent<UIRemoteTexture>();
		
		if ( ut != null )
		{
			ut.LoadTexture(Config.CDN, _jugadas[ linea.acciones.idjugada2.GetValueOrDefault()].imagen);
		}
		
		UtilidadesNGUI.PlayAllTweensNoRec( IconoOpcion2, true, false);
	}
	
	// animar el mensaje popup
	float MostrarMensajePopup( string texto, float tiempo_sostenido )
	{
		// Empty or null text hides the label and returns 0 without starting the animation.
		if ( string.IsNullOrEmpty(texto) )
		{
			NGUITools.SetActive( LabelMensaje, false );
			return 0;
		}
		
		NGUITools.SetActive( LabelMensaje, true );
		// poner texto
		UILabel lbl = LabelMensaje.GetComponent<UILabel>();
		lbl.text = texto.ToUpper();
		
		StartCoroutine( RutinaAnimacionPopup( tiempo_sostenido ) );

		// Only the hold time is returned. The in and out tweens add to the time the label stays
		// up.
		return tiempo_sostenido;
	}
	
	// actualizar destello
	void ActivarDestello( ContenedorDestellos destello, Config.Jugada jugada )
	{

		bool ataque = false;
		bool defensa = false;
		bool moral = false;
		bool velocidad = false;
		bool tecnica = false;
		
		// Unknown skill names are ignored. Activar takes moral before velocidad, unlike the order
		// of the locals.
		for (int i = 0; i < jugada.habilidades.Length; ++i)
		{
			switch(jugada.habilidades[i])
			{
				case "ataque":
					ataque = true;
					break;
				case "defensa":
					defensa = true;
					break;
				case "velocidad":
					velocidad = true;
					break;
				case "tecnica":
					tecnica = true;
					break;
				case "moral":
					moral = true;
					break;
					
			} // switch
		} // for
		
		destello.Activar(ataque, defensa, moral, velocidad, tecnica );
		
	}

	void GetImagenRival( Texture2D tex )
	{
		if ( tex != null )
		{
			NGUITools.SetActive( FotoOponente, true );
			
			UITexture ui = FotoOponente.GetComponent<UITexture>();
			ui.mainTexture = tex;
		}
	}

	void GetImagenPerso( Texture2D tex )
	{
		// A null texture leaves the photo slot as it was.
		if ( tex != null )
		{
			NGUITools.SetActive( FotoJugador, true );
			
			UITexture ui = FotoJugador.GetComponent<UITexture>();
			ui.mainTexture = tex;
		}
	}

		
		
	// pedir descarga de las fotos de los jugadores
	void PedirFotosJugadores()
	{
		Debug.Log("Pidiendo fotos jugadores");
		
		NGUITools.SetActive( FotoJugador, true);
		NGUITools.SetActive( FotoOponente, true);
		
		// Photos come from textures GUIAlineacion already holds. Nothing is downloaded here.
		GUIAlineacion gal = StateManager.Instance.GetComponentInChildren<GUIAlineacion>();
		if ( gal != null )
		{
			GetImagenPerso( gal.TexturaJugador );
			GetImagenRival( gal.TexturaOponente );
		}
		else
		{
			FTBDebug.LogError("PedirFotosJugadores: No pude obtener GUIAlineacion");
		}
	}

	// mostrar el marcador de tiempo
	float MostrarMarcadorTiempo( bool show )
	{
		// Only showing resets the timer colour, undoing the ColorEmpate set by the last choice.
		if ( show )
		{
			TemporizadorEvento.color = Color.white;
			TemporizadorEvento.alpha = 0xFF;
		}
		
		float time = UtilidadesNGUI.PlayAllTweens( ContenedorNarracion, show, false );
		
		UtilidadesNGUI.PlayAllTweens( FlechaDerecha, show, false );
		UtilidadesNGUI.PlayAllTweens( FlechaIzquierda, show, false );
		
		return time;
		
	}
	
	string ObtenerHashSolucion( int id_rival, int id_personaje, int id_jugada, int id_opcion, int ganador )
	{
		string cadena = string.Format("{0}_{1}_{2}_{3}_{4}",
			                              id_rival,	id_personaje, id_jugada, id_opcion, ganador );
		
		Debug.Log("ObtenerHashSolucion "+ cadena );
		return ComunRed.Md5Sum( cadena );
	}
	
	// deterimar si en la accion se gana o se pierde
	bool ComprobarGanadorAccion( Retos.LineaPartido linea, int id_opcion, float tiempo_respuesta, out float diferencia)
	{
		diferencia = 0;
		
		// Only ACCION lines can be won. Any other type logs an error and counts as lost.
		if ( linea.tipo == Retos.TipoLinea.ACCION )
		{
			// 0 si ha sido escogida la opcion 1, 1 si ha sido escogida la opcion 2

			// chequear que no ha ido fuera de tiempo
			if ( tiempo_respuesta >= TiempoRespuestaEvento )
			{
				// A response at or past the limit always loses, and a timeout arrives here with
				// exactly TiempoRespuestaEvento.
				Debug.Log ("ComprobarGanadorAcción: Demasiado tarde !");
				return false;
			}
			
			float temp_a; // valores provisionales de puntos
			float temp_b;
			float temp_c;
			float temp_d;
			float pdif1; // dif de puntos 1
			float pdif2; // dif de puntos 2
			
			float puntos_jugador = 0; // puntos para el calculo del ganador
			float puntos_oponente = 0; // puntos para el calculo del ganador
			
			// Option 0 compares jugador11 with jugador21, and any other option compares jugador12
			// with jugador22.
			temp_a  = linea.acciones.jugador11;
			temp_b = linea.acciones.jugador21;
			pdif1 = temp_a - temp_b;
			
            temp_c = linea.acciones.jugador12;
			temp_d = linea.acciones.jugador22;
			pdif2 = temp_c - temp_d;
			
			bool ganado = false;
			
			if ( id_opcion == 0 )
			{
				puntos_jugador = temp_a;
				puntos_oponente = temp_b;
				
				//comprobar que si pdif >= 0 ganamos banda 1
                if ( pdif1 >= 0)
				{
					// ganado only decides whether the speed bonus applies. The returned result
					// comes from the difference after the bonus.
					ganado = true;
				}
			}
			else
			{
				puntos_jugador = temp_c;
				puntos_oponente = temp_d;
			
                //comprobar que si pdif >= 0 ganamos banda 2
				if ( pdif2 >= 0)
				{
					ganado = true;
				}
			}
						
			if ( Config.ConfigActual == null )
			{
				FTBDebug.LogError("No pude obtener la configuracion actual !");
				return false;
			}
			
			// bonus de parte proporcional a respuesta rapida
			float bonus_respuesta = (ganado==true)? Config.ConfigActual.config.GetBonusTiempo( tiempo_respuesta ) : 0;
			// The bonus is a percentage of the player's points. For example, 60 against 50 with a
			// bonus of 20 gives 60 + 12 = 72 and a difference of 22. An exact tie with no bonus
			// gives 0 and counts as lost.
			puntos_jugador = puntos_jugador + ( ( bonus_respuesta/100)*puntos_jugador);
			
			// calcular diferencia
			diferencia = puntos_jugador - puntos_oponente;
			
			
			Debug.Log (string.Format("ComprobarGanadorAccion: linea: {0}\n opcion: {1}\n tiempo_resp: {2}\n puntos_jugador: {3}\n puntos_oponente: {4}\n bonus: {5}\n diferencia: {6}\n", 
			                         _numeroEvento, id_opcion, tiempo_respuesta, puntos_jugador, puntos_oponente, bonus_respuesta, diferencia));
					
			// devolver true o false
			return diferencia > 0;
			
		}

		FTBDebug.LogError("ComprobarGanadorAccion: La linea no es de tipo accion " + linea.tipo );
		return false;
	}
	
	// resolver las respuesta del partido en la red
	void SetResultadoPartido( ErrorRedBase error, ResolucionTrabajo status)
	{
		if ( error.isOK )
		{
			if ( status != null )
			{
				Retos.ResultadoPartido = status;
				
				// actualizar el inventario
				if ( status.inventario != null )
				{
					// The server inventory replaces the local one. ItemsNoCaben is rebuilt from
					// scratch with only the prizes whose nocaben is above 0.
					DatosJugador.Jugador.inventario = status.inventario;
				
										
					// ponemos la lista vacia de items que no caben
					DatosJugador.Jugador.ItemsNoCaben = new List<MaterialInventario>();
					
					// resetear las notificaciones de items sobrantes
					foreach( PremioTrabajo pt in status.premios )
					{
						if ( pt.nocaben > 0 )
						{
							MaterialInventario mi = new MaterialInventario();
							mi.iditem = pt.idpremio;
							mi.imagen = pt.imagen;
							mi.nocaben = pt.nocaben;
							
							DatosJugador.Jugador.ItemsNoCaben.Add( mi );
						}
					}
				}
			}
			else
			{
				Debug.Log("SetResultadoPartido: null data !");
			}
		}
		else
		{
			// The format prints the message first and the code in brackets.
			Debug.LogWarning( string.Format("Error resolviendo partido ({1}): {0}", error.codigo, error.mensaje) );
		}
	}
	
	// calcular cifrado de resultado
	string CalcularResultadoCifrado()
	{
		string cad = "{0}_{1}:{2}";
		
		// When IdTrabajo is 0 or more it takes precedence over the match id. The signature below
		// uses the same rule.
		int idpartido = (Retos.IdTrabajo >= 0 )? Retos.IdTrabajo : Retos.PartidoJugado.idpartido ;
		// For example, id 17 with a 2-1 score gives "17_2:1" before encryption.
		string original = string.Format(cad, idpartido, _golesAFavor, _golesEnContra );
		
		Debug.Log("Resultado "+original );
		return  CryptoManager.Encrypt( original, CryptoManager.GlobalKey );
	}
	
	// cadena de texto para las firmas md5
	string CalcularFirmaCifrada()
	{
		int idpartido = (Retos.IdTrabajo >= 0 )? Retos.IdTrabajo : Retos.PartidoJugado.idpartido ;
		// Placeholder {7}, the match id, sits between the two character ids and the score, so the
		// field order differs from the argument order.
		string cad = "{0}_{1}_{2}_{7}_{3}:{4}_{5}_{6}";	
		
		string version_cifrada = string.Format(cad, 
			                            CryptoManager.GlobalKey,
		                                Retos.RivalSeleccionado.idpersonaje, 
			                            ComunRed.IdPersonaje,
			                            _golesAFavor,
			                            _golesEnContra,
			                            _eventosGanados,
			                            _eventosPerdidos,
			                            idpartido
			                           );
	
    	Debug.Log ("Firma "+ version_cifrada );
		return ComunRed.Md5Sum( version_cifrada );
		
	}

	// enviar los datos analisticos y recibir la resolución
	void EnviarDatosPartido()
	{
		Retos.DataSetPartido datos = new Retos.DataSetPartido();
		datos.ganadas = _eventosGanados;
		datos.perdidas = _eventosPerdidos;
		datos.golesfavor = _golesAFavor;
		datos.golescontra = _golesEnContra;
		datos.puntos_acumulados = _puntosAcumulados;
		// This is the average share of the allowed time used per action. For example, 4 actions, a
		// 5 s limit and 8 s in total give 8 / 20 = 0.4. It is only called after at least one
		// action, so the divisor is not zero.
		datos.respuesta_acumulado = _respuestaAcumulada / (_accionesTotales*TiempoRespuestaEvento); 
		
		Retos.HistorialPartido = datos;
		
		// cifrar el resultado y firmar el md5
		string resultadocif = CalcularResultadoCifrado();
		
		string firma = CalcularFirmaCifrada();
		
		// actualizar resolución del trabajo
		if ( Retos.IdTrabajo < 0 )
		{
			// A negative IdTrabajo means a tournament match, sent through UtilidadesRedRetos.
			// Otherwise the career job is resolved through UtilidadesRedCarrera.
			StartCoroutine( UtilidadesRedRetos.SetPartido(_partido.idpartido, Torneos.GetId(), resultadocif, firma, datos, SetResultadoPartido ) );
		}
		else
		{
			StartCoroutine( UtilidadesRedCarrera.SetTrabajoFinal( Retos.IdTrabajo, resultadocif, firma, datos, SetResultadoPartido ) );
		}

	}
	
	// chequear probabilidad de gol del jugador
	bool ComprobarProbabilidadGol( float prob_base, float diferencia, out float incremento_total)
	{
		// la probabilidad del oponente y jugador debe ser en base a su probabilidad actual, no a la base
		diferencia = UnityEngine.Mathf.Abs(diferencia);
        
		// The increment depends only on the size of the difference, so winning or losing by the
		// same margin adds the same amount.
		float incremento_diferencial = Config.ConfigActual.config.GetIncrementoDiferencial( diferencia );
		
		incremento_total = incremento_diferencial;
		
		float tirada = UnityEngine.Random.Range(0f, 100f );

		Debug.Log( string.Format("ComprobarProbabilidadGol: diferencia: {0} prob_base: {1} incremento: {2} tirada: {3}" , diferencia, prob_base, incremento_diferencial, tirada ) );
		
		// A goal is scored when a roll from 0 to 100 is at or below base plus increment. For
		// example, 25 plus 5 scores on rolls up to 30.
		return tirada <= ( prob_base + incremento_total  );
	}
	
	// establecer cual es la seleccion del usuario
	void SeleccionaOpcion( Retos.LineaPartido linea, int opcion, float tiempoRespuesta )
	{
		// opcion escogida
		_opcionEscogida = true;
		
		// poner el seg actuales a cero 
		_segundosEvento = 0;
		
		_golPropio = false;
		
		_ultimoGanado = false;
		
		// The caller computes tiempoRespuesta as TiempoRespuestaEvento minus the seconds left,
		// before _segundosEvento is zeroed above. For example, a 5 s limit with 3.2 s left gives
		// 1.8 s, and a timeout gives the full limit.
		_respuestaAcumulada += tiempoRespuesta;
		
		// almacenar la jugada que se ha seleccionado
		if ( opcion == 0)
		{
			// A null id becomes 0, and the lookup throws if that id is not configured.
			// _ultimaJugada must be set before the _golPropio check and ActivarDestello read it.
			_ultimaJugada = _jugadas[ linea.acciones.idjugada1.GetValueOrDefault() ];
		}
		else
		{
			_ultimaJugada = _jugadas[ linea.acciones.idjugada2.GetValueOrDefault() ];
		}
		
		// calcular los detalles del ganador
		float diferencia;
		bool ganador = ComprobarGanadorAccion( linea, opcion, tiempoRespuesta, out diferencia );
		
		// comprobar si hay gol ....
		float incremento_prob = 0;
		
		// Differences are summed for lost actions too, where they are zero or negative.
		_puntosAcumulados += diferencia;
		
		if ( ganador )
		{
			// contar jugada ganada
			_eventosGanados ++;
			// The roll uses the player's running percentage. The increment is added afterwards
			// whether or not a goal came out, so each won action raises the player's next chance.
			_ultimoGanado = true;
			
			// comprobar si hay ...
			if ( ComprobarProbabilidadGol( _porcentajeGolJugador, diferencia, out incremento_prob ) )
			{
				_ultimoGol = true;
				// añadir gol a mi equipo
				_golesAFavor++;
				
				// mostrar gol del oponente, no el mio porque es un gol en propia puerta
				if ( _ultimaJugada.gol == 1 )
				{
					// Setting this makes RutinaResultadoAccion play the goal scene itself and
					// SiguienteEvento skip the following GOL line.
					_golPropio = true;
				}
				
				// guardar los datos del gol en la historia actual 
				Retos.HistorialGolesActual.AddGol(string.Empty, _minutoActual, true, _golPropio );
			
			}
			else
			{
				_ultimoGol = false;
			}
			
			// incrementar probabilidad gol jugador
			_porcentajeGolJugador += incremento_prob;
		}
		else
		{
			// contar jugada perdida
			_eventosPerdidos ++;
			// Same as the winning side: the opponent's running percentage grows by the increment
			// after every lost action.
			_ultimoGanado = false;
			
			// comprobar gol del oponente
			if ( ComprobarProbabilidadGol( _porcentajeGolOponente, diferencia, out incremento_prob )  )
			{
				_ultimoGol = true;
				// añadir gol al equipo del oponente
				_golesEnContra ++;
				
				// guardar los datos del gol en la historia actual 
				Retos.HistorialGolesActual.AddGol(string.Empty, _minutoActual, false, _golPropio );
				
			}
			else
			{
				_ultimoGol = false;
			}
			
			// incrementar probabilidad de gol
			_porcentajeGolOponente += incremento_prob;
		}
		
		_accionesRestantes --;
		
		// The result is sent when the last action is chosen, before its result and any goal scene
		// play. With no ACCION lines this is never reached.
		if ( _accionesRestantes <= 0 )
		{
			// enviar mensaje de fin de partido al server para que responda con la info de resolucion
			EnviarDatosPartido();
			
		}

	}

	#endregion
	// funcion llamada por el botón 1. Hacer el fade, mostrar los textos, .. mandar llamar la jugada
	public void SeleccionarOpcion1()
	{
		// necesitamos que el botón este desbloqueado
		Retos.LineaPartido linea = GetLineaActual();
		
		// Clicks are ignored unless an ACCION line is current and RutinaEventoAccion has unlocked
		// the buttons after showing both options. The flag is cleared at once so a second click
		// cannot choose again.
		if ( linea != null && linea.tipo == Retos.TipoLinea.ACCION && _desbloquearBotones )
		{
			// bloquear botón y actualizar instrucción
			_desbloquearBotones = false;
			
			MostrarOpcion2(string.Empty);
			
			ActualizarBotonesRadiales( BotonOpcion2, null, true );
			
			// y ocultar la otra
			OcultarIconoAccion2();
	
			// tratar la opcion escogida
			SeleccionaOpcion( linea , 0, TiempoRespuestaEvento - _segundosEvento );

			// animar el destello
			ActivarDestello( DestellosIzquierda, _ultimaJugada );
			
			// lanzar resultados de accion
			TemporizadorEvento.color = ColorEmpate;
			TemporizadorEvento.alpha = 0xFF;
			// This stops RutinaSiguienteEvento, which is still waiting inside RutinaEventoAccion,
			// and starts the result flow.
			ReproducirEventoAccion();
		}
	}

	// funcion llamada por el botón 2
	public void SeleccionarOpcion2()
	{
		// necesitamos que el botón este desbloqueado
		Retos.LineaPartido linea = GetLineaActual();
		
		if ( linea != null && linea.tipo == Retos.TipoLinea.ACCION && _desbloquearBotones )
		{
			// bloquear botón y actualizar instrucción
			_desbloquearBotones = false;
			
			MostrarOpcion1(string.Empty );
			
			ActualizarBotonesRadiales( BotonOpcion1, null, true );
			
			// y ocultar la otra
			OcultarIconoAccion1();
			
			// tratar la opcion escogida
			SeleccionaOpcion( linea , 1, TiempoRespuestaEvento - _segundosEvento );
			
			// animar el destello
			ActivarDestello( DestellosDerecha, _ultimaJugada );
			
			// ejecutar el evento de acción
			TemporizadorEvento.color = ColorEmpate;
			
			ReproducirEventoAccion();

		}
	}
	
	public void ActualizarTemporizadorEvento()
	{
		// Shows elapsed seconds to three decimals, capped at the limit. For example, 3.2 s left of
		// 5 shows "1.800''".
		TemporizadorEvento.text = string.Format("{0:F3}''", Mathf.Min(TiempoRespuestaEvento - _segundosEvento, TiempoRespuestaEvento)  );
	}
	
	// Boton para avanzar el tutorial
	public void OnBotonContinuarTutorial()
	{
		_tutorialSkip = true;
		NGUITools.SetActive( BotonTutorial, false);
	}
	
	// ocultar el panel tutorial
	public void OcultarTutorial()
	{
		NGUITools.SetActive( PanelTutorial.gameObject, false);
	}

}
