using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// El motor sustituto es un solo mundo por proceso: las pruebas van de una en una
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Base de las pruebas: el servidor sustituto arrancado en el proceso y el motor preparado como el
/// reproductor del ejemplo, con las escenas que la prueba sabe construir.
/// </summary>
public abstract class PruebaJuego : IDisposable
{
  protected ServidorJuego Servidor;
  /// <summary>Lo que el jugador ve cambiar: textos de la precarga y estados en los que entra</summary>
  protected readonly List<string> Vistos = new List<string>();

  protected PruebaJuego()
  {
    Servidor = ServidorJuego.Iniciar();
    Reproductor.Preparar(Servidor.Url, ConstruirEscena);
  }

  /// <summary>Las escenas que el ejemplo no construye y la prueba si</summary>
  protected virtual bool ConstruirEscena(string nombre)
  {
    // Los modelos que Character guarda en su cache estatica mueren con la escena anterior (el motor
    // sustituto los destruye con ella) y con la prueba anterior: sus entradas se quitan antes de cada escena
    var cache = (Dictionary<string, GameObject>)typeof(Character)
      .GetField("_characterCache", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
    if (cache != null)
    {
      foreach (string clave in cache.Keys.Where(k => cache[k] == null).ToList())
      {
        cache.Remove(clave);
      }
    }
    return EscenasPrueba.Construir(nombre);
  }

  public virtual void Dispose()
  {
    Motor.Reiniciar();
    Servidor?.Detener();
  }

  /// <summary>Corre fotogramas hasta que se cumpla la condicion (falla la prueba si no llega)</summary>
  protected void Correr(Func<bool> condicion, float maxSegundos = 120f)
  {
    bool llego = Motor.EjecutarHasta(() =>
    {
      Reproductor.Observar(Vistos.Add);
      return condicion();
    }, maxSegundos);
    Assert.True(llego, "No se llego a la condicion; visto: " + string.Join(" | ", Vistos)
      + "\nRegistro: " + string.Join("\n", Motor.Registro.Where(l => l.StartsWith("ERROR")).Take(20)));
  }

  /// <summary>Corre fotogramas durante ese tiempo de juego, mirando la pantalla</summary>
  protected void Pasar(float segundos)
  {
    Motor.EjecutarHasta(() =>
    {
      Reproductor.Observar(Vistos.Add);
      return false;
    }, segundos);
  }

  /// <summary>Para el servidor (se cae la red); lo que devuelve lo arranca otra vez en su puerto, con sus cuentas y sesiones</summary>
  protected Action CaerServidor()
  {
    ServidorJuego caido = Servidor;
    caido.Detener();
    return () =>
    {
      Servidor = ServidorJuego.Iniciar(new Uri(caido.Url).Port);
      Servidor.Cuentas = caido.Cuentas;
      Servidor.Sesiones = caido.Sesiones;
    };
  }

  /// <summary>Desde el arranque (Preloader) hasta la escena Login</summary>
  protected void Precargar()
  {
    Application.LoadLevel("Preloader");
    Correr(() => Application.loadedLevelName == "Login");
  }

  /// <summary>Desde el arranque hasta Home, entrando con la cuenta sembrada del servidor</summary>
  protected void EntrarComoJugador()
  {
    Precargar();
    Correr(() => EstadoActual() == "GUILoginSelect");
    Pulsar(Estado<GUILoginSelect>(), "OnFTBLogin");
    Correr(() => EstadoActual() == "GUILoginFTB");
    Pulsar(Estado<GUILoginFTB>(), "OnUser", "jugador");
    Pulsar(Estado<GUILoginFTB>(), "OnPass", "secreto");
    Pulsar(Estado<GUILoginFTB>(), "OnLogin");
    Correr(() => Application.loadedLevelName == "Home");
  }

  /// <summary>A Retos como la barra de menu (tras entrar, si no se ha entrado ya)</summary>
  protected void IrARetos(bool entrar = true)
  {
    if (entrar)
      EntrarComoJugador();
    StateManager.Instance.LoadLevel("Retos");
    Correr(() => EstadoActual() == "GUIRetos");
  }

  /// <summary>A la lista de torneos de Retos, con sus tres paginas y la primera elegida</summary>
  protected GUISeleccionarTorneo IrATorneos()
  {
    IrARetos();
    GUIRetos retos = Estado<GUIRetos>();
    Correr(() => retos.btnTorneos.active);
    Pulsar(retos, "GoTorneos");
    GUISeleccionarTorneo st = Estado<GUISeleccionarTorneo>();
    Correr(() => EstadoActual() == "GUISeleccionarTorneo" && Paginas(st).Length == 3 && st.lbBotonJugar.text != "");
    return st;
  }

  protected static WidgetsTorneo[] Paginas(GUISeleccionarTorneo st)
  {
    return st.grListado.GetComponentsInChildren<WidgetsTorneo>();
  }

  /// <summary>
  /// Hasta la pantalla principal de Home, pasando la bonificacion diaria (si la hay) y las noticias que
  /// se abren solas, con los recursos del jugador ya en la barra
  /// </summary>
  protected GUIPrincipal EntrarEnCasa()
  {
    EntrarComoJugador();
    Correr(() => EstadoActual() == "GUINews" || EstadoActual() == "GUIDailyBonus" && Estado<GUIDailyBonus>().Panel.activeSelf);
    if (EstadoActual() == "GUIDailyBonus")
    {
      Pulsar(Estado<GUIDailyBonus>(), "OnCerrar");
    }
    Correr(() => EstadoActual() == "GUINews");
    Pulsar(Estado<GUINews>(), "OnCerrar");
    Correr(() => EstadoActual() == "GUIPrincipal" && DatosJugador.Jugador.recursos.nivel > 0
      && !DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones);
    return Estado<GUIPrincipal>();
  }

  /// <summary>Dispara el manejador de un boton como hace NGUI: su nombre enviado como mensaje</summary>
  protected static void Pulsar(Component estado, string manejador, object valor = null)
  {
    estado.SendMessage(manejador, valor, SendMessageOptions.RequireReceiver);
  }

  /// <summary>El panel de mensajes de ese tipo que se esta mostrando (null si ninguno)</summary>
  protected static T Mensaje<T>() where T : GUIPanelesFront
  {
    return UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(p => p.pMain.gameObject.activeInHierarchy);
  }

  /// <summary>Espera a que la cola muestre un mensaje en un panel de ese tipo y lo devuelve</summary>
  protected T EsperarMensaje<T>() where T : GUIPanelesFront
  {
    Correr(() => Mensaje<T>() != null);
    return Mensaje<T>();
  }

  /// <summary>El boton de la barra de menu de esa seccion (tambien si esta oculto)</summary>
  protected static BottonBarraMenuBehavior BotonMenu(EOpcionesBarraMenu opcion)
  {
    return BarraMenuBehavior.barraActual.GetComponentsInChildren<BottonBarraMenuBehavior>(true).First(b => b.opcion == opcion);
  }

  protected static T Estado<T>(string nombre = null) where T : GUIEstadoBase
  {
    return Escenas.Estado<T>(nombre);
  }

  protected string EstadoActual()
  {
    return Vistos.LastOrDefault(v => v.StartsWith("Estado: "))?.Substring(8);
  }
}

/// <summary>
/// Las escenas que construyen las pruebas: cada una es un metodo EscenaNombre de esta clase (repartida
/// en un fichero por grupo de escenas)
/// </summary>
public static partial class EscenasPrueba
{
  public static bool Construir(string nombre)
  {
    MethodInfo escena = typeof(EscenasPrueba).GetMethod("Escena" + nombre, BindingFlags.Public | BindingFlags.Static);
    if (escena == null)
    {
      return false;
    }
    escena.Invoke(null, null);
    return true;
  }

  /// <summary>
  /// Lo que tiene toda escena de juego: la raiz de paneles a pantalla completa, las barras de recursos
  /// y de menu, y el gestor con sus estados (el primero es el de por defecto)
  /// </summary>
  public static StateManager Base(params (string nombre, Type tipo)[] estados)
  {
    PanelesFullscreen raiz = Escenas.RaizFullScreen();
    // Las recompensas del mensaje de obtencion (misiones...) van en su tabla de casillas
    Recompensas(raiz.GetComponentInChildren<GUIMensajeObtencion>(true).widgets.widgetsRecompensas);
    BarraRecursos();
    BarraMenu();
    StateManager sm = Escenas.Estados(estados);
    foreach (GUIEstadoBase estado in sm.GetComponentsInChildren<GUIEstadoBase>(true))
    {
      if (Detalles.TryGetValue(estado.GetType(), out Action<GUIEstadoBase> detallar))
      {
        detallar(estado);
      }
    }
    return sm;
  }

  /// <summary>
  /// Lo que la escena enlaza a cada tipo de estado ademas de sus widgets (prefabs, casillas...): cada
  /// fichero de escenas registra los de sus estados con un [ModuleInitializer]
  /// </summary>
  public static readonly Dictionary<Type, Action<GUIEstadoBase>> Detalles = new Dictionary<Type, Action<GUIEstadoBase>>();
}
