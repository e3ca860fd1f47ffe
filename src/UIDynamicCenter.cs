/*
 * Moves the object so that the bounds of its widgets are offset from CenterPosition by half their
 * size on the chosen axes. This runs at Start and on request. Reposition(false) defers the move to
 * the next LateUpdate, after that frame's Update calls.
 */
using UnityEngine;

public class UIDynamicCenter : MonoBehaviour
{
    private bool _Reposition;
    public EAlign align = EAlign.Both;
    public Vector3 CenterPosition = Vector3.zero;

    private void Start()
    {
        this.DoReposition();
    }

    public void Reposition(bool now)
    {
        if (now)
        {
            this.DoReposition();
        }
        else
        {
            this._Reposition = true;
        }
    }

    private void DoReposition()
    {
        // The bounds are relative to this transform, and extents are half the size.
        Bounds b = NGUIMath.CalculateRelativeWidgetBounds(base.transform);
        Vector3 center = CenterPosition;
        // Example: with CenterPosition.x 0 and widgets 200 wide, extents.x is 100, so x becomes
        // -100.
        center.x -= ((align == EAlign.Both) || (align == EAlign.HorizontalOnly)) ? b.extents.x : 0;
        center.y -= ((align == EAlign.Both) || (align == EAlign.VerticalOnly)) ? b.extents.y : 0;
        // z keeps the current local depth, and CenterPosition.z is ignored.
        center.z = base.transform.localPosition.z;
        base.transform.localPosition = center;
    }

    private void LateUpdate()
    {
        if (this._Reposition)
        {
            this.DoReposition();
            this._Reposition = false;
        }
    }
}
