// Sustituye a NGUI 2.x: paneles y contenedores (UIPanel, UIPanelAlpha, UIDraggablePanel, UIGrid,
// UITable). Recortan y colocan con la misma cuenta que NGUI, sin dibujar.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	Transform mTrans;

	/// <summary>
	/// Zona recortada en el espacio del panel: centro (x, y), ancho z y alto w.
	/// </summary>
	public Vector4 clipRange { get; set; }

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
}

/// <summary>
/// Alfa de todo un panel: multiplica el alfa que tenia cada widget de debajo cuando lo vio por primera vez.
/// </summary>
public class UIPanelAlpha : MonoBehaviour
{
	float mAlpha = 1f;
	readonly Dictionary<UIWidget, float> mBase = new Dictionary<UIWidget, float>();

	public float alpha
	{
		get { return mAlpha; }
		set
		{
			mAlpha = Mathf.Clamp01(value);
			foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true))
			{
				float original;
				if (!mBase.TryGetValue(w, out original)) mBase[w] = original = w.alpha;
				w.alpha = original * mAlpha;
			}
		}
	}
}

/// <summary>
/// Panel desplazable: mueve el transform del panel y corre su clipRange al contrario, asi la zona
/// visible queda quieta y el contenido se desplaza.
/// </summary>
public class UIDraggablePanel : MonoBehaviour
{
	public Vector3 scale = Vector3.one;

	UIPanel mPanel;

	public UIPanel panel { get { if (mPanel == null) mPanel = GetComponent<UIPanel>(); return mPanel; } }

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		if (panel == null) return;
		Vector4 cr = panel.clipRange;
		cr.x -= relative.x;
		cr.y -= relative.y;
		panel.clipRange = cr;
	}

	/// <summary>
	/// Como SetDragAmount(0, 0) de NGUI: la esquina superior izquierda del contenido queda en la del recorte.
	/// </summary>
	public void ResetPosition()
	{
		if (panel == null) return;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(transform);
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;

		Vector4 cr = panel.clipRange;
		float ox = b.min.x + cr.z * 0.5f;
		float oy = b.max.y - cr.w * 0.5f;

		Vector3 pos = transform.localPosition;
		if (scale.x != 0f) pos.x += cr.x - ox;
		if (scale.y != 0f) pos.y += cr.y - oy;
		transform.localPosition = pos;

		cr.x = ox;
		cr.y = oy;
		panel.clipRange = cr;
	}
}

/// <summary>
/// Rejilla: coloca sus hijos activos, por orden de nombre, a una celda de distancia.
/// </summary>
public class UIGrid : MonoBehaviour
{
	public float cellWidth = 200f;
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void Update()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		int i = 0;
		foreach (Transform t in NGUIMath.HijosActivosPorNombre(transform))
		{
			float z = t.localPosition.z;
			t.localPosition = new Vector3(cellWidth * i, 0f, z);
			i++;
		}
	}
}

/// <summary>
/// Tabla: apila hacia abajo sus hijos activos, por orden de nombre; cada fila ocupa el alto de sus
/// widgets mas 10 de separacion.
/// </summary>
public class UITable : MonoBehaviour
{
	public bool repositionNow = false;

	void Start() { Reposition(); }

	void LateUpdate()
	{
		if (!repositionNow) return;
		repositionNow = false;
		Reposition();
	}

	public void Reposition()
	{
		float y = 0f;
		foreach (Transform t in NGUIMath.HijosActivosPorNombre(transform))
		{
			Bounds b = NGUIMath.CalculateRelativeWidgetBounds(t);
			float escala = t.localScale.y;
			Vector3 pos = t.localPosition;
			// El borde superior de la fila queda en -y.
			pos.y = -y - b.max.y * escala;
			t.localPosition = pos;
			y += b.size.y * escala + 10f;
		}
	}
}
