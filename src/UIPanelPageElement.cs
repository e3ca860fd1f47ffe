/*
 * A page entry for the controller: OnSelect plays its group 0 tweens forward and OnDeSelect plays
 * them backward, without resetting them.
 */
using UnityEngine;

public class UIPanelPageElement : MonoBehaviour
{
    public int PageNumber;

    void Reactivar()
    {

    }

    public void OnDeSelect()
    {
        UtilidadesNGUI.PlayAllTweens(this.gameObject, false, false);
    }

    public void OnSelect()
    {
        UtilidadesNGUI.PlayAllTweens(this.gameObject, true, false);
    }
}
