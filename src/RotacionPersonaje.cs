/*
 * Turns horizontal drags into character rotation. OnDrag stores the negated x delta, and Update
 * passes it to ControlesJugador once and then zeroes it, so rotation only happens on frames that
 * had a drag.
 */
using UnityEngine;

public class RotacionPersonaje : MonoBehaviour 
{

	public Camera CamaraJugador;
	public GameObject Jugador;

	private ControlesJugador _controles;
	
	private float _deltaSpin = 0;

	public void ActualizarComponentes()
	{
		// Must run before Update can rotate; until it finds the component, drags are ignored.
		_controles = (ControlesJugador) Jugador.GetComponent(typeof(ControlesJugador));
	}

	void OnDrag(Vector2 delta)
	{
		_deltaSpin = -delta.x;
	}

	void Start () {
		ActualizarComponentes();
	}
	
	void Update () {
		if (_controles != null)
		{
            _controles.SetRotando(_deltaSpin);
            _deltaSpin = 0;
		}
	}
	
	
}
