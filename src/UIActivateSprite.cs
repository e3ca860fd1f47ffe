/*
 * On an OnActivate message, sets the sprite to the active or inactive name. Only on activation
 * does it also send MethodName to ActivateTarget after ActivateDelay seconds. The _activating flag
 * stops a second activation from starting another delayed send while one is still waiting.
 */
using UnityEngine;
using System.Collections;

public class UIActivateSprite : MonoBehaviour
{
    public UISprite Sprite;
    public string ActiveSpriteName;
    public string InactiveSpriteName;
    public GameObject ActivateTarget;
    public string MethodName;
    public float ActivateDelay = 0.5f;
    /// <summary>
    /// True from the start of the coroutine until the message has been sent.
    /// </summary>
    private bool _activating = false;

    IEnumerator StartActivate(bool active)
    {
        _activating = true;
        yield return new WaitForSeconds(ActivateDelay);
        // With RequireReceiver, Unity logs an error if nothing on the target has a method with
        // this name.
        ActivateTarget.SendMessage(MethodName, active, SendMessageOptions.RequireReceiver);
        _activating = false;
    }

    /// <summary>
    /// Disabling stops the coroutine before it clears the flag, so it is cleared here.
    /// </summary>
    void OnDisable()
    {
        _activating = false;
    }

    private void OnActivate(bool active)
    {
        if (Sprite != null)
        {
            if (active)
            {
                Sprite.spriteName = ActiveSpriteName;
            }
            else
            {
                Sprite.spriteName = InactiveSpriteName;
            }
        }

        if (ActivateTarget != null)
        {
            // Deactivation only swaps the sprite and sends no message.
            if (active && !_activating)
            {
                StartCoroutine(StartActivate(active));
            }
        }
    }
}
