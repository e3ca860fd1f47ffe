/*
 * Lists the player's fans. Activating the panel rebuilds the table: it destroys every existing
 * row, then adds one prefab row per fan and fills each through its FanController.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Panel with your fans
/// </summary>
public class PanelMisFans : MonoBehaviour 
{
	public UIPanel pnPanel;

	public UILabel lbTitulo;

	public GameObject PrefabFans;
	public UITable ListaElementos;

	public GUIFans Controlador;

	public void Activar (bool on)
	{
		NGUITools.SetActive (pnPanel.gameObject, on);

		if (on)
			RecargarDatos ();
	}

	public void RecargarDatos ()
    {
        lbTitulo.text = I18N.GetString("tus fans").ToUpper();

		List<GameObject> borrables = new List<GameObject> ();

		// Children are collected first and destroyed afterwards, so the transform being iterated
		// is not changed during the loop.
		foreach (Transform child in ListaElementos.gameObject.transform) {
			borrables.Add (child.gameObject);
		}

		borrables.ForEach(child => GameObject.DestroyImmediate(child));
		ListaElementos.repositionNow = true;


		foreach (Fan fan in DatosJugador.Jugador.fans.fans) {
			GameObject go = NGUITools.AddChild(ListaElementos.gameObject, PrefabFans);
			go.name = fan.nombre;

			FanController ctrl = go.GetComponent<FanController>();
			ctrl.Controlador = this;
			ctrl.Asignar (fan);
		}

		// Repositioning is requested again after the rows are added, so the table lays out the new
		// children.
		ListaElementos.repositionNow = true;
	}
}
