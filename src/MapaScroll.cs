/*
 * Forwards map drags to GUICarrera as scroll deltas, with a fading glide after release; a press
 * released without dragging minimises the city.
 */
using UnityEngine;

public class MapaScroll : MonoBehaviour {

	public GUICarrera Controller;
	public Camera CamaraMapa;

	public GameObject NodoPosicionamiento;
	Vector2 _scroll = Vector2.zero;
	Vector2 _deltaScroll = Vector2.zero;
	bool scrolleado;
	


	private void OnDrag(Vector2 delta){
		_deltaScroll = delta;		
	}

	private void Update(){
		// A new drag is passed on as is; a touch or click stops the glide; otherwise it decays
		// toward zero.
		if(_deltaScroll != Vector2.zero) 
		{
			scrolleado = true;
			_scroll = _deltaScroll;
		}
		else if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
			_scroll = Vector2.zero;
		else
			_scroll = Vector2.Lerp(_scroll, _deltaScroll, Time.deltaTime * 3f);
		
		Controller.OnDrag(_scroll);
		_deltaScroll = Vector2.zero;
	}

	void OnPress(bool isPressed)
	{
		if (isPressed) 
		{
			scrolleado = false;
		}
		else if(!scrolleado) 
		{
			Controller.MinimizarCiudad();
		}
	}
}
