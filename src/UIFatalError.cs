/*
 * At start, shows the fatal error stored in PlayerPrefs on this object's label, or "No error!"
 * when none is stored, then deletes the key so the message appears once.
 */
using UnityEngine;

public class UIFatalError : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		UILabel label = this.GetComponent<UILabel>();
		if(label!=null) {
			label.text = PlayerPrefs.GetString("FTBDebug.FatalError","No error!");
			PlayerPrefs.DeleteKey("FTBDebug.FatalError");
		}
	}
}
