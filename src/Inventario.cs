using System.Collections.Generic;

/// <summary>
/// Inventario de materiales (inventario/getInventario): total huecos, items ocupa algunos.
/// </summary>
public class Inventario
{
	public List<MaterialInventario> items = new List<MaterialInventario>();
	public int total;
	/// <summary>
	/// Escudos que cuesta ampliar el inventario.
	/// </summary>
	public int escudosAumento;
}

/// <summary>
/// Un montón del inventario, un componente de receta o algo ganado que espera sitio.
/// </summary>
public class MaterialInventario
{
	/// <summary>
	/// id es la posición en el inventario; iditem, el material.
	/// </summary>
	public int id;
	public int iditem;
	public string nombre;
	public ImagenCacheable imagen;
	public int cantidad;
	/// <summary>
	/// En una receta, las unidades que tiene el jugador.
	/// </summary>
	public int disponibles;
	/// <summary>
	/// Unidades que no han cabido en el inventario.
	/// </summary>
	public int nocaben;
	/// <summary>
	/// Valor del material en objetos virtuales (precio de los que faltan en una receta).
	/// </summary>
	public int vo;
	public bool conocido;
}

/// <summary>
/// Respuesta de inventario/setInsertarItemEspera: el inventario nuevo y lo que sigue sin caber.
/// </summary>
public class InventarioEnEspera
{
	public Inventario inventario;
	public List<MaterialInventario> itemspendientes;
	public ResultadosIncorporacionItemsEspera resultadoIncorporacion;
}

/// <summary>
/// Lo que da un sobre, un objeto roto o un torneo acabado, con el inventario resultante.
/// </summary>
public class ContenidoSobre
{
	public Inventario inventario;
	public List<MaterialInventario> items;

	public bool CabeTodo()
	{
		return GetItemsNoCaben().Count == 0;
	}

	/// <summary>
	/// Lista nueva con los elementos que tienen unidades sin sitio.
	/// </summary>
	public List<MaterialInventario> GetItemsNoCaben()
	{
		List<MaterialInventario> noCaben = new List<MaterialInventario>();
		if (items != null)
		{
			foreach (MaterialInventario item in items)
			{
				if (item.nocaben > 0)
				{
					noCaben.Add(item);
				}
			}
		}
		return noCaben;
	}
}
