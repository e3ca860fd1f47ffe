/*
 * Lets the player spend free ability points on six stats before committing them. The Aumentar and
 * Reducir handlers edit a working copy of the player's abilities, each moving one point between
 * hpuntos and a stat, while the stored abilities act as the floor for every stat and the cap for
 * energy. After each change ActualizarComponentes rewrites the labels and enables only the buttons
 * whose move is still possible. Nothing is editable until Update sees that DatosJugador has no
 * pending requests and loads the copy; Aceptar hands the copy to DatosJugador and Cancelar reloads
 * it.
 */
using UnityEngine;

public class PanelMejoraPuntos : MonoBehaviour {
    
    public UILabel lbAtaque;
    public UILabel lbDefensa;
    public UILabel lbMoral;
    public UILabel lbTecnica;
    public UILabel lbVelocidad;
    public UILabel lbEnergia;
    public UILabel lbPuntos;

    public BotonesHabilidades BotonesHabilidad;
    public GameObject BotonesConfirmacion;

    public GameObject Controlador;

    /// <summary>
    /// Stored values that bound each stat from below and supply the energy cap; this class only
    /// reads them.
    /// </summary>
    Jugador_Habilidades habilidadesBase;
    Jugador_Habilidades habilidadesModificadas;

    /// <summary>
    /// True while the panel waits for DatosJugador to finish its requests; every button handler
    /// returns at once while it is set.
    /// </summary>
    bool aLaEspera = true;

	/// <summary>
	/// Discards any pending edits by rebuilding the working copy from the player's current
	/// abilities, then refreshes the view.
	/// </summary>
	void Reset () {
		habilidadesModificadas = new Jugador_Habilidades(DatosJugador.Jugador.habilidades);
        habilidadesBase = DatosJugador.Jugador.habilidades;

        ActualizarComponentes();
	}

    void ActualizarComponentes() {
        lbAtaque.text = habilidadesModificadas.ataque.ToString();
        lbDefensa.text = habilidadesModificadas.defensa.ToString();
        lbMoral.text = habilidadesModificadas.moral.ToString();
        lbTecnica.text = habilidadesModificadas.tecnica.ToString();
        lbVelocidad.text = habilidadesModificadas.velocidad.ToString();
        lbEnergia.text = habilidadesModificadas.energia.ToString();
        // The sign is shown only for a positive balance, e.g. 3 reads "+3" and 0 reads "0".
        lbPuntos.text = (habilidadesModificadas.hpuntos > 0 ? "+" : string.Empty) + habilidadesModificadas.hpuntos.ToString();

        // A Down button is disabled when its stat is back at the stored value, and every Up button
        // is disabled when no points remain; e.g. stored ataque 10, edited 12, hpuntos 0 leaves
        // only ataque Down enabled.
        BotonesHabilidad.btnAtaqueDown.isDisabled = (habilidadesModificadas.ataque == habilidadesBase.ataque);
        BotonesHabilidad.btnAtaqueUp.isDisabled = (habilidadesModificadas.hpuntos <= 0);

        BotonesHabilidad.btnDefensaDown.isDisabled = (habilidadesModificadas.defensa == habilidadesBase.defensa);
        BotonesHabilidad.btnDefensaUp.isDisabled = (habilidadesModificadas.hpuntos <= 0);

        BotonesHabilidad.btnMoralDown.isDisabled = (habilidadesModificadas.moral == habilidadesBase.moral);
        BotonesHabilidad.btnMoralUp.isDisabled = (habilidadesModificadas.hpuntos <= 0);

        BotonesHabilidad.btnTecnicaDown.isDisabled = (habilidadesModificadas.tecnica == habilidadesBase.tecnica);
        BotonesHabilidad.btnTecnicaUp.isDisabled = (habilidadesModificadas.hpuntos <= 0);

        BotonesHabilidad.btnVelocidadDown.isDisabled = (habilidadesModificadas.velocidad == habilidadesBase.velocidad);
        BotonesHabilidad.btnVelocidadUp.isDisabled = (habilidadesModificadas.hpuntos <= 0);

        BotonesHabilidad.btnEnergiaDown.isDisabled = (habilidadesModificadas.energia == habilidadesBase.energia);
        BotonesHabilidad.btnEnergiaUp.isDisabled = (habilidadesModificadas.hpuntos <= 0);
    }

    /// <summary>
    /// Makes Update reload the panel once the next batch of DatosJugador requests has finished.
    /// </summary>
    void Reactivar() {
        aLaEspera = true;
    }

    /// <summary>
    /// Polls each frame; the first frame with no requests in progress clears the wait and loads the
    /// current abilities, so edits start from the values those requests left.
    /// </summary>
    void Update() {
        if (aLaEspera) {
            if (!DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones) {
                aLaEspera = false;
                Reset();
            }
        }
    }

    
    /// <summary>
    /// Commits the edited copy through DatosJugador, then sends OnContinuar to Controlador when one
    /// is assigned.
    /// </summary>
    void Aceptar() {
        DatosJugador.IncrementarHabilidades(habilidadesModificadas);

        if (Controlador != null)
            Controlador.SendMessage("OnContinuar");
    }

    void Cancelar() {
        Reset();
    }

    /// <summary>
    /// Spends one free point on the stat; with no points left nothing changes, but the view is
    /// still refreshed.
    /// </summary>
    public void AumentarAtaque() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.hpuntos > 0) {
            habilidadesModificadas.ataque++;
            habilidadesModificadas.hpuntos--;
            CrearEfectoAumento(lbAtaque);
        }

        ActualizarComponentes();
    }

    public void AumentarDefensa() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.hpuntos > 0) {
            habilidadesModificadas.defensa++;
            habilidadesModificadas.hpuntos--;
            CrearEfectoAumento(lbDefensa);
        }

        ActualizarComponentes();
    }

    public void AumentarMoral() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.hpuntos > 0) {
            habilidadesModificadas.moral++;
            habilidadesModificadas.hpuntos--;
            CrearEfectoAumento(lbMoral);
        }

        ActualizarComponentes();
    }

    public void AumentarTecnica() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.hpuntos > 0) {
            habilidadesModificadas.tecnica++;
            habilidadesModificadas.hpuntos--;
            CrearEfectoAumento(lbTecnica);
        }

        ActualizarComponentes();
    }

    public void AumentarVelocidad() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.hpuntos > 0) {
            habilidadesModificadas.velocidad++;
            habilidadesModificadas.hpuntos--;
            CrearEfectoAumento(lbVelocidad);
        }

        ActualizarComponentes();
    }

    public void AumentarEnergia() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.hpuntos > 0) {
            // Energy cannot pass the stored maxenergia. At the cap no point is spent, and if the
            // config holds a habilidades_aumentarenergia message, that message is queued for
            // display.
            if (habilidadesModificadas.energia < habilidadesBase.maxenergia) {
                habilidadesModificadas.energia++;
                habilidadesModificadas.hpuntos--;
                CrearEfectoAumento(lbEnergia);
            } else if (Config.ConfigActual.config.mensajes.ContainsKey("habilidades_aumentarenergia")) {
                ColaMensajes.EncolarMensajeBasicoServer(Config.ConfigActual.config.mensajes["habilidades_aumentarenergia"]);
            }
        }

        ActualizarComponentes();
    }


    public void ReducirAtaque() {
        if (aLaEspera)
            return;

        // A stat is lowered only while it is above its stored value, refunding the point, so the
        // player can undo edits but cannot go below what was saved.
        if (habilidadesModificadas.ataque > habilidadesBase.ataque) {
            habilidadesModificadas.ataque--;
            habilidadesModificadas.hpuntos++;
            CrearEfectoDisminucion(lbAtaque);
        }

        ActualizarComponentes();
    }

    public void ReducirDefensa() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.defensa > habilidadesBase.defensa) {
            habilidadesModificadas.defensa--;
            habilidadesModificadas.hpuntos++;
            CrearEfectoDisminucion(lbDefensa);
        }

        ActualizarComponentes();
    }
    
    public void ReducirMoral() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.moral > habilidadesBase.moral) {
            habilidadesModificadas.moral--;
            habilidadesModificadas.hpuntos++;
            CrearEfectoDisminucion(lbMoral);
        }

        ActualizarComponentes();
    }

    public void ReducirTecnica() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.tecnica > habilidadesBase.tecnica) {
            habilidadesModificadas.tecnica--;
            habilidadesModificadas.hpuntos++;
            CrearEfectoDisminucion(lbTecnica);
        }

        ActualizarComponentes();
    }

    public void ReducirVelocidad() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.velocidad > habilidadesBase.velocidad) {
            habilidadesModificadas.velocidad--;
            habilidadesModificadas.hpuntos++;
            CrearEfectoDisminucion(lbVelocidad);
        }

        ActualizarComponentes();
    }

    public void ReducirEnergia() {
        if (aLaEspera)
            return;

        if (habilidadesModificadas.energia > habilidadesBase.energia) {
            habilidadesModificadas.energia--;
            habilidadesModificadas.hpuntos++;
            CrearEfectoDisminucion(lbEnergia);
        }

        ActualizarComponentes();
    }

    /// <summary>
    /// Plays the rising "+1" animation on the stat's label; CrearEfectoDisminucion plays the
    /// falling "-1" one.
    /// </summary>
    void CrearEfectoAumento(UILabel clon) {
        UIEffect.PresetAnimacionSubiendo(clon, "+1", 30f);
    }

    void CrearEfectoDisminucion(UILabel clon) {
        UIEffect.PresetAnimacionBajando(clon, "-1", 30f);
    }
}
