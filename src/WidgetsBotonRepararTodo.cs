/*
 * Groups the repair-all button with the label that shows its shield cost.
 */
using UnityEngine;

[System.Serializable]
public class WidgetsBotonRepararTodo {
	public UILabel lbEscudos;
	public GameObject btnRepararTodo;
}
