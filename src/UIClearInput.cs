/*
 * Empties the sibling UIInput's text on its first selection event, then never again.
 */
using UnityEngine;

public class UIClearInput : MonoBehaviour
{
	public bool ClearInput = true;
	
	void OnSelect(bool selected)
	{
		if(ClearInput)
		{
			this.GetComponent<UIInput>().text = string.Empty;
			ClearInput = false;
		}
	}
}
