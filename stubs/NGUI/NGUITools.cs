// Sustituye a NGUI 2.x: las utilidades estaticas NGUITools y NGUIMath.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Activa o desactiva la rama entera: el objeto y el activeSelf de todos sus descendientes.
	/// </summary>
	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActiveRecursively(state);
	}

	/// <summary>
	/// Nuevo objeto vacio hijo de parent, en su origen, con escala uno y la capa del padre.
	/// </summary>
	public static GameObject AddChild(GameObject parent)
	{
		GameObject go = new GameObject("GameObject");
		Colgar(go, parent);
		return go;
	}

	/// <summary>
	/// Copia del prefab colgada de parent, en su origen, con escala uno y la capa del padre.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		if (go != null) Colgar(go, parent);
		return go;
	}

	/// <summary>
	/// Hijo nuevo con el componente T; se llama como el tipo sin "UI" (UILabel: "Label"), como en NGUI.
	/// </summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = AddChild(parent);
		string nombre = typeof(T).Name;
		go.name = nombre.StartsWith("UI") ? nombre.Substring(2) : nombre;
		return go.AddComponent<T>();
	}

	static void Colgar(GameObject go, GameObject parent)
	{
		if (parent == null) return;
		Transform t = go.transform;
		t.parent = parent.transform;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		go.layer = parent.layer;
	}

	/// <summary>
	/// Aqui no suena nada: no hay fuente de audio que devolver.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip) { return null; }

	public static AudioSource PlaySound(AudioClip clip, float volume) { return null; }

	/// <summary>
	/// La primera camara activa cuyo objeto esta en esa capa, o null.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera cam in UnityEngine.Object.FindObjectsOfType<Camera>())
			if (cam.enabled && cam.gameObject.layer == layer) return cam;
		return null;
	}
}

public static class NGUIMath
{
	/// <summary>
	/// Caja de los widgets de root y sus hijos activos, en el espacio de root. Cada widget mide
	/// 1x1 en su espacio (su escala local le da el tamaño) y se coloca segun su pivot.
	/// </summary>
	public static Bounds CalculateRelativeWidgetBounds(Transform root)
	{
		UIWidget[] widgets = root.GetComponentsInChildren<UIWidget>();
		if (widgets.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);

		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach (UIWidget w in widgets)
		{
			// Centro del widget segun el pivot: a la izquierda / arriba el pivot esta en el borde.
			UIWidget.Pivot p = w.pivot;
			float cx = (p == UIWidget.Pivot.TopLeft || p == UIWidget.Pivot.Left || p == UIWidget.Pivot.BottomLeft) ? 0.5f
				: (p == UIWidget.Pivot.TopRight || p == UIWidget.Pivot.Right || p == UIWidget.Pivot.BottomRight) ? -0.5f : 0f;
			float cy = (p == UIWidget.Pivot.TopLeft || p == UIWidget.Pivot.Top || p == UIWidget.Pivot.TopRight) ? -0.5f
				: (p == UIWidget.Pivot.BottomLeft || p == UIWidget.Pivot.Bottom || p == UIWidget.Pivot.BottomRight) ? 0.5f : 0f;
			for (int esquina = 0; esquina < 4; ++esquina)
			{
				Vector3 v = new Vector3(cx + ((esquina & 1) == 0 ? -0.5f : 0.5f), cy + ((esquina & 2) == 0 ? -0.5f : 0.5f), 0f);
				v = root.InverseTransformPoint(w.transform.TransformPoint(v));
				min = Vector3.Min(min, v);
				max = Vector3.Max(max, v);
			}
		}
		return new Bounds((min + max) * 0.5f, max - min);
	}

	/// <summary>
	/// Los hijos directos con activeSelf, ordenados por nombre (orden estable), para UIGrid y UITable.
	/// </summary>
	internal static List<Transform> HijosActivosPorNombre(Transform padre)
	{
		List<Transform> hijos = new List<Transform>();
		for (int i = 0; i < padre.childCount; ++i)
		{
			Transform t = padre.GetChild(i);
			if (t != null && t.gameObject.activeSelf) hijos.Add(t);
		}
		return hijos.OrderBy(t => t.name, StringComparer.Ordinal).ToList();
	}
}
