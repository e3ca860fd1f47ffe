/*
 * Lets the player spend skill points (hpuntos) on six skills before confirming them. Reset builds
 * a working copy (habilidadesModificadas) and a baseline (habilidadesBase). Each Aumentar method
 * moves one point from hpuntos into a skill, and each Reducir method moves it back, never below
 * the baseline. ActualizarComponentes redraws the labels, enables or disables the buttons and
 * shows the confirm buttons once any point is spent. Aceptar sends the copy through DatosJugador,
 * and edits stay blocked until the rebuild after synchronisation.
 */
using UnityEngine;

public class PanelHabilidadesController : MonoBehaviour {
	
	// Contenedores para valores
    public UILabel lbAtaque;
	public UILabel lbDefensa;
	public UILabel lbMoral;
	public UILabel lbTecnica;
	public UILabel lbVelocidad;
    public UILabel lbEnergia;
	public UILabel lbPuntos;
	
	// Widgets botones
	public BotonesHabilidades wdgBotones;
	
	// Botones de confirmación
	public GameObject BotonesConfirmacion;

	// Resúmen habilidades
	public ResumenHabilidades resumenHabilidades;

    /// <summary>
    /// When false, the panel shows Retos.DetallesRival and does not wait for the player's pending
    /// requests.
    /// </summary>
    public bool EsJugador = true;
	
	// Indica si está pantalla a la espera de sincronizar con inventario
	private bool aLaEspera = true;
	
	// Datos personaje
	private Jugador_Habilidades habilidadesBase;
	/// <summary>
	/// Edited values; habilidadesBase holds the values the edits are measured against.
	/// </summary>
	private Jugador_Habilidades habilidadesModificadas;

	// Propiedades interenas
	
	private void Reset() {
        // Rebuilds the working copy and drops any unconfirmed edits. Without rival details, an
        // empty skills object is used so the labels can still be drawn.
        if (EsJugador)
        {
            habilidadesModificadas = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
            habilidadesBase = DatosJugador.Jugador.habilidades;
        }
        else
        {
            if (Retos.DetallesRival != null)
            {
                habilidadesModificadas = new Jugador_Habilidades(Retos.DetallesRival.habilidades);
                habilidadesBase = habilidadesModificadas;
            }
            else
            {
                Debug.LogWarning("PanelHabilidadesController: Detalles del rival no disponibles");
                habilidadesModificadas = new Jugador_Habilidades();
                habilidadesBase = habilidadesModificadas;
            }
        }
		ActualizarComponentes();
	}
	
	private void ActualizarComponentes() {
		lbAtaque.text = habilidadesModificadas.ataque.ToString();
		lbDefensa.text = habilidadesModificadas.defensa.ToString();
		lbMoral.text = habilidadesModificadas.moral.ToString();
		lbTecnica.text = habilidadesModificadas.tecnica.ToString();
		lbVelocidad.text = habilidadesModificadas.velocidad.ToString();
        lbEnergia.text = habilidadesModificadas.energia.ToString();
        if (lbPuntos != null)
        {
            // Example: 3 points show "+3", and 0 points show "0".
            lbPuntos.text = (habilidadesModificadas.hpuntos > 0 ? "+" : string.Empty) + habilidadesModificadas.hpuntos.ToString();
        }
		
		if (BotonesConfirmacion != null)
		{
            // Shown only after at least one point has been spent, for example with a baseline of 5
            // points and 4 left.
            NGUITools.SetActive(BotonesConfirmacion, habilidadesModificadas.hpuntos < habilidadesBase.hpuntos);
		}
		
		if (wdgBotones != null && wdgBotones.btnAtaqueDown != null)
		{
			// Down buttons stay disabled until a skill is above its baseline, and up buttons are
			// disabled once no points remain; the whole block is skipped when the button widgets
			// are not assigned.
			wdgBotones.btnAtaqueDown.isDisabled = habilidadesModificadas.ataque == habilidadesBase.ataque;
			wdgBotones.btnAtaqueUp.isDisabled = habilidadesModificadas.hpuntos <= 0;
			
			wdgBotones.btnDefensaDown.isDisabled = habilidadesModificadas.defensa == habilidadesBase.defensa;
			wdgBotones.btnDefensaUp.isDisabled = habilidadesModificadas.hpuntos <= 0;
			
			wdgBotones.btnMoralDown.isDisabled = habilidadesModificadas.moral == habilidadesBase.moral;
			wdgBotones.btnMoralUp.isDisabled = habilidadesModificadas.hpuntos <= 0;
			
			wdgBotones.btnTecnicaDown.isDisabled = habilidadesModificadas.tecnica == habilidadesBase.tecnica;
			wdgBotones.btnTecnicaUp.isDisabled = habilidadesModificadas.hpuntos <= 0;
			
			wdgBotones.btnVelocidadDown.isDisabled = habilidadesModificadas.velocidad == habilidadesBase.velocidad;
			wdgBotones.btnVelocidadUp.isDisabled = habilidadesModificadas.hpuntos <= 0;

            wdgBotones.btnEnergiaDown.isDisabled = habilidadesModificadas.energia == habilidadesBase.energia;
            wdgBotones.btnEnergiaUp.isDisabled = habilidadesModificadas.hpuntos <= 0;
		}
		
		 // Actualizamos resumen habilidades
        if (resumenHabilidades != null)
        {
            // The summary shows the stored skills plus equipment, not the unconfirmed edits.
            if (EsJugador)
            {
                resumenHabilidades.Actualizar();
            }
            else if (Retos.DetallesRival != null)
            {
                resumenHabilidades.Actualizar(Retos.DetallesRival.habilidades, Retos.DetallesRival.equipacion);
            }
        }
	}
	
	private void Reactivar() {
		// Marca el panel que debe regargar
		aLaEspera = true;
	}

    /// <summary>
    /// The rebuild runs once requests are resolved, or at once for a rival; until then every
    /// Aumentar and Reducir call is ignored.
    /// </summary>
    private void Update()
    {
		 if (aLaEspera)
        {
            if (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones == false || !EsJugador)
            {
                aLaEspera = false;
                Reset();
            }
        }
	}
	
	/// <summary>
	/// Submits the edited copy and blocks further edits until the rebuild after sync.
	/// </summary>
	private void Aceptar() {
		DatosJugador.IncrementarHabilidades(habilidadesModificadas);
		aLaEspera = true;
	}
	
	/// <summary>
	/// Discards the edits by rebuilding from the current data.
	/// </summary>
	private void Cancelar() {
		Reset();
	}
	
	/// <summary>
	/// Example: ataque 10 with hpuntos 3 becomes ataque 11 with hpuntos 2; with hpuntos 0 nothing
	/// changes, but the view is still refreshed.
	/// </summary>
	public void AumentarAtaque() {
		if (aLaEspera) return;
		
		// Increnmetamos habilidad y restamos hpuntos
		if (habilidadesModificadas.hpuntos > 0)
        {
            habilidadesModificadas.ataque++;
            habilidadesModificadas.hpuntos--;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoAumento(lbAtaque);
        }
		
		ActualizarComponentes();
	}
	
	public void AumentarDefensa() {
		if (aLaEspera) return;
		
		// Increnmetamos habilidad y restamos hpuntos
		if (habilidadesModificadas.hpuntos > 0)
        {
            habilidadesModificadas.defensa++;
            habilidadesModificadas.hpuntos--;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoAumento(lbDefensa);
        }
		
		ActualizarComponentes();
	}
	
	public void AumentarMoral() {
		if (aLaEspera) return;
		
		// Increnmetamos habilidad y restamos hpuntos
		if (habilidadesModificadas.hpuntos > 0)
        {
            habilidadesModificadas.moral++;
            habilidadesModificadas.hpuntos--;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoAumento(lbMoral);
        }
		
		ActualizarComponentes();
	}
	
	public void AumentarTecnica() {
		if (aLaEspera) return;
		
		// Increnmetamos habilidad y restamos hpuntos
		if (habilidadesModificadas.hpuntos > 0)
        {
            habilidadesModificadas.tecnica++;
            habilidadesModificadas.hpuntos--;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoAumento(lbTecnica);
        }
		
		ActualizarComponentes();
	}
	
	public void AumentarVelocidad() {
		if (aLaEspera) return;
		
		// Increnmetamos habilidad y restamos hpuntos
		if (habilidadesModificadas.hpuntos > 0)
        {
			habilidadesModificadas.velocidad++;
			habilidadesModificadas.hpuntos--;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoAumento(lbVelocidad);
        }

        ActualizarComponentes();
	}
	
    public void AumentarEnergia()
    {
		if (aLaEspera) return;
		
		// Increnmetamos habilidad y restamos hpuntos
		if (habilidadesModificadas.hpuntos > 0)
        {
            // Energy is capped at the baseline's maxenergia. At the cap, the point is kept, and
            // the server-configured message is queued only if its key exists.
            if (habilidadesModificadas.energia < habilidadesBase.maxenergia)
            {
                habilidadesModificadas.energia++;
                habilidadesModificadas.hpuntos--;
                // Creamos efecto sobre label lbHablidad
                CrearEfectoAumento(lbEnergia);
            }
            else
            {
                if (Config.ConfigActual.config.mensajes.ContainsKey("habilidades_aumentarenergia"))
                {
                    ColaMensajes.EncolarMensajeBasicoServer(Config.ConfigActual.config.mensajes["habilidades_aumentarenergia"]);
                }
            }
        }
		
		ActualizarComponentes();
    }
	
	/// <summary>
	/// Only points spent since the last Reset can be returned; for example, baseline 10 and current
	/// 12 allow two reductions.
	/// </summary>
	public void ReducirAtaque() {
		if (aLaEspera) return;
		
		// Reducimos habilidad e incrementamos en hpuntos
		if (habilidadesModificadas.ataque > habilidadesBase.ataque)
        {
            habilidadesModificadas.ataque--;
            habilidadesModificadas.hpuntos++;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoDisminucion(lbAtaque);
        }
		
		ActualizarComponentes();
	}
	
	public void ReducirDefensa() {
		if (aLaEspera) return;
		
		// Reducimos habilidad e incrementamos en hpuntos
		if (habilidadesModificadas.defensa > habilidadesBase.defensa)
        {
            habilidadesModificadas.defensa--;
            habilidadesModificadas.hpuntos++;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoDisminucion(lbDefensa);
        }
		
		ActualizarComponentes();
	}
	
	public void ReducirMoral() {
		if (aLaEspera) return;
		
		// Reducimos habilidad e incrementamos en hpuntos
		if (habilidadesModificadas.moral > habilidadesBase.moral)
        {
            habilidadesModificadas.moral--;
            habilidadesModificadas.hpuntos++;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoDisminucion(lbMoral);
        }
		
		ActualizarComponentes();
	}
	
	public void ReducirTecnica() {
		if (aLaEspera) return;
		
		// Reducimos habilidad e incrementamos en hpuntos
		if (habilidadesModificadas.tecnica > habilidadesBase.tecnica)
        {
            habilidadesModificadas.tecnica--;
            habilidadesModificadas.hpuntos++;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoDisminucion(lbTecnica);
        }

        ActualizarComponentes();
	}
	
	public void ReducirVelocidad() {
		if (aLaEspera) return;
		
		// Reducimos habilidad e incrementamos en hpuntos
		if (habilidadesModificadas.velocidad > habilidadesBase.velocidad)
        {
            habilidadesModificadas.velocidad--;
            habilidadesModificadas.hpuntos++;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoDisminucion(lbVelocidad);
        }

        ActualizarComponentes();
	}
	
    /// <summary>
    /// Returns a point only while energy is above its baseline value.
    /// </summary>
    public void ReducirEnergia()
    {
		if (aLaEspera) return;
		
		// Reducimos habilidad e incrementamos en hpuntos
		if (habilidadesModificadas.energia > habilidadesBase.energia)
        {
            habilidadesModificadas.energia--;
            habilidadesModificadas.hpuntos++;
            // Creamos efecto sobre label lbHablidad
            CrearEfectoDisminucion(lbEnergia);
        }
		
		ActualizarComponentes();
    }
	
	/// <summary>
	/// Shows a floating "+1" over the label, matching the single point moved per click.
	/// </summary>
	private void CrearEfectoAumento(UILabel clon) {
        UIEffect.PresetAnimacionSubiendo(clon, "+1",30f);
	}
	
	/// <summary>
	/// Shows a floating "-1" over the label when a point is returned.
	/// </summary>
	private void CrearEfectoDisminucion(UILabel clon) {
        UIEffect.PresetAnimacionBajando(clon, "-1",30f);
	}
}
