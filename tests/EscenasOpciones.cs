using System;
using UnityEngine;

/// <summary>
/// Escena de opciones (Opciones): textos legales y de ayuda, mi cuenta, soporte, y los fans y las
/// noticias, cuyos detalles registra la escena de Home
/// </summary>
public static partial class EscenasPrueba
{
  public static void EscenaOpciones()
  {
    Base(("GUIOpciones", typeof(GUIOpciones)), ("GUIMiCuenta", typeof(GUIMiCuenta)), ("GUISoporte", typeof(GUISoporte)),
      ("GUIFans", typeof(GUIFans)), ("GUINews", typeof(GUINews)));

    // El selector de idiomas de mi cuenta: una fila por opcion, que al pulsarla avisa al panel
    GUIMensajeSelector selector = UnityEngine.Object.FindObjectOfType<PanelesFullscreen>().GetComponentInChildren<GUIMensajeSelector>(true);
    UIButtonMessage opcion = Escenas.Crear<UIButtonMessage>("OpcionSelector");
    opcion.functionName = "OnSeleccionar";
    Escenas.Crear<UILabel>("Texto", opcion.gameObject);
    selector.PrefabOpcion = Motor.ComoPrefab(opcion.gameObject);
  }

  [System.Runtime.CompilerServices.ModuleInitializer]
  internal static void RegistrarOpciones()
  {
    // Un prefab por formato de texto (titulos y parrafo), cada uno con su etiqueta
    Detalles[typeof(GUIOpciones)] = e =>
    {
      foreach (TextoFormateado.EFormatosTexto formato in Enum.GetValues(typeof(TextoFormateado.EFormatosTexto)))
      {
        GameObject prefab = Escenas.Crear<UILabel>("Formato" + formato).gameObject;
        ((GUIOpciones)e).refFormatos.Add(new ReferenciasFormato { formato = formato, Prefab = Motor.ComoPrefab(prefab) });
      }
    };
  }
}
