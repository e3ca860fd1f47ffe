/*
 * Gates sections by player level: a lazily built table maps scene keys to a minimum level, and
 * CheckPermitido allows any key that has no entry.
 */
using System.Collections.Generic;

public static class BloqueoSubsecciones {
    public static Dictionary<string, int> Bloqueos {
        get{
            if (_bloqueos == null){
                _bloqueos = new Dictionary<string, int>();
                _bloqueos.Add("SCENE_Opciones_SUB_Fans", 3);
                _bloqueos.Add("SCENE_Crafting", 5);
                _bloqueos.Add("SCENE_Tienda_SUB_Materiales", 5);
                _bloqueos.Add("SCENE_Retos_SUB_Torneos", 6);
                _bloqueos.Add("SCENE_Propiedades", 7);
                _bloqueos.Add("SCENE_Crafting_SUB_Materiales", 8);
            }   
            return _bloqueos;

        }
    }

    private static Dictionary<string, int> _bloqueos;



    public static bool CheckPermitido(string seccion) {
        if (Bloqueos.ContainsKey(seccion)) {
            // Level 0 passes everything; otherwise the required level must not exceed the
            // player's, e.g. level 7 opens SCENE_Propiedades (7) but level 6 does not.
            return DatosJugador.Jugador.recursos.nivel == 0 || !(Bloqueos[seccion] > DatosJugador.Jugador.recursos.nivel);
        }
        return true;
    }
}
