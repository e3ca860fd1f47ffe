using System.Collections;
using UnityEngine;

/// <summary>
/// Cámara que hace capturas a petición. La captura se toma al final del fotograma en que se pide:
/// hasta entonces ScreenShotReady es false. La captura es una textura del tamaño pedido leída de la
/// pantalla.
/// </summary>
public class ScreenshotCamera : MonoBehaviour
{
    public bool ScreenShotReady { get; private set; }

    /// <summary>
    /// Última captura terminada (se puede codificar a PNG).
    /// </summary>
    public Texture2D LastScreenShot { get; private set; }

    private int _peticion;

    public void RequestScreenshot(int ancho, int alto)
    {
        ScreenShotReady = false;
        StartCoroutine(Capturar(++_peticion, ancho, alto));
    }

    IEnumerator Capturar(int peticion, int ancho, int alto)
    {
        yield return new WaitForEndOfFrame();
        // Una petición posterior deja esta sin efecto
        if (peticion == _peticion)
        {
            LastScreenShot = new Texture2D(ancho, alto);
            LastScreenShot.ReadPixels(new Rect(0, 0, ancho, alto), 0, 0);
            LastScreenShot.Apply();
            ScreenShotReady = true;
        }
    }
}
