/*
 * Base for inventory screens that must react to items being removed or added.
 */
using UnityEngine;

public abstract class GUIInventarioInterface : GUIEstadoBase
{
	#region Eventos desde el exterior
	
	public abstract void OnBorrar(MaterialInventario item);
	public abstract void OnIncorporar(MaterialInventario item);
	
	#endregion
}
