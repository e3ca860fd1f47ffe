/*
 * Serves translated strings from one lazily created singleton that survives scene loads. Init
 * copies a key/value table and chooses the current language, and the static GetString and
 * GetStringCap look keys up in lowercase. Before Init, or for an unknown key, both log a warning
 * and return the key wrapped as "[*key*]", so gaps show on screen instead of failing.
 */
using UnityEngine;
using System.Collections.Generic;

public class I18N : MonoBehaviour
{

    public Idioma idiomaActual { get; set; }

    public Idiomas idiomasDisponibles { get; set; }

    private Dictionary<string, string> diccionario;

    #region SINGLETON
    static I18N _instancia = null;

    /// <summary>
    /// The first call creates the GameObject and marks it DontDestroyOnLoad; every later call
    /// returns that same component.
    /// </summary>
    public static I18N ObtenerI18N(){
        if (_instancia == null) {
            GameObject g = new GameObject();
            DontDestroyOnLoad(g);
            _instancia = g.AddComponent<I18N>();
            _instancia.name = "SingletonI18N";
        }
        return _instancia;
    }
    #endregion

    public static string GetString(string clave)
    {
        return ObtenerI18N()._GetString(clave);
    }

    private string _GetString(string clave)
    {
        // The table is searched with the lowercased key, so entries stored with uppercase letters
        // are never found.
        clave = clave.ToLower();

        if (diccionario != null && diccionario.ContainsKey(clave))
        {
            return diccionario[clave];
        }
        else
        {
            Debug.LogWarning("Solicitada una cadena no registrada :'" + clave + "'");
            return "[*" + clave + "*]";
        }
    }

    public static string GetStringCap(string clave) {
        return ObtenerI18N()._GetStringCap(clave);
    }

    private string _GetStringCap(string clave) {
        clave = clave.ToLower();

        if (diccionario != null && diccionario.ContainsKey(clave)) {
            string resultado = diccionario[clave];
            if (string.IsNullOrEmpty(resultado))
                return resultado;
            // Only the first character is raised, e.g. "nueva partida" becomes "Nueva partida"; an
            // empty value is returned before any indexing.
            return char.ToUpper(resultado[0]) + resultado.Substring(1);
        } else {
            Debug.LogWarning("Solicitada una cadena no registrada :'" + clave + "'");
            return "[*" + clave + "*]";
        }
    }

    public void Init(Dictionary<string, string> datos, List<Idioma> _idiomas ,string _idiomaActual)
    {

        if (datos != null)
        {
            // The entries are copied into a new table, so later changes to datos do not reach
            // lookups; null leaves an empty table.
            this.diccionario = new Dictionary<string, string>(datos);
        }
        else
        {

            this.diccionario = new Dictionary<string, string>();
        }


        //Estableciendo los idiomas disponibles
        idiomasDisponibles = new Idiomas();

        idiomasDisponibles.listado = _idiomas;

        //Comprobamos que el idioma está disponible.

        Idioma encontrado = _idiomas.Find(idioma => idioma.locale == _idiomaActual);

        if (encontrado != null)
        {
            idiomaActual = encontrado;
        }
        else
        {
            // An unknown locale still becomes current, as an Idioma whose name, and so its
            // ToString, is null.
            idiomaActual = new Idioma() { locale = _idiomaActual };
        }
    }
}


public class Idiomas
{
    public List<Idioma> listado { get; set; }
}

public class Idioma
{
    public string locale { get; set; }
    public string name { get; set; }

    /// <summary>
    /// Equality looks at locale alone, so two entries that differ only in name are equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj == null)
            return false;

        Idioma idm = obj as Idioma;

        if (idm == null)
            return false;
        else
            return this.locale == idm.locale;
    }

    public override string ToString()
    {
        return this.name;
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
}
