using UnityEngine;
using System.Collections.Generic;

public class Receta 
{
	public int idReceta;
	public int idResultado;
	public string nombreResultado;
	public ImagenCacheable imagen;
    public List<MaterialInventario> componentes;

	public bool especial;
	public int? tiempocaducidad;	
	public bool enPropiedad;	
	public bool unico;
	
	public int? tiempofabricacion;
	public System.TimeSpan tsTiempoFabricacion;
	public int energiaFabricacion;

	/// <summary>
	/// Precio en escudos que hay que pagar por poder fabricar el material
	/// </summary>
	public int costeDesbloquear;

	/// <summary>
	/// Precio en escudos que hay que pagar por terminar su fabricacion al instante
	/// </summary>
	public int costeAcelerar;

	/// <summary>
	/// Precio en escudos que hay que pagar por fabricar el objeto comprando los componentes que nos faltan de una vez
	/// </summary>
	public int costeComprarComponentesYFabricar;
	
	
	/// <summary>
	/// A special recipe stops counting as special once it is owned.
	/// </summary>
	public bool isEspecial
	{
		get{
			return ( especial && !enPropiedad );
		}
	}
	
	public bool MaterialesSuficientes()
	{
		bool materialesSuficientes = true;
		foreach(MaterialInventario comp in componentes)
		{
			if(comp.cantidad > comp.disponibles)
			{
				materialesSuficientes = false;
				break;
			}
		}
		
		return materialesSuficientes;
	}
	
	
	/// <summary>
	/// Only missing units are priced, each at its vo times 0.2 shields, rounded up. Example:
	/// missing 3 with vo 5 gives 15 × 0.2 = 3 shields, and vo 1 with 1 missing gives 1.
	/// </summary>
	public int EscudosNecesariosParaComprarSegunDisponibles()
	{
		// Precio en escudos por virtualObjeto que le falta
		float precioPorVo = 0.2f;

		float VONecesarios = 0;
		foreach(MaterialInventario comp in componentes)
		{
			// Surplus stock is clamped to zero so it cannot discount other components.
			int cantidadEnFalta = comp.cantidad - comp.disponibles;
			if( cantidadEnFalta < 0 ) 
			{
				cantidadEnFalta = 0;
			}
			VONecesarios += comp.vo * cantidadEnFalta;
		}
		
		return Mathf.CeilToInt( VONecesarios * precioPorVo );
	}
	
	
	public int EscudosNecesariosParaTermnarFabricacionYa()
	{
		return costeAcelerar;
	}
	
	
	/// <summary>
	/// Out-of-range indexes past the end return null. A negative index throws.
	/// </summary>
	public MaterialInventario GetComponente(int i)
	{
		if(i < componentes.Count)
		{
			return componentes[i];
		}
		
		return null;
	}
	
	public void ConsumirMateriales(Receta fabricada)
	{
		foreach(MaterialInventario m1 in fabricada.componentes)
		{
			foreach(MaterialInventario m2 in this.componentes)
			{
				if(m1.iditem  == m2.iditem)
				{
					// Every matching entry is reduced, down to 0. Repeated iditem entries subtract more
					// than once.
					m2.disponibles = Mathf.Max(0, m2.disponibles - m1.cantidad);
				}
			}
		}
	}
}
