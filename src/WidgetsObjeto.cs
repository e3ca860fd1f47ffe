/*
 * Groups the UI references of one item cell so ItemEquipableReparableController can fill them.
 * Serializable lets Unity assign this group as one nested field on a component. It holds widgets
 * for both equip and repair modes, and the controller sets only one mode's buttons on each redraw.
 */
using System;

using UnityEngine;

[Serializable]
public class WidgetsObjeto
{
    public UILabel lbNombre;
    public UISprite spFondo;
    public UISprite spBordeElegido;
    public UISprite spIconoRotura;
    public UIRemoteTexture spIconoItem;

    public GameObject BloqueoNivel;
    public UILabel lbNivelMinimoRequerido;

    public GameObject Incremento1;
    public UILabel lbIncremento1;
    public UISprite spIncremento1;
    
    public GameObject Incremento2;
    public UILabel lbIncremento2;
    public UISprite spIncremento2;
    
    public GameObject Incremento3;
    public UILabel lbIncremento3;
    public UISprite spIncremento3;

    public UISprite EstadoRotura;
    public UILabel lbEstadoRotura;

    public GameObject btnEquipar;
    public GameObject btnReparar;

    public GameObject btnRomper;

    public UILabel lbCosteReparar;
}
