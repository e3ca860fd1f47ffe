using System.Collections.Generic;
using UnityEngine;

using JsonFx.Json;

/// <summary>
/// Lista de las texturas de material de un personaje (nombres parte_material_extra)
/// </summary>
public class MaterialEntryList
{
  public class MaterialEntry
  {
    public string texture;
  }

  public List<MaterialEntry> list = new List<MaterialEntry>();
}

/// <summary>
/// Lee (una vez por ruta) la lista de materiales de un personaje. La lista es un texto JSON
/// {"list":[{"texture":"camisa-1_roja"},...]}: en el bundle, el asset con el ultimo nombre de la ruta
/// ("Materials"); sin bundle, Resources en la ruta entera ("characters/nombre/Materials").
/// Un asset que falta, vacio o ilegible da una lista vacia.
/// </summary>
public static class MaterialListCache
{
  static readonly Dictionary<string, MaterialEntryList> _listas = new Dictionary<string, MaterialEntryList>();

  public static MaterialEntryList GetMaterialNames(string path, AssetBundle bundle)
  {
    MaterialEntryList lista;
    if (_listas.TryGetValue(path, out lista))
      return lista;

    TextAsset texto;
    if (bundle != null)
      texto = bundle.Load(path.Substring(path.LastIndexOf('/') + 1), typeof(TextAsset)) as TextAsset;
    else
      texto = Resources.Load(path, typeof(TextAsset)) as TextAsset;

    lista = null;
    if (texto != null && !string.IsNullOrEmpty(texto.text))
    {
      try
      {
        lista = JsonReader.Deserialize<MaterialEntryList>(texto.text);
      }
      catch (System.Exception e)
      {
        Debug.LogWarning("MaterialListCache: lista de materiales ilegible en " + path + ": " + e.Message);
      }
    }
    if (lista == null || lista.list == null)
      lista = new MaterialEntryList();

    _listas[path] = lista;
    return lista;
  }
}
