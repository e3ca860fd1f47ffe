/// <summary>
/// Plain data holders: Fan, whose ToString puts the name and level on two lines, and Premio, with
/// its sociosnecesarios count.
/// </summary>
public class Fan {
	public string nombre;
	public int nivel;
	public int idpersonaje;
	public string cdn;
	public ImagenCacheable escudo;
	public Fan() {
	}
	public override string ToString() {
		return nombre + "\nNivel: " + nivel;
	}
}

public class Premio {
	public string descripcion;
	public ImagenCacheable imagen;
	public int sociosnecesarios;
	public Premio() {
	}
}
