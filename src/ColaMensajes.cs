using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cola de mensajes al jugador. Se muestran de uno en uno y en orden a través del PanelesFullscreen
/// del objeto "Root FullScreen": cada fotograma, si el panel no está mostrando ninguno, recibe el
/// siguiente. La cola sobrevive a los cambios de escena (su anfitrión es DontDestroyOnLoad) y
/// espera en las escenas sin "Root FullScreen".
/// </summary>
public static class ColaMensajes
{
    private static readonly Queue<MensajeGUI> _cola = new Queue<MensajeGUI>();
    private static AnfitrionCola _anfitrion;

    /// <summary>
    /// Hay mensajes esperando a mostrarse (sin contar el que se está mostrando).
    /// </summary>
    public static bool TieneMensajesPendientes()
    {
        return _cola.Count > 0;
    }

    #region Mensajes básicos y de confirmación

    public static void EncolarMensajeBasico(string mensaje)
    {
        EncolarMensajeBasico(string.Empty, mensaje);
    }

    public static void EncolarMensajeBasico(string titulo, string mensaje)
    {
        Encolar(new MensajeGUI(TiposPanelesMensajes.Basico, titulo, mensaje, null));
    }

    /// <summary>
    /// Texto del servidor (título y mensaje del error o del mensaje de la configuración) con su
    /// imagen.
    /// </summary>
    public static void EncolarMensajeBasicoServer(ErrorRedBase error)
    {
        MensajeGUI msg = new MensajeGUI(TiposPanelesMensajes.Basico, error.titulo, error.mensaje, null);
        msg.IconoRemoto = error.imagen;
        Encolar(msg);
    }

    public static void EncolarMensajeBasicoServerConfirmacion(ErrorRedBase error, MensajeGUI.CallBackMensajeConfirmacion callback)
    {
        MensajeGUI msg = new MensajeGUI(TiposPanelesMensajes.Confirmacion, error.titulo, error.mensaje, callback);
        msg.IconoRemoto = error.imagen;
        Encolar(msg);
    }

    public static void EncolarMensajeConfirmacion(string titulo, string mensaje, MensajeGUI.CallBackMensajeConfirmacion callback)
    {
        EncolarMensajeConfirmacion(titulo, mensaje, string.Empty, callback);
    }

    /// <summary>
    /// iconoDict es la clave del diccionario de imágenes de la configuración ("aviso_energia").
    /// </summary>
    public static void EncolarMensajeConfirmacion(string titulo, string mensaje, string iconoDict, MensajeGUI.CallBackMensajeConfirmacion callback)
    {
        MensajeGUI msg = new MensajeGUI(TiposPanelesMensajes.Confirmacion, titulo, mensaje, callback);
        msg.DictIconoRemoto = iconoDict;
        Encolar(msg);
    }

    /// <summary>
    /// La misma confirmación que el botón de tickets de la barra de recursos: al aceptar se recargan.
    /// </summary>
    public static void EncolarMensajeRecargaTickets()
    {
        string cuerpo = I18N.GetString("mensaje_recarga_tickets_cuerpo").ToUpper();
        EncolarMensajeConfirmacion(
            I18N.GetString("mensaje_recarga_tickets_titulo"),
            string.Format(cuerpo, Config.ConfigActual.config.costerecargatickets),
            "aviso_tickets",
            delegate(bool aceptado) { if (aceptado) DatosJugador.RecargarTickets(); });
    }

    #endregion

    #region Inventario y tiendas

    /// <summary>
    /// Ofrece ampliar el inventario lleno por costeEscudos escudos.
    /// </summary>
    public static void EncolarMensajeInventario(int costeEscudos, MensajeGUI.CallBackMensajeConfirmacion callback)
    {
        MensajeGUI msg = new MensajeGUI(TiposPanelesMensajes.Inventario, string.Empty, string.Empty, callback);
        msg.CosteEscudos = costeEscudos;
        Encolar(msg);
    }

    public static void EncolarMensajeTiendaEscudos()
    {
        Encolar(new MensajeGUI(TiposPanelesMensajes.TiendaEscudos, string.Empty, string.Empty, null));
    }

    public static void EncolarMensajeTiendaDinero()
    {
        Encolar(new MensajeGUI(TiposPanelesMensajes.TiendaDinero, string.Empty, string.Empty, null));
    }

    public static void EncolarMensajeSelector(List<object> opciones, object defecto, MensajeGUISelector.CallBackMensajeSelector callback)
    {
        MensajeGUISelector msg = new MensajeGUISelector();
        msg.opciones = opciones;
        msg.defecto = defecto;
        msg.cbSelector = callback;
        Encolar(msg);
    }

    #endregion

    #region Obtenciones

    /// <summary>
    /// Objeto fabricado.
    /// </summary>
    public static void EncolarMensajeObtenciones(Item item, MensajeGUI.CallBackMensajeConfirmacion callback)
    {
        MensajeGUIObtencion msg = new MensajeGUIObtencion(TiposElementosObtenibles.ItemIndividual, callback);
        msg.itemRecibido = item;
        Encolar(msg);
    }

    /// <summary>
    /// Objeto comprado en la tienda.
    /// </summary>
    public static void EncolarMensajeObtencionesTienda(Item item, MensajeGUI.CallBackMensajeConfirmacion callback)
    {
        MensajeGUIObtencion msg = new MensajeGUIObtencion(TiposElementosObtenibles.ItemIndividual, callback);
        msg.itemRecibido = item;
        msg.comprado = true;
        Encolar(msg);
    }

    public static void EncolarMensajeObtencionesEsquema(Receta receta)
    {
        MensajeGUIObtencion msg = new MensajeGUIObtencion(TiposElementosObtenibles.EsquemaCrafting, null);
        msg.esquemaObtenido = receta;
        Encolar(msg);
    }

    /// <summary>
    /// Material fabricado con la receta dada.
    /// </summary>
    public static void EncolarMensajeObtencionesMaterial(Receta receta)
    {
        MensajeGUIObtencion msg = new MensajeGUIObtencion(TiposElementosObtenibles.MaterialIndividual, null);
        msg.esquemaObtenido = receta;
        Encolar(msg);
    }

    /// <summary>
    /// Materiales que deja el objeto roto.
    /// </summary>
    public static void EncolarMensajeObtencionesRotura(List<MaterialInventario> materiales, Item itemRoto)
    {
        MensajeGUIObtencion msg = new MensajeGUIObtencion(TiposElementosObtenibles.MaterialesVariosRomper, null);
        msg.materialesRecibidos = materiales;
        msg.itemRecibido = itemRoto;
        Encolar(msg);
    }

    public static void EncolarMensajeObtencionesPremioFans(Premio premio)
    {
        MensajeGUIObtencion msg = new MensajeGUIObtencion(TiposElementosObtenibles.PremioPorFans, null);
        msg.premioFans = premio;
        Encolar(msg);
    }

    /// <summary>
    /// recibida: misión nueva (true) o terminada (false).
    /// </summary>
    public static void EncolarMensajeObtencionesMisiones(Mision mision, MensajeGUI.CallBackMensajeConfirmacion callback, bool recibida)
    {
        MensajeGUIObtencion msg = new MensajeGUIObtencion(
            recibida ? TiposElementosObtenibles.MisionRecibida : TiposElementosObtenibles.MisionCompletada, callback);
        msg.mision = mision;
        Encolar(msg);
    }

    #endregion

    private static void Encolar(MensajeGUI mensaje)
    {
        _cola.Enqueue(mensaje);
        if (_anfitrion == null)
        {
            GameObject go = new GameObject("SingletonColaMensajes");
            Object.DontDestroyOnLoad(go);
            _anfitrion = go.AddComponent<AnfitrionCola>();
        }
    }

    /// <summary>
    /// Objeto oculto que cada fotograma pasa el siguiente mensaje al panel cuando está libre. Si se
    /// destruye, la cola se vacía con él.
    /// </summary>
    private class AnfitrionCola : MonoBehaviour
    {
        private PanelesFullscreen _paneles;

        void Update()
        {
            if (_cola.Count == 0)
            {
                return;
            }
            if (_paneles == null)
            {
                GameObject raiz = GameObject.FindGameObjectWithTag("Root FullScreen");
                if (raiz == null)
                {
                    return;
                }
                _paneles = raiz.GetComponent<PanelesFullscreen>();
                if (_paneles == null)
                {
                    return;
                }
            }
            if (!_paneles.IsMostrandoMensaje())
            {
                // Se saca antes de mostrarlo: si el panel falla, el mensaje no se repite cada fotograma
                _paneles.MostrarMensaje(_cola.Dequeue());
            }
        }

        void OnDestroy()
        {
            if (ReferenceEquals(_anfitrion, this))
            {
                _cola.Clear();
                _anfitrion = null;
            }
        }
    }
}

/// <summary>
/// Mensaje para uno de los paneles de PanelesFullscreen (tipoPanelNecesario). Solo ColaMensajes los
/// crea.
/// </summary>
public class MensajeGUI
{
    /// <summary>
    /// Respuesta del jugador: true si aceptó.
    /// </summary>
    public delegate void CallBackMensajeConfirmacion(bool aceptado);

    public TiposPanelesMensajes tipoPanelNecesario;
    public string titulo = string.Empty;
    public string mensaje = string.Empty;
    public CallBackMensajeConfirmacion callback;

    /// <summary>
    /// Icono: una textura directa, una clave del diccionario de imágenes o una imagen del CDN, por
    /// ese orden de preferencia.
    /// </summary>
    public Texture2D IconoDirecto;
    public string DictIconoRemoto;
    public ImagenCacheable IconoRemoto;

    public int CosteEscudos;

    public MensajeGUI(TiposPanelesMensajes tipo, string titulo, string mensaje, CallBackMensajeConfirmacion callback)
    {
        this.tipoPanelNecesario = tipo;
        this.titulo = titulo ?? string.Empty;
        this.mensaje = mensaje ?? string.Empty;
        this.callback = callback;
    }

    /// <summary>
    /// Los mensajes de confirmación muestran también el botón de cancelar.
    /// </summary>
    public bool EsMensajeConfirmacion()
    {
        return tipoPanelNecesario == TiposPanelesMensajes.Confirmacion;
    }
}

/// <summary>
/// Lista de opciones para elegir una (GUIMensajeSelector); defecto se marca como la actual.
/// </summary>
public class MensajeGUISelector : MensajeGUI
{
    public delegate void CallBackMensajeSelector(object seleccionado);

    public List<object> opciones;
    public object defecto;
    public CallBackMensajeSelector cbSelector;

    public MensajeGUISelector() : base(TiposPanelesMensajes.Selector, string.Empty, string.Empty, null)
    {
    }
}

/// <summary>
/// Algo que el jugador recibe (GUIMensajeObtencion): según tipoElementoRecibido se usa el objeto,
/// la receta, los materiales, el premio de fans o la misión.
/// </summary>
public class MensajeGUIObtencion : MensajeGUI
{
    public TiposElementosObtenibles tipoElementoRecibido;
    public Item itemRecibido;
    public Receta esquemaObtenido;
    public List<MaterialInventario> materialesRecibidos;
    public Premio premioFans;
    public Mision mision;
    /// <summary>
    /// El objeto se compró (true) o se fabricó (false).
    /// </summary>
    public bool comprado;

    public MensajeGUIObtencion(TiposElementosObtenibles tipo, CallBackMensajeConfirmacion callback)
        : base(TiposPanelesMensajes.Obtenciones, string.Empty, string.Empty, callback)
    {
        this.tipoElementoRecibido = tipo;
    }
}
