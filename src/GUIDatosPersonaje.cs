/*
 * Runs the player-details form: name, age, country, position and shirt number. Each field has a
 * validity flag, and DatosValidos combines them to show or hide the Accept button. Countries come
 * from the server, sorted, as selectable rows. Picking a position opens a numeric touch keyboard
 * until a valid number is entered. Accept first sends the name to the server, and only a reply
 * that it is not taken moves the state machine on to "GUICreadorPersonajes".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIDatosPersonaje : GUIEstadoBase
{
	public UILabel LabelNombreJugador;
	public UILabel LabelDorsalJugador;

	public int MaxCaracteresDorsal = 12;
	public int MaxCaracteresNombre = 20;

	private bool _edadValida = false;
	private bool _dorsalValido = false;
	private bool _nombreValido = false;
	private bool _paisValido = false;
	private bool _validandoNombre = false;
	
	public UIInput LabelNombreJugadorInput;
	public UILabel LabelPosicionJugadorInput;
	public UIInput LabelEdadJugadorInput;
	public UILabel LabelPaisJugadorInput;
	
	public GameObject SelectorPosicion;
	public GameObject SelectorPais;
	public GameObject BotonAceptar;
	
	private UtilidadesRedConfig.Pais[] _listadoPaises;
	
	private EJugadorPosiciones _posicionSeleccionada = EJugadorPosiciones.Delantero;
	private string _paisSeleccionado = String.Empty;
	private int _dorsalSeleccionado  = 0;
	private int _edadSeleccionada = 0;
	
	private bool _esPortero = false;
	private int _idPaisSeleccionado = 0;
	private string _nombreJugador = String.Empty;

	private TouchScreenKeyboard _touchKeyboard;

	private bool _firstTime = true;

	public UIGrid TablaSelectorPais;
	public GameObject PrefabPais;
	
	
	public GameObject Spinner;

	/// <summary>
	/// True only once age, country, number and name have each been set and no name check is
	/// pending. The flags are only ever set to true, except _validandoNombre.
	/// </summary>
	public bool DatosValidos { get {return _edadValida && _paisValido && _dorsalValido && _nombreValido && !_validandoNombre; } }

	public UIRemoteTexture spCamiseta;

	public int EdadJugador
	{
		get { return _edadSeleccionada; }
	}
	public int DorsalJugador
	{
		get { return _dorsalSeleccionado; }
	}

	public EJugadorPosiciones PosicionJugador
	{
		get { return _posicionSeleccionada; }
	}

	public string NombreJugador
	{
		get { return _nombreJugador; }
	}

	public string PaisJugador
	{
		get { return _paisSeleccionado; }
	}

	public int IdPaisJugador
	{
		get { return _idPaisSeleccionado; }
	}

	/// <summary>
	/// On every entry it closes both selectors, hides the spinner, unchecks the position boxes and
	/// refreshes the button. The placeholder texts and the country request happen only on the first
	/// entry. The background and shirt images load only when Config.DiccionarioImagenes has those
	/// keys.
	/// </summary>
	public override void BeginState()
	{
		base.BeginState ();
		NGUITools.SetActive (this.SelectorPosicion, false);
		NGUITools.SetActive (this.SelectorPais, false);
		NGUITools.SetActive (Spinner, false);
        DesactivarCheckboxes();
		if (_firstTime)
		{
			LabelNombreJugador.text = string.Empty;
			LabelDorsalJugador.text = string.Empty;
			LabelNombreJugadorInput.text = I18N.GetString("creador_intro_nombre");
			LabelPaisJugadorInput.text = I18N.GetString("creador_intro_pais");
			LabelEdadJugadorInput.text = I18N.GetString("creador_intro_edad");
			LabelPosicionJugadorInput.text = I18N.GetString("creador_intro_posicion");
			
			this.ActualizarPaises();
			_firstTime = false;
		}
		this.ActualizarBoton();

		if (Config.DiccionarioImagenes != null) 
		{
			if (Config.DiccionarioImagenes.ContainsKey ("fondocrearavatar")) 
			{
				pnFullScreen.MostrarFondo (Config.DiccionarioImagenes ["fondocrearavatar"]);
			}
		}

		if (Config.DiccionarioImagenes != null) 
		{
			if (Config.DiccionarioImagenes.ContainsKey ("camisetaavatar")) 
			{
				spCamiseta.LoadTexture (Config.CDN, Config.DiccionarioImagenes ["camisetaavatar"]);
			}
		}
    }

	/// <summary>
	/// Network callback for countries. On an error it only queues a message, and the existing rows
	/// stay. Otherwise it sorts by texto with string CompareTo, replaces every row, and wires each
	/// row to call OnSeleccionarPais on this object.
	/// </summary>
	private void GetPaises(ErrorRedBase error, UtilidadesRedConfig.Pais[] listado)
	{
		if (error.codigo != ErrorJuego.NO_ERROR) 
		{
			ColaMensajes.EncolarMensajeBasico(I18N.GetString("error"), error.mensaje);
			return;
		}
		
		this._listadoPaises = listado;
		Array.Sort(this._listadoPaises, delegate(UtilidadesRedConfig.Pais a, UtilidadesRedConfig.Pais b)
		{
			return a.texto.CompareTo(b.texto);
		});
		foreach (UIPaisSeleccionable g in TablaSelectorPais.GetComponentsInChildren<UIPaisSeleccionable>())
		{
			UnityEngine.GameObject.DestroyImmediate(g.gameObject);
		}
		
		for (int i = 0; i < this._listadoPaises.Length; ++i)
		{
			GameObject g = (GameObject)GameObject.Instantiate(PrefabPais);
			g.transform.parent = TablaSelectorPais.transform;
			g.transform.localScale = Vector3.one;
			g.transform.localPosition = Vector3.zero;
			g.name = this._listadoPaises[i].texto;
			UIPaisSeleccionable s = g.GetComponentInChildren<UIPaisSeleccionable>();
			s.Pais = this._listadoPaises[i];
			s.InvocarMetodo = "OnSeleccionarPais";
			s.InvocarObjeto = gameObject;
		}
		TablaSelectorPais.repositionNow = true;
	}

	private void ActualizarPaises()
	{
		StartCoroutine ( UtilidadesRedConfig.GetListadoPaises(GetPaises));
	}

    private void DesactivarCheckboxes()
    {
        foreach (UICheckbox c in SelectorPosicion.GetComponentsInChildren<UICheckbox>())
        {
            c.isChecked = false;
        }
    }

	/// <summary>
	/// resultado true means the name already exists. Only false moves on. On a network error
	/// the message is shown and Accept comes back, so the name can be sent again.
	/// </summary>
	private void ValidarNombre(ErrorRedBase error, bool resultado)
	{
		// The spinner and the pending flag are cleared before branching, so that either outcome
		// can show Accept again through ActualizarBoton.
		NGUITools.SetActive (Spinner, false);
		this._validandoNombre = false;
		if (error.isOK) 
		{
			if (resultado) 
			{
				ColaMensajes.EncolarMensajeBasico (I18N.GetString ("error"), I18N.GetString ("creador_usuario_duplicado"));
				ActualizarBoton ();
			} else 
			{
				StateManager.Instance.currentState = "GUICreadorPersonajes";
			}
		} else 
		{
			ColaMensajes.EncolarMensajeBasico (error.mensaje);
			ActualizarBoton ();
		}
	}

	/// <summary>
	/// Setting _validandoNombre before ActualizarBoton makes DatosValidos false, which hides Accept
	/// while the name check is running and stops a second request.
	/// </summary>
	public void OnAceptar()
	{
		if (this.DatosValidos) 
		{
			_validandoNombre = true;
			ActualizarBoton ();
			NGUITools.SetActive (Spinner, true);
			StartCoroutine (UtilidadesRedRegistro.GetNombre (_nombreJugador, ValidarNombre));
			
		} 
		else 
		{
			// Lanzar mensaje de datos inválidos
			ColaMensajes.EncolarMensajeBasico(I18N.GetString("error"), I18N.GetString("creador_datos_invalidos"));
		}
	}

	/// <summary>
	/// The name is stored trimmed and in upper case, so "  ana " becomes "ANA". Any string, even an
	/// empty one, marks the name as valid.
	/// </summary>
	public void OnValidarNombre(string nombre)
	{
		this._nombreJugador = nombre.Trim().ToUpper();
		this.ActualizarNombre();
	}
	
	/// <summary>
	/// Age is clamped to 18..25, and text that is not a number becomes 18. For example "30" gives
	/// 25, "16" gives 18 and "abc" gives 18.
	/// </summary>
	public void OnValidarEdad(string edad)
	{
		int age = 18;
        if (int.TryParse(edad, out age))
        {
            // Ajustar la edad a los límites validos
            age = Mathf.Max(18, Mathf.Min(25, age));
        }
        else
        {
            age = 18;
        }
        this._edadSeleccionada = age;
		this.ActualizarEdad();
	}
	
	public void OnValidarPais(UtilidadesRedConfig.Pais pais)
	{
		this._paisSeleccionado = pais.texto;
		this._idPaisSeleccionado = pais.id;
		this.ActualizarPais();
	}

	public void AbrirSelectorPosicion()
	{
		StartCoroutine(RutinaSelector(SelectorPosicion, true));
		this.DesactivarCheckboxes();
	}
	
	public void AbrirSelectorPais()
	{
		StartCoroutine(RutinaSelector(SelectorPais, true));
	}
	public void CerrarSelectorPosicion()
	{
		this.DesactivarCheckboxes();
		Debug.Log("Cerrando selector posicion ... ");
		StartCoroutine(RutinaSelector(SelectorPosicion, false));
	}
	/// <summary>
	/// Opening activates the selector before its tweens play, so they are visible. Closing waits
	/// for the duration returned by PlayAllTweens before deactivating it, so the close animation
	/// finishes first.
	/// </summary>
	private IEnumerator RutinaSelector(GameObject selector, bool dir)
	{
		if (dir) 
		{
			NGUITools.SetActive(selector, dir);
		}
		yield return new WaitForSeconds(UtilidadesNGUI.PlayAllTweens(selector, dir, false, 1));
		
		if (!dir) 
		{
			NGUITools.SetActive(selector, dir);
		}
	}
	
	public void CerrarSelectorPais()
	{
		StartCoroutine(RutinaSelector(SelectorPais, false));
	}
	
	/// <summary>
	/// Returns 0 for anything that is not in range or not a number. The range is 2..99, or 1..99
	/// when portero is true. For example "1" gives 0 for an outfield player and 1 for a goalkeeper.
	/// RutinaPideDorsal treats 0 as "ask again".
	/// </summary>
	private int validarDorsal(bool portero, string valor)
	{
		int result = 0;
		if (int.TryParse(valor, out result)) 
		{
			int MIN = 2;
			int MAX = 99;
			if (portero)
				MIN = 1;
			if (result < MIN || result > MAX) 
			{
				result = 0;
			}
		}
		return result;
	}

	public string GetNombrePosicion()
	{
		return GetNombrePosicion (_posicionSeleccionada);
	}

	public string GetNombrePosicionBreve()
	{
		return GetNombrePosicionBreve (_posicionSeleccionada);
	}

	/// <summary>
	/// Maps each position to its own translation key; GetNombrePosicionBreve instead groups them
	/// into four short keys.
	/// </summary>
	private string GetNombrePosicion(EJugadorPosiciones posicion)
	{
		string key = "";
		switch (posicion) 
		{
		case EJugadorPosiciones.CentrocampistaMedioCentro:
			key = "creador_centro_medio";
			break;
		case EJugadorPosiciones.CentrocampistaMedioDefensivo:
			key = "creador_centro_medio_defensivo";
			break;
		case EJugadorPosiciones.CentrocampistaMedioDerecho:
			key = "creador_centro_medio_derecho";
			break;
		case EJugadorPosiciones.CentrocampistaMedioIzquierdo:
			key = "creador_centro_medio_izquierdo";
			break;
		case EJugadorPosiciones.DefensaCentralDerecho:
			key = "creador_defensa_central_derecho";
			break;
		case EJugadorPosiciones.DefensaCentralIzquierdo:
			key = "creador_defensa_central_izquierdo";
			break;
		case EJugadorPosiciones.DefensaLateralDerecho:
			key = "creador_defensa_lateral_derecho";
			break;
		case EJugadorPosiciones.DefensaLateralIzquierdo:
			key = "creador_defensa_lateral_izquierdo";
			break;
		case EJugadorPosiciones.Delantero:
			key = "creador_delantero";
			break;
		case EJugadorPosiciones.SegundoDelantero:
			key = "creador_segundo_delantero";
			break;
		case EJugadorPosiciones.Portero:
			key = "creador_portero";
			break;
		default:
			break;
		}
		return I18N.GetString(key);
	}

	private string GetNombrePosicionBreve(EJugadorPosiciones posicion)
	{
		string key = "";
		switch (posicion) 
		{
		case EJugadorPosiciones.CentrocampistaMedioDerecho:
		case EJugadorPosiciones.CentrocampistaMedioDefensivo:
		case EJugadorPosiciones.CentrocampistaMedioCentro:
		case EJugadorPosiciones.CentrocampistaMedioIzquierdo:
			key = "creador_centrocampista_breve";
			break;
		case EJugadorPosiciones.DefensaLateralDerecho:
		case EJugadorPosiciones.DefensaCentralDerecho:
		case EJugadorPosiciones.DefensaCentralIzquierdo:
		case EJugadorPosiciones.DefensaLateralIzquierdo:
			key = "creador_defensa_breve";
			break;
		case EJugadorPosiciones.Delantero:
		case EJugadorPosiciones.SegundoDelantero:
			key = "creador_delantero_breve";
			break;
		case EJugadorPosiciones.Portero:
			key = "creador_portero_breve";
			break;
		default:
			break;
		}
		return I18N.GetString (key);
	}
	
	/// <summary>
	/// Reopens the numeric keyboard until validarDorsal returns a non-zero number, checking every
	/// 0.1 s whether it is done. Only then does it update the labels, mark the number valid and
	/// close the position selector.
	/// </summary>
	private IEnumerator RutinaPideDorsal()
	{
		string msg = "creador_elige_dorsal";
		if (_esPortero)
		{
			msg = "creador_elige_dorsal";
		}
		msg = I18N.GetString(msg);
		this._dorsalSeleccionado = 0;
		while (this._dorsalSeleccionado == 0)
		{
			this._touchKeyboard = TouchScreenKeyboard.Open(String.Empty, TouchScreenKeyboardType.NumbersAndPunctuation, false, false, false, false, msg);
			while (!_touchKeyboard.done)
			{
				yield return new WaitForSeconds (0.1f);
			}
			this._dorsalSeleccionado = this.validarDorsal(_esPortero, _touchKeyboard.text);
			
		}
		this.ActualizarDorsal();
		this.CerrarSelectorPosicion();
		yield break;
	}
	
	/// <summary>
	/// Starting and stopping by name lets StopCoroutine end a running prompt before a new one
	/// starts. Every position selector here passes false, so the 2..99 range applies.
	/// </summary>
	public void PideDorsal(bool portero)
	{
		_esPortero = portero;
		StopCoroutine("RutinaPideDorsal");
		StartCoroutine("RutinaPideDorsal");
	}
	
	/// <summary>
	/// The position is recorded even when the checkbox is being turned off, but the number is only
	/// requested on activation. The same holds for the other Seleccionar methods.
	/// </summary>
	public void SeleccionarDefensaLateralDerecho(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.DefensaLateralDerecho;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarDefensaLateralIzquierdo(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.DefensaLateralIzquierdo;
		if (active) PideDorsal(false);
	}
	public void SeleccionarDefensaCentralDerecho(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.DefensaCentralDerecho;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarDefensaCentralIzquierdo(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.DefensaCentralIzquierdo;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarMedioDerecho(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioDerecho;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarMedioIzquierdo(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioIzquierdo;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarMedioDefensivo(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioDefensivo;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarMedioCentral(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.CentrocampistaMedioCentro;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarDelantero(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.Delantero;
		if (active) PideDorsal(false);
	}
	
	public void SeleccionarDelanteroExtremo(bool active)
	{
		_posicionSeleccionada = EJugadorPosiciones.SegundoDelantero;
		if (active) PideDorsal(false);
	}
	
	public void OnSeleccionarPais(UtilidadesRedConfig.Pais pais)
	{
		Debug.Log("Seleccionando pais " + pais.texto);
		this.OnValidarPais(pais);
		this.CerrarSelectorPais();
	}
	
	public void ActualizarEdad()
	{
		LabelEdadJugadorInput.text = _edadSeleccionada.ToString();
		_edadValida = true;
		ActualizarBoton();
	}
	
	/// <summary>
	/// The shirt label shows at most MaxCaracteresDorsal characters, while the input shows the full
	/// name. For example, with the default 12, a 15-character name shows its first 12 characters on
	/// the shirt.
	/// </summary>
	public void ActualizarNombre()
	{
		string nombre = this._nombreJugador;
		if (_nombreJugador.Length > MaxCaracteresDorsal) 
		{
			nombre = _nombreJugador.Substring(0, MaxCaracteresDorsal);
		}
		LabelNombreJugador.text = nombre;
		LabelNombreJugadorInput.text = _nombreJugador;
		_nombreValido = true;
		ActualizarBoton();
	}
	
	public void ActualizarPais()
	{
		LabelPaisJugadorInput.text = _paisSeleccionado.ToUpper();
		_paisValido = true;
		ActualizarBoton();
	}
	
	private void ActualizarDorsal()
	{
		// Produces the translated position name in upper case followed by the number, e.g.
		// "<POSITION> (7)".
		LabelPosicionJugadorInput.text = string.Format("{0} ({1})",GetNombrePosicion(_posicionSeleccionada).ToUpper(), _dorsalSeleccionado.ToString());
		LabelDorsalJugador.text = _dorsalSeleccionado.ToString();
		_dorsalValido = true;
		ActualizarBoton();
	}

	public void ActualizarBoton()
	{
		NGUITools.SetActive (BotonAceptar, DatosValidos);
	}
}
