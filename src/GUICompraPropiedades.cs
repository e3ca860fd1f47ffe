/*
 * Purchase window for one property category, chosen from outside through elementoActual. It lists
 * that category's properties as pages and moves to the page of the next buyable one. Each page
 * change updates the buy button for the property shown on it. After a purchase, it waits until the
 * player's requests resolve. If the owned set changed, it returns to the properties screen;
 * otherwise it rebuilds the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUICompraPropiedades : GUIEstadoBase 
{
	public UITweener AnimacionVentana;
	public UILabel lbTitulo;
	public UIGrid grListaElementos;
	public UIPanelPageController pcElementos;
	public GameObject PrefabElementos;
	
	public GameObject btnComprar;
	public GameObject spComprarEscudos;
	public GameObject spComprarCreditos;
	public UILabel lbComprarCoste;

	public ETiposPropiedad elementoActual = ETiposPropiedad.NONE;
	/// <summary>
	/// Set only by ActualizarBotonComprar and read by OnComprarPropiedad, so a page change must
	/// happen before buying.
	/// </summary>
	Propiedad propiedadActual = null;

	/// <summary>
	/// Snapshot of owned properties, used to detect whether a purchase changed them.
	/// </summary>
	PropiedadesPoseidas poseidasPrevias = null;

	/// <summary>
	/// True from a purchase request until Update sees that the player's pending requests are
	/// resolved.
	/// </summary>
	bool enCarga = false;
		
	public void OnCerrar()
	{
		StateManager.Instance.currentState = "GUIPropiedades";
		AnimacionVentana.Toggle();
		AnimacionVentana.eventReceiver = null;
	}
	
	public override void BeginState()
	{
		base.BeginState();

		// The localization key is the prefix followed by the category name, so each category needs
		// its own key.
		lbTitulo.text = I18N.GetString("propiedades_compra" + elementoActual.ToString()).ToUpper();

		ConfigurarElementos();

		// The snapshot is taken after the list is built, as the baseline for the next purchase
		// check.
		poseidasPrevias = new PropiedadesPoseidas(DatosJugador.Jugador.propiedades.actuales);
	}

	public override void Update() 
	{
		base.Update();
		
		// Nos fijamos en si se han actualizado las propiedades para darnos cuenta de que está en otra categoría
		if (enCarga && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
		{
			enCarga = false;
			if (poseidasPrevias != null)
			{
				// Any difference after a purchase means the owned set changed, so the window goes
				// back and refreshes its baseline before leaving.
				if (DatosJugador.Jugador.propiedades.actuales.GetDiferente(poseidasPrevias) != null)
				{
					StateManager.Instance.currentState = "GUIPropiedades";
					poseidasPrevias = new PropiedadesPoseidas(DatosJugador.Jugador.propiedades.actuales);
					return;
				}
			}
			
			ConfigurarElementos();
			poseidasPrevias = new PropiedadesPoseidas(DatosJugador.Jugador.propiedades.actuales);
		}
	}
	
	/// <summary>
	/// Genera dinámicamente la lista de elementos para la página actual.
	/// </summary>
	public void ConfigurarElementos()
	{
		// Borramos la antigua lista si la hay
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in grListaElementos.gameObject.transform)
		{
			children.Add(child.gameObject);
		}
		// Children are first collected into a list and then destroyed, rather than destroyed while
		// the transform is being enumerated.
		children.ForEach(child => Object.DestroyImmediate(child));
		grListaElementos.repositionNow = true;
		
		// Configuramos la nueva página
		int i = 0;
		foreach (Propiedad prop in DatosJugador.Jugador.propiedades.propiedades)
		{
			// Only properties of the current category get a row; i numbers the rows for their
			// object names.
			if (prop.tipo != elementoActual)
				continue;
			
			GameObject col = NGUITools.AddChild(grListaElementos.gameObject, PrefabElementos);
			col.name = i + " - " + prop.nombre;
			
			PropiedadGUI elem = col.GetComponent<PropiedadGUI>();
			elem.Asignar(prop);
			
			i++;
		}
		
		grListaElementos.repositionNow = true;

		pcElementos.Reset();
		
		StartCoroutine(Reposicionar());
	}

	IEnumerator Reposicionar()
	{
		// Waits one frame so the rebuilt rows and their page components exist before searching
		// them.
		yield return null;

		List<UIPanelPageElement> elementos = 
			new List<UIPanelPageElement>(
			      pcElementos.Grid.transform.GetComponentsInChildren<UIPanelPageElement>(true));
		UIPanelPageElement page = elementos.Find(
			elemento=>
			{
				PropiedadGUI elem = elemento.GetComponent<PropiedadGUI>();
				return elem!=null?DatosJugador.Jugador.propiedades.IsNext(elem.propiedad):false;
			});
		// Goes to the page holding the next buyable property; if none matches, it uses the index
		// of the last element found.
		int idPage = page!=null?page.PageNumber:elementos.Count-1;
		pcElementos.GotoPage(idPage,false);
		
		yield return null;
	}
	
	void ActualizarBotonComprar(Propiedad propiedad)
	{
		propiedadActual = propiedad;
		bool comprable = DatosJugador.Jugador.propiedades.IsNext(propiedad);
		NGUITools.SetActive(btnComprar,comprable);
		
		if (!comprable)
			return;
		
		// Shows the cost in escudos when it is nonzero, else in creditos, with group separators;
		// for example, escudos 0 and creditos 1500 shows 1,500 with the credits icon.
		lbComprarCoste.text = 
			(propiedad.escudos != 0 ? propiedad.escudos.ToString("N0") : propiedad.creditos.ToString("N0"));
		NGUITools.SetActive(spComprarEscudos.gameObject,(propiedad.escudos != 0));
		NGUITools.SetActive(spComprarCreditos.gameObject,(propiedad.escudos == 0));
	}
	
	public void OnCambiarElemento(int idPagina)
	{
		// Finds the first element whose page number matches the new page and takes the property
		// bound to its row.
		UIPanelPageElement[] totales = this.pcElementos.Grid.transform.GetComponentsInChildren<UIPanelPageElement>(true);
		if (totales != null)
		{
			PropiedadGUI propiedad = null;
			foreach(var item in totales)
			{
				if (item.PageNumber == idPagina)
				{
					propiedad = item.GetComponent<PropiedadGUI>();
					break;
				}
			}
			if (propiedad != null)
			{
				ActualizarBotonComprar(propiedad.propiedad);
			}
		}
	}
	
	public void OnComprarPropiedad()
	{
		DatosJugador.ComprarPropiedad(propiedadActual.idpropiedad);
		enCarga = true;
	}
}
