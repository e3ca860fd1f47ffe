using System.Collections.Generic;

/// <summary>
/// Los seis objetos puestos (equipacion/getEquipacion); también el equipo de un rival.
/// </summary>
public class Equipo
{
	public Item camiseta;
	public Item pantalon;
	public Item medias;
	public Item botas;
	public Item balon;
	public Item amuleto;

	/// <summary>
	/// Suma a las habilidades los incrementos de cada objeto puesto. Un objeto roto no aporta nada.
	/// </summary>
	public void AplicarIncrementos(ref Jugador_Habilidades habilidades)
	{
		if (habilidades == null)
		{
			habilidades = new Jugador_Habilidades();
		}
		foreach (Item objeto in new Item[] { camiseta, pantalon, medias, botas, balon, amuleto })
		{
			if (objeto == null)
			{
				continue;
			}
			DatoIncremento dato;
			for (int i = 0; (dato = objeto.GetIncremento(i)) != null; i++)
			{
				switch (dato.Atributo)
				{
					case "ataque": habilidades.ataque += dato.Mejora; break;
					case "defensa": habilidades.defensa += dato.Mejora; break;
					case "moral": habilidades.moral += dato.Mejora; break;
					case "tecnica": habilidades.tecnica += dato.Mejora; break;
					case "velocidad": habilidades.velocidad += dato.Mejora; break;
					case "energia": habilidades.energia += dato.Mejora; break;
				}
			}
		}
	}

	/// <summary>
	/// El objeto está puesto en alguno de los huecos (se compara por id).
	/// </summary>
	public bool GetEquipado(Item objeto)
	{
		if (objeto == null)
		{
			return false;
		}
		foreach (Item puesto in new Item[] { camiseta, pantalon, medias, botas, balon, amuleto })
		{
			if (puesto != null && puesto.id == objeto.id)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// El objeto puesto en ese hueco; un hueco vacío da un objeto sin nombre ni incrementos (la tienda
	/// lo muestra como el objeto actual).
	/// </summary>
	public Item GetItemSlot(EInventarioSlot slot)
	{
		Item objeto = null;
		switch (slot)
		{
			case EInventarioSlot.Camiseta: objeto = camiseta; break;
			case EInventarioSlot.Pantalon: objeto = pantalon; break;
			case EInventarioSlot.Medias: objeto = medias; break;
			case EInventarioSlot.Botas: objeto = botas; break;
			case EInventarioSlot.Balon: objeto = balon; break;
			case EInventarioSlot.Amuleto: objeto = amuleto; break;
		}
		return objeto ?? new Item { nombre = string.Empty };
	}

	/// <summary>
	/// Ningún hueco tiene objeto, como un equipo aún no descargado.
	/// </summary>
	public bool IsVacio()
	{
		return camiseta == null && pantalon == null && medias == null && botas == null && balon == null && amuleto == null;
	}
}

/// <summary>
/// Objetos que posee el jugador (equipacion/getObjetos).
/// </summary>
public class Equipamiento
{
	public List<Item> objetos = new List<Item>();

	/// <summary>
	/// Escudos que cuesta reparar todos los objetos.
	/// </summary>
	public int GetCosteReparacion()
	{
		int coste = 0;
		if (objetos != null)
		{
			foreach (Item objeto in objetos)
			{
				coste += objeto.ObtenerPuntosReparacion();
			}
		}
		return coste;
	}
}
