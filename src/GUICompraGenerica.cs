/*
 * Declares a front panel that adds nothing to GUIPanelesFront's behaviour.
 */
using UnityEngine;

public class GUICompraGenerica : GUIPanelesFront
{
}
