using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(UIWidget))]
public class UII18N : MonoBehaviour {


    /// <summary>
    /// Every live label is tracked here so LocalizeAll can refresh them all when the language
    /// changes.
    /// </summary>
    static List<UII18N> _instanced;

    public string key;

    public ECapitalizacionCadena estilo = ECapitalizacionCadena.PrimeraMayuscula;

    bool mStarted;

    void OnLocalize(Localization loc) { Localize(); } // Agregado por si se utiliza con NGUI, esto lo que hace es que cuando este disponible el metodo de NGUI OnLocalize() se llame internamente aqui. Devolviendo asi la llamada adecuada.

    /// <summary>
    /// Only refreshes after Start, so translating on enable does not run before the first Start.
    /// </summary>
    void OnEnable() { if (mStarted) Localize(); }

    /// <summary>
    /// Esto hace, por ejemplo al cambiar el idioma del juego para que se refresquen todas las etiquetas.
    /// </summary>
    static public void LocalizeAll() {
        if (_instanced == null)
            return;

        foreach (UII18N loc in _instanced) {
            loc.Localize();
        }
    }

    /// <summary>
    /// Registra la etiqueta para que se pueda refrescar al cambiar el idioma.
    /// </summary>
    void Awake() {
        if (_instanced == null) _instanced = new List<UII18N>();
        _instanced.Add(this);
    }

    /// <summary>
    /// Llamada que indica que el objeto en el que está este componente se ha eliminado.
    /// </summary>
    void OnDestroy() {
        if (_instanced != null)
            _instanced.Remove(this);
    }

    /// <summary>
    /// Llamada que indica que estamos cambiando de escena.
    /// En NGUI se inicializa todo en el start.
    /// </summary>
    void Start() {
        mStarted = true;
        Localize();
    }

    public void Localize() {
        UIWidget wt = GetComponent<UIWidget>();

        UILabel l = wt as UILabel;
        UISprite s = wt as UISprite;

        // Parche para evitar el fallo.
        if (string.IsNullOrEmpty(key) && l != null) key = l.text;

        // Falls back to the object's name as the key when there is still none.
        string fkey = string.IsNullOrEmpty(key) ? wt.name : key;

        string fval = string.Empty;

        switch (estilo) {
            case ECapitalizacionCadena.PrimeraMayuscula:
                fval = I18N.GetStringCap(fkey);
                break;
            case ECapitalizacionCadena.TodoMayusculas:
                // Upper and lower case also apply to the "[*key*]" placeholder of a missing key.
                fval = I18N.GetString(fkey).ToUpper();
                break;
            case ECapitalizacionCadena.TodoMinusculas:
                fval = I18N.GetString(fkey).ToLower();
                break;
            case ECapitalizacionCadena.TalCual:
                fval = I18N.GetString(fkey);
                break;
        }

        if (l != null)
            l.text = fval;
        else if (s != null) { 
            // For sprites the translated value is a sprite name, and MakePixelPerfect resizes the
            // widget to that sprite.
            s.spriteName = fval;
            s.MakePixelPerfect();
        }

    }
}
