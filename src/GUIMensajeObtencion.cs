/*
 * Shows what the player obtained: a bought or crafted item, a crafting schema, a crafted material,
 * materials from breaking an item, a fans reward, or a received or completed mission.
 * ConfigurarWidgets first hides the increments, rewards and manager area, then fills title, text,
 * icon and extras for the message's tipoElementoRecibido. OnAceptar and OnCancelar close the panel
 * and report true or false to the callback.
 */
using System.Collections.Generic;
using UnityEngine;
using System;


public class GUIMensajeObtencion : GUIPanelesFront
{
    public WidgetsMensajeObtencion widgets;
    public GameObject btnCancelar;


    protected override void ConfigurarWidgets(MensajeGUI msg)
    {
        base.ConfigurarWidgets(msg);
        // Any message that is not a MensajeGUIObtencion makes this cast throw
        // InvalidCastException.
        MensajeGUIObtencion mensaje = (MensajeGUIObtencion)msg;
        // Hiding the extras first keeps a previous message's increments, rewards or manager area
        // from showing under a different type.
        OcultarIncrementos();
        OcultarRecompensas();
        NGUITools.SetActive(widgets.goElementosManager, false);
        // Cancel is offered only when there is a callback to report the choice to.
        NGUITools.SetActive(btnCancelar, msg.callback != null);



        if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.ItemIndividual)
        {
			// Bought and crafted items differ only in their translation keys, each formatted with
			// the item name.
			if (mensaje.comprado)
			{
				widgets.lbTitulo.text = string.Format(I18N.GetString("compradoitemexitotitulo"), mensaje.itemRecibido.nombre);
				widgets.lbMensaje.text = string.Format(I18N.GetString("compradoitemexitodescripcion"), mensaje.itemRecibido.nombre);
			}else{
            	widgets.lbTitulo.text = string.Format(I18N.GetString("fabricadoitemexitotitulo"), mensaje.itemRecibido.nombre);
            	widgets.lbMensaje.text = string.Format(I18N.GetString("fabricadoitemexitodescripcion"), mensaje.itemRecibido.nombre);
			}

            CargarIncrementos(mensaje.itemRecibido);
			
			// When the item has no image, spIconoItem is not touched here.
			if(mensaje.itemRecibido.imagen != null){
            	widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.itemRecibido.imagen);
			}
        }
        else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.EsquemaCrafting)
        {
            widgets.lbTitulo.text = string.Format(I18N.GetString("obtenidoesquematitulo"), mensaje.esquemaObtenido.nombreResultado);
            widgets.lbMensaje.text = string.Format(I18N.GetString("obtenidoesquemadescripcion"), mensaje.esquemaObtenido.nombreResultado);
			if(mensaje.esquemaObtenido.imagen != null){
            widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.esquemaObtenido.imagen);
			}
        }
        else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.MaterialIndividual)
        {
            // A crafted material takes its name and image from esquemaObtenido, not itemRecibido.
            widgets.lbTitulo.text = string.Format(I18N.GetString("fabricadomaterialexitotitulo"), mensaje.esquemaObtenido.nombreResultado);
            widgets.lbMensaje.text = string.Format(I18N.GetString("fabricadomaterialexitodescripcion"), mensaje.esquemaObtenido.nombreResultado);
			if(mensaje.esquemaObtenido.imagen != null){
            widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.esquemaObtenido.imagen);
			}
        }
        else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.MaterialesVariosRomper)
        {
            // Breaking names the broken item and lists the received materials in the rewards
            // block.
            widgets.lbTitulo.text = string.Format(I18N.GetString("resultadosroturatitulo"), mensaje.itemRecibido.nombre);
            widgets.lbMensaje.text = string.Format(I18N.GetString("resultadosroturadescripcion"), mensaje.itemRecibido.nombre);
            CargarMateriales(mensaje.materialesRecibidos);
			if(mensaje.itemRecibido.imagen != null){
            widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.itemRecibido.imagen);
			}
        }
        else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.PremioPorFans)
        {
            widgets.lbTitulo.text = string.Format(I18N.GetString("obtenidopremioporfanstitulo"), mensaje.premioFans.descripcion);
            widgets.lbMensaje.text = string.Format(I18N.GetString("obtenidopremioporfansdescripcion"), mensaje.premioFans.descripcion);
			if(mensaje.premioFans.imagen != null){
            widgets.spIconoItem.LoadTexture(Config.CDN, mensaje.premioFans.imagen);
			}
        }
        else if (mensaje.tipoElementoRecibido == TiposElementosObtenibles.MisionRecibida || mensaje.tipoElementoRecibido == TiposElementosObtenibles.MisionCompletada)
        {
            widgets.lbTitulo.text = mensaje.mision.titulo;
            widgets.lbMensaje.text = mensaje.mision.texto;
            NGUITools.SetActive(widgets.goElementosManager, true);
            widgets.spIconoManager.LoadTexture(Config.CDN, mensaje.tipoElementoRecibido == TiposElementosObtenibles.MisionRecibida ? Config.Imagenes.managerrecibemision : Config.Imagenes.managerterminamision);
            widgets.widgetsRecompensas.Configurar(mensaje.mision.recompensa.escudos,mensaje.mision.recompensa.creditos,mensaje.mision.recompensa.fama,mensaje.mision.recompensa.objetos,mensaje.mision.recompensa.materiales);
            

        }
    }

    /// <summary>
    /// Fills up to three slots from GetIncremento(0), (1) and (2), hiding each slot whose increment
    /// is null. Non-negative values get a plus sign: Mejora 5 shows "+5", 0 shows "+0" and -3 shows
    /// "-3". The sprite name is "icono-habilidad-" followed by the attribute.
    /// </summary>
    void CargarIncrementos(Item itemRecibido)
    {
        DatoIncremento dato = itemRecibido.GetIncremento(0);
        if (dato != null)
        {
            NGUITools.SetActive(widgets.Incremento1.goElemento, true);
            widgets.Incremento1.lbTexto.text = (dato.Mejora >= 0 ? "+" : string.Empty) + dato.Mejora.ToString();
            widgets.Incremento1.spIcono.spriteName = "icono-habilidad-" + dato.Atributo;
        }
        else { NGUITools.SetActive(widgets.Incremento1.goElemento, false); }

        dato = itemRecibido.GetIncremento(1);
        if (dato != null)
        {
            NGUITools.SetActive(widgets.Incremento2.goElemento, true);
            widgets.Incremento2.lbTexto.text = (dato.Mejora >= 0 ? "+" : string.Empty) + dato.Mejora.ToString();
            widgets.Incremento2.spIcono.spriteName = "icono-habilidad-" + dato.Atributo;
        }
        else { NGUITools.SetActive(widgets.Incremento2.goElemento, false); }

        dato = itemRecibido.GetIncremento(2);
        if (dato != null)
        {
            NGUITools.SetActive(widgets.Incremento3.goElemento, true);
            widgets.Incremento3.lbTexto.text = (dato.Mejora >= 0 ? "+" : string.Empty) + dato.Mejora.ToString();
            widgets.Incremento3.spIcono.spriteName = "icono-habilidad-" + dato.Atributo;
        }
        else { NGUITools.SetActive(widgets.Incremento3.goElemento, false); }

    }

    void OcultarIncrementos()
    {
        NGUITools.SetActive(widgets.Incremento1.goElemento, false);
        NGUITools.SetActive(widgets.Incremento2.goElemento, false);
        NGUITools.SetActive(widgets.Incremento3.goElemento, false);
    }


    void CargarMateriales(List<MaterialInventario> materialesRecibidos)
    {
        // Only materials are shown. Shields, credits and fame are zero and objects null.
        widgets.widgetsRecompensas.Configurar(0,0,0,null,materialesRecibidos);
    }

    void OcultarRecompensas()
    {
        // Zeros and nulls leave the rewards block empty.
        widgets.widgetsRecompensas.Configurar(0, 0, 0, null, null);
    }



    public void OnAceptar()
    {
        // The panel closes before the callback, so anything the callback opens survives.
        OnCerrar();

        if (this.mensajeActual.callback != null)
        {
            this.mensajeActual.callback(true);
        }
    }

    public void OnCancelar()
    {
        OnCerrar();

        if (this.mensajeActual.callback != null)
        {
            this.mensajeActual.callback(false);
        }
    }
}


[Serializable]
public class WidgetsMensajeObtencion
{
    public UILabel lbMensaje;
    public UILabel lbTitulo;
	public UIRemoteTexture spIconoItem;
    public UIRemoteTexture spIconoManager;    
    public GameObject goElementosManager;
    public WidgetsElementosBasico Incremento1;
    public WidgetsElementosBasico Incremento2;
    public WidgetsElementosBasico Incremento3;
    public UIBloqueRecompensas widgetsRecompensas;
}
