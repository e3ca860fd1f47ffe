// Parte del reproductor de Unity: las escenas del juego no estan escritas, asi que el anfitrion crea los
// objetos que cada escena guarda, como haria Unity al deserializarla.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Construccion de los objetos de una escena: componentes con sus campos de inspector rellenos como
/// Unity los deja al cargar la escena (clases serializables, listas vacias, textos vacios) y con un
/// objeto hijo por cada widget que la escena tiene enlazado.
/// </summary>
public static class Escenas
{
  /// <summary>
  /// Crea un objeto con el componente T bajo el padre dado y rellena sus campos
  /// </summary>
  public static T Crear<T>(string nombre, GameObject padre = null) where T : Component
  {
    return (T)Crear(typeof(T), nombre, padre, 0);
  }

  private static Component Crear(Type tipo, string nombre, GameObject padre, int nivel)
  {
    GameObject go = Hijo(nombre, padre);
    foreach (RequireComponent req in tipo.GetCustomAttributes(typeof(RequireComponent), true))
    {
      if (req.m_Type0 != null && go.GetComponent(req.m_Type0) == null && !req.m_Type0.IsAbstract)
      {
        go.AddComponent(req.m_Type0);
      }
    }
    Component c = go.GetComponent(tipo) ?? go.AddComponent(tipo);
    Rellenar(c, go, nivel);
    return c;
  }

  /// <summary>
  /// Crea un objeto vacio bajo el padre dado
  /// </summary>
  public static GameObject Hijo(string nombre, GameObject padre = null)
  {
    GameObject go = new GameObject(nombre);
    if (padre != null)
    {
      go.transform.parent = padre.transform;
      go.layer = padre.layer;
    }
    return go;
  }

  /// <summary>
  /// Rellena los campos publicos vacios de un objeto: los widgets y objetos enlazados se crean como
  /// hijos de go; las estructuras del propio juego que la escena enlaza (estados, paneles) se dejan.
  /// </summary>
  public static void Rellenar(object obj, GameObject go, int nivel = 0)
  {
    foreach (FieldInfo campo in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
    {
      object actual = campo.GetValue(obj);
      if (campo.IsInitOnly || (actual is UnityEngine.Object uo ? uo != null : actual != null))
      {
        continue;
      }
      object valor = Valor(campo.FieldType, campo.Name, go, nivel);
      if (valor != null)
      {
        campo.SetValue(obj, valor);
      }
    }
  }

  private static object Valor(Type tipo, string nombre, GameObject go, int nivel)
  {
    if (tipo == typeof(string))
    {
      return "";
    }
    if (tipo.IsArray)
    {
      return Array.CreateInstance(tipo.GetElementType(), 0);
    }
    if (tipo.IsGenericType && tipo.GetGenericTypeDefinition() == typeof(List<>))
    {
      return Activator.CreateInstance(tipo);
    }
    if (nivel > 4)
    {
      return null;
    }
    if (tipo == typeof(GameObject))
    {
      return Hijo(nombre, go);
    }
    if (tipo == typeof(Texture2D) || tipo == typeof(Texture))
    {
      return new Texture2D(2, 2);
    }
    if (typeof(Component).IsAssignableFrom(tipo))
    {
      if (tipo.IsAbstract || tipo == typeof(Transform) || EsEstructuraDeEscena(tipo))
      {
        return null;
      }
      return Crear(tipo, nombre, go, nivel + 1);
    }
    if (tipo.IsClass && (tipo.Attributes & TypeAttributes.Serializable) != 0 && !typeof(UnityEngine.Object).IsAssignableFrom(tipo)
        && tipo.GetConstructor(Type.EmptyTypes) != null && !typeof(IEnumerable).IsAssignableFrom(tipo))
    {
      object valor = Activator.CreateInstance(tipo);
      Rellenar(valor, go, nivel + 1);
      return valor;
    }
    return null;
  }

  /// <summary>
  /// Piezas que la escena enlaza a mano: estados, gestor de estados, paneles a pantalla completa
  /// </summary>
  private static bool EsEstructuraDeEscena(Type tipo)
  {
    return typeof(GUIEstadoBase).IsAssignableFrom(tipo) || typeof(GUIPanelesFront).IsAssignableFrom(tipo)
      || tipo == typeof(StateManager) || tipo == typeof(PanelesFullscreen);
  }

  /// <summary>
  /// Crea el gestor de estados de la escena con sus estados (el primero es el estado por defecto).
  /// Cada estado es un hijo con el nombre dado y su panel PanelGUI.
  /// </summary>
  public static StateManager Estados(params (string nombre, Type tipo)[] estados)
  {
    StateManager sm = Crear<StateManager>("StateManager");
    foreach (var estado in estados)
    {
      Crear(estado.tipo, estado.nombre, sm.gameObject, 0);
    }
    return sm;
  }

  /// <summary>
  /// Devuelve el componente del estado con ese nombre de la escena actual
  /// </summary>
  public static T Estado<T>(string nombre = null) where T : GUIEstadoBase
  {
    foreach (T estado in UnityEngine.Object.FindObjectsOfType<T>())
    {
      if (nombre == null || estado.name == nombre)
      {
        return estado;
      }
    }
    return null;
  }

  /// <summary>
  /// Crea la raiz "Root FullScreen" con sus paneles de mensajes, uno por tipo
  /// </summary>
  public static PanelesFullscreen RaizFullScreen()
  {
    PanelesFullscreen raiz = Crear<PanelesFullscreen>("Root FullScreen");
    raiz.gameObject.tag = "Root FullScreen";
    raiz.spFondo.gameObject.AddComponent<UIRemoteTexture>();
    Panel<GUIMensajeBasico>(raiz, TiposPanelesMensajes.Basico, TiposPanelesMensajes.Confirmacion);
    Panel<GUIMensajeInventario>(raiz, TiposPanelesMensajes.Inventario);
    Panel<GUIMensajeObtencion>(raiz, TiposPanelesMensajes.Obtenciones);
    Panel<GUIMensajeSelector>(raiz, TiposPanelesMensajes.Selector);
    Panel<GUICompraGenerica>(raiz, TiposPanelesMensajes.Tienda);
    // Cada paquete de escudos o de creditos de la tienda de la plataforma es un PaqueteEscudos. Los
    // paneles de compra son su propio UIPanel: cerrados quedan inactivos, y el aviso de compra de la
    // tienda (PurchaseSuccess) solo llega al abierto
    PaqueteEscudos paquete = Crear<PaqueteEscudos>("PaqueteEscudos");
    Crear<UISprite>("Fondo", paquete.widgets.btComprar.gameObject);
    foreach (TiposPanelesMensajes tipo in new[] { TiposPanelesMensajes.TiendaEscudos, TiposPanelesMensajes.TiendaDinero })
    {
      GUICompraEscudos compra = Panel<GUICompraEscudos>(raiz, tipo);
      compra.Dinero = tipo == TiposPanelesMensajes.TiendaDinero;
      compra.PrefabPaquete = Motor.ComoPrefab(paquete.gameObject);
      UnityEngine.Object.DestroyImmediate(compra.pMain.gameObject);
      compra.pMain = compra.gameObject.AddComponent<UIPanel>();
    }
    return raiz;
  }

  private static T Panel<T>(PanelesFullscreen raiz, params TiposPanelesMensajes[] tipos) where T : GUIPanelesFront
  {
    T panel = Crear<T>(typeof(T).Name + tipos[0], raiz.gameObject);
    foreach (TiposPanelesMensajes tipo in tipos)
    {
      raiz.lsPanelesFront.Add(new ParejaPaneleMensaje { tipo = tipo, panel = panel });
    }
    return panel;
  }
}
