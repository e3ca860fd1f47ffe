/*
 * Sets up the player or rival detail window each time the state begins. It turns on the player
 * camera and builds the rival's skills, with equipment increments applied. It assigns
 * TexturaCamaraJugador to every child texture named TexturaPersonaje and wires the rotation
 * component to the character. It then titles the window with the account or rival name, configures
 * the skills and equip panels, and broadcasts Reactivar so child components refresh. Closing sets
 * the current state back to GUIFinalReto and toggles the window animation.
 */
using System;
using UnityEngine;

public class GUIDetallesJugador : GUIEstadoBase
{
	/// <summary>
	/// Width fractions for the player, tab-button and tab-content areas; .35 + .1 + .55 add up to
	/// 1.
	/// </summary>
	public static float _anchoAreaJugador = .35f;
	public static float _anchoAreaBotonesTab = .1f;
	public static float _anchoAreaContenidoTab = .55f;

	public Camera CamaraJugador = null;
	public RenderTexture TexturaCamaraJugador = null;
	public GameObject Jugador = null;
	public UITweener AnimacionVentana = null;
	public UILabel LabelTituloVentana = null;
	
	public bool EsJugador = true;
	
	private ControlesJugador _controlesJugador = null;
	
	
	private Retos.DetalleRival DetallesRivalActual = null;
	private Jugador_Habilidades _habilidadesEquipadas;
	
	public override void BeginState()
	{
		base.BeginState();

		this.CamaraJugador.enabled = true;

		// With no rival details, skills start from a default Jugador_Habilidades. Otherwise they
		// start from a copy built from the rival's skills, and the equipment adds its increments
		// in place through the ref parameter when present.
		this.DetallesRivalActual = Retos.DetallesRival;
		if(this.DetallesRivalActual!=null) {
			_habilidadesEquipadas = new Jugador_Habilidades(this.DetallesRivalActual.habilidades);
			if(this.DetallesRivalActual.equipacion!=null) {
				this.DetallesRivalActual.equipacion.AplicarIncrementos(ref _habilidadesEquipadas);
			}
		} else {
			_habilidadesEquipadas = new Jugador_Habilidades();
		}
		
		
		this._controlesJugador = (ControlesJugador) Jugador.GetComponent(typeof(ControlesJugador));
		this._controlesJugador.CambiarZoom(EPosicionesCamaraJugador.General, true);
		
		// Buscar texturas que deban actualizarse con la cámara
		foreach (UITexture _textura in PanelGUI.GetComponentsInChildren<UITexture>()) {
			if (_textura.name == "TexturaPersonaje") {
				_textura.mainTexture = this.TexturaCamaraJugador;
			}
		}
		
		// Conectar los eventos del jugador
		RotacionPersonaje _rot = PanelGUI.GetComponentInChildren<RotacionPersonaje>();
		if (_rot != null) {
			_rot.CamaraJugador = this._controlesJugador.CamaraJugador;
			_rot.Jugador = Jugador;
			_rot.ActualizarComponentes();
		}

		// Nombre usuario actualizar LabelTituloVentana
		string _usuario = "noname";
		
		if (this.EsJugador) {
			if (Config.ConfigActual != null) {
				_usuario = Config.ConfigActual.cuenta.nombreusuario;
			}
		} else {
			if (Retos.RivalSeleccionado != null) {
				_usuario = Retos.RivalSeleccionado.nombre;
			}
		}
		
		// _usuario keeps the "noname" fallback when there is no current config (player) or no
		// selected rival.
		this.LabelTituloVentana.text = _usuario.ToUpper();
		
		PanelGUI.GetComponentInChildren<PanelHabilidadesController>().EsJugador = this.EsJugador;
		PanelEquiparRepararController _panelRep = PanelGUI.GetComponentInChildren<PanelEquiparRepararController>();
		_panelRep.isJugador = EsJugador;
		// isFinalReto is set to true whether the window shows the player or a rival.
		_panelRep.isFinalReto = true;
		_panelRep.Jugador = Jugador;
		
		// Comunicar a todos los componentes que actualicen sus valores
		this.PanelGUI.BroadcastMessage("Reactivar");
	}
	
	private void OnCerrar()
	{
		StateManager.Instance.currentState = "GUIFinalReto";
		AnimacionVentana.Toggle();
		// eventReceiver is cleared after Toggle so the tween no longer sends its events to a
		// receiver.
		AnimacionVentana.eventReceiver = null;
	}
	
}
