using System.Collections.Generic;

/// <summary>
/// Fans del jugador y premios por número de fans (fans/getFans), con su código y el correo para
/// invitar.
/// </summary>
public class InfoFans
{
	public string codigofan;
	public string asuntomail;
	public string cuerpomail;
	public List<Fan> fans = new List<Fan>();
	public List<Premio> premios = new List<Premio>();

	/// <summary>
	/// El premio aún no conseguido que pide menos fans; null si ya tiene todos.
	/// </summary>
	public Premio GetProximoPremio()
	{
		int numFans = fans != null ? fans.Count : 0;
		Premio proximo = null;
		if (premios != null)
		{
			foreach (Premio premio in premios)
			{
				if (premio.sociosnecesarios > numFans && (proximo == null || premio.sociosnecesarios < proximo.sociosnecesarios))
				{
					proximo = premio;
				}
			}
		}
		return proximo;
	}
}
