/*
 * Fetches images through ImageManager into the sibling UITexture, either by a named entry of
 * Config.DiccionarioImagenes or from a given ImagenCacheable. Before each new load it releases the
 * previous image and cancels any pending request; OnDestroy does the same. A released image goes
 * back to the cache, or its texture is destroyed when caching is off. When an image arrives, it is
 * assigned and the texture is disabled for one frame to refresh it. Then receptorEventos receives
 * llamarAlTerminar with this component.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(UITexture))]
public class UIRemoteTexture : MonoBehaviour
{
    public GameObject receptorEventos;
    public string llamarAlTerminar;

	public bool Compressed;
	/// <summary>
	/// The image currently held, or null once released or before any load.
	/// </summary>
	private ImagenCacheable _remoteTexture;

    public string DictionaryEntry;
    public bool UseCache = true;
    /// <summary>
    /// -1 means no request is recorded.
    /// </summary>
    private int _currentRequestId = -1;

    public void LoadTextureSinVersion(string cdn, string texture)
    {
        // Requests the path with version 1; neither the image nor the request id is stored here.
        ImageManager.Instance.RequestImage(cdn, texture, 1, UseCache, Compressed, setImage);
    }

	private IEnumerator CargarTexturaDict()
	{
		// Waits frame by frame until configuration exists, since Start may run before it is
		// loaded.
		while(Config.ConfigActual == null) {
			yield return new WaitForEndOfFrame();
		}
		ImagenCacheable img = null;
		// A missing entry only logs a warning.
		if(Config.DiccionarioImagenes.TryGetValue(DictionaryEntry, out img)) {
			LoadTexture(Config.CDN, img);
		}
		else {
			Debug.LogWarning("UIRemoteTexture:CargarTexturaDict: No existe entrada " + DictionaryEntry);
		}
	}

	public void LoadFromDictionary(string entry)
	{
		DictionaryEntry = entry;
		StartCoroutine(CargarTexturaDict()); 
	}

    void Start()
    {
        if (string.IsNullOrEmpty(DictionaryEntry) == false)
        {
			StartCoroutine(CargarTexturaDict());
        }
    }

    private void ReleaseRemote()
    {
		if(_remoteTexture != null) {
        	// Cached images are released by path and version; uncached textures belong to this
        	// component and are destroyed.
        	if (UseCache)
        	{
        	    ImageManager.Instance.ReleaseImage(_remoteTexture.ruta, _remoteTexture.version);
        	}
        	else
        	{
        	    UITexture tex = this.GetComponent<UITexture>();
        	    GameObject.Destroy(tex.mainTexture);
        	}
			_remoteTexture = null;
		}
    }
    
    public void LoadTexture(string cdn, ImagenCacheable textura)
    {
        //pego la textura en el objeto
        if (this != null)
        {
            // A null textura or an empty path only logs a warning and keeps the current image.
            if (textura != null && string.IsNullOrEmpty(textura.ruta) == false)
            {
                ReleaseRemote();
                // A request still pending is cancelled, or its late callback would overwrite the new
                // image.
                if (_currentRequestId > -1)
                {
                    ImageManager.Instance.CancelRequest(_currentRequestId);
                }
                
                _remoteTexture = textura;
                // The id is kept so a later load or OnDestroy can cancel this request.
                _currentRequestId = ImageManager.Instance.RequestImage(cdn, textura.ruta, textura.version, UseCache, Compressed, setImage);
            }
            else
            {
                Debug.LogWarning("UIRemoteTexture:LoadTexture: null texture");
            }
        }
    }

    private void setImage(ImageManager.RequestStatus status, Texture2D texture)
    {
        // Any other status is ignored, and the current texture stays.
        if (status == ImageManager.RequestStatus.DONE || status == ImageManager.RequestStatus.DONE_CACHED)
        {
            UITexture tex = this.GetComponent<UITexture>();
            tex.mainTexture = texture;
			tex.MarkAsChanged();

			// A coroutine cannot be started on an inactive object, so the refresh is skipped then.
			if(this.gameObject.active) {
				StartCoroutine(Refresh(tex));
			}

            if (receptorEventos != null && string.IsNullOrEmpty(llamarAlTerminar) == false)
            {
                receptorEventos.SendMessage(llamarAlTerminar, this, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void OnDestroy()
    {
        ReleaseRemote();
        // Cancels the pending request so its callback does not reach the destroyed component.
        if (_currentRequestId > -1)
        {
            ImageManager.Instance.CancelRequest(_currentRequestId);
            _currentRequestId = -1;
        }
    }

	/// <summary>
	/// Disables the texture and enables it again at the end of the frame.
	/// </summary>
	private IEnumerator Refresh(UITexture tex) {
	  tex.enabled = false;
	  yield return new WaitForEndOfFrame();
	  tex.enabled = true;
	}
}
