/*
 * At start, labels a country entry with its name in uppercase. On click, it sends the Pais to the
 * method named InvocarMetodo on InvocarObjeto, if that object is set.
 */
using UnityEngine;
using static UtilidadesRedConfig;

public class UIPaisSeleccionable : MonoBehaviour
{
	public Pais Pais;
	public GameObject InvocarObjeto;
	public string InvocarMetodo;

	void Start ()	
	{
		this.Actualizar();
	}
	
	void Actualizar ()
	{
		UILabel label = this.GetComponentInChildren<UILabel>();
		label.text = this.Pais.texto.ToUpper();
	}
	
	void OnClick () {
		Debug.Log("Click!");
		if(InvocarObjeto!=null) {
			InvocarObjeto.SendMessage( InvocarMetodo , this.Pais );
		}
	}
}
