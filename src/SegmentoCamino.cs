/*
 * One piece of a drawn path. UnitHUD places it at an origin transform plus an offset, and
 * ActualizarCoordenadas rotates it toward its end point and stretches and tiles its texture to the
 * distance. Awake caches the components, and both SetReferencias methods must be called before
 * ActualizarCoordenadas.
 */
using UnityEngine;

public class SegmentoCamino : MonoBehaviour 
{	public float divisorTileado;
	public float alturaTile;
	UnitHUD seguidor;
	UITexture grafico;
	Transform fin;
	Transform referenciaLocalDestino;
	public Vector3 OffsetOrigen
	{
		get
		{return seguidor.offset;}
		set
		{seguidor.offset=value;}
	}
	void Awake()
	{
		seguidor = this.GetComponent<UnitHUD>();
		grafico = this.GetComponentInChildren<UITexture>();
	}

	public void SetReferenciasOrigen(Transform origen, Vector3 offsetOrigen)
	{
		seguidor.target = origen;
		seguidor.offset = offsetOrigen;
	}

	public void SetReferenciasDestino(Transform _fin, Transform _localOffset)
	{
		fin = _fin;
		referenciaLocalDestino=_localOffset;
	}

	public void ActualizarCoordenadas()
	{
		Vector3 desde = this.transform.localPosition;
		Vector3 hasta = fin.localPosition;
		if(referenciaLocalDestino!=null)
			hasta-=referenciaLocalDestino.localPosition;
		Vector3 vector = hasta-desde;
		float longitud = vector.magnitude;
		transform.rotation = Quaternion.FromToRotation(new Vector3(1, 0, 0),  vector);

		grafico.transform.localScale = new Vector3(longitud, alturaTile, 0);
		// For example, a vector (3, 0, 4) has length 5: the texture is scaled to 5 wide and, with
		// divisorTileado 2.5, repeats twice.
		grafico.uvRect = new Rect(grafico.uvRect.x, grafico.uvRect.y, longitud / divisorTileado, grafico.uvRect.height);
	}

	
}
