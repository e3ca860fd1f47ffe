using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace FTB
{
  /// <summary>
  /// Descarga los asset bundles del CDN (cdn + fichero + "?v=version") y guarda por nombre de fichero
  /// los que se piden con cache, para que una peticion posterior (Character pide version 0) los
  /// encuentre sin volver a descargarlos. Vive en un objeto propio que sobrevive a las escenas.
  /// </summary>
  /// <remarks>
  /// El callback llega una vez: DONE con el bundle, o FAILED con null si la descarga falla. Un
  /// bundle en cache se entrega (DONE) antes de que LoadAssetBundle devuelva. Dos peticiones del
  /// mismo fichero comparten la descarga, ya que Unity no deja cargar dos veces el mismo bundle.
  /// </remarks>
  public class AssetBundleManager : MonoBehaviour
  {
    public enum RequestStatus
    {
      DONE,
      FAILED
    }

    public delegate void AssetBundleCallback(RequestStatus status, AssetBundle bundle);

    class Descarga
    {
      public string fichero;
      public bool cache;
      public WWW www;
      public List<AssetBundleCallback> callbacks = new List<AssetBundleCallback>();
    }

    static AssetBundleManager _instancia;

    readonly Dictionary<string, AssetBundle> _cache = new Dictionary<string, AssetBundle>();
    readonly List<Descarga> _descargas = new List<Descarga>();
    /// <summary>Descargas del lote actual (desde la ultima vez que no quedaba ninguna pendiente)</summary>
    int _totalLote;
    int _terminadasLote;

    public static AssetBundleManager Instance
    {
      get
      {
        if (_instancia == null)
        {
          GameObject singleton = new GameObject("SingletonAssetBundleManager");
          DontDestroyOnLoad(singleton);
          _instancia = singleton.AddComponent<AssetBundleManager>();
        }
        return _instancia;
      }
    }

    /// <summary>
    /// Descarga los bundles guardados y destruye el gestor con sus descargas en curso
    /// </summary>
    public static void ClearInstance()
    {
      if (_instancia != null)
      {
        foreach (AssetBundle bundle in _instancia._cache.Values)
        {
          if (bundle != null)
            bundle.Unload(false);
        }
        DestroyImmediate(_instancia.gameObject);
      }
      _instancia = null;
    }

    /// <summary>
    /// Progreso (0..1) del lote de descargas actual: las terminadas mas lo que llevan las pendientes
    /// </summary>
    public float CurrentProgres
    {
      get
      {
        if (_totalLote == 0)
          return 0f;
        float progreso = _terminadasLote;
        foreach (Descarga descarga in _descargas)
        {
          if (descarga.www != null)
            progreso += descarga.www.progress;
        }
        return Mathf.Clamp01(progreso / _totalLote);
      }
    }

    /// <summary>
    /// Pide un bundle; con cache queda guardado por nombre de fichero
    /// </summary>
    public void LoadAssetBundle(string fichero, string cdn, int version, bool cache, AssetBundleCallback callback)
    {
      AssetBundle guardado;
      if (_cache.TryGetValue(fichero, out guardado) && guardado != null)
      {
        Llamar(callback, RequestStatus.DONE, guardado);
        return;
      }

      Descarga descarga = _descargas.Find(d => d.fichero == fichero);
      if (descarga == null)
      {
        if (_descargas.Count == 0)
        {
          _totalLote = 0;
          _terminadasLote = 0;
        }
        descarga = new Descarga { fichero = fichero };
        _descargas.Add(descarga);
        _totalLote++;
        StartCoroutine(Descargar(descarga, cdn + fichero + (fichero.Contains("?") ? "&" : "?") + "v=" + version));
      }
      descarga.cache |= cache;
      descarga.callbacks.Add(callback);
    }

    /// <summary>
    /// Para todas las descargas en curso; sus callbacks no llegan
    /// </summary>
    public void CancelAllRequests()
    {
      StopAllCoroutines();
      _descargas.Clear();
      _totalLote = 0;
      _terminadasLote = 0;
    }

    IEnumerator Descargar(Descarga descarga, string url)
    {
      descarga.www = new WWW(url);
      yield return descarga.www;

      _descargas.Remove(descarga);
      _terminadasLote++;

      AssetBundle bundle = null;
      if (string.IsNullOrEmpty(descarga.www.error))
        bundle = descarga.www.assetBundle;
      if (bundle == null)
        Debug.LogWarning("AssetBundleManager: no pude descargar " + url + ": " + descarga.www.error);
      else if (descarga.cache)
        _cache[descarga.fichero] = bundle;

      foreach (AssetBundleCallback callback in descarga.callbacks)
      {
        Llamar(callback, bundle != null ? RequestStatus.DONE : RequestStatus.FAILED, bundle);
      }
    }

    static void Llamar(AssetBundleCallback callback, RequestStatus estado, AssetBundle bundle)
    {
      if (callback == null)
        return;
      try
      {
        callback(estado, bundle);
      }
      catch (Exception e)
      {
        Debug.LogError("AssetBundleManager: error en el callback: " + e);
      }
    }
  }
}
