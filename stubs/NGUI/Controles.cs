// Sustituye a NGUI 2.x: los controles (UIButtonMessage, UIImageButton, UICheckbox, UIInput,
// UIPopupList, UISlider, UIButtonTween). Se pulsan como en NGUI: con el mensaje OnClick.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Al pulsarse envia functionName a target (o a si mismo) con su GameObject como argumento.
/// </summary>
public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	void OnClick()
	{
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		// Un UIImageButton desactivado corta la pulsacion, como el collider apagado en NGUI.
		UIImageButton boton = GetComponent<UIImageButton>();
		if (boton != null && boton.isDisabled) return;

		GameObject destino = target != null ? target : gameObject;
		destino.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// Boton con sprite. isDisabled es un añadido local (NGUI tiene isEnabled): bloquea los mensajes del boton.
/// </summary>
public class UIImageButton : MonoBehaviour
{
	UISprite mTarget;

	public bool isDisabled;

	/// <summary>
	/// El sprite del boton; como NGUI, si no se asigna es el primero de sus hijos.
	/// </summary>
	public UISprite target
	{
		get { if (mTarget == null) mTarget = GetComponentInChildren<UISprite>(); return mTarget; }
		set { mTarget = value; }
	}
}

public class UICheckbox : MonoBehaviour
{
	public Transform radioButtonRoot;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";

	// Como startsChecked de NGUI, que vale true: antes de Start solo se guarda el estado.
	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked { get { return mChecked; } set { Set(value); } }

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		bool inicial = mChecked;
		mChecked = !inicial;
		mStarted = true;
		Set(inicial);
	}

	void OnClick() { if (enabled) isChecked = !isChecked; }

	/// <summary>
	/// Al marcarse desmarca las otras casillas del mismo radioButtonRoot y avisa a eventReceiver.
	/// </summary>
	void Set(bool state)
	{
		if (!mStarted) { mChecked = state; return; }
		if (mChecked == state) return;

		if (radioButtonRoot != null && state)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		}
		mChecked = state;
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// Campo de texto: guarda lo escrito y lo muestra en su etiqueta (la primera de sus hijos).
/// </summary>
public class UIInput : MonoBehaviour
{
	string mText = "";

	public string text
	{
		get { return mText; }
		set
		{
			mText = value ?? "";
			UILabel[] etiquetas = GetComponentsInChildren<UILabel>(true);
			if (etiquetas.Length > 0) etiquetas[0].text = mText;
		}
	}
}

/// <summary>
/// Lista desplegable: cambiar la seleccion envia functionName con el texto elegido a eventReceiver.
/// </summary>
public class UIPopupList : MonoBehaviour
{
	public List<string> items = new List<string>();
	public GameObject eventReceiver;
	public string functionName = "OnSelectionChange";

	string mSelectedItem;

	public string selection
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value) return;
			mSelectedItem = value;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
				eventReceiver.SendMessage(functionName, mSelectedItem, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UISlider : MonoBehaviour
{
	float mValue = 1f;

	public float sliderValue { get { return mValue; } set { mValue = Mathf.Clamp01(value); } }
}

/// <summary>
/// En el juego solo se declara como campo.
/// </summary>
public class UIButtonTween : MonoBehaviour { }
