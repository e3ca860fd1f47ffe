/// <summary>
/// Configura el comportamiento de una opción dentro de la barra de navegación.
/// </summary>
using UnityEngine;

public class BottonBarraMenuBehavior : MonoBehaviour {

	/// <summary>
	/// Opción que realiza el botón de la barra.
	/// </summary>
	public EOpcionesBarraMenu opcion;

	/// <summary>
	/// Each option loads the scene of the same name through the state manager.
	/// </summary>
	void OnClick ()
	{
		switch(opcion)
		{
		case EOpcionesBarraMenu.Home:
			StateManager.Instance.LoadLevel("Home");
			break;
		case EOpcionesBarraMenu.Retos:
			StateManager.Instance.LoadLevel("Retos");
			break;
		case EOpcionesBarraMenu.Carrera:
			StateManager.Instance.LoadLevel("Carrera");
			break;
		case EOpcionesBarraMenu.Propiedades:
			StateManager.Instance.LoadLevel("Propiedades");
			break;
		case EOpcionesBarraMenu.Crafting:
			StateManager.Instance.LoadLevel("Crafting");
			break;
		case EOpcionesBarraMenu.Tienda:
			StateManager.Instance.LoadLevel("Tienda");
			break;
		case EOpcionesBarraMenu.Opciones:
			StateManager.Instance.LoadLevel("Opciones");
			break;		
		}
	}
}
