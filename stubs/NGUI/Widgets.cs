// Sustituye a NGUI 2.x: los widgets (UIWidget, UILabel, UISprite, UISlicedSprite, UIFilledSprite,
// UITexture) y los tipos que solo se nombran (UIFont, Localization). Guardan sus valores; no dibujan.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	int mDepth;
	// En NGUI el panel reconstruye la geometria de los widgets marcados; aqui solo queda la marca.
	bool mChanged = true;

	public Color color { get { return mColor; } set { if (!mColor.Equals(value)) { mColor = value; mChanged = true; } } }

	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }

	public int depth { get { return mDepth; } set { if (mDepth != value) { mDepth = value; mChanged = true; } } }

	public Pivot pivot { get { return mPivot; } set { if (mPivot != value) { mPivot = value; mChanged = true; } } }

	public void MarkAsChanged() { mChanged = true; }

	/// <summary>
	/// Como NGUI: redondea la posicion y la escala locales a pixeles enteros.
	/// </summary>
	public virtual void MakePixelPerfect()
	{
		Transform t = transform;
		Vector3 pos = t.localPosition;
		t.localPosition = new Vector3(Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.y), Mathf.RoundToInt(pos.z));
		Vector3 ls = t.localScale;
		t.localScale = new Vector3(Mathf.RoundToInt(ls.x), Mathf.RoundToInt(ls.y), 1f);
		mChanged = true;
	}
}

public class UILabel : UIWidget
{
	string mText = "";
	UIFont mFont;

	public string text { get { return mText; } set { mText = value ?? ""; MarkAsChanged(); } }

	public UIFont font { get { return mFont; } set { mFont = value; MarkAsChanged(); } }
}

public class UISprite : UIWidget
{
	string mSpriteName;

	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; MarkAsChanged(); } }
}

public class UISlicedSprite : UISprite { }

public class UIFilledSprite : UISprite
{
	float mFillAmount = 1f;

	public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); MarkAsChanged(); } }
}

public class UITexture : UIWidget
{
	Texture mTexture;
	Material mMaterial;
	Rect mRect = new Rect(0f, 0f, 1f, 1f);

	/// <summary>
	/// La textura asignada o, si no hay, la del material.
	/// </summary>
	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMaterial != null ? mMaterial.mainTexture : null); }
		set { mTexture = value; MarkAsChanged(); }
	}

	public Material material { get { return mMaterial; } set { mMaterial = value; MarkAsChanged(); } }

	public Rect uvRect { get { return mRect; } set { mRect = value; MarkAsChanged(); } }
}

/// <summary>
/// Fuente de NGUI: en el juego solo se pasa de una etiqueta a otra.
/// </summary>
public class UIFont : MonoBehaviour { }

/// <summary>
/// Localizacion de NGUI: el juego solo la recibe como parametro de OnLocalize.
/// </summary>
public class Localization : MonoBehaviour { }
