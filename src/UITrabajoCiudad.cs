/*
 * Fills one job cell from a TrabajoCarrera: labels, progress bar, a boss background when a rival
 * exists, up to three item slots and the job image. Materials and then objects fill the slots
 * through one shared counter. Trabajar hands the job to the controller.
 */
using UnityEngine;

public class UITrabajoCiudad : MonoBehaviour 
{
	public WidgetsTrabajoCiudad widgets;
	public TrabajoCarrera trabajo;
	public GUICiudad Controlador;

	public void Init()
	{
		if(trabajo==null)return;
		widgets.lbNombre.text = trabajo.titulo.ToUpper();
		widgets.lbDinero.text = "+" + trabajo.creditos.ToString();
		widgets.lbEnergia.text =trabajo.energia.ToString();
		widgets.lbFama.text = "+" + trabajo.experiencia.ToString();
		// For example, 2 of 5 attempts gives 0.4, the label "40\n%" and the in-progress bar
		// sprite.
		widgets.slProgreso.sliderValue = ((float)trabajo.intentosrealizados / (float)trabajo.intentosnecesarios);
		widgets.spProgreso.spriteName = (trabajo.intentosrealizados==trabajo.intentosnecesarios)?"barra-porcentaje-vert-verde":"barra-porcentaje-vert-allo";
		widgets.lbProgreso.text = (Mathf.RoundToInt(widgets.slProgreso.sliderValue *100)).ToString() + "\n%" ;
		if(trabajo.rival!=null)
			widgets.spfondo.spriteName = "celda-trabajos-boss";
		// A finished rival job has its work button hidden.
		if(trabajo.rival!=null && trabajo.intentosrealizados>=trabajo.intentosnecesarios)NGUITools.SetActive(widgets.btnTrabajar, false);

		
		// Shared slot counter. RellenarSlot ignores indexes above 2, but the fallback branches put
		// any index of 2 or more on item3.
		int slt = 0;

		NGUITools.SetActive(widgets.item1, false);
		NGUITools.SetActive(widgets.item2, false);
		NGUITools.SetActive(widgets.item3, false);
		if(trabajo.items!=null && trabajo.items.Count>0)
		{
			foreach(MaterialInventario objeto in trabajo.items)
			{
				// Unknown or imageless materials still show their slot, just without a texture.
				if(objeto.conocido && objeto.imagen!=null)
				{
					RellenarSlot(slt, objeto.imagen);
				}
				else
				{
					NGUITools.SetActive(slt==0?widgets.item1:slt==1?widgets.item2:widgets.item3, true );
				}
				slt++;
			}
		}

		if(trabajo.objetos!=null && trabajo.objetos.Count>0)
		{

			foreach(Item item in trabajo.objetos)
			{
				// For rival jobs, each object's name is written to the first item label whatever
				// its slot, so the last object's name remains.
				if(trabajo.rival!=null)
				{
					if(item.imagen!=null)
						RellenarSlot (slt, item.imagen);

					widgets.lbItem1.text = item.nombre;
				}
				else if(item.imagen!=null)
				{
					RellenarSlot (slt, item.imagen);
				}
				else
				{
					NGUITools.SetActive(slt==0?widgets.item1:slt==1?widgets.item2:widgets.item3, true );
				}
				(slt==0?widgets.spFondoItem1:slt==1?widgets.spFondoItem2:widgets.spFondoItem3).spriteName="bg-item-objeto";
				slt++;

			}
		}
		if(trabajo.imagen!=null)
			widgets.spImagenTrabajo.LoadTexture(Config.CDN, trabajo.imagen);

	}
	/// <summary>
	/// Loads the texture into slot 0, 1 or 2; any other index does nothing.
	/// </summary>
	public void RellenarSlot(int slt, ImagenCacheable codigo)
	{
		if(slt==0){ NGUITools.SetActive(widgets.item1, true); widgets.spItem1.LoadTexture(Config.CDN, codigo);}
		if(slt==1){ NGUITools.SetActive(widgets.item2,true); widgets.spItem2.LoadTexture(Config.CDN, codigo);}
		if(slt==2){ NGUITools.SetActive(widgets.item3, true); widgets.spItem3.LoadTexture(Config.CDN, codigo);}
	}
	public void Trabajar()
	{
		Controlador.Trabajar(trabajo);
	}

}
[System.Serializable]
public class WidgetsTrabajoCiudad
{
	public UILabel lbNombre;
	public UIRemoteTexture spImagenTrabajo;
	public UISprite spfondo;
	public UILabel lbFama;
	public UILabel lbDinero;
	public UILabel lbEnergia;
	public UISlider slProgreso;
	public UISprite spProgreso;
	public UILabel lbProgreso;

	public GameObject btnTrabajar;
	public GameObject item1;
	public GameObject item2;
	public GameObject item3;
	public UIRemoteTexture spItem1;
	public UIRemoteTexture spItem2;
	public UIRemoteTexture spItem3;
	public UISprite spFondoItem1;
	public UISprite spFondoItem2;
	public UISprite spFondoItem3;
	public UILabel lbItem1;
}
