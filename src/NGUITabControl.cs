/*
 * Tab tied to a UICheckbox. When checked, it shows its Panel, hides the previously active panel
 * unless this tab sits inside it, slides Selector to its own position, and optionally broadcasts
 * InvocarMetodo. All tabs share the static PanelActivo. Reactivar, broadcast to a panel when it is
 * shown, re-applies the checked state and prefers a saved default tab name.
 */
using UnityEngine;

public class NGUITabControl : MonoBehaviour {

	public static UIPanel PanelActivo=null;
	
	public TweenPosition Selector;
	public UIPanel Panel;
	public string nombre;
	
	UICheckbox check;
	
	public GameObject InvocarObjeto;
	public string InvocarMetodo;
	public Color ColorActivo = new Color(0.9f, 0.66f, 0.18f);
	
	void Awake()
	{
		check =	gameObject.GetComponent<UICheckbox>();
		if(check==null)
		{
			FTBDebug.LogError("Soy un NGUITabControl miserable sin UICheckbox");
			return;
		}
	}
	
	void Reactivar()
	{
		if(PlayerPrefs.HasKey("NGUITabControl_Defaulttab"))
		{
			// When the key exists, only the tab whose nombre matches is checked; every other tab
			// receiving Reactivar is unchecked.
			check.isChecked = nombre.Equals(PlayerPrefs.GetString("NGUITabControl_Defaulttab"));
		}
		UnityEngine.Debug.Log("Reactivando GUITabControl "+name);
		if(check.isChecked)
		{
			OnActivate();
		} else
		{
			UnityEngine.Debug.Log("Desactivando panel "+Panel.name);
			NGUITools.SetActive(Panel.gameObject, false);
		}
	}
	
	void OnActivate()
	{
		if(check.isChecked)
		{
			// Panels are only deactivated when a different one was active before and this tab is
			// not inside it (a checked tab in a panel just shown must not hide that panel).
			if(PanelActivo!=null && PanelActivo != Panel && !transform.IsChildOf(PanelActivo.transform))
				NGUITools.SetActive(PanelActivo.gameObject, false);
			
			if(Panel!=null)
			{
				NGUITools.SetActive(Panel.gameObject, true);
			}
			PanelActivo = Panel;
			// Tabs nested inside this panel re-evaluate their own state, so their inner panels
			// open or close to match.
			Panel.BroadcastMessage("Reactivar", SendMessageOptions.DontRequireReceiver);
			
			
			
			MoverSelector();
			if(InvocarObjeto!=null && !string.IsNullOrEmpty(InvocarMetodo))
				InvocarObjeto.BroadcastMessage(InvocarMetodo, check.isChecked,SendMessageOptions.DontRequireReceiver);
		}
	}
	
	void MoverSelector()
	{
		if(Selector!=null)
		{
			Selector.from = Selector.transform.localPosition;
			Selector.to = transform.localPosition;
			Selector.Reset();
			Selector.Play(true);
		}		
	}
}
