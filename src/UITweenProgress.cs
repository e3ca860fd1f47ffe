/*
 * Drives step indicators from an integer progress. SetProgress marks each object whose index is at
 * most the progress as on. UpdateStates then plays each object's tweens forward or back and adds a
 * forward-then-back flash for objects that are on. Awake must size the state arrays before
 * SetProgress runs, and Start sets -1 so every object begins off.
 */
using UnityEngine;
using System.Collections;


public class UITweenProgress : MonoBehaviour
{
    #region Variables
    public bool AlwaysActivate = true;

    public GameObject[] Objects;

    public bool ResetObjects = false;

    private bool[] _objectStates;
    private bool[] _newStates;
    private int _progress;
    #endregion

    IEnumerator PlayRotate(GameObject obj)
    {

        // Plays the tweens forward, waits the returned duration, then plays them back, giving one
        // pulse.
        float time = UtilidadesNGUI.PlayAllTweens(obj, true, false, 1);
        yield return new WaitForSeconds(time);
        time = UtilidadesNGUI.PlayAllTweens(obj, false, false, 1);
        yield return new WaitForSeconds(time);
    }
    private void UpdateStates()
    {
        for (int i = 0; i < Objects.Length; i++)
        {
            // With AlwaysActivate set, every object replays on each SetProgress; otherwise only
            // objects whose state changed replay.
            if ((AlwaysActivate || _objectStates[i] != _newStates[i]))
            {
                UtilidadesNGUI.PlayAllTweens(Objects[i], (_newStates[i]), ResetObjects);
                if (_newStates[i])
                {
                    Debug.Log("Activating flash");
                    StartCoroutine(PlayRotate(Objects[i]));
                }
                _objectStates[i] = _newStates[i];
            }
        }
    }


    #region Unity functions
    void Awake()
    {
        _newStates = new bool[Objects.Length];
        _objectStates = new bool[Objects.Length];
        _progress = 0;
    }
    #endregion

    /// <summary>
    /// Returns current progress
    /// </summary>
    public int Progress
    {
        get {return _progress;}
    }
    /// <summary>
    /// Sets the current progress and plays the tweens of the objects up to it
    /// </summary>
    public void SetProgress(int prog)
    {
        _progress = prog;

        for (int i = 0; i < Objects.Length; i++)
        {
            // The bound is inclusive: progress 2 turns on objects 0, 1 and 2, and -1 turns all of
            // them off.
            _newStates[i] = (i <= _progress);
        }
        UpdateStates();
    }

    void Start()
    {
        SetProgress(-1);
    }
}
