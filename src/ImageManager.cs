using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Descarga las imagenes del CDN (cdn + ruta + "?v=version") y las guarda en cache por (ruta, version).
/// Vive en un objeto propio creado al primer uso y que sobrevive a los cambios de escena.
/// </summary>
/// <remarks>
/// Dos niveles de cache, en memoria y en disco:
/// - la textura compartida, con cuenta de referencias: cada entrega con useCache suma una y
///   ReleaseImage la resta; ClearCache destruye las que nadie tiene;
/// - los bytes descargados, que sirven para rehacer la textura sin red (DONE_CACHED); solo
///   ClearCache(true) los borra.
/// Con useCache false cada peticion descarga su propia textura, que pasa a ser de quien la pidio.
/// Con soloPrecarga (la forma de 7 argumentos a true) la imagen se descarga a la cache de bytes y la
/// textura entregada no se guarda ni cuenta como referencia.
/// El callback llega una vez (DONE, DONE_CACHED o FAILED) salvo que se cancele la peticion; si la
/// imagen ya esta en cache llega antes de que RequestImage devuelva.
/// </remarks>
public class ImageManager : MonoBehaviour
{
  public enum RequestStatus
  {
    DONE,
    DONE_CACHED,
    FAILED,
    CANCELLED
  }

  public delegate void ImageRequestCallback(RequestStatus status, Texture2D texture);

  class Peticion
  {
    public int id;
    public string ruta;
    public bool compressed;
    public bool soloPrecarga;
    public ImageRequestCallback callback;
  }

  class Entrada
  {
    public Texture2D textura;
    public int referencias;
    public byte[] bytes;
    /// <summary>Peticiones que esperan la descarga en curso (null si no hay descarga)</summary>
    public List<Peticion> esperando;
  }

  static ImageManager _instancia;

  readonly Dictionary<string, Entrada> _cache = new Dictionary<string, Entrada>();
  readonly Dictionary<int, Peticion> _pendientes = new Dictionary<int, Peticion>();
  int _ultimoId = -1;
  int _bytesDescargados;

  public static ImageManager Instance
  {
    get
    {
      if (_instancia == null)
      {
        GameObject singleton = new GameObject("SingletonImageManager");
        DontDestroyOnLoad(singleton);
        _instancia = singleton.AddComponent<ImageManager>();
      }
      return _instancia;
    }
  }

  /// <summary>
  /// Destruye el objeto del gestor: sus descargas se paran y sus callbacks no llegan
  /// </summary>
  public static void ClearGameObject()
  {
    if (_instancia != null)
    {
      DestroyImmediate(_instancia.gameObject);
    }
    _instancia = null;
  }

  /// <summary>Peticiones cuyo callback aun no ha llegado (sin contar las canceladas)</summary>
  public int PendingRequests
  {
    get { return _pendientes.Count; }
  }

  /// <summary>Bytes descargados del CDN desde que existe el gestor</summary>
  public int TotalBytesDownloaded
  {
    get { return _bytesDescargados; }
  }

  public int RequestImage(string cdn, string ruta, int version, bool useCache, bool compressed, ImageRequestCallback callback)
  {
    return RequestImage(cdn, ruta, version, useCache, compressed, false, callback);
  }

  /// <summary>
  /// Pide una imagen y devuelve el identificador de la peticion (para CancelRequest)
  /// </summary>
  public int RequestImage(string cdn, string ruta, int version, bool useCache, bool compressed, bool soloPrecarga, ImageRequestCallback callback)
  {
    Peticion peticion = new Peticion { id = ++_ultimoId, ruta = ruta, compressed = compressed, soloPrecarga = soloPrecarga, callback = callback };
    string url = cdn + ruta + (ruta.Contains("?") ? "&" : "?") + "v=" + version;

    if (!useCache)
    {
      _pendientes[peticion.id] = peticion;
      StartCoroutine(Descargar(url, null, peticion));
      return peticion.id;
    }

    string clave = Clave(ruta, version);
    Entrada entrada;
    if (!_cache.TryGetValue(clave, out entrada))
    {
      entrada = new Entrada();
      _cache[clave] = entrada;
    }

    _pendientes[peticion.id] = peticion;
    if (entrada.esperando != null)
    {
      entrada.esperando.Add(peticion);
    }
    else if (entrada.textura != null || entrada.bytes != null)
    {
      Entregar(entrada, peticion, RequestStatus.DONE_CACHED);
    }
    else
    {
      entrada.esperando = new List<Peticion> { peticion };
      StartCoroutine(Descargar(url, entrada, null));
    }
    return peticion.id;
  }

  /// <summary>
  /// Suelta una referencia a una imagen de la cache; sin referencias, ClearCache la puede destruir
  /// </summary>
  public void ReleaseImage(string ruta, int version)
  {
    Entrada entrada;
    if (_cache.TryGetValue(Clave(ruta, version), out entrada) && entrada.referencias > 0)
    {
      entrada.referencias--;
    }
  }

  /// <summary>
  /// Anula una peticion: su callback ya no se llamara
  /// </summary>
  public void CancelRequest(int id)
  {
    _pendientes.Remove(id);
  }

  /// <summary>
  /// Destruye las texturas sin referencias; con borrarTodo tambien olvida los bytes descargados
  /// </summary>
  public void ClearCache(bool borrarTodo)
  {
    List<string> borrar = new List<string>();
    foreach (KeyValuePair<string, Entrada> par in _cache)
    {
      Entrada entrada = par.Value;
      if (entrada.referencias <= 0 && entrada.textura != null)
      {
        Destroy(entrada.textura);
        entrada.textura = null;
      }
      if (borrarTodo)
      {
        entrada.bytes = null;
      }
      if (entrada.textura == null && entrada.bytes == null && entrada.esperando == null)
      {
        borrar.Add(par.Key);
      }
    }
    foreach (string clave in borrar)
    {
      _cache.Remove(clave);
    }
  }

  static string Clave(string ruta, int version)
  {
    return ruta + "|" + version;
  }

  /// <summary>
  /// Descarga para una entrada de la cache (todas sus peticiones en espera) o para una peticion sin cache
  /// </summary>
  IEnumerator Descargar(string url, Entrada entrada, Peticion propia)
  {
    WWW www = new WWW(url);
    yield return www;

    byte[] bytes = null;
    if (string.IsNullOrEmpty(www.error))
    {
      bytes = www.bytes;
      _bytesDescargados += bytes.Length;
    }
    else
    {
      Debug.LogWarning("ImageManager: no pude descargar " + url + ": " + www.error);
    }

    if (propia != null)
    {
      // Una peticion cancelada no recibe textura: nadie la destruiria
      if (bytes != null && _pendientes.ContainsKey(propia.id))
        Llamar(propia, RequestStatus.DONE, CrearTextura(bytes, propia.compressed, propia.ruta));
      else
        Llamar(propia, RequestStatus.FAILED, null);
      yield break;
    }

    List<Peticion> esperando = entrada.esperando;
    entrada.esperando = null;
    if (bytes != null)
    {
      entrada.bytes = bytes;
    }
    foreach (Peticion peticion in esperando)
    {
      if (bytes != null)
        Entregar(entrada, peticion, RequestStatus.DONE);
      else
        Llamar(peticion, RequestStatus.FAILED, null);
    }
  }

  /// <summary>
  /// Entrega una imagen de la cache: la textura compartida (con una referencia mas) o, en la
  /// precarga, la compartida si ya existe o una suelta hecha de los bytes
  /// </summary>
  void Entregar(Entrada entrada, Peticion peticion, RequestStatus estado)
  {
    if (!_pendientes.ContainsKey(peticion.id))
      return;
    Texture2D textura = entrada.textura;
    if (textura == null)
    {
      textura = CrearTextura(entrada.bytes, peticion.compressed, peticion.ruta);
      if (!peticion.soloPrecarga)
        entrada.textura = textura;
    }
    if (!peticion.soloPrecarga)
      entrada.referencias++;
    Llamar(peticion, estado, textura);
  }

  static Texture2D CrearTextura(byte[] bytes, bool compressed, string nombre)
  {
    // Como en Unity, LoadImage sobre una textura DXT5 la deja comprimida
    Texture2D textura = new Texture2D(2, 2, compressed ? TextureFormat.DXT5 : TextureFormat.RGBA32, false);
    textura.LoadImage(bytes);
    textura.name = nombre;
    return textura;
  }

  /// <summary>
  /// Llama al callback si la peticion sigue viva (no cancelada) y la da por terminada
  /// </summary>
  void Llamar(Peticion peticion, RequestStatus estado, Texture2D textura)
  {
    if (!_pendientes.Remove(peticion.id) || peticion.callback == null)
      return;
    try
    {
      peticion.callback(estado, textura);
    }
    catch (Exception e)
    {
      Debug.LogError("ImageManager: error en el callback de la imagen " + (textura != null ? textura.name : "") + ": " + e);
    }
  }
}
