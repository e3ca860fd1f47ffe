using System.Collections.Generic;

/// <summary>
/// Datos del jugador en el cliente. No llega entero del servidor: DatosJugador rellena cada parte
/// con su propia petición, así que las partes valen null hasta su primera respuesta.
/// </summary>
public class Jugador
{
	public Jugador_Habilidades habilidades;
	/// <summary>
	/// Existe desde el principio con nivel 0, que se lee como "aún sin datos" (barra de menú, bloqueos).
	/// </summary>
	public Jugador_Recursos recursos = new Jugador_Recursos();
	public Jugador_Caracteristicas caracteristicas;
	public Equipo equipo;
	public Equipamiento equipamiento;
	public Inventario inventario;
	public Carrera carrera;
	/// <summary>
	/// Existe desde el principio, vacía: comprar huecos para lo que no cupo borra el último sobre aunque no se haya entrado en la tienda.
	/// </summary>
	public Tienda tienda = new Tienda();
	public IndiceCrafting recetario;
	public PropiedadesJugador propiedades;
	public Misiones misiones;
	public InfoFans fans;
	public ListaMensajesMail mensajesMail;

	/// <summary>
	/// Objetos ganados que no caben en el inventario y esperan a que el jugador decida.
	/// </summary>
	public List<MaterialInventario> ItemsNoCaben = new List<MaterialInventario>();
	public ResultadosIncorporacionItemsEspera resultadoUltimaIncorporacion;

	/// <summary>
	/// Marcas de la sesión: la bonificación diaria y las noticias se muestran una sola vez.
	/// </summary>
	public bool DailyBonus;
	public bool NoticiasPrimero;

	/// <summary>
	/// Olvida los objetos en espera y el resultado de la última incorporación.
	/// </summary>
	public void ClearDatosTemporalesInventario()
	{
		ItemsNoCaben = new List<MaterialInventario>();
		resultadoUltimaIncorporacion = ResultadosIncorporacionItemsEspera.TodosCupieron;
	}

	/// <summary>
	/// Copia de las habilidades con los incrementos del equipo puesto; las del jugador no cambian.
	/// </summary>
	public Jugador_Habilidades GetHabilidadesConEquipoActual()
	{
		Jugador_Habilidades total = new Jugador_Habilidades(habilidades);
		if (equipo != null)
		{
			equipo.AplicarIncrementos(ref total);
		}
		return total;
	}
}

/// <summary>
/// Habilidades del jugador. También se envía como incremento (skills/setPuntos), con estos campos.
/// </summary>
public class Jugador_Habilidades
{
	public int ataque;
	public int defensa;
	public int tecnica;
	public int moral;
	public int velocidad;
	public int energia;
	public int maxenergia;
	/// <summary>
	/// Puntos aún sin asignar.
	/// </summary>
	public int hpuntos;

	public Jugador_Habilidades()
	{
	}

	/// <summary>
	/// Copia; con null deja todo a cero.
	/// </summary>
	public Jugador_Habilidades(Jugador_Habilidades origen)
	{
		if (origen == null)
		{
			return;
		}
		ataque = origen.ataque;
		defensa = origen.defensa;
		tecnica = origen.tecnica;
		moral = origen.moral;
		velocidad = origen.velocidad;
		energia = origen.energia;
		maxenergia = origen.maxenergia;
		hpuntos = origen.hpuntos;
	}
}

/// <summary>
/// Recursos de la barra superior (home/getRecursos).
/// </summary>
public class Jugador_Recursos
{
	public int dinero;
	public int escudos;
	public int energia;
	public int energiaactual;
	public int ticketsactual;
	public int ticketsmaxima;
	public int nivel;
	public int fama;
	/// <summary>
	/// Fama con la que empezó el nivel actual y la que pide el siguiente.
	/// </summary>
	public int famanivel;
	public int famasnivel;
}

/// <summary>
/// Aspecto físico del personaje (home/getFisico).
/// </summary>
public class Jugador_Caracteristicas
{
	public Retos.FisicoRival fisico;
}
