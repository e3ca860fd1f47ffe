/*
 * Boot sequence run as one coroutine from Start. It waits for network reachability, pings the
 * server until the status handler reports it open, fetches an anonymous ticket with a 10 second
 * limit, then waits for the config with no limit. The config then drives language setup, asset
 * bundle downloads counted through LoadedBundle and _loadedLevels, push setup and image downloads,
 * before the Login scene loads. Most failures reload this same scene, which reruns the whole
 * sequence. Network callbacks report back only through fields such as ServerOpen and Ready and
 * through the static ticket and config.
 */
using System.Collections;
using FTB;
using UnityEngine;

/// <summary>
/// Controlador de la precarga inicial al juego, busca hacer las operaciones necesarias de precarga
/// </summary>
public class GUIPreload : MonoBehaviour
{
    /// <summary>
    /// Canidad de segundos de delay entre pasos, en caso de no querer uso de carga progresiva
    /// </summary>
    public float StepDelay = 1.0f;

    /// <summary>
    /// Seconds the bundle download may go without any increase in reported progress before the
    /// scene reloads to retry.
    /// </summary>
    public float DownloadStallMax = 60.0f;

    /// <summary>
    /// Levels to preload
    /// </summary>
    public string[] Levels;

    /// <summary>
    /// Ready to go
    /// </summary>
    public bool Ready;

    public string CDN;

    /// <summary>
    /// Set by ServerStatusCallback and polled by both Pinger and the preload loop.
    /// </summary>
    public bool ServerOpen;

    /// <summary>
    /// False during the first ping phase, so a bad status there only shows text while pinging goes
    /// on; once true, the same statuses reload the scene.
    /// </summary>
    public bool PingChecked;

    /// <summary>
    /// Current Number of files preloaded
    /// </summary>
    private int _loadedLevels;

    /// <summary>
    /// Label ref generally informing what's going on
    /// </summary>
    public UILabel _statusLabel;

    #region Private handling

    private void SetStatus(string text)
    {
        if (_statusLabel != null)
        {
            _statusLabel.text = text;
        }
    }

    /// <summary>
    /// On failure the ticket stays null, and the preload loop moves on once its 10 second wait runs
    /// out.
    /// </summary>
    private void GetTicket(ErrorRedBase error, UtilidadesRedRegistro.StatusLogin ticket)
    {
        if (error.isOK)
        {
            UtilidadesRedRegistro.TicketActual = ticket;
            SetStatus("Authorized!");
        }
        else
        {
            SetStatus("Could not authorize" + error.codigo);
        }
    }

    private void LoadedBundle(AssetBundleManager.RequestStatus status, AssetBundle bundle)
    {
        if (status == AssetBundleManager.RequestStatus.DONE)
        {
            // A DONE status that carries no bundle restarts the whole preload.
            if (bundle == null)
            {
                Debug.LogWarning("WTF!");
                SetStatus("Error loading aset bundle !");
                Application.LoadLevel(Application.loadedLevel);
                return;
            }
            Debug.Log("Loaded level " + bundle.name);
            // PreloaderRoutine compares this counter with the number of bundles in the config,
            // while Ready compares it with the length of the Levels array.
            _loadedLevels++;
            if (_loadedLevels >= Levels.Length)
            {
                Ready = true;
            }
        }
    }

    private void GetConfig(ErrorRedBase error, Config.ConfigStatus status)
    {
        // A null error leaves ConfigActual unset, so the routine keeps waiting for it.
        if (error != null)
        {
            if (error.codigo != ErrorJuego.NO_ERROR)
            {
                // Without a config the preload cannot go on: it starts again, as on a lost connection.
                SetStatus(string.Format("GetConfig: Error {0} '{1}'", error.codigo, error.mensaje));
                Application.LoadLevel(Application.loadedLevel);
            }
            else
            {
                // The CDN path arrives encrypted and is decrypted once before the config is
                // published. Setting ConfigActual last is what releases the waiting loop.
                status.config.config_cdn_ruta = CryptoManager.Decrypt(status.config.config_cdn_ruta, CryptoManager.GlobalKey);
                Config.ConfigActual = status;
            }
        }
    }

    /// <summary>
    /// Funcion utilizada por el request de imagenes para eliminar los objetos del cache automaticamente
    /// </summary>
    /// <param name="status"></param>
    /// <param name="tex"></param>
    private void LimpiarDescarga(ImageManager.RequestStatus status, Texture2D tex)
    {
        if (status == ImageManager.RequestStatus.DONE)
        {
            // Unused assets are unloaded after each finished image download, which keeps memory
            // down while many images are fetched.
            Resources.UnloadUnusedAssets();
        }
    }

    private void ServerStatusCallback(int open,
        ComunRed.ServerStatusCode status, ErrorRedBase error_base)
    {
        // Each listed status shows its text and marks the server closed. Any other status counts
        // as open and ends the ping loop.
        switch (status)
        {
            case ComunRed.ServerStatusCode.DISCONNECTED:
                SetStatus("No internet connection");
                ServerOpen = false;
                if (PingChecked)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
                break;
            case ComunRed.ServerStatusCode.USER_BLOCKED:
                SetStatus("User blocked");
                ServerOpen = false;
                if (PingChecked)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
                break;
            case ComunRed.ServerStatusCode.USER_IS_CHEATER:
                SetStatus("Usuario banned");
                ServerOpen = false;
                if (PingChecked)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
                break;
            case ComunRed.ServerStatusCode.CLOSED_GAME:
                SetStatus("Server Closed");
                ServerOpen = false;
                if (PingChecked)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
                break;
            case ComunRed.ServerStatusCode.OBSOLETE_VERSION:
                SetStatus("Obsolete Version");
                ServerOpen = false;
                if (PingChecked)
                {
                    Application.LoadLevel(Application.loadedLevel);
                }
                break;
            default:
                ServerOpen = true;
                break;
        }
    }

    IEnumerator Pinger()
    {
        while(!ServerOpen)
        {
            // Sends a ping every 10 seconds until a status marks the server open. Each ping runs
            // as its own coroutine, so a slow answer does not delay the next one.
            StartCoroutine(UtilidadesRedRegistro.Ping());
            yield return new WaitForSeconds(10);
        }
        yield break;
    }

    IEnumerator PreloaderRoutine()
    {
        // No handler is set during the reachability wait, so stale status callbacks cannot reload
        // the scene.
        ComunRed.ServerStatusCallback = null;
        SetStatus("Checking internet connection ... ");
        while (Application.internetReachability == NetworkReachability.NotReachable)
        {
            yield return new WaitForSeconds(StepDelay);
        }
        // Ping server to re-check if is closed
        ComunRed.ServerStatusCallback = ServerStatusCallback;
        SetStatus("Checking server status ...");
        ServerOpen = false;
        PingChecked = false;
        // Started by name so that StopCoroutine can stop it by the same name once the server
        // answers open.
        StartCoroutine("Pinger");
        while (!ServerOpen)
        {
            yield return new WaitForEndOfFrame();
        }
        StopCoroutine("Pinger");
        PingChecked = true;
        // Obtener el ticket de sesion anonima
        SetStatus("Authorizing ..");
        UtilidadesRedRegistro.TicketActual = null;
        StartCoroutine(UtilidadesRedRegistro.GetTicket(GetTicket));
        float t0 = Time.time;
        float elapsed = 0f;
        // Gives up after about 10 seconds; a missing ticket does not stop the preload.
        while (UtilidadesRedRegistro.TicketActual == null && elapsed <= 10.0f)
        {
            elapsed = Time.time - t0;
            yield return new WaitForEndOfFrame();
        }
        // Obtener la configuracion
        SetStatus("Downloading configuration ...");
        Config.ConfigActual = null;
        StartCoroutine(UtilidadesRedConfig.GetConfig(GetConfig));
        // No timeout: errors never set ConfigActual, and GetConfig reloads this scene on one.
        while (Config.ConfigActual == null)
        {
            yield return new WaitForEndOfFrame();
        }

        // Buscar el lenguaje
        if (Config.ConfigActual.diccionario != null)
        {
            SetStatus("Setting language ... ");
            I18N.ObtenerI18N()
                .Init(Config.ConfigActual.diccionario, Config.ConfigActual.config.idiomas, Config.ConfigActual.idioma);
        } else
        {
            SetStatus("Could not set language !");
        }

        yield return new WaitForSeconds(StepDelay);

        // Cargar los bundles con los assets que queremos cachear
        int num_bundles = 0;
        // Without a bundle list, num_bundles stays 0 and the download wait is skipped.
        if (Config.ConfigActual.bundles != null)
        {
            num_bundles = Config.ConfigActual.bundles.Length;
            foreach (var bundle_info in Config.ConfigActual.bundles)
            {
                AssetBundleManager.Instance.LoadAssetBundle(
                    bundle_info.fichero.fichero,
                    Config.CDN, bundle_info.fichero.version,
					true, LoadedBundle);
            }
        }

        float last_progress = 0;
        float progress = 0;
        float time_since_progress = Time.time;

        // Stall detection: time_since_progress is refreshed only when overall progress grows. With
        // DownloadStallMax 60 and progress stuck at 0.4 since t=100, the retry branch runs at the
        // first check after t=160.
        while (_loadedLevels < num_bundles)
        {
            last_progress = progress;
            progress = AssetBundleManager.Instance.CurrentProgres;

            if (progress > last_progress)
            {
                time_since_progress = Time.time;
            }

            if (Time.time - time_since_progress <= DownloadStallMax)
            {
                // Argument 0 is an empty string that the format does not use. The count names the
                // bundle in progress, so with 1 of 3 done it reads 2/3.
                SetStatus(string.Format(
                    "Downloading levels ({1}/{2}) {3}%",
                    string.Empty, _loadedLevels + 1, num_bundles, (int)(progress * 100)));

                yield return new WaitForSeconds(1);
            }
            else
            { 
                SetStatus("Network Error!: Retrying download");           
                // Wait here for 2 seconds so we can see the msg
                yield return new WaitForSeconds(2);

                // Requests are cancelled and the manager instance is cleared before the reload, so
                // the next run starts with a fresh manager.
                AssetBundleManager.Instance.CancelAllRequests();
                AssetBundleManager.ClearInstance();
                Application.LoadLevel(Application.loadedLevel);
                yield break;
            }
        }

        // Inicializar push notifications
        if (PushMsgManager.Available)
        {
            SetStatus("Configuring push messages");
            PushMsgManager.Init();
        }

        // Obtener todas las imagenes
        int total_imagenes = 0;
        ImageManager mgr = ImageManager.Instance;
        int total_down = ImageManager.Instance.TotalBytesDownloaded;
        var sets = Config.ConfigActual.config.setsiniciales;
        if (sets != null)
        {
            // Each set counts for two images, equipment and texture, whether or not each one is
            // present and requested.
            total_imagenes += sets.Length*2;
            for (var i = 0; i < sets.Length; i++)
            {
                var img_equipo = sets[i].imagen;
                if (img_equipo != null)
                {
                    ImageManager.Instance.RequestImage(
                        Config.CDN, img_equipo.ruta, img_equipo.version, true,
						true, true, LimpiarDescarga);
                }
                var img_textura = sets[i].textura;
                if (img_textura != null)
                {
                    ImageManager.Instance.RequestImage(
                        Config.CDN, img_textura.ruta, img_textura.version, true, 
						true, true, LimpiarDescarga);
                }
            }
        }

        foreach (var img in Config.ConfigActual.config.imagenesdiccionario)
        {
            total_imagenes++;
            ImageManager.Instance.RequestImage(
                Config.CDN, img.imagen.ruta,
                img.imagen.version, true,
				true, true, LimpiarDescarga);
        }

        while(ImageManager.Instance.PendingRequests > 0)
        {
            // Loaded images are counted as total minus pending. With 20 counted and 5 pending,
            // this shows 75%.
            int imagenes_cargadas = total_imagenes-ImageManager.Instance.PendingRequests;
            float perc  = (float)imagenes_cargadas/total_imagenes;
            SetStatus(string.Format("Downloading images  ... {0}%", (int) (perc*100)));
            yield return new WaitForSeconds(1);
        }

        // The byte count is the difference from the counter read before the image requests were
        // made.
        Debug.Log("Total image bytes downloaded " + (mgr.TotalBytesDownloaded-total_down));

        mgr.ClearCache(false);
        SetStatus("Warming up ... ");
        Application.LoadLevel("Login");
    }
    #endregion

    #region Unity

    void Start()
    {
        StartCoroutine("PreloaderRoutine");
    }

    #endregion  
}
