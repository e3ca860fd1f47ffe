/*
 * Static helpers that create a label under a parent and play or stop the tweeners of one group.
 * The play helpers enable each matching tweener, optionally reset it, and play it. They return the
 * largest delay plus duration, so callers know how long to wait. The NoRec versions look only at
 * the object itself, the others include its children, and overloads without a group use group 0.
 */
using UnityEngine;

public class UtilidadesNGUI : MonoBehaviour
{
    public static UILabel CrearLabel(GameObject parent, string text, UIFont fuente)
    {
        // The default size is 64.
        return CrearLabel(parent, text, fuente, 64f);
    }

    public static UILabel CrearLabel(GameObject parent, string text, UIFont fuente, float size)
    {
        UILabel label = NGUITools.AddChild<UILabel>(parent);
        label.font = fuente;
        label.text = text;
        // Size is set through local scale on x and y, and z stays 1.
        label.transform.localScale = new Vector3(size, size, 1);

        return label;
    }

    public static float PlayAllTweens(GameObject obj, bool forward, bool reset, int group)
    {
        // Stays 0 when no tweener matches.
        float longest = 0;
        UITweener[] tweens = obj.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < tweens.Length; ++i)
        {
            UITweener tween = tweens[i];

            // If the tweener's group matches, we can toggle it
            if (tween.tweenGroup == group)
            {
                tween.enabled = true;
                if (reset)
                {
                    tween.Reset();
                }
                tween.Play(forward);
                // Example: tweeners of 0.5 s and 1 s with delay 0.2 give 0.5 and 1.2, so 1.2 is
                // returned.
                float tweenlength = tween.duration + tween.delay;
                if (tweenlength > longest)
                {
                    longest = tweenlength;
                }
            }
        }

        return longest;
    }

    public static void StopAllTweens(GameObject obj, bool reset, int group)
    {
        UITweener[] tweens = obj.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < tweens.Length; ++i)
        {
            UITweener tween = tweens[i];

            // If the tweener's group matches, we can toggle it
            if (tween.tweenGroup == group)
            {
                // The reset happens before the tweener is disabled.
                if (reset)
                {
                    tween.Reset();
                }
                tween.enabled = false;
            }
        }
    }

    public static float PlayAllTweens(GameObject obj, bool forward, bool reset)
    {
        return PlayAllTweens(obj, forward, reset, 0);
    }

    public static float PlayAllTweensNoRec(GameObject obj, bool forward, bool reset, int group)
    {
        float longest = 0f;
        // Only the tweeners on obj itself, not on its children.
        UITweener[] tweens = obj.GetComponents<UITweener>();
        for (int i = 0; i < tweens.Length; ++i)
        {
            UITweener tween = tweens[i];

            // If the tweener's group matches, we can toggle it
            if (tween.tweenGroup == group)
            {
                tween.enabled = true;
                if (reset)
                {
                    tween.Reset();
                }
                tween.Play(forward);
                float tweenlength = tween.duration + tween.delay;
                if (tweenlength > longest)
                {
                    longest = tweenlength;
                }
            }
        }

        return longest;
    }

    public static float PlayAllTweensNoRec(GameObject obj, bool forward, bool reset)
    {
        return PlayAllTweensNoRec(obj, forward, reset, 0);
    }
}
