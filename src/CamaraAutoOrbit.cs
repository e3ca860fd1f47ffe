/*
 * Orbits this object around a target point at a fixed distance and pitch, adding yaw each frame so
 * the camera circles the target and faces it.
 */
using UnityEngine;

public class CamaraAutoOrbit : MonoBehaviour 
{
	public Transform Objetivo;
	public Vector3 Offset=Vector3.zero;
	
	public float Distancia=1.0f;
	public float Velocidad=10.0f;
	
	public float AlturaGrados=15.0f;
	
	float _x;
	float _y;
	void Start()
	{
		_x=0;
		_y=AlturaGrados;
	}
	void Update () 
	{
		_x+=Velocidad * Time.deltaTime;
		// Keeps yaw in [0, 360); at the default speed of 10 degrees per second, one full turn
		// takes 36 seconds.
		if (_x>=360.0) _x-=360.0f;
		if (_x<0.0f) _x+=360.0f;
		
		Quaternion rotation=Quaternion.Euler(_y,_x,0.0f);
		Vector3 position=(rotation * new Vector3(0.0f,0.0f,-Distancia))+(Objetivo.position+Offset);

		transform.rotation=rotation;
		transform.position=position;
	}
}
