using UnityEngine;

/// <summary>
/// Tween the alpha of a child panel.
/// </summary>

[AddComponentMenu("NGUI/Tween/PanelAlpha")]
public class TweenPanelAlpha : UITweener
{
	/// <summary>
	/// Animates the UIPanelAlpha found on this object or a child; without one, setting alpha
	/// throws.
	/// </summary>
	public float from = 1;
	public float to = 1;

	Transform mTrans;
	UIPanelAlpha mWidget;

	/// <summary>
	/// Tween's current value.
	/// </summary>

	public float alpha { get { return mWidget.alpha; } set { mWidget.alpha = value; } }

	/// <summary>
	/// Cache the panel alpha component.
	/// </summary>

	void Awake () { mWidget = GetComponentInChildren<UIPanelAlpha>(); }

	/// <summary>
	/// Tween the value.
	/// </summary>

	protected override void OnUpdate (float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

	/// <summary>
	/// Start the tweening operation.
	/// </summary>

	static public TweenPanelAlpha Begin (GameObject go, float duration, float alpha)
	{
		TweenPanelAlpha comp = Begin<TweenPanelAlpha>(go, duration);
		// Starts from the current alpha so the fade continues from where the panel is.
		comp.from = comp.alpha;
		comp.to = alpha;
		return comp;
	}
}
