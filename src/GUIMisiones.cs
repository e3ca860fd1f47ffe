/*
 * Shows the player's missions. BeginState asks for a mission update and raises esperaPeticion, and
 * Update polls each frame until the player data has no pending requests, then rebuilds the list
 * once. Each row is a prefab whose MisionListada receives its mission.
 */
using UnityEngine;
using System.Collections.Generic;

public class GUIMisiones : GUIEstadoBase
{
	public UITweener AnimacionVentana;
	public UIDraggablePanel dgPanel;
	public UITable tbListado;
	public GameObject PrefabMision;
	public GameObject lbNingunElemento;

	/// <summary>
	/// Keeps the list from being rebuilt before the update requested in BeginState has finished.
	/// </summary>
	private bool esperaPeticion;

	public override void BeginState() 
	{		
		base.BeginState();

		DatosJugador.ActualizarMisiones();
		esperaPeticion = true;
	}

	public void OnCerrar()
	{
        StateManager.Instance.currentState = "GUIPrincipal";
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
	}

	public override void Update()
	{

		base.Update();
		if (esperaPeticion && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			ActualizarComponentes();
			esperaPeticion = false;
		}
	}

	public void ActualizarComponentes()
	{
		List<GameObject> lista = new List<GameObject>();
		foreach (Transform child in tbListado.gameObject.transform)
		{
			lista.Add(child.gameObject);
		}

		lista.ForEach(child => GameObject.DestroyImmediate(child));
		tbListado.repositionNow = true;

		//LISTADO MISIONES
		bool hayMision = false;
		foreach (Mision mision in DatosJugador.Jugador.misiones.listado)
		{
			GameObject go = NGUITools.AddChild(tbListado.gameObject, PrefabMision);
			go.name = mision.id.ToString();
			UILabel lb = go.GetComponentInChildren<UILabel>();
			lb.text = mision.titulo;			
			MisionListada comp = go.GetComponent<MisionListada>();
			comp.Asignar(mision);
			hayMision = true;
		}

		NGUITools.SetActive(lbNingunElemento, !hayMision);

		// Rows are laid out and the scroll panel moved back to its start after the rebuild, so the
		// list does not open at an old scroll offset.
		tbListado.Reposition();

		dgPanel.ResetPosition();
	}
}
