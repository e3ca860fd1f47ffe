/*
 * Styles the navigation menu once player data is ready. Each time the object is enabled it waits
 * for the end of a frame, then polls until the player's resources exist with a nonzero level. It
 * then restyles or hides each button according to opcionActual and
 * BloqueoSubsecciones.CheckPermitido. Last, it starts a second coroutine that loads the club icon
 * once Config.CDN is set. The instance that last ran Awake is published through the static
 * barraActual.
 */
using UnityEngine;
using System.Collections;

public class BarraMenuBehavior : MonoBehaviour {
	
	// Variable que almacena la barra actual
	public static BarraMenuBehavior barraActual = null;
	
	/// <summary>
	/// Section this bar belongs to: its button gets fuenteActual at full opacity, and every other
	/// permitted button gets fuenteResto at half opacity.
	/// </summary>
	public EOpcionesBarraMenu opcionActual;
	
	public GameObject btnHome;
	public GameObject btnRetos;
	public GameObject btnCarrera;
	public GameObject btnPropiedades;
	public GameObject btnCrafting;
	public GameObject btnTienda;
	public GameObject btnOpciones;

	public UIFont fuenteActual;
	public UIFont fuenteResto;
	
	public UIRemoteTexture spIconoClub;
	
	
	public void Awake() 
	{
		// A later bar's Awake replaces this reference, so it always points to the most recently
		// awakened bar.
		BarraMenuBehavior.barraActual = this;
	}

	void OnEnable()
	{
		StartCoroutine(ActualizarBarra());
	}
	
	public IEnumerator ActualizarBarra()
	{
		yield return new WaitForEndOfFrame();
		
		// Missing resources or level 0 are taken as player data not yet loaded; polls once per
		// second until they arrive.
		while(DatosJugador.Jugador.recursos == null || DatosJugador.Jugador.recursos.nivel==0)
			yield return new WaitForSeconds(1);
		
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Home,btnHome,BloqueoSubsecciones.CheckPermitido("SCENE_Home")) ;
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Retos,btnRetos,BloqueoSubsecciones.CheckPermitido("SCENE_Retos"));
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Carrera,btnCarrera,BloqueoSubsecciones.CheckPermitido("SCENE_Carrera"));
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Propiedades,btnPropiedades,BloqueoSubsecciones.CheckPermitido("SCENE_Propiedades"));
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Crafting,btnCrafting,BloqueoSubsecciones.CheckPermitido("SCENE_Crafting"));
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Tienda,btnTienda,BloqueoSubsecciones.CheckPermitido("SCENE_Tienda"));
		AplicarEstado(opcionActual == EOpcionesBarraMenu.Opciones,btnOpciones,BloqueoSubsecciones.CheckPermitido("SCENE_Opciones"));
		
		// Started only after the buttons are styled, so the icon never loads before player data is
		// present.
		StartCoroutine(CargaIconoClub());
	}

	IEnumerator CargaIconoClub()
	{
		// A null or empty CDN address counts as not yet configured, and the check repeats every
		// half second.
		while(string.IsNullOrEmpty(Config.CDN))
			yield return new WaitForSeconds(0.5f);
		spIconoClub.LoadTexture(Config.CDN, Config.Imagenes.escudomenu);
	}
	
	/// <summary>
	/// Null buttons are skipped. GetComponentInChildren restyles only the first label and the first
	/// sliced sprite found under the button.
	/// </summary>
	private void AplicarEstado(bool actual, GameObject boton, bool accesible)
	{
		if(boton == null)
			return;
		
		if(!accesible)
		{
			// Hiding is deferred to the end of the frame by a coroutine rather than done
			// immediately.
			StartCoroutine(OcultarBoton(boton));
			return;
		}
		
		UILabel label = boton.GetComponentInChildren<UILabel>();
		UISlicedSprite sprite = boton.GetComponentInChildren<UISlicedSprite>();
		
		if(label != null)
		{
			label.font = actual ? fuenteActual : fuenteResto;
			label.alpha = actual ? 1.0f : 0.5f;
		}
		
		if(sprite != null)
		{
			sprite.alpha = actual ? 1.0f : 0.5f;			
		}
	}
	
	private IEnumerator OcultarBoton(GameObject boton)
	{
		yield return new WaitForEndOfFrame();
		NGUITools.SetActive(boton, false);
	}
}
