/*
 * Shared formatting helpers and enumerations. TimeSpanExtension turns a TimeSpan into short
 * localized text (days, hours, minutes and optionally seconds) or into a single-unit phrase. The
 * enums name menus, positions, slots, messages and states used across the game.
 */
using System;

using UnityEngine;

public static class TimeSpanExtension
{
    /// <summary>
    /// Appends each component greater than zero, separated by spaces, and trims the result. For
    /// example, 1 day 0 hours 5 minutes gives "1" + diashort + " 5" + minutoshort. Spans under a
    /// minute, or negative ones, give an empty string.
    /// </summary>
    public static string ToStringFormatShort(this TimeSpan self)
    {
        var t = string.Empty;
        var unidad = string.Empty;
        var cifra = string.Empty;

        if(self.Days > 0)
        {
            cifra = self.Days.ToString();
            unidad = I18N.GetStringCap("diashort");
            t += cifra + unidad;
        }

        if(self.Hours > 0)
        {
            cifra = self.Hours.ToString();
            unidad = I18N.GetStringCap("horashort");
            t += " " + cifra + unidad;
        }

        if(self.Minutes > 0)
        {
            cifra = self.Minutes.ToString();
            unidad = I18N.GetStringCap("minutoshort");
            t += " " + cifra + unidad;
        }

        return t.Trim();
    }

    /// <summary>
    /// Same as ToStringFormatShort with seconds added, so only spans below one second, or negative
    /// ones, give an empty string.
    /// </summary>
    public static string ToStringFormatShortPrecise(this TimeSpan self)
    {
        var t = string.Empty;
        var unidad = string.Empty;
        var cifra = string.Empty;

        if(self.Days > 0)
        {
            cifra = self.Days.ToString();
            unidad = I18N.GetStringCap("diashort");
            t += cifra + unidad;
        }

        if(self.Hours > 0)
        {
            cifra = self.Hours.ToString();
            unidad = I18N.GetStringCap("horashort");
            t += " " + cifra + unidad;
        }

        if(self.Minutes > 0)
        {
            cifra = self.Minutes.ToString();
            unidad = I18N.GetStringCap("minutoshort");
            t += " " + cifra + unidad;
        }

        if(self.Seconds > 0)
        {
            cifra = self.Seconds.ToString();
            unidad = I18N.GetStringCap("segundoshort");
            t += " " + cifra + unidad;
        }

        return t.Trim();
    }

    public static string ToStringFormatTwitter(this TimeSpan self)
    {
        // The localized template is filled with the number as argument 0 and the unit as argument
        // 1.
        var t = I18N.GetString("formatofechamensajesmail");
        string cifra;
        string unidad;

        // Only the largest nonzero unit is used, singular for 1 and plural above 1. For example, 3
        // h 40 min gives "3" with the plural hours string.
        if(self.Days > 0)
        {
            cifra = self.Days.ToString();
            unidad = (self.Days > 1) ? I18N.GetStringCap("dias") : I18N.GetStringCap("dia");
        }
        else if(self.Hours > 0)
        {
            cifra = self.Hours.ToString();
            unidad = (self.Hours > 1) ? I18N.GetStringCap("horas") : I18N.GetStringCap("hora");
        }
        else if(self.Minutes > 0)
        {
            cifra = self.Minutes.ToString();
            unidad = (self.Minutes > 1) ? I18N.GetStringCap("minutos") : I18N.GetStringCap("minuto");
        }
        else
        {
            // Anything under a minute, including zero or negative spans, is reported as one
            // minute.
            cifra = "1";
            unidad = I18N.GetStringCap("minuto");
        }
            
        return string.Format(t, cifra, unidad);
    }
}

[Serializable]
public enum SystemRemoteIcons
{
    IconoEscudo,
    FondoPuntos
}

[Serializable]
public enum EAlign
{
    Both,
    HorizontalOnly,
    VerticalOnly
}

[Serializable]
public enum TiposPanelesMensajes
{
    Basico,
    Confirmacion,
    Inventario,
    TiendaEscudos,
    Obtenciones,
    Selector,
    TiendaDinero,
    Tienda,
}

public enum EErroresEspeciales
{
    /// <summary>
    /// Values are explicit, starting at 1.
    /// </summary>
    Mensaje_Energia = 1,
    Mensaje_Tickets = 2,
    Mensaje_Escudos = 3
}

// Tipos de posición que existen en nuestro modelo de datos
/// <summary>
/// Tipos de posición que existen en nuestro modelo de datos
/// </summary>
public enum EJugadorPosiciones
{
    /// <summary>
    /// Values run 1 to 11 in line order.
    /// </summary>
    Portero = 1, 
    DefensaLateralDerecho = 2, 
    DefensaCentralDerecho = 3, 
    DefensaCentralIzquierdo = 4, 
    DefensaLateralIzquierdo = 5, 
    CentrocampistaMedioDerecho = 6,
    CentrocampistaMedioDefensivo = 7,
    CentrocampistaMedioCentro = 8,
    CentrocampistaMedioIzquierdo = 9,
    Delantero = 10, 
    SegundoDelantero = 11,
}

// Ubicaciones de la cámara en el GUI de tienda de objetos
/// <summary>
/// Ubicaciones de la cámara en el GUI de tienda de objetos
/// </summary>
[Serializable]
public enum EPosicionesCamaraJugador
{
    /// <summary>
    /// Each value matches the EInventarioSlot value for the same slot, with 5 skipped in both.
    /// General has no slot counterpart.
    /// </summary>
    Camiseta = 1, 
    Pantalon = 2, 
    Medias = 3, 
    Botas = 4,
    Balon = 6,
    Amuleto = 7,
    General = 8,
}

[Serializable]
public enum EInventarioSlot
{
    /// <summary>
    /// The numbers equal the camera positions for the same slot; the shop's slot handlers pair
    /// these two enums.
    /// </summary>
    Camiseta = 1,
    Pantalon = 2,
    Medias = 3,
    Botas = 4, 
    Balon = 6,
    Amuleto = 7
}

public enum ETiposPropiedad
{
    casa,
    jardin,
    patio,
    vehiculo,
    NONE
}

public enum TabsFans
{
    MisFans,
    ConseguirMas, 
    Premios
}

[Serializable]
public enum EEstadoDuracion
{
    /// <summary>
    /// Ordered from worst to best condition, 0 to 2.
    /// </summary>
    Roto = 0,
    Deteriorado = 1,
    Perfecto = 2
}

public enum CategoriasMensajesMail
{
    /// <summary>
    /// Values are explicit, so the declaration order does not matter.
    /// </summary>
    Retos = 2,
    Notificacion = 1,
}

public enum TiposElementosObtenibles
{
    ItemIndividual, 
    EsquemaCrafting, 
    MaterialIndividual,
    MaterialesVariosRomper,
    PremioPorFans,
    MisionRecibida,
    MisionCompletada
}

public enum ResultadosIncorporacionItemsEspera
{
    /// <summary>
    /// Outcomes from all waiting items fitting, through some, to none.
    /// </summary>
    TodosCupieron, 
    AlgunosCupieron,
    NoCupoNinguno
}

[Serializable] 
public enum EOpcionesBarraMenu
{
    Home, 
    Retos, 
    Carrera, 
    Propiedades, 
    Crafting, 
    Tienda, 
    Opciones
}

[Serializable]
public enum EOpcionesBarraRecursos
{   
    Dinero,
    Escudos,
    Energia,
    Tickets
}

public enum EPantallasExtraFinalReto
{
    CompletadaCiudad,
    SubidaNivel, 
    MejorasPersonaje,
    CierrePrematuro,
    ActualizacionTorneo
}

public enum EPantallasResultadoTrabajo
{
    EsperaInicial,
    EsperaHabilidades,
    Recompensas,
    DesbloqueoCiudad,
    DesbloqueoPais, 
    FinTrabajo,
    SubidaNivel,
    MejorasPersonaje
}

public enum EJugadorCaracteristicas
{
    Ataque, 
    Defensa, 
    Moral, 
    Tecnica, 
    Energia, 
    Velocidad
}

[Serializable]
public enum ECapitalizacionCadena
{
    TodoMinusculas, 
    TodoMayusculas, 
    PrimeraMayuscula, 
    TalCual
}
