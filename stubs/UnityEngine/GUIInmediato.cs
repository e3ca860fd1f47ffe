// Sustituye al motor Unity (UnityEngine): la GUI inmediata (GUI, GUILayout y sus estilos). Sin
// pantalla no se pinta nada; los controles no reciben entrada y devuelven lo que se les dio.
namespace UnityEngine
{
	public enum TextAnchor { UpperLeft = 0, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class GUIStyleState
	{
		public Color textColor;
	}

	public class GUIStyle
	{
		public string name = "";
		public TextAnchor alignment;
		public GUIStyleState normal = new GUIStyleState();

		public GUIStyle() { }
		public GUIStyle(GUIStyle other)
		{
			if (other == null) return;
			name = other.name;
			alignment = other.alignment;
			normal = new GUIStyleState { textColor = other.normal.textColor };
		}
		/// <summary>Un estilo del skin por su nombre ("label", "button"...).</summary>
		public static implicit operator GUIStyle(string str) { return new GUIStyle { name = str }; }
	}

	public class GUIContent
	{
		public GUIContent() { }
		public static GUIContent none { get { return new GUIContent(); } }
	}

	public sealed class GUILayoutOption
	{
		internal readonly string tipo;
		internal readonly float valor;
		internal GUILayoutOption(string tipo, float valor) { this.tipo = tipo; this.valor = valor; }
	}

	public static class GUI
	{
		public static void Label(Rect position, string text, GUIStyle style) { }
		/// <summary>Nadie pulsa: false.</summary>
		public static bool Button(Rect position, GUIContent content, GUIStyle style) { return false; }
		/// <summary>Nadie escribe: devuelve el texto tal cual.</summary>
		public static string TextField(Rect position, string text, GUIStyle style) { return text; }
	}

	public static class GUILayout
	{
		public static void BeginArea(Rect screenRect, GUIStyle style) { }
		public static void EndArea() { }
		public static void BeginHorizontal(params GUILayoutOption[] options) { }
		public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndHorizontal() { }
		public static void BeginVertical(params GUILayoutOption[] options) { }
		public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { }
		public static void EndVertical() { }
		public static void FlexibleSpace() { }
		public static void Space(float pixels) { }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption("ancho", width); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption("alto", height); }
	}

	public static class GUILayoutUtility
	{
		/// <summary>Sin maquetación real, el rectángulo pedido en el origen.</summary>
		public static Rect GetRect(float width, float height) { return new Rect(0, 0, width, height); }
	}

	public static class GUIUtility
	{
		public static void ScaleAroundPivot(Vector2 scale, Vector2 pivotPoint) { }
	}
}
