/*
 * Keeps the material and object recipe lists. After a recipe is crafted, ConsumirMateriales passes
 * it to every recipe in both lists, so each one lowers its own available counts for the shared
 * items. HayRecetasEnFabricacion checks only object recipes for a set fabrication time.
 */
using UnityEngine;
using System.Collections.Generic;

public class IndiceCrafting 
{
	public List<RecetaMaterial> recetasMateriales;
	public List<RecetaObjeto> recetasObjetos;
	
	public IndiceCrafting()
	{
		recetasMateriales = new List<RecetaMaterial>();
		recetasObjetos = new List<RecetaObjeto>();
	}
	
	public void ConsumirMateriales(Receta recetaFabricada)
	{
		foreach(Receta receta in recetasMateriales)
		{
			receta.ConsumirMateriales(recetaFabricada);
		}
		foreach(Receta receta in recetasObjetos)
		{
			receta.ConsumirMateriales(recetaFabricada);
		}
	}
	
	public bool HayRecetasEnFabricacion()
	{
		foreach(Receta receta in recetasObjetos)
		{
			// Any non-null value counts as being in production, including zero.
			if(receta.tiempofabricacion != null)
			{
				return true;
			}
		}
		
		return false;
	}
}
