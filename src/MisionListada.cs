/*
 * Fills a mission row from a Mision and its rewards. A click queues a mission message whose
 * callback is the mission's OnCambiarSeccion.
 */
using UnityEngine;

public class MisionListada : MonoBehaviour
{
	public WidgetsMision widgets;
	public Mision misionActual;

	public void Asignar(Mision mision)
	{
		misionActual = mision;
		widgets.lbTitulo.text = mision.titulo;
		widgets.lbTexto.text = mision.texto;	

		widgets.widgetsRecompensas.Configurar (mision.recompensa.escudos, mision.recompensa.creditos, mision.recompensa.fama, mision.recompensa.objetos, mision.recompensa.materiales);
	}

	public void OnClick()
	{
		// The mission's own handler is passed as the callback, so what follows the message is
		// decided by that mission.
		ColaMensajes.EncolarMensajeObtencionesMisiones(misionActual, misionActual.OnCambiarSeccion, true);
	}
}

[System.Serializable]
public class WidgetsMision{
	public UILabel lbTitulo;
	public UILabel lbTexto;
	public UISprite spFondo;
	public UIBloqueRecompensas widgetsRecompensas;
}
