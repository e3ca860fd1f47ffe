/*
 * Shows up to three attribute bonuses, each with a signed value and an "icono-habilidad-" sprite
 * named after its attribute. One Configurar overload reads indices 0 to 2 of an Incremento and
 * shows Mejora; the other reads an IncrementosVariables and shows MejoraMax. Both record in inc1
 * to inc3 which slots had a bonus. Show(true) reveals only those slots, and Show(false) hides all
 * three without losing that record.
 */
using UnityEngine;

public class UIIncrementos : MonoBehaviour {
	
	public GameObject Incremento1;
	public UILabel lbIncremento1;
	public UISprite spIncremento1;
	
	public GameObject Incremento2;
	public UILabel lbIncremento2;
	public UISprite spIncremento2;
	
	public GameObject Incremento3;
	public UILabel lbIncremento3;
	public UISprite spIncremento3;
	
	/// <summary>
	/// Which slots had a bonus at the last Configurar; Show uses these flags to restore visibility.
	/// </summary>
	private bool inc1 = false;
	private bool inc2 = false;
	private bool inc3 = false;
	
	public void Configurar(Incremento incrementos)
	{
		DatoIncremento incremento = incrementos.GetIncremento(0);
		
		if(incremento != null)
		{
			NGUITools.SetActive(Incremento1, true);
			// Non-negative values get a "+" and negative ones keep their own "-": 3 shows "+3", 0
			// shows "+0", -2 shows "-2".
			lbIncremento1.text = (incremento.Mejora>=0?"+":string.Empty)+incremento.Mejora.ToString();
			spIncremento1.spriteName = "icono-habilidad-"+incremento.Atributo;
			inc1 = true;
		}
		else
		{
			NGUITools.SetActive(Incremento1, false);
			inc1=false;
		}
		
		incremento = incrementos.GetIncremento(1);
		if(incremento != null)
		{
			NGUITools.SetActive(Incremento2, true);
			lbIncremento2.text = (incremento.Mejora>=0?"+":string.Empty)+incremento.Mejora.ToString();
			spIncremento2.spriteName = "icono-habilidad-"+incremento.Atributo;
			inc2=true;
		}
		else
		{
			NGUITools.SetActive(Incremento2, false);
			inc2=false;
		}
		
		incremento = incrementos.GetIncremento(2);
		if(incremento != null)
		{
			NGUITools.SetActive(Incremento3, true);
			lbIncremento3.text = (incremento.Mejora>=0?"+":string.Empty)+incremento.Mejora.ToString();
			spIncremento3.spriteName = "icono-habilidad-"+incremento.Atributo;
			inc3=true;
		}
		else
		{
			NGUITools.SetActive(Incremento3, false);
			inc3=false;
		}
	}
	
	/// <summary>
	/// Same layout as the other overload, but shows the bonus maximum; for example, MejoraMax 5
	/// displays "+5".
	/// </summary>
	public void Configurar(IncrementosVariables incrementos)
	{
		DatoIncrementoVariable incremento = incrementos.GetIncremento(0);
		
		if(incremento != null)
		{
			NGUITools.SetActive(Incremento1, true);
			lbIncremento1.text = (incremento.MejoraMax>=0?"+":string.Empty)+incremento.MejoraMax.ToString();
			spIncremento1.spriteName = "icono-habilidad-"+incremento.Atributo;
			inc1 = true;
		}
		else
		{
			NGUITools.SetActive(Incremento1, false);
			inc1=false;
		}
		
		incremento = incrementos.GetIncremento(1);
		if(incremento != null)
		{
			NGUITools.SetActive(Incremento2, true);
			lbIncremento2.text = (incremento.MejoraMax>=0?"+":string.Empty)+incremento.MejoraMax.ToString();
			spIncremento2.spriteName = "icono-habilidad-"+incremento.Atributo;
			inc2=true;
		}
		else
		{
			NGUITools.SetActive(Incremento2, false);
			inc2=false;
		}
		
		incremento = incrementos.GetIncremento(2);
		if(incremento != null)
		{
			NGUITools.SetActive(Incremento3, true);
			lbIncremento3.text = (incremento.MejoraMax>=0?"+":string.Empty)+incremento.MejoraMax.ToString();
			spIncremento3.spriteName = "icono-habilidad-"+incremento.Atributo;
			inc3=true;
		}
		else
		{
			NGUITools.SetActive(Incremento3, false);
			inc3=false;
		}
	}
	/// <summary>
	/// Before any Configurar call all flags are false, so Show(true) leaves every slot hidden.
	/// </summary>
	public void Show(bool visible)
	{
		if(visible)
		{
			NGUITools.SetActive(Incremento1, inc1);
			NGUITools.SetActive(Incremento2, inc2);
			NGUITools.SetActive(Incremento3, inc3);		
		} else
		{
			NGUITools.SetActive(Incremento1, false);
			NGUITools.SetActive(Incremento2, false);
			NGUITools.SetActive(Incremento3, false);		
		}
	}
}
