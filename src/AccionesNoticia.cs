using UnityEngine;

/// <summary>
/// Script que controla el botón (collider) de acceso a la noticia completa
/// </summary>
public class AccionesNoticia : MonoBehaviour {

	/// <summary>
	/// Objeto que contiene los datos de la noticia asociada
	/// </summary>
	public NoticiaNews NoticiaAsociada;

	/// <summary>
	/// Objeto que contiene los datos del banner asociado
	/// </summary>
	public BannerPublicidadNoticias BannerAsociado;

	/// <summary>
	/// Implementa los eventos al hacer click sobre el collider. Accede directamente a un URL externo o navega a un estado definido en 
	/// el controlador de estados
	/// </summary>
	public void OnClick ()
	{
		// A banner takes priority: if one is set, the news fields are ignored even when the banner
		// has no link.
		if( BannerAsociado != null )
		{
			if( !string.IsNullOrEmpty( BannerAsociado.enlace ) )
			{
				Application.OpenURL( BannerAsociado.enlace );
			}
		}
		else if( NoticiaAsociada != null )
		{
			if( !string.IsNullOrEmpty( NoticiaAsociada.seccion ) )
			{
				// When the target scene is already loaded, only the state changes; without a
				// sub-section the click does nothing.
				if( Application.loadedLevelName == NoticiaAsociada.seccion )
				{
					if( !string.IsNullOrEmpty( NoticiaAsociada.subseccion ) )
					{
						StateManager.Instance.currentState = NoticiaAsociada.subseccion; 
					}
				}
				else
				{
					if( !string.IsNullOrEmpty( NoticiaAsociada.subseccion ) )
					{
						// The sub-section is stored so StateManager can start on that state after
						// the scene loads.
						PlayerPrefs.SetString( "StateManager_InitialState", NoticiaAsociada.subseccion );
					}
					StateManager.Instance.LoadLevel( NoticiaAsociada.seccion );
				}
			}
			else if( !string.IsNullOrEmpty( NoticiaAsociada.enlace ) )
			{
				Application.OpenURL( NoticiaAsociada.enlace );
			}
			
		}
	}
}
