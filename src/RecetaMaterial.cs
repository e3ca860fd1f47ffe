/*
 * A Receta subtype with no members of its own, kept as a separate type for material recipes.
 */
using UnityEngine;

public class RecetaMaterial : Receta
{
	public RecetaMaterial ()
	{	
	}
}
