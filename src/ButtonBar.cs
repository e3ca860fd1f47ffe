using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Representación de una barra de botones.
/// </summary>
public class ButtonBar {

	/// <summary>
	/// Representación de un botón.
	/// </summary>
	private struct Entry {
		public ButtonBarCallback drawCallback;
		public ButtonBarCallback executeCallback;
	};

	/// <summary>
	/// Returns true when the button was clicked; the second argument is the button's index in the
	/// bar.
	/// </summary>
	public delegate bool ButtonBarCallback(ButtonBar bar, int button_id);

	private bool _centerButtons;

	private List<Entry> _entries;

	/// <summary>
	/// Inicializa una nueva instancia de la clase <see cref="ButtonBar"/>.
	/// </summary>
	/// <param name="centerButtons">Indica si los botones se deben mantener juntos o repartirse con espacio entre ellos.</param>
	public ButtonBar(bool centerButtons) {
		_centerButtons = centerButtons;
		_entries = new List<Entry>();
	}

	/// <summary>
	/// Representa el botón que ha realizado la última acción del usuario sobre la barra. El valor son los índices del array que contiene los diferentes valores del botón.
	/// </summary>
	/// <value>
	/// Índices del array de valores del botón.
	/// </value>
	public int Selected { get; set; }

	/// <summary>
	/// Añade un botón a la barra.
	/// </summary>
	/// <param name="callback">Método que realizará el dibujo del botón.</param>
	/// <param name="executecallback">Método que realizará la acción correspondiente al botón.</param>
	public void AddButton (ButtonBarCallback callback, ButtonBarCallback executecallback) {
		Entry e = new Entry();
		e.drawCallback = callback;
		e.executeCallback = executecallback;
		
		_entries.Add (e);
	}

	/// <summary>
	/// Dibuja la barra y el botón.
	/// </summary>
	/// <param name="area">Dimensiones de la barra.</param>
	/// <param name="bgStyle">Estilo de la barra.</param>
	public void Draw(Rect area, GUIStyle bgStyle) {
		GUILayout.BeginArea(area,bgStyle);
		GUILayout.BeginVertical();
		{
			GUILayout.FlexibleSpace();
		
			GUILayout.BeginHorizontal();
			{
				GUILayout.FlexibleSpace();
				
				// Must be called from OnGUI. A button's action runs in the same pass that reports
				// its click, before later buttons are drawn.
				for(int i=0;i<_entries.Count;++i) {
					
					if(_entries[i].drawCallback != null) {
						bool click = _entries[i].drawCallback(this,i);
					
						if(click) {
							if(_entries[i].executeCallback != null) {
								_entries[i].executeCallback(this,i);
							}
						}
					}
					
					// Without centering, a flexible space after every button spreads them evenly;
					// with it, only the outer spaces apply, grouping them in the middle.
					if(!_centerButtons) {
						GUILayout.FlexibleSpace();
					}
				}
				
				GUILayout.FlexibleSpace();
			}
			GUILayout.EndHorizontal();

			GUILayout.FlexibleSpace();
		}
		GUILayout.EndVertical();
		GUILayout.EndArea();
	}
}
