/*
 * Builds floating text effects from a copy of a reference label, parented under a new effect
 * object that carries position and color tweens. Start plays every tweener on that object. When
 * isAutodestruible is set, Start hooks the tweener with the largest delay plus duration to call
 * Terminar, which destroys the effect. The presets add their tweens in the same call that creates
 * the object, before its Start runs, so Start sees them.
 */
using UnityEngine;

public class UIEffect : MonoBehaviour
{
    public bool isAutodestruible;

    private void Start()
    {
        UITweener tweenLargo = null;
        float largo = 0f;
        foreach (UITweener tween in this.GetComponents<UITweener>())
        {
            // The first tweener is always taken; after that, only a strictly larger delay plus
            // duration replaces it, so a tie keeps the earlier one. With the presets, 0.5 s and 1
            // s, the color tween is chosen.
            if (tweenLargo == null || tween.delay + tween.duration > largo)
            {
                largo = tween.delay + tween.duration;
                tweenLargo = tween;
            }
            tween.Play(true);
        }

        if (isAutodestruible)
        {
            // Only the longest tweener gets the callback, so destruction waits for the last tween
            // to end.
            tweenLargo.eventReceiver = this.gameObject;
            tweenLargo.callWhenFinished = "Terminar";
        }
    }

    private static UIEffect CrearLabel(UILabel referencia, string texto, bool autodestruir)
    {
        // The effect object is a sibling of the reference label, and the new label is moved under
        // it just below.
        UIEffect effect = NGUITools.AddChild<UIEffect>(referencia.transform.parent.gameObject);
        effect.isAutodestruible = autodestruir;

        UILabel label = UtilidadesNGUI.CrearLabel(referencia.transform.parent.gameObject,
                                                  texto,
                                                  referencia.font);

        label.transform.parent = effect.transform;
        // World position is copied after reparenting, so the new label sits exactly over the
        // reference.
        label.transform.position = referencia.transform.position;
        // One depth above the reference, so it draws on top.
        label.depth = referencia.depth + 1;
        label.pivot = referencia.pivot;
        return effect;
    }

    public static void PresetAnimacionBajando(UILabel origen, string texto, float offset)
    {
        PresetAnimacionBajando(origen, texto, offset, true);
    }

    public static void PresetAnimacionBajando(UILabel origen, string texto, float offset, bool autodestruir)
    {
        UIEffect effect = UIEffect.CrearLabel(origen, texto, autodestruir);

        TweenPosition pos = effect.gameObject.AddComponent<TweenPosition>();
        pos.from = effect.transform.localPosition;
        // Slides down by offset in local units over 0.5 s with ease-out, while the color fades
        // alpha from 1 to 0 over 1 s.
        pos.to = effect.transform.localPosition + new Vector3(0, -offset, 0);
        pos.duration = 0.5f;
        pos.method = UITweener.Method.EaseOut;

        TweenColor col = effect.gameObject.AddComponent<TweenColor>();
        col.from = new Color(0.87f, 0.21f, 0.25f, 1);  // rojo
        col.to = new Color(0.87f, 0.21f, 0.25f, 0);  // rojo
        col.duration = 1f;
    }

    public static void PresetAnimacionSubiendo(UILabel origen, string texto, float offset)
    {
        PresetAnimacionSubiendo(origen, texto, offset, true);
    }

    public static void PresetAnimacionSubiendo(UILabel origen, string texto, float offset, bool autodestruir)
    {
        UIEffect effect = UIEffect.CrearLabel(origen, texto, autodestruir);

        TweenPosition pos = effect.gameObject.AddComponent<TweenPosition>();
        // TweenPosition works in local space, so the positions are local ones.
        pos.from = effect.transform.localPosition;
        // Same as the downward preset, but it rises by offset and uses a different color.
        pos.to = effect.transform.localPosition + new Vector3(0, offset, 0);
        pos.duration = 0.5f;
        pos.method = UITweener.Method.EaseOut;

        TweenColor col = effect.gameObject.AddComponent<TweenColor>();
        col.from = new Color(0.007f, 0.53f, 0.93f, 1);  // celeste
        col.to = new Color(0.007f, 0.53f, 0.93f, 0);  // celeste
        col.duration = 1f;
    }

    public void Terminar()
    {
        // Destroys the whole effect object, label child included.
        Destroy(this.gameObject);
    }
}
