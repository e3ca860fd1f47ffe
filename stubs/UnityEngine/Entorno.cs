// Sustituye al motor Unity (UnityEngine): el entorno del jugador —el registro Debug,
// PlayerPrefs (en memoria), Input (teclas del anfitrión, sin toques), Screen, SystemInfo, el teclado
// táctil y el puente Java de Android.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	/// <summary>Escribe en Motor.Registro (avisos con "WARNING: ", errores con "ERROR: ") y nada en consola.</summary>
	public static class Debug
	{
		static string Texto(object m) { return m == null ? "Null" : m.ToString(); }
		public static void Log(object message) { Motor.Escribir(Texto(message)); }
		public static void LogWarning(object message) { Motor.Escribir("WARNING: " + Texto(message)); }
		public static void LogError(object message) { Motor.Escribir("ERROR: " + Texto(message)); }
		public static void LogException(Exception exception) { Motor.Escribir("ERROR: " + exception); }
		/// <summary>Sin vista de escena no hay dónde dibujar la línea.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	public static class PlayerPrefs
	{
		static readonly Dictionary<string, object> valores = new Dictionary<string, object>();
		public static void SetInt(string key, int value) { valores[key] = value; }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return valores.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static void SetString(string key, string value) { valores[key] = value ?? ""; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return valores.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool HasKey(string key) { return valores.ContainsKey(key); }
		public static void DeleteKey(string key) { valores.Remove(key); }
		public static void DeleteAll() { valores.Clear(); }
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
		Menu = 319, Mouse0 = 323, Mouse1, Mouse2
	}

	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public TouchPhase phase { get; set; }
	}

	/// <summary>Las teclas (y botones del ratón, KeyCode.Mouse0..2) de Motor.TeclasPulsadas; ningún toque.</summary>
	public static class Input
	{
		public static bool GetKeyDown(KeyCode key) { return Motor.TeclasPulsadas.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return Motor.TeclasPulsadas.Contains(KeyCode.Mouse0 + button); }
		public static int touchCount { get { return 0; } }
		public static Touch GetTouch(int index) { throw new ArgumentException("Index out of bounds."); }
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class SystemInfo
	{
		static readonly string id = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes("dispositivo:" + Environment.MachineName))).ToLowerInvariant();
		/// <summary>Estable para esta máquina.</summary>
		public static string deviceUniqueIdentifier { get { return id; } }
	}

	public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

	/// <summary>Lo que se teclea lo decide Motor.Teclado; done llega un fotograma después de abrirlo.</summary>
	public class TouchScreenKeyboard
	{
		readonly int abiertoEn;
		string respuesta;
		string texto;

		TouchScreenKeyboard(string text, string placeholder)
		{
			texto = text ?? "";
			abiertoEn = Motor.fotograma;
			respuesta = Motor.Teclado?.Invoke(placeholder);
		}
		public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection, bool multiline, bool secure, bool alert, string textPlaceholder)
		{
			return new TouchScreenKeyboard(text, textPlaceholder);
		}
		public bool done { get { return respuesta != null && Motor.fotograma > abiertoEn; } }
		public string text { get { return done ? respuesta : texto; } set { texto = value; } }
	}

	/// <summary>Sin máquina virtual de Java: las llamadas no llegan a ninguna parte.</summary>
	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string className, params object[] args) { }
		public T GetStatic<T>(string fieldName)
		{
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(fieldName) : default;
		}
		public void Call(string methodName, params object[] args) { }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}
