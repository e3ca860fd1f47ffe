/*
 * Fills one property row's widgets from a property and marks its state: owned, locked, or neither
 * when it is next to buy or already passed.
 */
using UnityEngine;

public class PropiedadGUI : MonoBehaviour 
{
	public WidgetsPropiedad widgets;
	public Propiedad propiedad;

	public void Asignar(Propiedad prop)
	{
		this.propiedad = prop;
		this.widgets.lbNombre.text = propiedad.nombre;
		this.widgets.lbDescripcion.text = propiedad.descripcion;
		// A zero bonus hides its whole group; a nonzero one shows with a plus sign, so a moral of
		// 5 shows as +5.
		if (propiedad.moral != 0)
		{
			this.widgets.lbMoral.text = "+" + propiedad.moral;
		}
		else
		{
			NGUITools.SetActive(this.widgets.Moral,false);
		}
		if (propiedad.tickets != 0)
		{
			this.widgets.lbTickets.text = "+" + propiedad.tickets;
		}
		else
		{
			NGUITools.SetActive(this.widgets.Tickets,false);
		}
		if (propiedad.imagen != null)
		{
			this.widgets.spIcono.LoadTexture(Config.CDN,propiedad.imagen);
		}
		
		// Estado seleccionado
		NGUITools.SetActive(widgets.spCandado, false);
		widgets.spFondo.spriteName = "celda-compra";
		if (DatosJugador.Jugador.propiedades.IsActual(propiedad))
		{
			widgets.spFondo.spriteName = "celda-compra-propia";
		}
		else if (!DatosJugador.Jugador.propiedades.IsNext(propiedad) &&
		         !DatosJugador.Jugador.propiedades.IsPasada(propiedad))
		{
			NGUITools.SetActive(widgets.spCandado, true);
		}
	}
}

/// <summary>
/// Serializable so the widget references can be grouped and assigned in the Inspector on
/// PropiedadGUI.
/// </summary>
[System.Serializable]
public class WidgetsPropiedad
{
	public UIRemoteTexture spIcono;
	public UISprite spFondo;
	public UILabel lbNombre;
	public UILabel lbDescripcion;
	
	public GameObject Moral;
	public UILabel lbMoral;
	public GameObject Tickets;
	public UILabel lbTickets;
	
	public GameObject spCandado;
}
