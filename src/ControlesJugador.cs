/*
 * Spins a player model and moves its camera between named anchors. Start indexes the anchors by
 * camera position and aims at the General anchor. Update spins the model and eases the camera
 * toward the current anchor until CambiarZoomYFijar locks it. CambiarZoom clears that lock.
 */
using UnityEngine;
using System.Collections.Generic;

public static class EPosicionesCamaraJugadorExtensions {
   /// <summary>
   /// The cast keeps the numeric value, so a position maps to the slot with the same number, and
   /// back.
   /// </summary>
   public static EInventarioSlot ToSlot(this EPosicionesCamaraJugador posicion) {
	 return (EInventarioSlot)posicion;
	}
	
	public static EPosicionesCamaraJugador ToPosicionCamara(this EInventarioSlot slot) {
		return (EPosicionesCamaraJugador)slot;
	}
}

public class ControlesJugador : MonoBehaviour {
	
		public Camera CamaraJugador;
	
	
	private float _deltaRotacion = 0;
	private Transform _objetivoCamara;
	private Transform _origenCamara;
	
	private bool _lock = false;

	public List<AnclaCamaraJugador> ListadoAnclas;
	public Dictionary<EPosicionesCamaraJugador, AnclaCamaraJugador> DiccionarioAnclas;
	
	/// <summary>
	/// Spin per second when _deltaRotacion is 1; it scales linearly, so -2 turns the other way at
	/// twice the rate.
	/// </summary>
	private float _baseRotacion = Mathf.PI / 4;
	
	private float _deltaZoom = 5f;
	
	void Start () {
		DiccionarioAnclas = new Dictionary<EPosicionesCamaraJugador, AnclaCamaraJugador>();
		
		foreach(var Ancla in ListadoAnclas)
		{
			// A duplicate ParteAnclada makes Add throw. When a camera is set, a missing General
			// anchor makes the lookup below throw.
			DiccionarioAnclas.Add(Ancla.ParteAnclada, Ancla);
		}
		
		if(CamaraJugador != null)
		{
			_origenCamara = CamaraJugador.transform;
			_objetivoCamara = DiccionarioAnclas[EPosicionesCamaraJugador.General].Ancla;
		}
	}
	
	void Update () {
		if(!_lock)
		{
			if(_deltaRotacion != 0) {
				gameObject.transform.RotateAroundLocal(new Vector3(0, 1, 0), Time.deltaTime * _deltaRotacion * _baseRotacion );
			}
		
			if(CamaraJugador != null) {
				// _origenCamara is the camera's own transform, so each frame covers deltaTime*5 of
				// the remaining gap, about 0.083 at 60 fps, and the camera eases in. Lerp clamps t
				// at 1, so below 5 fps it snaps straight to the anchor.
				CamaraJugador.transform.position = Vector3.Lerp (_origenCamara.position, _objetivoCamara.position, Time.deltaTime * _deltaZoom);
				CamaraJugador.transform.rotation = Quaternion.Lerp (_origenCamara.rotation, _objetivoCamara.rotation, Time.deltaTime * _deltaZoom);
			}
		}
	}
	
	public void SetRotacion(float rot) {
		_deltaRotacion = 0;
		// Stops any spin and sets an absolute yaw in degrees, zeroing the model's other two
		// rotation angles.
		gameObject.transform.rotation = Quaternion.Euler(0, rot, 0);
	}
	
	public void SetRotando(float deltaRotacion)
	{
		_deltaRotacion = deltaRotacion;
	}
	
	public void CambiarZoom(EPosicionesCamaraJugador parte, bool fijar)
	{
		_origenCamara = CamaraJugador.transform;
		_objetivoCamara = DiccionarioAnclas[parte].Ancla;
		if (fijar)
		{
			CamaraJugador.transform.position = 	_objetivoCamara.position;
			CamaraJugador.transform.rotation = 	_objetivoCamara.rotation;
		}
		
		
		_lock = false;
	}
	
	public void CambiarZoomYFijar(EPosicionesCamaraJugador parte)
	{
		_origenCamara = _objetivoCamara = DiccionarioAnclas[parte].Ancla;
		CamaraJugador.transform.position = 	_objetivoCamara.position;
		CamaraJugador.transform.rotation = 	_objetivoCamara.rotation;
		
		_lock = true;
	}
}
