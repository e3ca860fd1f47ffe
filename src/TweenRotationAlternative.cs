using UnityEngine;

/// <summary>
/// Tween the object's local rotation.
/// </summary>

[AddComponentMenu("NGUI/Tween/RotationAlternative")]
public class TweenRotationAlternative : UITweener
{
	public Vector3 from;
	public Vector3 to;

	Transform mTrans;
	
	/// <summary>
	/// Cache the transform.
	/// </summary>
	
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	
	/// <summary>
	/// Tween's current value.
	/// </summary>
	
	public Quaternion rotation { get { return cachedTransform.localRotation; } set { cachedTransform.localRotation = value; } }
	
	/// <summary>
	/// Tween the value.
	/// </summary>
	
	protected override void OnUpdate (float factor, bool isFinished)
	{
		// Euler angles are slerped as vectors, not as rotations, so paths differ from
		// TweenRotation for large angles.
		Vector3 nuevaRotacion = Vector3.Slerp(from,to, factor);
		cachedTransform.localRotation = Quaternion.Euler(nuevaRotacion);
	}
	
	/// <summary>
	/// Start the tweening operation.
	/// </summary>
	
	static public TweenRotationAlternative Begin (GameObject go, float duration, Quaternion rot)
	{
		TweenRotationAlternative comp = Begin<TweenRotationAlternative>(go, duration);
		comp.from = comp.rotation.eulerAngles;
		comp.to = rot.eulerAngles;
		return comp;
	}
}
