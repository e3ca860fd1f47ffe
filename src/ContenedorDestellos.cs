/*
 * Plays short, randomised flash effects on up to five flash objects. Activar first hides every
 * flash, then turns on each flash whose flag is set. Each activated flash gets its rotation, scale
 * and alpha tweens reconfigured with values picked around the inspector ranges, and all of them
 * share one picked duration. The alpha tween reports back to DesactivarObjeto on this object, so a
 * flash with a TweenAlpha hides itself when its fade ends. Start hides all flashes, so none is
 * visible until Activar runs.
 */
using System;
using UnityEngine;

public class ContenedorDestellos : MonoBehaviour
{
       public GameObject DestelloAtaque;

       public GameObject DestelloDefensa;

       public GameObject DestelloMoral;

       public GameObject DestelloTecnica;

       public GameObject DestelloVelocidad;

       /// <summary>
       /// Base start and end alpha. Each flash picks its own value within plus or minus half of
       /// AlphaJitter around these.
       /// </summary>
       public float AlphaFrom;

       public float AlphaTo;

       /// <summary>
       /// Full width of the random range, not a half-width. A jitter of 0.2 spreads values 0.1
       /// either side.
       /// </summary>
       public float AlphaJitter;

       public Vector3 ScaleFrom;

       public Vector3 ScaleTo;

       public Vector3 ScaleJitter;

       /// <summary>
       /// Only the z components of the rotation values are used, and only as absolute values.
       /// </summary>
       public Vector3 RotationFrom;

       public Vector3 RotationTo;

       public Vector3 RotationJitter;

       /// <summary>
       /// Base tween length in seconds. With the defaults, each flash lasts between 0.15 and 0.25
       /// seconds.
       /// </summary>
       public float Duration = 0.2f;

       public float DurationJitter = 0.1f;

       /// <summary>
       /// Returns a uniform random value in [value - jitter/2, value + jitter/2]. For example,
       /// value 0.2 and jitter 0.1 give something in 0.15–0.25, and a jitter of 0 returns value
       /// unchanged.
       /// </summary>
       private float GetJittered(float value, float jitter)
       {
              return UnityEngine.Random.Range(value - jitter / 2f, value + jitter / 2f);
       }

       /// <summary>
       /// Each axis is jittered independently, so a uniform ScaleFrom can come out non-uniform.
       /// </summary>
       private Vector3 GetJittered(Vector3 vec, Vector3 jitter)
       {
              return new Vector3(this.GetJittered(vec.x, jitter.x), this.GetJittered(vec.y, jitter.y), this.GetJittered(vec.z, jitter.z));
       }

       private void Start()
       {
              this.Desactivar();
       }

       private void ActivarDestello(GameObject destello)
       {
              NGUITools.SetActive(destello, true);
              // One duration is picked per flash and shared by all three tweens, so rotation,
              // scale and fade finish together.
              float duracion = this.GetJittered(this.Duration, this.DurationJitter);
              TweenRotationAlternative tweenRotacion = destello.GetComponent<TweenRotationAlternative>();
              if (tweenRotacion != null)
              {
                     Vector3 rotacionDesde = this.GetJittered(this.RotationFrom, this.RotationJitter);
                     Vector3 rotacionHasta = this.GetJittered(this.RotationTo, this.RotationJitter);
                     // Mathf.Abs keeps the angle non-negative when jitter pushes it below zero.
                     // For example, a picked z of -10 becomes 10.
                     tweenRotacion.from = new Vector3(0f, 0f, Mathf.Abs(rotacionDesde.z));
                     tweenRotacion.to = new Vector3(0f, 0f, Mathf.Abs(rotacionHasta.z));
                     tweenRotacion.duration = duracion;
                     // Reset before Play restarts the tween from its new from value, even if an
                     // earlier run had not finished.
                     tweenRotacion.Reset();
                     tweenRotacion.Play(true);
              }
              TweenScale tweenEscala = destello.GetComponent<TweenScale>();
              if (tweenEscala != null)
              {
                     tweenEscala.from = this.GetJittered(this.ScaleFrom, this.ScaleJitter);
                     tweenEscala.to = this.GetJittered(this.ScaleTo, this.ScaleJitter);
                     tweenEscala.duration = duracion;
                     tweenEscala.Reset();
                     tweenEscala.Play(true);
              }
              TweenAlpha tweenAlpha = destello.GetComponent<TweenAlpha>();
              if (tweenAlpha != null)
              {
                     tweenAlpha.from = this.GetJittered(this.AlphaFrom, this.AlphaJitter);
                     tweenAlpha.to = this.GetJittered(this.AlphaTo, this.AlphaJitter);
                     tweenAlpha.duration = duracion;
                     tweenAlpha.Reset();
                     tweenAlpha.Play(true);
                     // When the fade finishes, NGUI calls DesactivarObjeto on this GameObject,
                     // passing the tween. That hides the flash it sits on. A flash without a
                     // TweenAlpha stays visible until the next Desactivar.
                     tweenAlpha.callWhenFinished = "DesactivarObjeto";
                     tweenAlpha.eventReceiver = base.gameObject;
              }
       }

       public void Activar(bool ataque, bool defensa, bool moral, bool velocidad, bool tecnica)
       {
              // Clearing everything first means each call shows exactly the flags passed, not a
              // mix with the previous call.
              this.Desactivar();
              if (ataque)
              {
                     this.ActivarDestello(this.DestelloAtaque);
              }
              if (defensa)
              {
                     this.ActivarDestello(this.DestelloDefensa);
              }
              if (moral)
              {
                     this.ActivarDestello(this.DestelloMoral);
              }
              if (tecnica)
              {
                     this.ActivarDestello(this.DestelloTecnica);
              }
              if (velocidad)
              {
                     this.ActivarDestello(this.DestelloVelocidad);
              }
       }

       public void Desactivar()
       {
              NGUITools.SetActive(this.DestelloAtaque, false);
              NGUITools.SetActive(this.DestelloDefensa, false);
              NGUITools.SetActive(this.DestelloMoral, false);
              NGUITools.SetActive(this.DestelloVelocidad, false);
              NGUITools.SetActive(this.DestelloTecnica, false);
       }

       /// <summary>
       /// obj is the finished TweenAlpha. Because that tween was fetched with GetComponent on the
       /// flash itself, its gameObject is the flash being hidden.
       /// </summary>
       public void DesactivarObjeto(Component obj)
       {
              NGUITools.SetActive(obj.gameObject, false);
       }
}
