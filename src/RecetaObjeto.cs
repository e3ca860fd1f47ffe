/*
 * Describes stat increments for crafted objects. IncrementosVariables stores a min and max per
 * attribute. GetIncremento lists only the attributes with a nonzero bound and returns the entry at
 * the given position. RecetaObjeto exposes this through GetIncrementoBase and maps idcategoria to
 * an inventory slot.
 */
using UnityEngine;
using System.Collections.Generic;

public class DatoIncrementoVariable
{
	public string Atributo;
	public int MejoraMin;
	public int MejoraMax;
}

public class IncrementosVariables
{
	public int ataquemin;
	public int ataquemax;	
	public int defensamin;
	public int defensamax;	
	public int tecnicamin;
	public int tecnicamax;	
	public int velocidadmin;
	public int velocidadmax;
	public int moralmin;
	public int moralmax;
	public int energiamin;
	public int energiamax;
	
	public DatoIncrementoVariable GetIncremento(int index)
	{
		// The list is rebuilt on every call in the fixed order ataque, defensa, moral, tecnica,
		// velocidad, energia, which differs from the field order. With only defensa 1/3 and
		// energia 2/2 set, index 0 gives defensa, 1 gives energia and 2 gives null.
		List<DatoIncrementoVariable> incrementos = new List<DatoIncrementoVariable>();
		if((this.ataquemin != 0) || (this.ataquemax != 0))
			incrementos.Add(new DatoIncrementoVariable() { Atributo = "ataque", MejoraMin = this.ataquemin, MejoraMax = this.ataquemax });
		if((defensamin != 0) || (defensamax != 0))
			incrementos.Add(new DatoIncrementoVariable() { Atributo = "defensa", MejoraMin = this.defensamin, MejoraMax = this.defensamax });
		if((moralmin != 0) || (moralmax != 0))
			incrementos.Add(new DatoIncrementoVariable() { Atributo = "moral", MejoraMin = this.moralmin, MejoraMax = this.moralmax });
		if((tecnicamin != 0) || (tecnicamax != 0))
			incrementos.Add(new DatoIncrementoVariable() { Atributo = "tecnica", MejoraMin = this.tecnicamin, MejoraMax = this.tecnicamax });
		if((velocidadmin != 0) || (velocidadmax != 0))
			incrementos.Add(new DatoIncrementoVariable() { Atributo = "velocidad", MejoraMin = this.velocidadmin, MejoraMax = this.velocidadmax });
		if((energiamin != 0) || (energiamax != 0))
			incrementos.Add(new DatoIncrementoVariable() { Atributo = "energia", MejoraMin = this.energiamin, MejoraMax = this.energiamax });
		
        // An index past the attributes that are present returns null, so callers can loop until
        // null.
        if (index < incrementos.Count)
            return incrementos[index];
		
		return null;
	}
}

public class RecetaObjeto : Receta 
{
	public int idcategoria;
	public int nivel;
	public IncrementosVariables incrementos;
	
	public EInventarioSlot slot
	{
		get
		{
			// A plain numeric cast: idcategoria is taken as the EInventarioSlot value with the
			// same number.
			return (EInventarioSlot)idcategoria;
		}
	}
	
	public DatoIncrementoVariable GetIncrementoBase(int index)
	{
		// A recipe without increment data reports no increments at any index.
		if (incrementos == null)
			return null;
		
		return incrementos.GetIncremento(index);
	}
}
