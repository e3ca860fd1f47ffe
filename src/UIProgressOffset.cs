using UnityEngine;

/// <summary>
/// Utilidad para configurar la posicion relativa de un objeto en terminos de un porcentaje
/// y a su vez, ancla el resultado a un valor en terminos de pixeles estilo  Flash
/// </summary>
public class UIProgressOffset : MonoBehaviour
{
    private float _lastProgress;

    private float _targetProgress;

    private float _curProgress;

    private float _secsRemaining;

    public float InitialXOffset;

    public float FinalXOffset;

    public float BaseWidth = 960f;

    public float AnimationSeconds = 0.5f;

    // Esta funcion sirve para establecer el estado del objeto

    #region Public methods
    public void Actualizar (float progress, bool anim)
    {
        // Starts from the position currently shown, so starting a new animation in the middle of
        // one causes no jump.
        _lastProgress = _curProgress;
        _targetProgress = progress;
        _secsRemaining = anim ? AnimationSeconds : 0;
    }

    // Reset to initial values
    public void Reset()
    {
        Actualizar (0, false);
    }
    #endregion   
	#region Unity messages 
    
    void Start()
    {
        Reset();
    }
    
    void Update()
    {
        // Check if we must animate and if so, at what step we should be currently
        if (_secsRemaining > 0)
        {
            _secsRemaining = Mathf.Max(0, _secsRemaining - Time.deltaTime);
            // Example: AnimationSeconds 0.5 with 0.125 s left gives alpha 0.75.
            float alpha = 1 - _secsRemaining/AnimationSeconds;
            _curProgress = Mathf.Lerp(_lastProgress, _targetProgress, alpha);
        }
        else
        {
            _curProgress = _targetProgress;
            _lastProgress = _targetProgress;
        }

        // Ya tenemos la posicion porcentual actual del objeto, pero se necesita ajustar la posicion del mismo
        // para que la distancia entre el origen y el objetivo estilo Flash
        // El razonamiento es el siguiente: en el editor de Flash, el desplazamiento en pixeles es relativo
        // al ANCHO DE PANTALLA; la posicion actual viene relativa al algoritmo de distancia que ya tenemos
        // Solo falta convertir lo uno a lo otro
        float aspectRatio = Screen.width / BaseWidth;
        float initialOffset = InitialXOffset * aspectRatio;
        float finalOffset = FinalXOffset * aspectRatio;
        Vector3 pos = transform.localPosition;
        // Progress is not clamped, so values outside 0..1 put the object beyond the two offsets.
        pos.x = initialOffset + (finalOffset - initialOffset) * _curProgress;
        transform.localPosition = pos;

	}
	
    #endregion
}
