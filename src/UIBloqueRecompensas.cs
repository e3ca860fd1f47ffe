/*
 * Fills a reward block. Fama, dinero and escudos each appear as "+N" only when positive. Materials
 * and then objects fill the wgItems slots in order, any unused slots are hidden, and the table is
 * repositioned.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBloqueRecompensas : MonoBehaviour {
	
	public GameObject Creditos;
	public UILabel lbCreditos;
	
	public GameObject Escudos;
	public UILabel lbEscudos;

	public GameObject Fama;
	public UILabel lbFama;
	
	private UITable tbRecompensas;
	
	public WidgetsElementosBasico[] wgItems;
	
	void Awake()
	{
		// Read once in Awake, so Configurar relies on Awake having run before it is called.
		tbRecompensas = gameObject.GetComponent<UITable>();
	}
	
	public void Configurar(int escudos, int dinero, int fama, List<Item> objetos, List<MaterialInventario> materiales)
	{
		if(fama>0)
		{
			lbFama.text = "+"+fama.ToString("N0");
			NGUITools.SetActive(Fama, true);
		}
		else
		{
			NGUITools.SetActive(Fama, false);
		}
		if(dinero>0)
		{
			lbCreditos.text = "+"+dinero.ToString("N0");
			NGUITools.SetActive(Creditos, true);
		}
		else
		{
			NGUITools.SetActive(Creditos, false);
		}
		if(escudos>0)
		{
			lbEscudos.text = "+"+escudos.ToString("N0");
			NGUITools.SetActive(Escudos, true);
		}
		else
		{
			NGUITools.SetActive(Escudos, false);
		}
		
		int count = 0;
		
		if(materiales!=null)
		foreach(MaterialInventario material in materiales)
		{
			// count is shared by both loops, so objects take the slots after the materials. For
			// example, 2 materials and 1 object use slots 0, 1 and 2.
			WidgetsElementosBasico widg = wgItems[count];
			NGUITools.SetActive(widg.goElemento, true);
			
			widg.lbTexto.text = "+"+material.cantidad.ToString("N0");
			
			if(widg.lbNombre!=null)
			{
				widg.lbNombre.text = material.nombre;
			}
			
			widg.spIconoR.LoadTexture(Config.CDN, material.imagen);
			// The background sprite tells materials ("bg-item") apart from objects
			// ("bg-item-objeto").
			widg.spFondo.spriteName = "bg-item";
			
			count++;
		}
		
		if(objetos!=null)
		foreach(Item item in objetos)
		{
			WidgetsElementosBasico widg = wgItems[count];
			NGUITools.SetActive(widg.goElemento, true);
			
			// Each Item in the list is shown as a single unit.
			widg.lbTexto.text = "+1";
			
			if(widg.lbNombre!=null)
			{
				widg.lbNombre.text = item.nombre;
			}
			
			widg.spIconoR.LoadTexture(Config.CDN, item.imagen);
			widg.spFondo.spriteName = "bg-item-objeto";
			
			count++;
		}
		// Hides the remaining slots so entries from an earlier call do not stay visible.
		while(count<wgItems.Length)
		{
			NGUITools.SetActive(wgItems[count].goElemento, false);
			count++;
		}
		
		tbRecompensas.Reposition();
	}
}

[System.Serializable]
public class WidgetsElementosBasico
{
	public GameObject goElemento;
	public UILabel lbTexto;
	public UILabel lbNombre;
	public UISprite spIcono;
	public UIRemoteTexture spIconoR;
	public UISprite spFondo;
}
