// Sustituye al servidor del juego y a su CDN: un servidor HTTP (Kestrel) en 127.0.0.1 que contesta a
// cada peticion del cliente con el sobre JSON del contrato y sirve /cdn/ (PNG en blanco, bundles en
// blanco y los retratos subidos). Los datos del mundo estan en mundo.json; cuentas y personajes, en memoria.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

/// <summary>
/// Servidor del juego. Iniciar lo arranca (tambien desde las pruebas, en el mismo proceso); su estado
/// (Cuentas, Sesiones, Cdn...) se puede leer para comprobar lo que guarda. Cada peticion se atiende
/// bajo Cerrojo.
/// </summary>
public partial class ServidorJuego
{
  /// <summary>Direccion base, acabada en "/" (p. ej. "http://127.0.0.1:5123/")</summary>
  public string Url { get; private set; }
  /// <summary>Datos del mundo (mundo.json)</summary>
  public JObject Mundo { get; private set; }
  public List<Cuenta> Cuentas = new List<Cuenta>();
  /// <summary>Sesiones abiertas por ticket</summary>
  public Dictionary<string, Sesion> Sesiones = new Dictionary<string, Sesion>();
  /// <summary>Ficheros publicados en el CDN (ruta bajo /cdn/ -> bytes): los retratos subidos</summary>
  public Dictionary<string, byte[]> Cdn = new Dictionary<string, byte[]>();
  /// <summary>Consultas recibidas en opciones/setSoporte</summary>
  public List<JObject> Soporte = new List<JObject>();
  /// <summary>Recibos de compra ya validados</summary>
  public HashSet<string> Recibos = new HashSet<string>();
  /// <summary>Azar de sobres, partidos y tiendas; con semilla fija para que las pruebas se repitan</summary>
  public Random Azar = new Random(12345);
  public readonly object Cerrojo = new object();

  public IEnumerable<Personaje> Personajes { get { return Cuentas.Select(c => c.personaje); } }

  WebApplication app;
  int ultimoId = 1000;
  readonly Dictionary<string, Tarea> tareas = new Dictionary<string, Tarea>();

  class Tarea
  {
    public bool sesion;
    public Func<Peticion, JToken> manejar;
  }

  public static int Main(string[] args)
  {
    int puerto = args.Length > 0 ? int.Parse(args[0]) : 0;
    ServidorJuego servidor = Iniciar(puerto);
    Console.WriteLine("Servidor en " + servidor.Url);
    // Hasta Ctrl+C o SIGTERM
    using (ManualResetEventSlim fin = new ManualResetEventSlim())
    using (PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; fin.Set(); }))
    using (PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; fin.Set(); }))
    {
      fin.Wait();
    }
    servidor.Detener();
    return 0;
  }

  /// <summary>
  /// Arranca el servidor en 127.0.0.1 (puerto 0: uno libre) con mundo.json de la carpeta del programa
  /// </summary>
  public static ServidorJuego Iniciar(int puerto = 0)
  {
    ServidorJuego s = new ServidorJuego();
    s.Mundo = JObject.Parse(File.ReadAllText(BuscarMundo(), Encoding.UTF8));
    s.RegistrarTareas();

    // Sin ficheros de configuracion ni registro: solo Kestrel y el enrutado
    WebApplicationBuilder builder = WebApplication.CreateEmptyBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
    builder.WebHost.UseKestrelCore();
    builder.WebHost.UseUrls("http://127.0.0.1:" + puerto);
    builder.Services.AddRoutingCore();
    s.app = builder.Build();
    s.app.MapMethods("/cdn/{**ruta}", new[] { "GET", "POST" }, (HttpContext ctx, string ruta) => s.ServirCdn(ctx, ruta));
    s.app.MapPost("/{**ruta}", (HttpContext ctx) => s.Atender(ctx));
    // Las peticiones esperan al cerrojo hasta que la configuracion y la cuenta esten listas
    lock (s.Cerrojo)
    {
      s.app.StartAsync().GetAwaiter().GetResult();
      string direccion = s.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
      s.Url = direccion.TrimEnd('/') + "/";
      s.SembrarCuenta();
    }
    return s;
  }

  public void Detener()
  {
    app.StopAsync().GetAwaiter().GetResult();
    app.DisposeAsync().AsTask().GetAwaiter().GetResult();
  }

  static string BuscarMundo()
  {
    foreach (string dir in new[] { AppContext.BaseDirectory, Path.GetDirectoryName(typeof(ServidorJuego).Assembly.Location) })
    {
      string ruta = Path.Combine(dir ?? ".", "mundo.json");
      if (File.Exists(ruta))
        return ruta;
    }
    throw new FileNotFoundException("No encuentro mundo.json junto al servidor");
  }

  /// <summary>
  /// La configuracion que se envia: ruta del CDN cifrada con la clave global y las URL de cuenta con
  /// la direccion de este servidor, hecha de los datos del mundo de cada momento
  /// </summary>
  JObject ConfigEnviada()
  {
    JObject config = (JObject)Mundo["config"].DeepClone();
    config["config_cdn_ruta"] = CryptoManager.Encrypt(Url + "cdn/", CryptoManager.GlobalKey);
    foreach (string clave in new[] { "URL_FTBACCOUNT", "URL_FTBACCOUNT_CREATE" })
      config[clave] = ((string)config[clave]).Replace("{servidor}", Url);
    return config;
  }

  /// <summary>La cuenta de ejemplo: "jugador" / "secreto", con su personaje ya creado y un torneo acabado por recoger</summary>
  void SembrarCuenta()
  {
    Cuenta c = CrearCuenta("jugador", Md5("secreto"), false);
    c.email = "jugador@example.org";
    Personaje p = c.personaje;
    p.nombre = "JUGADOR";
    p.cabeza = 1; p.piel = 1; p.pelo = 2; p.colorpelo = 1; p.edad = 20; p.idposicion = 10; p.idpais = 1; p.dorsal = 9;
    CrearPersonaje(p, 1);
    // Ya jugo la Liga Relampago (acabada): tiene su premio por recoger
    p.torneos[2] = new EstadoTorneo { inscrito = true, partidas = 5, victorias = 4, racha = 2, puntos = 35 };
  }

  int NuevoId()
  {
    return ++ultimoId;
  }

  public static string Md5(string s)
  {
    return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
  }

  void Registrar(string seccion, string task, bool sesion, Func<Peticion, JToken> manejar)
  {
    tareas[seccion + "/" + task] = new Tarea { sesion = sesion, manejar = manejar };
  }

  void RegistrarTareas()
  {
    RegistrarCuenta();
    RegistrarObjetos();
    RegistrarPartidos();
    RegistrarSocial();
  }

  #region Peticiones

  async Task Atender(HttpContext ctx)
  {
    Peticion p = new Peticion();
    if (ctx.Request.HasFormContentType)
    {
      IFormCollection form = await ctx.Request.ReadFormAsync();
      foreach (var campo in form)
        p.Campos[campo.Key] = campo.Value.ToString();
      foreach (IFormFile fichero in form.Files)
      {
        using (MemoryStream ms = new MemoryStream())
        {
          await fichero.CopyToAsync(ms);
          p.Ficheros[fichero.Name] = ms.ToArray();
        }
      }
    }
    JObject sobre;
    lock (Cerrojo)
      sobre = Despachar(p);
    ctx.Response.ContentType = "application/json; charset=utf-8";
    await ctx.Response.WriteAsync(sobre.ToString(Formatting.None), Encoding.UTF8);
  }

  /// <summary>
  /// Busca la tarea, comprueba la sesion y arma el sobre: {estado, open, error{codigo,titulo,mensaje}, datos}
  /// </summary>
  JObject Despachar(Peticion p)
  {
    p.Servidor = this;
    Tarea tarea;
    if (!tareas.TryGetValue(p.Campo("seccion") + "/" + p.Campo("task"), out tarea))
      return Sobre(EstadoServidor.NO_SECTION, (int)EstadoServidor.NO_SECTION, "error", "Sección o tarea desconocida", null);

    Sesion sesion;
    if (Sesiones.TryGetValue(p.Campo("ticket"), out sesion) && sesion.cuenta != null)
      p.Sesion = sesion;
    if (tarea.sesion && p.Sesion == null)
      return Sobre(EstadoServidor.NEEDS_LOGIN, (int)EstadoServidor.NEEDS_LOGIN, "error", "Tienes que iniciar sesión", null);

    if (p.Personaje != null)
      RecargarTiempo(p.Personaje, DateTime.UtcNow);
    try
    {
      JToken datos = tarea.manejar(p);
      return Sobre(EstadoServidor.OK, 0, p.Titulo ?? "", p.Mensaje ?? "", datos);
    }
    catch (FalloJuego f)
    {
      return Sobre(EstadoServidor.OK, f.Codigo, f.Titulo, f.Message, null);
    }
  }

  static JObject Sobre(EstadoServidor estado, int codigo, string titulo, string mensaje, JToken datos)
  {
    return new JObject
    {
      ["estado"] = (int)estado,
      ["open"] = 1,
      ["error"] = new JObject { ["codigo"] = codigo, ["titulo"] = titulo, ["mensaje"] = mensaje },
      ["datos"] = datos ?? JValue.CreateNull()
    };
  }

  #endregion

  #region CDN

  static readonly string[] extensionesImagen = { ".png", ".jpg", ".jpeg", ".gif", ".bmp", ".tga" };
  static readonly byte[] pngVacio = CrearPng(4, 4);
  static readonly byte[] bundleVacio = Encoding.ASCII.GetBytes("UnityFS\0bundle-vacio\0");

  async Task ServirCdn(HttpContext ctx, string ruta)
  {
    ruta = ruta ?? string.Empty;
    byte[] publicado;
    lock (Cerrojo)
      Cdn.TryGetValue(ruta, out publicado);
    bool imagen = publicado != null || extensionesImagen.Contains(Path.GetExtension(ruta).ToLowerInvariant());
    byte[] contenido = publicado ?? (imagen ? pngVacio : bundleVacio);
    ctx.Response.ContentType = imagen ? "image/png" : "application/octet-stream";
    await ctx.Response.Body.WriteAsync(contenido, 0, contenido.Length);
  }

  /// <summary>PNG blanco opaco de ancho x alto (RGBA de 8 bits, sin filtro, comprimido con zlib)</summary>
  static byte[] CrearPng(int ancho, int alto)
  {
    byte[] filas = new byte[alto * (1 + ancho * 4)];
    for (int y = 0; y < alto; y++)
      for (int x = 0; x < ancho * 4; x++)
        filas[y * (1 + ancho * 4) + 1 + x] = 255;
    MemoryStream zlib = new MemoryStream();
    using (ZLibStream z = new ZLibStream(zlib, CompressionLevel.Optimal, true))
      z.Write(filas, 0, filas.Length);

    MemoryStream png = new MemoryStream();
    png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
    byte[] cabecera = new byte[13];
    EscribirEntero(cabecera, 0, ancho);
    EscribirEntero(cabecera, 4, alto);
    cabecera[8] = 8;  // bits por canal
    cabecera[9] = 6;  // RGBA
    EscribirTrozo(png, "IHDR", cabecera);
    EscribirTrozo(png, "IDAT", zlib.ToArray());
    EscribirTrozo(png, "IEND", new byte[0]);
    return png.ToArray();
  }

  static void EscribirTrozo(Stream s, string tipo, byte[] datos)
  {
    byte[] largo = new byte[4];
    EscribirEntero(largo, 0, datos.Length);
    s.Write(largo, 0, 4);
    byte[] cuerpo = Encoding.ASCII.GetBytes(tipo).Concat(datos).ToArray();
    s.Write(cuerpo, 0, cuerpo.Length);
    byte[] crc = new byte[4];
    EscribirEntero(crc, 0, (int)Crc32(cuerpo));
    s.Write(crc, 0, 4);
  }

  static void EscribirEntero(byte[] b, int i, int v)
  {
    b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v;
  }

  static uint Crc32(byte[] datos)
  {
    uint crc = 0xFFFFFFFF;
    foreach (byte b in datos)
    {
      crc ^= b;
      for (int k = 0; k < 8; k++)
        crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
    }
    return ~crc;
  }

  #endregion
}

/// <summary>Codigos de estado global del protocolo (ComunRed.ServerStatusCode)</summary>
public enum EstadoServidor
{
  OK = 0, DISCONNECTED = 1, USER_BLOCKED = 2, USER_IS_CHEATER = 3, CLOSED_GAME = 4, OBSOLETE_VERSION = 5,
  NEEDS_LOGIN = 6, NO_SECTION = 7, SESSION_CLOSED = 8, DEVICE_UID_MISMATCH = 9, USER_NOT_EXISTS = 10
}

/// <summary>
/// Una peticion: campos del formulario, ficheros subidos, sesion; el manejador deja en Mensaje el
/// texto para el usuario
/// </summary>
public class Peticion
{
  public ServidorJuego Servidor;
  public Dictionary<string, string> Campos = new Dictionary<string, string>();
  public Dictionary<string, byte[]> Ficheros = new Dictionary<string, byte[]>();
  public Sesion Sesion;
  public string Titulo;
  public string Mensaje;

  public Cuenta Cuenta { get { return Sesion != null ? Sesion.cuenta : null; } }
  public Personaje Personaje { get { return Cuenta != null ? Cuenta.personaje : null; } }

  public string Campo(string nombre)
  {
    string v;
    return Campos.TryGetValue(nombre, out v) && v != null ? v : string.Empty;
  }

  /// <summary>Campo entero; admite sufijos como el "t" de los id de torneo ("3t" es 3)</summary>
  public int Entero(string nombre)
  {
    string digitos = new string(Campo(nombre).Trim().TakeWhile(c => char.IsDigit(c) || c == '-').ToArray());
    int v;
    if (!int.TryParse(digitos, out v))
      throw new FalloJuego("Falta el dato '" + nombre + "'");
    return v;
  }
}

/// <summary>Error de juego: se contesta estado OK con error.codigo distinto de 0 y su texto</summary>
public class FalloJuego : Exception
{
  public int Codigo;
  public string Titulo;

  public FalloJuego(string mensaje, int codigo = 1, string titulo = "Error") : base(mensaje)
  {
    Codigo = codigo;
    Titulo = titulo;
  }
}
