/*
 * Drives one recipe card in the crafting lists. Each Asignar overload fills it through
 * AsignarBase, which sets the name, icon, component costs, special frame, fabrication frame,
 * background and buttons from the recipe. Update counts the fabrication time down locally every
 * frame and switches the card to its ready look once the time passes zero. Button handlers forward
 * to ControladorMateriales when it is set and to ControladorObjetos otherwise. The serializable
 * Widgets classes group the widget references assigned on the prefab.
 */
using UnityEngine;
using System;

public class RecetaCrafteableController : MonoBehaviour 
{	
	public WidgetsMaterialCrafteable widgets;
	public GUIMateriales ControladorMateriales;
	public GUIObjetos ControladorObjetos;
	
	/// <summary>
	/// Set by AsignarBase; Update changes its tsTiempoFabricacion directly, so the countdown lives
	/// on the recipe object.
	/// </summary>
	Receta recetaActual;
	
	/// <summary>
	/// Starts hidden; IncrementosToggle flips it and ShowIncrementos applies it.
	/// </summary>
	bool incrementosShow = false;
	
	//Para actualizar el tiempo del marco de recetas en fabricacion
	public void Update()
	{
		if(recetaActual != null && recetaActual.tiempofabricacion != null)
		{
			// Frame time becomes ticks at 10,000,000 per second; for example, deltaTime 0.02
			// subtracts 200,000 ticks.
			if(recetaActual.tsTiempoFabricacion > TimeSpan.Zero)
			{
				//disminuimos el tiempo para evitar la llamada a los segundos del servidor
				recetaActual.tsTiempoFabricacion -= new TimeSpan((long)(Time.deltaTime * TimeSpan.TicksPerSecond));
				widgets.Fabricando.lbTiempoFabricacion.text = recetaActual.tsTiempoFabricacion.ToStringFormatShortPrecise();	
			}
			else if(recetaActual.tsTiempoFabricacion < TimeSpan.Zero)
			{	
				recetaActual.tsTiempoFabricacion = TimeSpan.Zero;
				widgets.Fabricando.lbTiempoFabricacion.text = I18N.GetString("crafting_listo").ToUpper();	
				
				NGUITools.SetActive(widgets.Fabricando.goParaRecoger, true);
				NGUITools.SetActive(widgets.Fabricando.goAunFabricando, false);
				NGUITools.SetActive(widgets.Fabricando.goMarcoCompleto, true);
				NGUITools.SetActive(widgets.Fabricando.goMarcoFabricando, false);			
			}
		}	
	}
	
	private void AsignarBase(Receta receta)
	{
		recetaActual = receta;
		//nombre
		widgets.lbNombre.text = receta.nombreResultado;
		//imagen 
		if(receta.imagen != null) 
		{
			// With no image the icon keeps whatever texture it already has.
			widgets.spIcono.LoadTexture(Config.CDN,receta.imagen);
		}
		
		//fondo, sin completar o no
		ActualizarCostes();
		ActualizarMarcoRecetaEspecial();
		// Also converts tiempofabricacion into tsTiempoFabricacion, which Update then counts down,
		// so each rebuild restarts from the recipe's value.
		ActualizarMarcoRecetaEnFabricacion();

        // The open background needs enough materials and no fabrication in progress.
        widgets.spFondo.spriteName = recetaActual.MaterialesSuficientes() && recetaActual.tiempofabricacion == null? "celda-crafting-abierto" : "celda-crafting";
        
        ActualizarBotones();
	}
	
	public void Asignar(RecetaMaterial receta)
	{
		AsignarBase(receta);
		
		// Material cards are never level-locked, and hiding the more-info icon means the
		// increments panel stays in its initial hidden state.
		NGUITools.SetActive(widgets.BloqueadoNivel, false);

		ShowIncrementos();
		
		NGUITools.SetActive(widgets.spMasInfo.gameObject, false);
	}
	
	public void Asignar(RecetaObjeto receta)
	{
		AsignarBase(receta);

		// Locked when the recipe level is above the player's; for example, level 5 for a level 3
		// player.
		NGUITools.SetActive(widgets.BloqueadoNivel, receta.nivel > DatosJugador.Jugador.recursos.nivel);
		
		widgets.lbNivelMinimoObjeto.text = I18N.GetString("nivel").ToUpper() + " " + receta.nivel;
		
		//Asignamos los incrementos 
		widgets.incrementos.Configurar(receta.incrementos);
		ShowIncrementos();
	}
	
	/// <summary>
	/// Checks run in order: in fabrication shows no buttons; special, or unique and short of
	/// materials, shows the padlock; enough materials shows craft with its energy cost; anything
	/// else shows buy-and-craft with its shield cost.
	/// </summary>
	private void ActualizarBotones()
	{

		bool materialesSuficientes = recetaActual.MaterialesSuficientes();

		//Si ya se esta fabricando no se muestra ningun boton
		if(recetaActual.tiempofabricacion != null){
			NGUITools.SetActive(widgets.Botones.goCandado, false);
			NGUITools.SetActive(widgets.Botones.goFabricar, false);
			NGUITools.SetActive(widgets.Botones.goComprarFabricar, false);
		}
		else if(recetaActual.isEspecial || (!materialesSuficientes && recetaActual.unico))
		{
			NGUITools.SetActive(widgets.Botones.goCandado, true);
			NGUITools.SetActive(widgets.Botones.goFabricar, false);
			NGUITools.SetActive(widgets.Botones.goComprarFabricar, false);
		}
		else if(materialesSuficientes)
		{
			NGUITools.SetActive(widgets.Botones.goCandado, false);
			NGUITools.SetActive(widgets.Botones.goFabricar, true);
			NGUITools.SetActive(widgets.Botones.goComprarFabricar, false);
			
			widgets.Botones.lbCosteFabricar.text = recetaActual.energiaFabricacion.ToString();
		}
		else
		{
			NGUITools.SetActive(widgets.Botones.goCandado, false);
			NGUITools.SetActive(widgets.Botones.goFabricar, false);
			NGUITools.SetActive(widgets.Botones.goComprarFabricar, true);
			
			widgets.Botones.lbCosteComprarFabricar.text = recetaActual.EscudosNecesariosParaComprarSegunDisponibles().ToString();
		}
		
	
	}
	
	
	
	private void ActualizarMarcoRecetaEspecial()
	{
		if(recetaActual.isEspecial)
		{
			// Expiry is in seconds converted to ticks; for example, 3600 becomes one hour, and a
			// null expiry shows "--".
			widgets.Especial.lbCosteEspecial.text = recetaActual.costeDesbloquear.ToString();
            if (recetaActual.tiempocaducidad == null)
            {
                widgets.Especial.lbTiempoEspecial.text = "--";
            }
            else
            {
                widgets.Especial.lbTiempoEspecial.text = (new TimeSpan((long)recetaActual.tiempocaducidad * TimeSpan.TicksPerSecond)).ToStringFormatShort();
            }
			
			NGUITools.SetActive(widgets.Especial.goEspecial, true);
		}
		else
		{
			NGUITools.SetActive(widgets.Especial.goEspecial, false);
		}
	}
	
	
	
	private void ActualizarMarcoRecetaEnFabricacion()
	{
		if(recetaActual.tiempofabricacion != null)
		{
			widgets.Fabricando.lbCosteTerminarYa.text = recetaActual.EscudosNecesariosParaTermnarFabricacionYa().ToString();
			// Seconds become ticks; for example, 90 becomes 900,000,000 ticks, or 1 min 30 s.
			recetaActual.tsTiempoFabricacion = new TimeSpan((long)recetaActual.tiempofabricacion * TimeSpan.TicksPerSecond);
			widgets.Fabricando.lbTiempoFabricacion.text = recetaActual.tsTiempoFabricacion.ToStringFormatShortPrecise();
			
			NGUITools.SetActive(widgets.Fabricando.goFabricando, true);
			
			// Still in progress only while time is above zero; zero or less shows the
			// ready-to-collect frames at once.
			bool fabricando = recetaActual.tsTiempoFabricacion > TimeSpan.Zero;
			
			NGUITools.SetActive(widgets.Fabricando.goParaRecoger, !fabricando);
			NGUITools.SetActive(widgets.Fabricando.goAunFabricando, fabricando);
			NGUITools.SetActive(widgets.Fabricando.goMarcoCompleto, !fabricando);
			NGUITools.SetActive(widgets.Fabricando.goMarcoFabricando, fabricando);			
			
		}
		else
		{
			NGUITools.SetActive(widgets.Fabricando.goFabricando, false);
		}
	}
	
	/// <summary>
	/// Fills up to three component slots from GetComponente(0..2), each showing available over
	/// needed. For example, 3/5 gets the incomplete color and no tick, while 5/5 gets the complete
	/// color and a tick. A slot is hidden when its component is null.
	/// </summary>
	private void ActualizarCostes()
	{
		
		//Mirar si ya se esta fabricando
		if(recetaActual.tiempofabricacion != null){
			
			NGUITools.SetActive(widgets.Costes.goCoste1, false);
			NGUITools.SetActive(widgets.Costes.goCoste2, false);
			NGUITools.SetActive(widgets.Costes.goCoste3, false);
			NGUITools.SetActive(widgets.Costes.spSuma1, false);
			NGUITools.SetActive(widgets.Costes.spSuma2, false);
			
			// In fabrication no costs apply, so the slot filling below is skipped.
			return;
		}
		
		//Θίση 0 =====
		MaterialInventario minv = recetaActual.GetComponente(0);
		
		if(minv != null)
		{
			widgets.Costes.spCoste1.LoadTexture(Config.CDN,minv.imagen);
			widgets.Costes.lbCoste1.text = minv.disponibles.ToString() + "/" + minv.cantidad.ToString();
			widgets.Costes.lbCoste1.color = minv.disponibles >= minv.cantidad ? 
				widgets.Costes.clTextoCompleto : widgets.Costes.clTextoIncompleto;			
			widgets.Costes.spFondo1.spriteName = minv.disponibles >= minv.cantidad ? "item-completado" : "item-sin-completar";
			
			NGUITools.SetActive(widgets.Costes.goCoste1, true);
			NGUITools.SetActive(widgets.Costes.goTick1, minv.disponibles >= minv.cantidad);
		}
		else
		{
			NGUITools.SetActive(widgets.Costes.goCoste1, false);
		}
		
		//Θίση 1 =====
		minv = recetaActual.GetComponente(1);
		
		if(minv != null)
		{
			widgets.Costes.spCoste2.LoadTexture(Config.CDN,minv.imagen);
			widgets.Costes.lbCoste2.text = minv.disponibles.ToString() + "/" + minv.cantidad.ToString();
			widgets.Costes.lbCoste2.color = minv.disponibles >= minv.cantidad ? 
				widgets.Costes.clTextoCompleto : widgets.Costes.clTextoIncompleto;			
			widgets.Costes.spFondo2.spriteName = minv.disponibles >= minv.cantidad ? "item-completado" : "item-sin-completar";
			
			// The first plus sign sits before the second slot, so it is shown and hidden with that
			// slot; spSuma2 does the same for the third.
			NGUITools.SetActive(widgets.Costes.spSuma1, true);
			NGUITools.SetActive(widgets.Costes.goCoste2, true);
			NGUITools.SetActive(widgets.Costes.goTick2, minv.disponibles >= minv.cantidad);
		}
		else
		{
			NGUITools.SetActive(widgets.Costes.spSuma1, false);
			NGUITools.SetActive(widgets.Costes.goCoste2, false);
		}
		
		//Θίση 2 =====
		minv = recetaActual.GetComponente(2);
		
		if(minv != null)
		{
			widgets.Costes.spCoste3.LoadTexture(Config.CDN,minv.imagen);
			widgets.Costes.lbCoste3.text = minv.disponibles.ToString() + "/" + minv.cantidad.ToString();
			widgets.Costes.lbCoste3.color = minv.disponibles >= minv.cantidad ? 
				widgets.Costes.clTextoCompleto : widgets.Costes.clTextoIncompleto;
			widgets.Costes.spFondo3.spriteName = minv.disponibles >= minv.cantidad ? "item-completado" :  "item-sin-completar";
			
			NGUITools.SetActive(widgets.Costes.spSuma2, true);
			NGUITools.SetActive(widgets.Costes.goCoste3, true);
			NGUITools.SetActive(widgets.Costes.goTick3, minv.disponibles >= minv.cantidad);
		}
		else
		{
			NGUITools.SetActive(widgets.Costes.spSuma2, false);
			NGUITools.SetActive(widgets.Costes.goCoste3, false);
		}

	}
	
	
	
	/// <summary>
	/// ControladorMateriales set means a materials card; otherwise the objects screen is assumed to
	/// be assigned.
	/// </summary>
	public void OnDesbloqueoEspecial()
	{
		if(ControladorMateriales != null)
		{
			ControladorMateriales.OnDesbloqueoEspecial(recetaActual);
		}
		else
		{
			ControladorObjetos.OnDesbloqueoEspecial(recetaActual);
		}
	}
	
	public void OnFabricar()
	{
        // Checked at click time, so a card can turn into a buy-and-craft request if materials
        // changed since the card was built.
        if (recetaActual.MaterialesSuficientes())
		{
			if(ControladorMateriales != null)
			{
				ControladorMateriales.OnFabricar(recetaActual);
			}
			else
			{
				ControladorObjetos.OnFabricar(recetaActual);
			}
		}
		else
		{
			if(ControladorMateriales != null)
			{
				ControladorMateriales.OnComprarYFabricar(recetaActual);
			}
			else
			{
				ControladorObjetos.OnComprarYFabricar(recetaActual);
			}
		}
		
	}
	
	/// <summary>
	/// Always routes to ControladorObjetos. With time left it asks to finish now; with none left it
	/// collects the result.
	/// </summary>
	public void OnTerminarYa()
	{
		if(recetaActual.tiempofabricacion != null)
		{
			//Si queda tiempo
			if(recetaActual.tsTiempoFabricacion > TimeSpan.Zero)
			{				
				ControladorObjetos.OnTerminarYa(recetaActual);
			}
			else //no queda tiempo, lo recogemos
			{
				ControladorObjetos.OnRecoger(recetaActual);
			}
		}
	}
	
	public void IncrementosToggle()
	{
		incrementosShow = !incrementosShow;
		ShowIncrementos();
	}
	
	/// <summary>
	/// The icon sprite reflects the current state, so calling this after Asignar keeps the icon and
	/// panel consistent.
	/// </summary>
	public void ShowIncrementos()
	{
		widgets.incrementos.Show(incrementosShow);
		widgets.spMasInfo.spriteName = incrementosShow ? "icono-mas-info-volver" : "icono-mas-info";
	}
}

/// <summary>
/// Serializable so these references can be assigned on the prefab in the inspector.
/// </summary>
[System.Serializable]
public class WidgetsMaterialCrafteable{
	
	//Parte superior
	public UILabel lbNombre;
	public UIRemoteTexture spIcono;
	public UISprite spFondo;
	
	//Marco receta especial si no hay no esta activo
	public WidgetsMaterialCrafteableEspecial Especial;
	
	//Bloqueado por nivel
	public GameObject BloqueadoNivel;
	public UILabel lbNivelMinimoObjeto;
	
	public UISprite spMasInfo;
	
	//Marco receta en fabricacion, si no hay esta desactivado
	public WidgetsMaterialCrafteableMarcoFabricacion Fabricando;
	
	public WidgetsMaterialCrafteableBotones Botones;
	
	public UIIncrementos incrementos;
	
	//Costes fabricación
	public WidgetsMaterialCrafteableCostes Costes;
}


[System.Serializable]
public class WidgetsMaterialCrafteableCostes{
	
	/// <summary>
	/// The three slots match component indices 0, 1 and 2 in ActualizarCostes.
	/// </summary>
	public GameObject goCoste1;
	public GameObject goTick1;
	public UILabel lbCoste1;
	public UIRemoteTexture spCoste1;
	public UISprite spFondo1;
	
	public GameObject spSuma1;
	
	public GameObject goCoste2;
	public GameObject goTick2;
	public UILabel lbCoste2;
	public UIRemoteTexture spCoste2;
	public UISprite spFondo2;

	public GameObject spSuma2;
	
	public GameObject goCoste3;
	public GameObject goTick3;
	public UILabel lbCoste3;
	public UIRemoteTexture spCoste3;
	public UISprite spFondo3;
	
	//Color de los textos con materiales suficientes o parciales
	public Color clTextoCompleto;
	public Color clTextoIncompleto;
}
