/*
 * Shop state for boosters that adds nothing to the base state's entry behaviour.
 */
using UnityEngine;

public class GUITiendaPotenciadores : GUIEstadoBase {


    public override void BeginState()
    {
        base.BeginState();
    }

}
