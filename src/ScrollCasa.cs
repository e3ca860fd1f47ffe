/*
 * Scrolls the home view with momentum. A drag sets the scroll speed directly, and a touch or click
 * stops it. Otherwise the speed decays toward zero, and every frame the negated x value is sent to
 * GUIPrincipal.OnDrag.
 */
using UnityEngine;

public class ScrollCasa : MonoBehaviour 
{
	public GUIPrincipal Controlador;
    private Vector2 _scroll = Vector2.zero;
    private Vector2 _deltaScroll = Vector2.zero;

    void OnDrag(Vector2 delta)
    {
        _deltaScroll = delta;
    }

	void Update () {
        if (_deltaScroll != Vector2.zero)
        {
            _scroll = _deltaScroll;
        }else if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
        {
            _scroll = Vector2.zero;
        }
        else
        {
            // _deltaScroll is zero here, so each frame keeps (1 - deltaTime) of the speed; at 60
            // fps about 98% remains per frame.
            _scroll = Vector2.Lerp(_scroll, _deltaScroll, Time.deltaTime);
        }
        
        Controlador.OnDrag(-_scroll.x);
        
        // Drags arrive between frames, so the delta is cleared after use and the next frame only
        // sees a new drag.
        _deltaScroll = Vector2.zero;        
	}
}
