/*
 * Keeps a flat shadow under its parent at height Offset.y with a fixed rotation. It is placed once
 * in Start; with AutoUpdate set, it also follows the parent in LateUpdate.
 */
using UnityEngine;

public class SombraJugador : MonoBehaviour {

    public Vector3 Offset;
    public LayerMask MascaraRayos;
    public bool AutoUpdate;
    public float YRotation = 45;

    // Use this for initialization
    void Start () {
	    ActualizarPos();
	    if (!AutoUpdate)
		    enabled = false;
    }

    public void ActualizarPos()
    {
	    if (transform.parent != null)
	    {
		    var padrePos = transform.parent.position;
		    padrePos.y = Offset.y;
		    transform.position = padrePos;
		    transform.rotation = Quaternion.Euler(270, YRotation, 0);
	    }
    }

    public void LateUpdate ()
    {
	    ActualizarPos();
    }
}
