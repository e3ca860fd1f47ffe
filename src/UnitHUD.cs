using UnityEngine;

/// <summary>
/// Attaching this script to a sprite will make it display the specified unit's information, such as name, level, health, and buffs.
/// </summary>
 
[AddComponentMenu("NGUI/Examples/Unit HUD")]
public class UnitHUD : MonoBehaviour
{
	/// <summary>
	/// Target unit that will be displayed by the HUD.
	/// </summary>

	public Transform target;

    /// <summary>
    /// Maximum distance where the character would still be seen.
    /// </summary>

    public float MaxCamDist = -1f;
	/// <summary>
	/// Offset relative to the unit's world position.
	/// </summary>

	public Vector3 offset = Vector3.zero;

	// Cached transform
	Transform mTrans;

	// Camera we're parented to
	Camera mGameCam;

	// UI Camera
	Camera mUICam;

	// Last position of the target
	Vector3 mPos;

    /// <summary>
    /// Tracks the current visibility so the widgets are only toggled when it changes.
    /// </summary>
    private bool mVisible = true;

	void Start ()
	{
		// Without a target the HUD has nothing to follow, so it removes itself.
		if (target == null)
		{
			Destroy(gameObject);
			return;
		}
		
		mTrans		= transform;
		// The world camera is the one rendering the target's layer and the UI camera the one
		// rendering this object's layer.
		mGameCam	= NGUITools.FindCameraForLayer(target.gameObject.layer);
        mUICam      = NGUITools.FindCameraForLayer(gameObject.layer);

	}



	void LateUpdate ()
	{
		if (target == null)
		{
			Destroy(gameObject);
            return;
		}

        Vector3 worldPos = target.position + offset;
		mPos = mGameCam.WorldToViewportPoint(worldPos);


        

		// If the object is behind the camera, place it outside the screen
		if (mPos.z < 0f)
		{
			Vector3 v = mGameCam.transform.InverseTransformPoint(worldPos);
			v.z = Mathf.Abs(v.z);
			// Mirrors the point in front of the camera along its view axis so the viewport result
			// has positive depth.
			mPos = mGameCam.WorldToViewportPoint(mGameCam.transform.TransformPoint(v));
			// The mirrored point may still be on screen, so it is pushed out along its direction from
			// the centre.
			mPos += new Vector3(mPos.x - 0.5f, mPos.y - 0.5f, 0f).normalized * 2f;
		}

        //Condiciones de visbilidad.

        bool finVisible = true;
        // A MaxCamDist of zero or less disables the distance check, so the HUD always stays
        // visible.
        if (MaxCamDist > 0 ){
            // Marcador a una distancia menor a la máxma.
            float distancia = (worldPos - mGameCam.transform.position).magnitude;
            finVisible = ((MaxCamDist < 0 || MaxCamDist > distancia) && finVisible);
        }

        
        if (mVisible != finVisible){
            mVisible = finVisible;
            UIWidget[] widgets = this.gameObject.GetComponentsInChildren<UIWidget>();
            foreach (var item in widgets)
            {
                item.enabled = mVisible;
            }
        }
        


		if (mVisible){
			mPos = mUICam.ViewportToWorldPoint(mPos);
			// Keeps the HUD's own depth and only moves it in x and y.
			mPos.z = mTrans.position.z;
			mTrans.position = mPos;
		}

		Debug.DrawLine(target.position, worldPos, Color.green);
	}
}
