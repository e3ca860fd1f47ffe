/*
 * Rebuilds the prize list of the selected tournament each time the state begins, with one prefab
 * row per prize, and returns to tournament selection on OnVolver.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIPremiosTorneo : GUIEstadoBase 
{
	public UITable tbListado;
	public UIDraggablePanel drPanel;

	public GameObject PrefabPremioTorneo;

	public override void BeginState()
	{
		base.BeginState();

		ConfigurarElementos();
	}

	public void OnVolver()
	{
		StateManager.Instance.currentState = "GUISeleccionarTorneo";
	}

	private void ConfigurarElementos()
	{
		// Borramos la antigua lista si la hay
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in tbListado.gameObject.transform)
		{
			children.Add(child.gameObject);
		}
		children.ForEach(child => Object.DestroyImmediate(child));

		// Configuramos la lista
		Torneos.Torneo torneo = Torneos.TorneoSeleccionado;
		tbListado.Reposition();
		
		// Configuramos la nueva página
		int num = 0;
		foreach (Torneos.PremioTorneo premio in torneo.premios)
		{
			GameObject nuevo = NGUITools.AddChild(tbListado.gameObject, PrefabPremioTorneo);
			// Zero-padded names keep name order equal to list order; for example, row 2 is "002"
			// and comes before "010".
			nuevo.name = (num++).ToString("000");

			WidgetsPremioTorneo w = nuevo.GetComponent<WidgetsPremioTorneo>();
			w.Asignar(premio);
		}
		
		tbListado.Reposition();
	}

}
