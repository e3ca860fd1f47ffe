using UnityEngine;

/// <summary>
/// Make a child widget blink by oscillating its alpha.
/// </summary>

[AddComponentMenu("NGUI/Tween/ParpadeoAlpha")]
public class TweenParpadeo : UITweener
{
	public float from = 1;
	public float to = 1;
	/// <summary>
	/// Number of full sine cycles over the tween; e.g. 3 blinks three times.
	/// </summary>
	public float repeticiones = 3;
	
	Transform mTrans;
	UIWidget mWidget;
	
	/// <summary>
	/// Tween's current value.
	/// </summary>
	
	public float alpha { get { if (this.mWidget == null) this.LoadWidget(); return mWidget.alpha; } set { 
		
		// Loaded lazily because Begin may read or set alpha before Awake runs.
		if (this.mWidget == null)
		{
			this.LoadWidget();
		}
		
		mWidget.alpha = value; 
	
	} }
	
	/// <summary>
	/// Cache the widget.
	/// </summary>
	
	void Awake () 
	{ 
		if (this.mWidget == null)
		{
			this.LoadWidget();
		}
	}
	
	private void LoadWidget()
	{
		mWidget = GetComponentInChildren<UIWidget>(); 
	}
	
	/// <summary>
	/// Tween the value.
	/// </summary>
	
	protected override void OnUpdate (float factor, bool isFinished) 
	{
		// The sine spans -1..1 but Lerp clamps to 0..1, so alpha stays at from for half of each
		// cycle.
		float val = Mathf.Sin (factor * Mathf.PI * 2f * this.repeticiones);
		alpha = Mathf.Lerp(from, to,val);
	}
	
	/// <summary>
	/// Start the tweening operation.
	/// </summary>
	
	static public TweenParpadeo Begin (GameObject go, float duration, float alpha, float repeticiones)
	{
		TweenParpadeo comp = Begin<TweenParpadeo>(go, duration);
		comp.from = comp.alpha;
		comp.to = alpha;
		comp.repeticiones = repeticiones;
		return comp;
	}
}
