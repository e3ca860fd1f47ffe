/*
 * Moves this object's local position in a straight line between from and to. When a panel is
 * assigned, each step also moves that panel's clip center by the opposite amount. Begin starts the
 * tween from the current local position.
 */
using UnityEngine;

/// <summary>
/// Tween the object's position.
/// </summary>
[AddComponentMenu("NGUI/Tween/PositionPanelClip")]
public class TweenPositionPanelClip : UITweener
{
	public Vector3 from;
	public Vector3 to;
 	public UIPanel panel;

	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public Vector3 position { get { return cachedTransform.localPosition; } set { 
		cachedTransform.localPosition = value; 
	} }

	protected override void OnUpdate (float factor, bool isFinished)
	{
		// The blend is linear in factor, which comes from the UITweener base. For example, from
		// (0,0,0) and to (-200,0,0) at factor 0.25 give (-50,0,0), so the clip center becomes
		// (50,0).
		cachedTransform.localPosition = from * (1f - factor) + to * factor;
		if( this.panel != null ) {
			// Only the clip center changes; z and w of clipRange, the clip size, are copied
			// unchanged.
			var clip = new Vector4(
				-cachedTransform.localPosition.x, 
				-cachedTransform.localPosition.y,
				this.panel.clipRange.z, 
				this.panel.clipRange.w );
			this.panel.clipRange = clip;
		}
	}

	static public TweenPositionPanelClip Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPositionPanelClip comp = Begin<TweenPositionPanelClip>(go, duration);
		comp.from = comp.position;
		comp.to = pos;
		return comp;
	}

}
