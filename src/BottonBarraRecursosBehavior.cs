/// <summary>
/// Configura el comportamiento de los botoness de los recursos que abren tiendas.
/// </summary>
using UnityEngine;

public class BottonBarraRecursosBehavior : MonoBehaviour {

	/// <summary>
	/// Opción que realiza el botón de la barra.
	/// </summary>
	public EOpcionesBarraRecursos opcion;
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Money and shields open shops; energy and tickets ask for confirmation showing the recharge
	/// cost.
	/// </summary>
	void OnClick()
	{
		switch(opcion)
		{
		case EOpcionesBarraRecursos.Dinero:
			ColaMensajes.EncolarMensajeTiendaDinero();
			break;
		case EOpcionesBarraRecursos.Escudos:
			ColaMensajes.EncolarMensajeTiendaEscudos();
			break;
		case EOpcionesBarraRecursos.Energia:
			string textoEnergia = I18N.GetString("mensaje_recarga_energia_cuerpo").ToUpper();
			
			// The body text is uppercased before formatting, so its placeholder receives the
			// configured cost unchanged.
			ColaMensajes.EncolarMensajeConfirmacion(
					I18N.GetString("mensaje_recarga_energia_titulo"),
					string.Format(textoEnergia,Config.ConfigActual.config.costerecargaenergia),
					"aviso_energia", RecargarEnergia);
			break;
		case EOpcionesBarraRecursos.Tickets:
			string textoTickets = I18N.GetString("mensaje_recarga_tickets_cuerpo").ToUpper();
			
			ColaMensajes.EncolarMensajeConfirmacion(
					I18N.GetString("mensaje_recarga_tickets_titulo"),
					string.Format(textoTickets,Config.ConfigActual.config.costerecargatickets),
					"aviso_tickets",RecargarTickets);
			break;
		}
	}
	
	/// <summary>
	/// The recharge request is sent only when the player accepts.
	/// </summary>
	void RecargarEnergia(bool acept)
	{
		if(acept)
			DatosJugador.RecargarEnergia();
	}
	void RecargarTickets(bool acept)
	{
		if(acept)
			DatosJugador.RecargarTickets();
	}
}
