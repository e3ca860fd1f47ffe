/*
 * Loads one of two remote icons into this object's UITexture once configuration images exist.
 * Update polls each frame until the texture is empty and Config.Imagenes is set, then makes a
 * single request for the chosen icon.
 */
using UnityEngine;

[RequireComponent(typeof(UIRemoteTexture))]
public class UIRemoteSystemIcon : MonoBehaviour
{
    public SystemRemoteIcons icono;

    private UIRemoteTexture remoteTextura;
    private UITexture uiTextura;
    private bool cargaSolicitada;

    void Start()
    {
        remoteTextura = this.gameObject.GetComponent<UIRemoteTexture>();
        uiTextura = this.GetComponent<UITexture>();
        // The object is removed if no UIRemoteTexture is found.
        if (remoteTextura == null)
        {
            Destroy(this.gameObject);
            return;
        }
    }

    void Update()
    {
        if (cargaSolicitada == false)
        {
            // Polling continues while the texture already holds an image or the config is not
            // ready. An icono value other than the two handled ones still sets the flag, and no
            // request is made.
            if (remoteTextura != null
                && uiTextura.mainTexture == null
                && Config.Imagenes != null)
            {
                //cargo el icono de fondo si eligieron mostrar
                if (icono == SystemRemoteIcons.FondoPuntos)
                {
                    // The background comes from an entry of the image dictionary, and the shield
                    // from a field of Config.Imagenes.
                    remoteTextura.LoadTexture(Config.CDN, Config.DiccionarioImagenes["fondoestadiopuntos"]);
                }

                //cargo el icono de escudo
                if (icono == SystemRemoteIcons.IconoEscudo)
                {
                    remoteTextura.LoadTexture(Config.CDN, Config.Imagenes.iconoescudo);
                }

                // Set once the conditions are met, so at most one request is made.
                cargaSolicitada = true;
            }
        }
    }
}
