/*
 * Runs the character-creation screen: it fills thumbnail grids for head, hair, beard, skin colour
 * and hair colour from inspector texture arrays, and fetches the starting kits over the network to
 * fill the clothing grid with remote images. Player choices are stored as indices and pushed to
 * the preview Character, with clothing loaded by a coroutine that waits for the kits to arrive.
 * BeginState must run before any handler, because it caches _characterJugador and
 * _controlesJugador on its first call. Accepting poses the character, requests a screenshot and
 * then switches the state machine to "GUIFirmaContrato".
 */
using JsonFx.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Groups of inspector-assigned objects and labels; [Serializable] lets Unity show and store each
/// group as one nested field.
/// </summary>
[System.Serializable]
public class WidgetsMaterialCrafteableEspecial
{
	public GameObject goEspecial;
	public UILabel lbTiempoEspecial;
	public UILabel lbCosteEspecial;
}
[System.Serializable]
public class WidgetsMaterialCrafteableMarcoFabricacion
{
	public GameObject goFabricando;
	public GameObject goAunFabricando;
	public GameObject goParaRecoger;
	public UILabel lbTiempoFabricacion;
	public UILabel lbCosteTerminarYa;

	public GameObject goMarcoCompleto;
	public GameObject goMarcoFabricando;
}
[System.Serializable]
public class WidgetsMaterialCrafteableBotones
{
	public GameObject goCandado;
	public GameObject goFabricar;
	public UILabel lbCosteFabricar;
	public GameObject goComprarFabricar;
	public UILabel lbCosteComprarFabricar;
}
public class GUICreadorPersonajes : GUIEstadoBase
{
	public Transform Jugador;
	private Character _characterJugador;
	private ControlesJugador _controlesJugador;

	public Texture2D[] TexturasPiel;
	public Texture2D[] TexturasCabeza;
	public Texture2D[] TexturasPelo;
	public Texture2D[] TexturasColorPelo;
	public int TotalVellos;
	public Texture2D[] TexturasVellos;
	public ScreenshotCamera CamaraScreenshots;
	public Camera CamaraJugador;

	public Texture2D IconoPorDefecto;

	public UITexture RenderTexturaJugador;
	public GameObject SpinnerCargando;

	public int TotalPieles = 3;
	public int TotalCabezas = 4;
	public int TotalPelos = 1;
	public int TotalColoresPelo = 1;

	private bool _firstTime = true;
	private bool _aceptandoJugador = false;

	private int _cabezaSeleccionada = 0;
	private int _pielSeleccionada = 0;
	private int _peloSeleccionado = 0;
	private int _colorPeloSeleccionado = 0;
	private int _conjuntoRopaSeleccionado = 0;
	/// <summary>
	/// Stays null until GetSetIniciales succeeds; MostrarEquipamiento polls it and OnRandom checks
	/// it before touching the kit.
	/// </summary>
	private UtilidadesRedEquipamiento.StatusSetIniciales _setsIniciales = null;

	public int CabezaSeleccionada { get { return _cabezaSeleccionada; } }
	public int PielSeleccionada { get { return _pielSeleccionada; } }

	public int PeloSeleccionado { get { return _peloSeleccionado; } }

	public int ColorPeloSeleccionado { get { return _colorPeloSeleccionado; } }

	public int RopaSeleccionada { get { return _conjuntoRopaSeleccionado; } }

	/// <summary>
	/// The beard choice is not stored: this always returns 0, and ActualizarAspectoJugador passes 0
	/// in that slot.
	/// </summary>
	public int VelloSeleccionado { get { return 0; } }

	/// <summary>
	/// [Serializable] lets Unity edit and save the four item names inline as one field.
	/// </summary>
	[System.Serializable]
	public class ConjuntoRopa
	{
		public string camisa;
		public string medias;
		public string botas;
		public string pantalon;
	}

	public GameObject PrefabElemento;
	
	public UIPanelPageController PanelCabeza;
	public UIPanelPageController PanelPelo;
	public UIPanelPageController PanelVello;
	public UIPanelPageController PanelColorPiel;
	public UIPanelPageController PanelColorPelo;
	public UIPanelPageController PanelRopa;

	/// <summary>
	/// Network callback for the starting kits. On an error it only queues a message, so
	/// _setsIniciales stays null and OnRandom leaves the kit unchanged.
	/// </summary>
	private void GetSetIniciales(ErrorRedBase error, UtilidadesRedEquipamiento.StatusSetIniciales sets)
	{
		if (error.codigo != ErrorJuego.NO_ERROR) 
		{
			ColaMensajes.EncolarMensajeBasico("ERROR", error.mensaje);
			return;
		}

		_setsIniciales = sets;

		// One remote image per entry of sets.sets, while the grid size comes from listado.Length,
		// so sets must have at least as many entries as listado.
		var images = new List<ImagenCacheable>();
		for (int i = 0; i < sets.sets.Length; ++i) 
		{
			images.Add(sets.sets[i].imagen);
		}
		LimpiarPageControllerRemote(PanelRopa, _setsIniciales.listado.Length, images.ToArray());
	}

	/// <summary>
	/// Rebuilds a grid from scratch: it destroys the existing elements, then creates num_elementos
	/// new ones. When texture_list is given, entry i is loaded from Config.CDN, so it needs at
	/// least num_elementos entries. When it is null, each element shows IconoPorDefecto.
	/// </summary>
	private void LimpiarPageControllerRemote(UIPanelPageController page_controller, int num_elementos, ImagenCacheable[] texture_list)
	{
		// DestroyImmediate removes the old elements at once, so they are not still children when
		// the grid repositions.
		foreach (UIPanelPageElement g in page_controller.Grid.GetComponentsInChildren<UIPanelPageElement>())
		{
			UnityEngine.GameObject.DestroyImmediate(g.gameObject);
		}

		// Rellenar los paneles de los filtros
		for (int i = 0; i < num_elementos; ++i)
		{
			GameObject g = (GameObject)GameObject.Instantiate(PrefabElemento);
			g.name = PrefabElemento.name + "_" + i;
			g.transform.parent = page_controller.Grid.transform;
			g.transform.localPosition = new Vector3(0, 0, -5);
			UtilidadesNGUI.PlayAllTweens(g, false, true);

			if (texture_list != null) 
			{
				UITexture texture = g.GetComponentInChildren<UITexture> ();
				UIRemoteTexture remoteTexture = g.GetComponentInChildren<UIRemoteTexture> ();
				texture.material = null;
				remoteTexture.LoadTexture (Config.CDN, texture_list [i]);
			} else 
			{
				UITexture texture = g.GetComponentInChildren<UITexture> ();
				texture.material = null;
				texture.mainTexture = IconoPorDefecto;
			}
		}
		// Asks the grid to lay out the new children again.
		page_controller.Grid.repositionNow = true;
	}

	/// <summary>
	/// Same rebuild as LimpiarPageControllerRemote, but from local textures. For example
	/// TotalCabezas 4 reads TexturasCabeza[0..3], so each Total count must not exceed its array
	/// length.
	/// </summary>
	private void LimpiarPageController(UIPanelPageController page_controller, int num_elementos, Texture2D[] texture_list)
	{
		foreach (UIPanelPageElement g in page_controller.Grid.GetComponentsInChildren<UIPanelPageElement>())
		{
			UnityEngine.GameObject.DestroyImmediate(g.gameObject);
		}

		// Rellenar los paneles de los filtros
		for (int i = 0; i < num_elementos; ++i)
		{
			GameObject g = (GameObject)GameObject.Instantiate(PrefabElemento);
			g.name = PrefabElemento.name + "_" + i;
			g.transform.parent = page_controller.Grid.transform;
			g.transform.localPosition = new Vector3(0, 0, -5);
			UtilidadesNGUI.PlayAllTweens(g, false, true);
			
			UITexture texture = g.GetComponentInChildren<UITexture>();
			texture.material = null;
			if (texture_list != null) 
			{
                texture.mainTexture = null;
                texture.mainTexture = texture_list[i];

			} else 
			{
				texture.mainTexture = IconoPorDefecto;
			}
		}
		page_controller.Grid.repositionNow = true;
	}

	/// <summary>
	/// Hides the preview camera and render texture behind the spinner while the kit loads. It polls
	/// once per frame, first until the kits arrive and then until the Character reports ready. With
	/// an empty kit list it only logs and still shows the preview again.
	/// </summary>
	private IEnumerator MostrarEquipamiento()
	{
		CamaraJugador.enabled = false;
		RenderTexturaJugador.enabled = false;
		NGUITools.SetActive (SpinnerCargando, true);

		Debug.Log ("Mostrando equipamiento ...");
		while (_setsIniciales == null) 
		{
			yield return new WaitForEndOfFrame ();
		}

		if (_setsIniciales.listado.Length > 0) 
		{
			// _conjuntoRopaSeleccionado must be a valid index into listado; OnRandom and
			// OnCambiarRopa set it.
			_characterJugador.ShowFromEquipo (_setsIniciales.listado [_conjuntoRopaSeleccionado]);
			while (!_characterJugador.IsCharacterReady) 
			{
				yield return new WaitForEndOfFrame ();
			}
		} 
		else 
		{
			FTBDebug.LogError("MostrarEquipamientos: No pude recibir los sets iniciales de equipación");
		}
		// Sacar el balón del centro
		_characterJugador.HidePartType ("balon");

		NGUITools.SetActive (SpinnerCargando, false);
		RenderTexturaJugador.enabled = true;
		CamaraJugador.enabled = true;
	}

	/// <summary>
	/// Pushes the stored head, hair, skin and hair-colour indices in one call; every OnCambiar
	/// handler and OnRandom goes through here.
	/// </summary>
	void ActualizarAspectoJugador ()
	{
		// Cambiar la cabeza y así
		this._characterJugador.SetSkinOptions (_cabezaSeleccionada, _peloSeleccionado, _pielSeleccionada, _colorPeloSeleccionado, 0, 0);

	}

	private void ActualizarRopaJugador()
	{
		StartCoroutine (MostrarEquipamiento ());
	}

	/// <summary>
	/// The first entry does the one-time setup: it caches components, sets a random look, builds
	/// the local grids, requests the kits and refreshes player data. The clothing grid is filled
	/// later by GetSetIniciales. Later entries only hide the spinner. On every entry the acceptance
	/// guard is reset, the character idles, and "Reactivar" is broadcast to the panel, where
	/// DontRequireReceiver allows children without that method.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState ();

		CamaraJugador.enabled = true;

		_aceptandoJugador = false;

		// Actualizar el aspecto del jugador
		if (this._firstTime) 
		{
			this._firstTime = false;
			this._characterJugador = this.Jugador.GetComponentInChildren<Character>();
			_characterJugador.ClearConfig ();
			_characterJugador.ShowRandom ();
			_controlesJugador = _characterJugador.GetComponent<ControlesJugador> ();

			LimpiarPageController (PanelCabeza, TotalCabezas, TexturasCabeza);
			LimpiarPageController (PanelVello, TotalVellos, TexturasVellos);
			LimpiarPageController (PanelPelo, TotalPelos, TexturasPelo);
			LimpiarPageController (PanelColorPelo, TotalColoresPelo, TexturasColorPelo);
			LimpiarPageController (PanelColorPiel, TotalPieles, TexturasPiel);

			StartCoroutine (UtilidadesRedEquipamiento.GetSetsIniciales (new ComunRed.CallbackGen<UtilidadesRedEquipamiento.StatusSetIniciales> (GetSetIniciales)));

			DatosJugador.ActualizarHabilidades ();
			DatosJugador.ActualizarRecursos ();

			// If the character is not ready yet, neither the stored look nor the kit is applied
			// here, and only a warning is logged.
			if (_characterJugador.IsCharacterReady) 
			{
				ActualizarAspectoJugador ();
				ActualizarRopaJugador (); 
			}
			else
			{
				Debug.LogWarning("GUICreadorPersonaje:BeginState: El jugador no está listo !");
			}
		} 
		else
		{
			NGUITools.SetActive (SpinnerCargando, false);
		}

		_characterJugador.GoIdle ();

        if (PanelGUI != null)
        {
            PanelGUI.BroadcastMessage("Reactivar", SendMessageOptions.DontRequireReceiver);
        }
	}

	/// <summary>
	/// _aceptandoJugador blocks repeated taps until BeginState clears it. The character is reset to
	/// a front-facing pose, and the end-of-frame waits let that pose render before the 512×512
	/// screenshot is requested and before the state changes.
	/// </summary>
	public IEnumerator AceptarJugador()
	{
		if (!_aceptandoJugador)
		{
			CamaraJugador.enabled = false;
			_aceptandoJugador = true;
			_characterJugador.StopIdle ();
			_characterJugador.StopAllAnims ();
			_characterJugador.GetComponent<ControlesJugador> ().SetRotacion (0.0f);
			_characterJugador.PlayAnimation ("posefoto", true, 0.0f, 1.0f, false);
			yield return new WaitForEndOfFrame ();
			CamaraScreenshots.RequestScreenshot (512, 512);
			yield return new WaitForEndOfFrame ();

			StateManager.Instance.currentState = "GUIFirmaContrato";
		}
	}

	public void OnAceptar()
	{
		StartCoroutine (AceptarJugador());
	}

	/// <summary>
	/// Range with ints excludes the upper bound, so each index stays valid, for example 0..3 when
	/// TotalCabezas is 4. The kit is only randomized once the sets have arrived, and then it is
	/// redrawn.
	/// </summary>
	public void OnRandom()
	{
		_cabezaSeleccionada = UnityEngine.Random.Range (0, TotalCabezas);
		_peloSeleccionado = UnityEngine.Random.Range (0, TotalPelos);
		_pielSeleccionada = UnityEngine.Random.Range (0, TotalPieles);
		_colorPeloSeleccionado = UnityEngine.Random.Range (0, TotalColoresPelo);
		
		if (_setsIniciales != null)
		{
			_conjuntoRopaSeleccionado = UnityEngine.Random.Range (0, _setsIniciales.listado.Length);
			ActualizarRopaJugador ();
		}
			
		ActualizarAspectoJugador ();
	}

	/// <summary>
	/// slot must be a boxed int; any other boxed type throws InvalidCastException on the unboxing
	/// cast. The same holds for the other OnCambiar handlers.
	/// </summary>
	public void OnCambiarCabeza(System.Object slot)
	{
		_cabezaSeleccionada = (int)slot;
		ActualizarAspectoJugador ();
	}

	public void OnCambiarPelo(System.Object slot)
	{
		_peloSeleccionado = (int)slot;
		ActualizarAspectoJugador ();
	}

	/// <summary>
	/// The slot is ignored, and the look is simply reapplied with beard 0.
	/// </summary>
	public void OnCambiarVello(System.Object slot)
	{
		ActualizarAspectoJugador ();
	}

	public void OnCambiarColorPiel(System.Object slot)
	{
		_pielSeleccionada = (int)slot;
		ActualizarAspectoJugador ();
	}

	public void OnCambiarColorPelo(System.Object slot)
	{
		_colorPeloSeleccionado = (int)slot;
		ActualizarAspectoJugador ();
	}
	
	public void OnCambiarRopa(System.Object slot)
	{
		_conjuntoRopaSeleccionado = (int)slot;
		ActualizarRopaJugador ();
	}
	
	/// <summary>
	/// Only activation zooms the camera to the Amuleto position; a false value does nothing.
	/// </summary>
	public void OnActivarCuerpo(bool activ)
	{
		if (activ) 
		{
			_controlesJugador.CambiarZoom (EPosicionesCamaraJugador.Amuleto, false);
		}
	}
	
	public void OnActivarRopa(bool activ)
	{
		if (activ)
			_controlesJugador.CambiarZoom (EPosicionesCamaraJugador.General, false);
	}

	public void OnAtras()
	{
		StateManager.Instance.currentState = "GUIDatosPersonaje";
	}
}
