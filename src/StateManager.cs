using UnityEngine;

/// <summary>
/// Máquina de estados de la escena (una por escena). Los estados son los GameObjects hijos con un
/// GUIEstadoBase y se conocen por el nombre del GameObject, que no siempre es el de la clase
/// ("JugarReto", "GUIGestionInventario"). Solo el estado actual tiene el componente activo y recibe
/// Update; los demás siguen con su GameObject activo (sus corrutinas siguen vivas y
/// GetComponentInChildren los encuentra).
/// </summary>
public class StateManager : MonoBehaviour
{
    /// <summary>
    /// Clave de PlayerPrefs con el estado con el que debe arrancar la próxima escena; se lee una vez
    /// y se borra.
    /// </summary>
    const string ClaveEstadoInicial = "StateManager_InitialState";

    public static StateManager Instance { get; private set; }

    private GUIEstadoBase _actual;
    private string _pedido;
    private string _anterior;
    private bool _iniciado;
    private bool _cargandoEscena;

    /// <summary>
    /// El cambio no se aplica al asignar: el próximo Update del manager termina el estado actual
    /// (EndState) y empieza el nuevo (BeginState), así que quien cambia de estado puede rellenar los
    /// campos del nuevo justo después (GUIFinalReto.GoDetallesJugador). Gana la última petición del
    /// fotograma. Un nombre vacío o que no es un estado de esta escena se registra y se ignora.
    /// </summary>
    public string currentState
    {
        set
        {
            if (GetStateObject(value) == null)
            {
                Debug.LogWarning("StateManager: no existe el estado '" + value + "' en la escena " + Application.loadedLevelName);
                return;
            }
            _pedido = value;
        }
    }

    /// <summary>
    /// Nombre del estado que estaba activo antes del actual (null al arrancar la escena).
    /// </summary>
    public string prevState
    {
        get { return _anterior; }
    }

    void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Elige el estado de arranque: el de PlayerPrefs si es de esta escena y si no el primer estado
    /// hijo. Se empieza en el primer Update, cuando todos los estados han
    /// recibido ya su Start.
    /// </summary>
    void Start()
    {
        string inicial = PlayerPrefs.GetString(ClaveEstadoInicial, string.Empty);
        PlayerPrefs.DeleteKey(ClaveEstadoInicial);
        if (GetStateObject(inicial) == null)
        {
            GUIEstadoBase[] estados = GetComponentsInChildren<GUIEstadoBase>(true);
            inicial = estados.Length > 0 ? estados[0].gameObject.name : null;
        }
        // Una petición hecha antes del arranque tiene preferencia
        if (_pedido == null)
        {
            _pedido = inicial;
        }
    }

    void Update()
    {
        if (_cargandoEscena || _pedido == null)
        {
            return;
        }

        GUIEstadoBase nuevo = GetStateObject(_pedido);
        _pedido = null;
        if (nuevo == null || nuevo == _actual)
        {
            return;
        }

        if (_actual != null)
        {
            _actual.EndState();
            _anterior = _actual.gameObject.name;
        }

        // Solo el estado actual queda habilitado. En el primer cambio se ocultan además los paneles
        // de los demás estados, por si no tenían aún su PanelGUI en su Awake.
        foreach (GUIEstadoBase estado in GetComponentsInChildren<GUIEstadoBase>(true))
        {
            estado.enabled = (estado == nuevo);
            if (!_iniciado && estado != nuevo && estado.PanelGUI != null)
            {
                NGUITools.SetActive(estado.PanelGUI, false);
            }
        }
        _iniciado = true;

        _actual = nuevo;
        _actual.BeginState();
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Estado de esta escena cuyo GameObject se llama así (null si no hay ninguno).
    /// </summary>
    public GUIEstadoBase GetStateObject(string nombre)
    {
        if (string.IsNullOrEmpty(nombre))
        {
            return null;
        }
        foreach (GUIEstadoBase estado in GetComponentsInChildren<GUIEstadoBase>(true))
        {
            if (estado.gameObject.name == nombre)
            {
                return estado;
            }
        }
        return null;
    }

    /// <summary>
    /// Termina el estado actual y carga la escena (al final del fotograma, como Application.LoadLevel).
    /// Las peticiones de estado pendientes se descartan: el estado de arranque de la nueva escena se
    /// pasa por PlayerPrefs "StateManager_InitialState" antes de llamar aquí.
    /// </summary>
    public void LoadLevel(string escena)
    {
        _pedido = null;
        _cargandoEscena = true;
        if (_actual != null)
        {
            _actual.EndState();
            _actual.enabled = false;
            _anterior = _actual.gameObject.name;
            _actual = null;
        }
        Application.LoadLevel(escena);
    }
}
