/*
 * Every Interval seconds, plays all child tweeners in TweenGroup in the Forward direction,
 * resetting them first if Reset is set. With PingPong, it then plays them the other way after the
 * longest one's delay plus duration plus PingPongInterval.
 */
using UnityEngine;
using System.Collections;

public class UITweenPeriodActivator : MonoBehaviour {

    public int TweenGroup = 1;

    public float Interval = 1.0f;
	/// <summary>
	/// Counted down by Update.
	/// </summary>
	private float _secondsLeft;
    public bool Forward = true;
    public bool PingPong;
    public float PingPongInterval;
    public bool Reset;

    void Start()
    {
        _secondsLeft = Interval;
    }

    IEnumerator ActivateTweens()
    {
        UITweener longest = null;
        foreach (UITweener tween in GetComponentsInChildren<UITweener>())
        {
            if (tween.tweenGroup == TweenGroup)
            {
                tween.enabled = true;
                if (Reset)
                {
                    tween.Reset();
                }
                tween.Play(Forward);
                if (longest == null)
                {
                    longest = tween;
                }
                else if (longest.delay + longest.duration < tween.delay + tween.duration)
                {
                    longest = tween;
                }
            }
        }

        if (PingPong)
        {
            // Example: a longest tweener with delay 0.2 and duration 1, plus a PingPongInterval of
            // 0.5, gives a 1.7 s wait.
            yield return new WaitForSeconds(longest.delay + longest.duration + PingPongInterval);
            // Children are gathered again after the wait, so tweeners added or removed meanwhile
            // are taken into account.
            foreach (UITweener tween in GetComponentsInChildren<UITweener>())
            {
                if (tween.tweenGroup == TweenGroup)
                {
                    tween.Play(!Forward);
                }
            }
        }
    }

    void Update()
    {
        _secondsLeft -= Time.deltaTime;
        if (_secondsLeft <= 0)
        {
            // Restarts at the full Interval, dropping any overshoot. A new coroutine starts each
            // time, even if an earlier ping-pong is still waiting.
            _secondsLeft = Interval;
            this.StartCoroutine("ActivateTweens");
        }
    }
}
