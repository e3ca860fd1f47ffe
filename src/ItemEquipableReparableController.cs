/*
 * Fills one item cell in equip mode or repair mode, chosen by isEquipar. The overload taking an
 * Item stores it, and the parameterless one redraws from that stored item: name, icon, up to three
 * stat increments, and an equipped border. An equipped item also loses its break button. Equip
 * mode adds the level lock and a condition icon in the corner. Repair mode shows the repair button
 * and cost, the durability and a background chosen by condition. The button handlers pass the
 * stored item to panelEquiparRomper.
 */
using UnityEngine;

public class ItemEquipableReparableController : MonoBehaviour
{
    public WidgetsObjeto widgets;
    public PanelEquiparRepararController panelEquiparRomper;

    public bool isEquipar;

    /// <summary>
    /// Item the cell shows and its buttons act on; must be set before the parameterless redraw is
    /// called.
    /// </summary>
    Item objetoMostrado;

    public void ActualizarComponenteSlot(Item objeto)
    {
        objetoMostrado = objeto;
        
        ActualizarComponenteSlot();
    }

    public void ActualizarComponenteSlot()
    {
        widgets.lbNombre.text = objetoMostrado.nombre;
        if (objetoMostrado.imagen != null)
        {
            widgets.spIconoItem.LoadTexture(Config.CDN, objetoMostrado.imagen);
        }

        // Increments 0, 1 and 2 each fill their own row, and a null result hides that row; an item
        // with one increment shows only the first row.
        DatoIncremento incremento = objetoMostrado.GetIncremento(0);
		if (incremento != null) 
		{
            NGUITools.SetActive(widgets.Incremento1, true);
			// Non-negative values get a "+" and negatives keep their own sign: 5 gives "+5", 0
			// gives "+0", -3 gives "-3".
			widgets.lbIncremento1.text = (incremento.Mejora >= 0 ? "+" : string.Empty) +   incremento.Mejora.ToString ();
			// The icon sprite name is built from the attribute, so each attribute needs a sprite
			// named this way.
			widgets.spIncremento1.spriteName = "icono-habilidad-" + incremento.Atributo;
        }
        else
        {
            NGUITools.SetActive(widgets.Incremento1, false);
        }
		
		incremento = objetoMostrado.GetIncremento(1);
		if (incremento != null) 
		{
            NGUITools.SetActive(widgets.Incremento2, true);
			widgets.lbIncremento2.text = (incremento.Mejora >= 0 ? "+" : string.Empty) +  incremento.Mejora.ToString ();
			widgets.spIncremento2.spriteName = "icono-habilidad-" + incremento.Atributo;
        }
        else
        {
            NGUITools.SetActive(widgets.Incremento2, false);
        }
		
		incremento = objetoMostrado.GetIncremento(2);
		if (incremento != null) 
		{
            NGUITools.SetActive(widgets.Incremento3, true);
			widgets.lbIncremento3.text = (incremento.Mejora >= 0 ? "+" : string.Empty) +   incremento.Mejora.ToString ();
			widgets.spIncremento3.spriteName = "icono-habilidad-" + incremento.Atributo;
        }
        else
        {
            NGUITools.SetActive(widgets.Incremento3, false);
        }
		

        // The border marks the equipped item, and hiding the break button keeps an equipped item
        // from being broken from this cell.
        bool isEquipado = DatosJugador.Jugador.equipo.GetEquipado(objetoMostrado);
        NGUITools.SetActive(widgets.spBordeElegido.gameObject, isEquipado);
        NGUITools.SetActive(widgets.btnRomper, !isEquipado);

        if (isEquipar)
        {
            NGUITools.SetActive(widgets.btnEquipar.gameObject, !isEquipado);

            // Disabled above the player's level and enabled again otherwise, so a reused cell
            // follows its item; OnEquipar checks the level again anyway.
            UIImageButton img = widgets.btnEquipar.GetComponent<UIImageButton>();
            img.isDisabled = objetoMostrado.nivel > DatosJugador.Jugador.recursos.nivel;
            NGUITools.SetActive(widgets.BloqueoNivel, objetoMostrado.nivel > DatosJugador.Jugador.recursos.nivel);
            widgets.lbNivelMinimoRequerido.text = I18N.GetString("nivel").ToUpper() + " " + objetoMostrado.nivel.ToString();


            // The corner icon is shown again here and hidden only for a perfect item, so a reused
            // cell follows its item.
            NGUITools.SetActive(widgets.spIconoRotura.gameObject, true);
            // Three outcomes: Deteriorado gets its own icon, Perfecto hides the icon, and any
            // other state shows the destroyed icon.
            if (objetoMostrado.GetEstadoDuracion() == EEstadoDuracion.Deteriorado)
            {
                widgets.spIconoRotura.spriteName = "icono-esquina-deteriodado";
            }
            else if (objetoMostrado.GetEstadoDuracion() == EEstadoDuracion.Perfecto)
            {
                NGUITools.SetActive(widgets.spIconoRotura.gameObject, false);
            }
            else
            {
                widgets.spIconoRotura.spriteName = "icono-esquina-destruido";
            }
        }
        else
        {
            // Repair is offered for any state except Perfecto.
            NGUITools.SetActive(widgets.btnReparar.gameObject, objetoMostrado.GetEstadoDuracion() != EEstadoDuracion.Perfecto);
            widgets.lbCosteReparar.text = objetoMostrado.ObtenerPuntosReparacion().ToString();
            // Durability reads as current over maximum; 3 and 10 give "3/10 ", and the condition
            // name in parentheses is added below.
            widgets.lbEstadoRotura.text = objetoMostrado.duracionactual.ToString()+"/"+objetoMostrado.duracionmaxima.ToString()+ " ";

            if(objetoMostrado.GetEstadoDuracion() == EEstadoDuracion.Deteriorado)
            {
                widgets.spFondo.spriteName = "bg-celda-grande-allo";
                widgets.lbEstadoRotura.text += "(" + I18N.GetStringCap("deteriorado") + ")";
                widgets.EstadoRotura.spriteName = "iconito-deteriodado";
            }
            else if (objetoMostrado.GetEstadoDuracion() == EEstadoDuracion.Perfecto)
            {
                widgets.spFondo.spriteName = "bg-celda-grande-negro";
                widgets.lbEstadoRotura.text += "(" + I18N.GetStringCap("perfecto") + ")";
                // Grey text marks a perfect item.
                widgets.lbEstadoRotura.color = new Color(0.6f,0.6f,0.6f,1);
                widgets.EstadoRotura.spriteName = "iconito-reparar";
            }
            else
            {
                widgets.spFondo.spriteName = "bg-celda-grande-rojo";
                widgets.lbEstadoRotura.text += "(" + I18N.GetStringCap("roto") + ")";
                widgets.EstadoRotura.spriteName = "iconito-roto";
                
            }

        }
    }

    public void OnRomper()
    {
        panelEquiparRomper.OnRomper(objetoMostrado);
    }
    public void OnEquipar()
    {
        // An item above the player's level is ignored; one at exactly the player's level can be
        // equipped.
        if (objetoMostrado.nivel <= DatosJugador.Jugador.recursos.nivel)
        {
            panelEquiparRomper.OnEquipar(objetoMostrado);
        }
    }
    public void OnReparar()
    {
        panelEquiparRomper.OnReparar(objetoMostrado);
    }
}
