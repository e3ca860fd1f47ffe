/*
 * Rival selection window showing up to six rivals in a 2x3 grid of cells. Entering the state
 * starts a first rivals request and spins a loader until the reply arrives. The reply fills each
 * cell's labels, photo and shield. A reload button, shown only outside a tournament, sends a
 * reload request instead. Picking a cell stores that rival globally and plays the window's closing
 * tweens, then switches state depending on whether a tournament is active.
 */
using System.Collections;
using UnityEngine;

public class GUIMenuRival : GUIEstadoBase
{

	public int RivalesFilas = 2;
	public int RivalesColumnas = 3;
	public Texture2D TexturaNoJugador;

	/// <summary>
	/// Guards against overlapping requests; set in DoReloadList and cleared on the reply or in
	/// BeginState.
	/// </summary>
	bool _pidiendoListaRivales;
	Retos.Rival[] _listadoRivales;
	public GameObject Ventana;
	public GameObject[] CeldasRivales;
	public GameObject BotonCerrar;
	public GameObject BotonRecargar;
	public GameObject Spinner;
	UIButtonTween _btnTweenCerrar;
	TweenRotationAlternative _spinnerRotation;


	void MostrarBotonRecargar(bool show)
	{
		NGUITools.SetActive(this.BotonRecargar, show);
	}

	public override void Start()
	{
		base.Start();
	}


	/// <summary>
	/// Either way the request is over and the spinner stops; on success, stores rivals and
	/// franchises, then fills the cells; on failure only a message is queued.
	/// </summary>
	void RecibirListaRivales(ErrorRedBase error, Retos.ListaRivales listado)
	{
		_pidiendoListaRivales = false;
		_spinnerRotation.Reset();
		_spinnerRotation.enabled = false;
		if (listado != null && error.isOK)
		{
			_listadoRivales = listado.rivales;
			Retos.ListadoFranquicias = listado.franquicias;
			Debug.Log("Recibidos " + _listadoRivales.Length + " rivales");
			ActualizarListaRivales();
		}
		else
		{
			ColaMensajes.EncolarMensajeBasico("ERROR", error.mensaje);
		}
	}
    
	void ReloadList()
	{
		DoReloadList(false);
	}
	
	/// <summary>
	/// Linear search of the stored franchise list; returns null while a request is pending or
	/// before any list has arrived.
	/// </summary>
	Retos.InfoFranquicia GetInfoFranquicia(int idjuego)
	{
		Retos.InfoFranquicia ret = null;
		if (_listadoRivales != null && !_pidiendoListaRivales && Retos.ListadoFranquicias != null)
		{
			foreach (Retos.InfoFranquicia franquicia in Retos.ListadoFranquicias)
			{
				if (franquicia.idjuego == idjuego)
				{
					ret = franquicia;
					break;
				}
			}
		}
		return ret;
	}

	void DoReloadList(bool primera_vez)
	{
		// While a request is pending, calls are ignored, so repeated reload presses send only one
		// request.
		if (!_pidiendoListaRivales)
		{
			for (int i = 0; i < CeldasRivales.Length; ++i)
			{
				// Each cell is reset to the placeholder face and hidden until the reply
				// repopulates it.
				UITexture face = CeldasRivales[i].GetComponentInChildren<UITexture>();
				face.mainTexture = this.TexturaNoJugador;
				face.MarkAsChanged();
				NGUITools.SetActive(CeldasRivales[i], false);
			}
			
			_pidiendoListaRivales = true;

			//para que el spinner gire.
			_spinnerRotation.enabled = true;
			_spinnerRotation.Play(true);

			// The first load uses GetRivales and later reloads use SetRecarga; both report to
			// RecibirListaRivales.
			if (primera_vez)
				StartCoroutine(UtilidadesRedRetos.GetRivales(Torneos.GetId(), this.RecibirListaRivales));
			else
				StartCoroutine(UtilidadesRedRetos.SetRecarga(Torneos.GetId(), this.RecibirListaRivales));
		}
	}

	/// <summary>
	/// Enables the texture component after a delay; ActualizarListaRivales uses it for shields.
	/// </summary>
	IEnumerator EnableDelayed(UITexture cmp, float time)
	{
		yield return new WaitForSeconds(time);
		cmp.enabled = true;
		Debug.Log("Enabling delayed " + cmp.name);
	}

	void ActualizarListaRivales()
	{
		// Cells are matched to rivals by index; cells beyond the list length are hidden, so four
		// rivals leave the last two cells hidden.
		for (int i = 0; i < this.CeldasRivales.Length; ++i)
		{
			GameObject celda = this.CeldasRivales[i];
			if (i < _listadoRivales.Length)
			{
				Retos.Rival rival = _listadoRivales[i];
				NGUITools.SetActive(celda, true);
				UtilidadesNGUI.PlayAllTweens(celda, true, true);
				
				UILabel[] labels = celda.GetComponentsInChildren<UILabel>();
				foreach (UILabel texto in labels)
				{
					// Labels are identified by object name; a label with any other name is left
					// untouched.
					switch (texto.name)
					{
					case "LabelPosicion":
						if (Torneos.GetId() != null)
						{
							// A missing position is shown as 0, and the position line is filled
							// only inside a tournament.
							int posicion = rival.posicion ?? 0;
							string posString = I18N.GetString("retos_posicion");
							texto.text = string.Format("{0}: {1}º", posString.ToUpper(), posicion);
						}
						else
						{
							texto.text = string.Empty;
						}
						break;
					case "LabelNombre":
						texto.text = rival.nombre.ToUpper();
						break;
					case "LabelNivel":
						texto.text = string.Format("{0} {1}", I18N.GetString("NIVEL").ToUpper(), rival.nivel);
						break;
					}
				}

				// A rival without its own CDN falls back to the configured one.
				string cdn = rival.CDN;
				if (string.IsNullOrEmpty(cdn))
				{
					cdn = Config.CDN;
				}

				Retos.InfoFranquicia info = GetInfoFranquicia(rival.idjuego);
				UIRemoteTexture[] texturas = celda.GetComponentsInChildren<UIRemoteTexture>();
				foreach (UIRemoteTexture textura in texturas)
				{
					switch (textura.name)
					{
					case "Foto":
						textura.GetComponent<UITexture>().mainTexture = this.TexturaNoJugador;
						// The photo is a PNG named by the MD5 hash of "capturas_" plus the
						// character id; the placeholder shows until it loads.
						textura.LoadTextureSinVersion(cdn, ComunRed.Md5Sum("capturas_" + rival.idpersonaje) + ".png");
						break;
					case "Escudo":
						// The shield comes from the rival's franchise images when the franchise is
						// found; otherwise it comes from the local image dictionary.
						if (info != null)
						{
							textura.LoadTexture(cdn, info.imagenes.iconoescudocolor);
							StartCoroutine(EnableDelayed(textura.GetComponent<UITexture>(), 0.1f));
						}
						else
						{
							textura.LoadFromDictionary("iconoescudocolor");
							StartCoroutine(EnableDelayed(textura.GetComponent<UITexture>(), 0.1f));
						}
						break;
					}
				}
			}
			else
			{
				NGUITools.SetActive(celda, false);
			}
		}
	}

	int ObtenerIndiceRival(int row, int col)
	{
		// Row-major index; with 3 columns, row 1 column 2 gives 1*3+2 = 5.
		return row * RivalesColumnas + col;
	}

	Retos.Rival ObtenerRival(int row, int col)
	{
		if (_listadoRivales != null)
		{
			int index = ObtenerIndiceRival(row, col);
			// Returns null for an empty cell, so the selected rival can be null.
			return index < _listadoRivales.Length ? _listadoRivales[index] : null;
		}
		return null;
	}

	void SelectRival(int row, int col)
	{
		// Clears earlier challenge data before storing the new selection.
		Retos.LimpiarDatos();
		Retos.RivalSeleccionado = ObtenerRival(row, col);
		ReturnSelected();
	}
    
	/// <summary>
	/// These six parameterless wrappers each fix one grid cell, covering rows 0-1 and columns 0-2.
	/// </summary>
	void SelectRival1()
	{
		SelectRival(0, 0);
	}
	void SelectRival2()
	{
		SelectRival(0, 1);
	}
	void SelectRival3()
	{
		SelectRival(0, 2);
	}
	void SelectRival4()
	{
		SelectRival(1, 0);
	}
	void SelectRival5()
	{
		SelectRival(1, 1);
	}
	void SelectRival6()
	{
		SelectRival(1, 2);
	}

	IEnumerator ReturnToPreviousAnim()
	{
		// Plays the window tweens in reverse and waits for their returned duration before
		// switching state.
		float time = UtilidadesNGUI.PlayAllTweensNoRec(this.Ventana, false, false, 1);
		yield return new WaitForSeconds(time);
		if (Torneos.GetId() == null)
		{
			StateManager.Instance.currentState = StateManager.Instance.prevState;
		}
		else
		{
			StateManager.Instance.currentState = "GUISeleccionarTorneo";
		}
	}

	IEnumerator SelectCharacter()
	{
		float time = UtilidadesNGUI.PlayAllTweensNoRec(this.Ventana, false, false, 1);
		yield return new WaitForSeconds(time);
		if (Torneos.GetId() == null)
		{
			StateManager.Instance.currentState = StateManager.Instance.prevState;
		}
		else
		{
			StateManager.Instance.currentState = "GUISeleccionarRival";
		}
	}

	void ReturnToPrevious()
	{
		// Started by name, so the string must match the coroutine method.
		StartCoroutine("ReturnToPreviousAnim");
	}

	void ReturnSelected()
	{
		StartCoroutine("SelectCharacter");
	}

	public override void BeginState()
	{
		base.BeginState();
		// Stops leftovers from a previous visit, such as pending closing animations or delayed
		// enables, and resets the request flag that a stopped coroutine would never clear.
		StopAllCoroutines();
		this._pidiendoListaRivales = false;
		// The spinner tween must be fetched before DoReloadList, which enables it.
		this._spinnerRotation = Spinner.GetComponentInChildren<TweenRotationAlternative>();
		this.MostrarBotonRecargar(Torneos.GetId()==null);
		this.DoReloadList(true);

		// Preparamos las animaciones
		UtilidadesNGUI.PlayAllTweensNoRec(this.Ventana, true, false, 1);
	}
}
