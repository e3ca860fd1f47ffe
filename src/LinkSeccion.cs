/*
 * Moves to a section scene and optional substate. If that scene is already loaded, only the
 * current state changes. Otherwise the substate is saved in PlayerPrefs as the initial state
 * before the scene is loaded.
 */
using UnityEngine;

public class LinkSeccion : MonoBehaviour {
	public string seccion;
	public string subseccion;
	
	public void OnLink()
	{
		if(!string.IsNullOrEmpty(seccion))
		{
			if(Application.loadedLevelName == seccion)
			{
				if(!string.IsNullOrEmpty(subseccion))
				{
					StateManager.Instance.currentState = subseccion;
				}
			}
			else
			{
				if(!string.IsNullOrEmpty(subseccion))
				{
					PlayerPrefs.SetString("StateManager_InitialState",subseccion);
				}
				StateManager.Instance.LoadLevel(seccion);
			}
		}
	}
}
