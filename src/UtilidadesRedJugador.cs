using System.Collections;
using UnityEngine;

using JsonFx.Json;
using msp = ComunRed;

/// <summary>
/// Metodos de uso comun sobre los datos del personaje y trabajo
/// </summary>
public class UtilidadesRedJugador
{
  /// <summary>
  /// Caso de uso que obtiene la lista de habilidades del usuario
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetHabilidades(msp.CallbackGen<Jugador_Habilidades> callback)
  {
    // This overload gets only a section ("skills") and no task.
    return msp.GetDatos("skills", msp.GetJSONCallback<Jugador_Habilidades>(callback));
  }

  /// <summary>
  /// Caso de uso que envia las nuevas puntuaciones del usuario en sus habilidades
  /// </summary>
  /// <param name="incremento">Habilidades con los datos a incrementar</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetPuntosHabilidades(Jugador_Habilidades incremento, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();

    // The increment is serialized to JSON with JsonFx and sent as one text field. The public
    // member names of Jugador_Habilidades become the keys the receiver reads.
    string datos = JsonWriter.Serialize(incremento);

    form.AddField("seccion", "skills");
    form.AddField("task", "setPuntos");
    form.AddField("puntos", datos);
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso para obtener el total de balones, energia, escudos arena y creditos que ha obtenido el jugador
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator GetRecursos(msp.CallbackGen<Jugador_Recursos> callback)
  {
    return msp.GetDatos("home", "getRecursos", msp.GetJSONCallback<Jugador_Recursos>(callback));
  }

  /// <summary>
  /// Caso de uso para subir en formato PNG la captura del personaje de su ultimo partido
  /// </summary>
  /// <param name="bytes">Contenido de la imagen PNG</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetCapturaPersonaje(byte[] bytes, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "home");
    form.AddField("task", "setCapturaPersonaje");
    // The bytes must already be PNG-encoded; the file name and the MIME type are fixed here.
    form.AddBinaryData("contenido", bytes, "contenido.png", "image/png");
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso para recargar la energía del personaje
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator RecargaEnergia(msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "tienda");
    form.AddField("task", "setRecarga");
    // RecargaEnergia and RecargaTickets share section and task; only "tipo" tells them apart.
    form.AddField("tipo", "energia");
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso para recargar las entradas del personaje en el reto semanal
  /// </summary>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator RecargaTickets(msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "tienda");
    form.AddField("task", "setRecarga");
    form.AddField("tipo", "tickets");
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Caso de uso para actualizar los datos físicos del personaje
  /// </summary>
  /// <param name="cabeza">Identificador de la cabeza</param>
  /// <param name="piel">Identificador de la piel</param>
  /// <param name="pelo">Identificador del peinado</param>
  /// <param name="colorpelo">Identificador del color de pelo</param>
  /// <param name="barba">Identificador de la barba en caso de tenerla</param>
  /// <param name="edad">Identificador de la edad</param>
  /// <param name="posicion">Posicion en el que el jugador juega</param>
  /// <param name="pais">País del jugador</param>
  /// <param name="dorsal">Número del dorsal</param>
  /// <param name="nombre">Nombre del usuario</param>
  /// <param name="equipamiento">Identificador del conjunto de ropa</param>
  /// <param name="callback">Funcion a la que se llamará cuando los datos esten disponibles</param>
  public static IEnumerator SetPersonaje(
    int cabeza, int piel, int pelo, int colorpelo, int barba, int edad, int posicion,
    string pais, int dorsal, string nombre, int equipamiento, msp.CallbackGen<string> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "home");
    form.AddField("task", "setPersonaje");
    // These use the int overload of AddField, which sends the number as text.
    form.AddField("cabeza", cabeza);
    form.AddField("piel", piel);
    form.AddField("pelo", pelo);
    form.AddField("colorpelo", colorpelo);
    form.AddField("barba", barba);
    form.AddField("edad", edad);
    // Some parameters travel under other names: posicion becomes "idposicion" and equipamiento
    // becomes "conjuntoropa".
    form.AddField("idposicion", posicion);
    form.AddField("pais", pais);
    form.AddField("dorsal", dorsal);
    form.AddField("nombre", nombre);
    form.AddField("conjuntoropa", equipamiento);
    return msp.GetDatos(form, msp.GetJSONCallback<string>(callback));
  }

  /// <summary>
  /// Reads the character's physical data back as Jugador_Caracteristicas.
  /// </summary>
  public static IEnumerator GetFisico(msp.CallbackGen<Jugador_Caracteristicas> callback)
  {
    WWWForm form = msp.GenerarPeticionBase();
    form.AddField("seccion", "home");
    form.AddField("task", "getFisico");
    return msp.GetDatos(form, msp.GetJSONCallback<Jugador_Caracteristicas>(callback));
  }
}
