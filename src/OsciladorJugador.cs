/*
 * Bobs the object vertically. Each frame, y becomes sin(realtime * Frecuencia) * Amplitud, folded
 * into non-negative bounces when Absoluto is set, while x and z are kept.
 */
using UnityEngine;

public class OsciladorJugador : MonoBehaviour {

    public float Amplitud = 0.12f;

    public float Frecuencia = 1f;

    public bool Absoluto = true;

    void Start() {}

    // Update is called once per frame
    void Update()
    {
	    var pos = transform.position;
	    pos.y = Mathf.Sin(Time.realtimeSinceStartup * Frecuencia) * Amplitud;
	if(Absoluto) {
	    pos.y = Mathf.Abs(pos.y);
	}
	transform.position = pos;
    }

}
