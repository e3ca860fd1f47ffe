// Sustituye a JsonFx.Json (JsonFx 1.x): JsonWriter.Serialize y JsonReader.Deserialize, que pasan el
// trabajo a Newtonsoft.Json 13. Como JsonFx, lee campos publicos y propiedades con set publico (los de la
// clase base tambien), ignora las claves desconocidas y deja su valor a lo que falta; escribe JSON compacto
// con los campos publicos. Los miembros de tipos del motor (derivados de UnityEngine.Object, p. ej. un
// UILabel) ni se leen ni se escriben. Los enumerados se escriben como numero y se leen de numero o nombre.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using NJ = Newtonsoft.Json;

namespace JsonFx.Json
{
  public static class JsonWriter
  {
    static readonly JsonSerializerSettings ajustes = new JsonSerializerSettings
    {
      ContractResolver = new ResolutorJsonFx(true),
      Converters = { new ConversorReal() },
      Formatting = Formatting.None,
    };

    public static string Serialize(object value)
    {
      return JsonConvert.SerializeObject(value, ajustes);
    }
  }

  public static class JsonReader
  {
    static readonly JsonSerializer lector = JsonSerializer.Create(new JsonSerializerSettings
    {
      ContractResolver = new ResolutorJsonFx(false),
      MissingMemberHandling = MissingMemberHandling.Ignore,
      ObjectCreationHandling = ObjectCreationHandling.Replace,
      DateParseHandling = DateParseHandling.None,
    });

    public static T Deserialize<T>(string value)
    {
      object resultado = Deserialize(value, typeof(T));
      return resultado == null ? default(T) : (T)resultado;
    }

    public static object Deserialize(string value, Type type)
    {
      if (string.IsNullOrWhiteSpace(value))
        return PorDefecto(type);

      JToken raiz;
      using (JsonTextReader lectura = new JsonTextReader(new StringReader(value)) { DateParseHandling = DateParseHandling.None })
        raiz = JToken.ReadFrom(lectura);

      if (raiz.Type == JTokenType.Null || raiz.Type == JTokenType.Undefined)
        return PorDefecto(type);
      // Un objeto o una lista pedidos como texto se entregan como su propio JSON
      if (type == typeof(string) && raiz is JContainer)
        return raiz.ToString(Formatting.None);
      return raiz.ToObject(type, lector);
    }

    static object PorDefecto(Type tipo)
    {
      return tipo.IsValueType && Nullable.GetUnderlyingType(tipo) == null ? Activator.CreateInstance(tipo) : null;
    }
  }

  /// <summary>
  /// Los miembros que JsonFx trataba: al escribir, los campos publicos; al leer, ademas las propiedades
  /// con set publico. Nunca los que guardan objetos del motor.
  /// </summary>
  class ResolutorJsonFx : DefaultContractResolver
  {
    readonly bool escritura;

    public ResolutorJsonFx(bool escritura)
    {
      this.escritura = escritura;
    }

    protected override List<MemberInfo> GetSerializableMembers(Type objectType)
    {
      List<MemberInfo> miembros = new List<MemberInfo>();
      foreach (FieldInfo campo in objectType.GetFields(BindingFlags.Public | BindingFlags.Instance))
        if (!GuardaObjetoUnity(campo.FieldType))
          miembros.Add(campo);
      if (!escritura)
        foreach (PropertyInfo prop in objectType.GetProperties(BindingFlags.Public | BindingFlags.Instance))
          if (prop.GetSetMethod() != null && prop.GetIndexParameters().Length == 0 && !GuardaObjetoUnity(prop.PropertyType))
            miembros.Add(prop);
      return miembros;
    }

    /// <summary>
    /// Si el tipo (o el elemento de su lista o array) deriva de UnityEngine.Object. Se mira por nombre
    /// para no depender del motor.
    /// </summary>
    static bool GuardaObjetoUnity(Type tipo)
    {
      if (tipo.HasElementType)
        return GuardaObjetoUnity(tipo.GetElementType());
      if (tipo.IsGenericType)
        foreach (Type argumento in tipo.GetGenericArguments())
          if (GuardaObjetoUnity(argumento))
            return true;
      for (Type t = tipo; t != null; t = t.BaseType)
        if (t.FullName == "UnityEngine.Object")
          return true;
      return false;
    }
  }

  /// <summary>
  /// Reales como JsonFx: forma "R" invariante (1f se escribe 1, no 1.0); NaN e infinito como null.
  /// </summary>
  class ConversorReal : JsonConverter
  {
    public override bool CanRead { get { return false; } }

    public override bool CanConvert(Type objectType)
    {
      return objectType == typeof(float) || objectType == typeof(double)
        || objectType == typeof(float?) || objectType == typeof(double?);
    }

    public override void WriteJson(NJ.JsonWriter writer, object value, JsonSerializer serializer)
    {
      double d = value is float f ? f : (double)value;
      if (double.IsNaN(d) || double.IsInfinity(d))
        writer.WriteNull();
      else
        writer.WriteRawValue(value is float f2 ? f2.ToString("R", CultureInfo.InvariantCulture) : d.ToString("R", CultureInfo.InvariantCulture));
    }

    public override object ReadJson(NJ.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
      throw new NotSupportedException();
    }
  }
}
