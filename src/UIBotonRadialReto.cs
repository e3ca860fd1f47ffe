/*
 * Animates five radial fill sprites for stats. Actualizar stores each sprite's current fill as the
 * start value and the given values as targets. Update then interpolates toward the targets over
 * SegundosAnimacion, or lands on them at once when no animation is asked for. Awake must run first
 * to fetch the UIFilledSprite components that both methods use.
 */
using UnityEngine;

public class UIBotonRadialReto : MonoBehaviour
{
    public GameObject RadialAtaque;

    public GameObject RadialDefensa;

    public GameObject RadialMoral;

    public GameObject RadialTecnica;

    public GameObject RadialVelocidad;

    private float _segundosRestantes = 0;

    private UIFilledSprite _rad_ataque;
    private UIFilledSprite _rad_defensa;
    private UIFilledSprite _rad_velocidad;
    private UIFilledSprite _rad_moral;
    private UIFilledSprite _rad_tecnica;

    private float _target_ataque;
    private float _target_defensa;
    private float _target_velocidad;
    private float _target_moral;
    private float _target_tecnica;

    private float _prev_ataque;
    private float _prev_defensa;
    private float _prev_velocidad;
    private float _prev_moral;
    private float _prev_tecnica;

    public float SegundosAnimacion = 1;

    private void Awake()
    {
        // Get NGUI components for images
        _rad_ataque = RadialAtaque.GetComponent<UIFilledSprite>();
        _rad_defensa = RadialDefensa.GetComponent<UIFilledSprite>();
        _rad_moral = RadialMoral.GetComponent<UIFilledSprite>();
        _rad_tecnica = RadialTecnica.GetComponent<UIFilledSprite>();
        _rad_velocidad = RadialVelocidad.GetComponent<UIFilledSprite>();
    }

    public void Actualizar(float ataque, float defensa, float moral, float tecnica, 
                           float velocidad, bool anim)
    {
        // Because each bar starts from the fill shown right now, a new call made mid-animation
        // continues smoothly from where the bar is.
        _prev_ataque = _rad_ataque.fillAmount;
        _prev_defensa = _rad_defensa.fillAmount;
        _prev_velocidad = _rad_velocidad.fillAmount;
        _prev_moral = _rad_moral.fillAmount;
        _prev_tecnica = _rad_tecnica.fillAmount;

        _target_ataque = ataque;
        _target_defensa = defensa;
        _target_moral = moral;
        _target_tecnica = tecnica;
        _target_velocidad = velocidad;
        // Zero remaining seconds makes the next Update compute alpha 1, so the bars land on the
        // targets at once.
        _segundosRestantes = anim ? SegundosAnimacion : 0;
    }

    public void Start()
    {
        Reset();
    }

    public void Update()
    {
        if (_segundosRestantes >= 0)
        {
            _segundosRestantes = Mathf.Max(_segundosRestantes - Time.deltaTime, 0);
            // alpha rises from 0 to 1 as time runs out. With SegundosAnimacion 1 and 0.25 s left
            // it is 0.75, so a bar going from 0.2 to 0.6 shows 0.5.
            float alpha = 1 - _segundosRestantes/SegundosAnimacion;

            _rad_ataque.fillAmount = Mathf.Lerp(_prev_ataque, _target_ataque, alpha);
            _rad_defensa.fillAmount = Mathf.Lerp(_prev_defensa, _target_defensa, alpha);
            _rad_moral.fillAmount = Mathf.Lerp(_prev_moral, _target_moral, alpha);
            _rad_tecnica.fillAmount = Mathf.Lerp(_prev_tecnica, _target_tecnica, alpha);
            _rad_velocidad.fillAmount = Mathf.Lerp(_prev_velocidad, _target_velocidad, alpha);
        }
        else 
        {
            _segundosRestantes = 0;
            _rad_ataque.fillAmount = _target_ataque;
            _rad_defensa.fillAmount = _target_defensa;
            _rad_moral.fillAmount = _target_moral;
            _rad_tecnica.fillAmount = _target_tecnica;
            _rad_velocidad.fillAmount = _target_velocidad;
            _prev_ataque = _target_ataque;
            _prev_defensa = _target_defensa;
            _prev_moral = _target_moral;
            _prev_tecnica = _target_tecnica;
            _prev_velocidad = _target_velocidad;        
        }
    }

    public void Reset ()
    {
        // Snaps every bar to empty without animation. Start calls it, so the bars stay at 0 until
        // the first Actualizar.
        Actualizar(0, 0, 0, 0, 0, false);
    }

}
