using System.Collections.Generic;

/// <summary>
/// Tienda del jugador: DatosJugador junta en ella los objetos (tienda/getObjetos) y los sobres
/// (tienda/getSobres).
/// </summary>
public class Tienda
{
	public List<Item> objetos = new List<Item>();
	public List<Sobre> sobres = new List<Sobre>();
	/// <summary>
	/// Segundos hasta que cambian los objetos y escudos que cuesta cambiarlos ya.
	/// </summary>
	public int tiemporecargaobjetos;
	public int costerecargaobjetos;
	/// <summary>
	/// Lo que dio el último sobre comprado; lo pone el cliente.
	/// </summary>
	public ContenidoSobre contenidoUltimoSobre;
}

/// <summary>
/// Un sobre a la venta.
/// </summary>
public class Sobre
{
	public int id;
	public string nombre;
	public string descripcion;
	public ImagenCacheable imagen;
	public int costeDinero;
	public int costeEscudos;
}

/// <summary>
/// Paquete de escudos o créditos de compra en la tienda de la plataforma.
/// </summary>
public class CambioPaquete
{
	public int id;
	/// <summary>
	/// Identificador del producto en la tienda de la plataforma.
	/// </summary>
	public string product;
	public string nombre;
	/// <summary>
	/// Precio ya formateado para mostrar.
	/// </summary>
	public string precio;
	public int escudos;
	public int dinero;
	/// <summary>
	/// Parte de escudos que va de regalo.
	/// </summary>
	public int gratis;
	public ImagenCacheable icono;
}

/// <summary>
/// Catálogos de paquetes ya descargados; null hasta la primera descarga.
/// </summary>
public static class Catalogo
{
	public static CambioPaquete[] Dinero;
	public static CambioPaquete[] Escudos;
}
