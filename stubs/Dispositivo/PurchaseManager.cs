// Sustituye al plugin nativo de compras en la tienda (PRINOTRA.PurchaseManager). Da a conocer los productos
// que se le piden, con su precio de tienda, y deja pendiente toda compra sin cobrarla: nada se entrega, salvo
// que una prueba llame a ConfirmarCompraPendiente, que avisa al juego como el plugin, con un mensaje.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace PRINOTRA
{
  public static class PurchaseManager
  {
    public class Product
    {
      public string id;
      public string price;
      public string currency_code;
    }

    private static readonly List<string> idsPedidos = new List<string>();
    private static readonly Dictionary<string, Product> productos = new Dictionary<string, Product>();

    /// <summary>
    /// Si la tienda ya ha dado a conocer los productos (tras FetchProducts)
    /// </summary>
    public static bool Ready { get; private set; }

    /// <summary>
    /// Id del producto de la ultima compra pedida y aun no pagada (null si no hay ninguna)
    /// </summary>
    public static string CompraPendiente { get; private set; }

    public static void AddProductId(string productId)
    {
      if (!idsPedidos.Contains(productId))
        idsPedidos.Add(productId);
    }

    /// <summary>
    /// El producto n-esimo pedido (desde 0, en el orden de AddProductId) cuesta "n,99" EUR:
    /// "0,99", "1,99", "2,99"...
    /// </summary>
    public static void FetchProducts()
    {
      for (int i = 0; i < idsPedidos.Count; i++)
      {
        string id = idsPedidos[i];
        productos[id] = new Product { id = id, price = i + ",99", currency_code = "EUR" };
      }
      Ready = true;
    }

    /// <summary>
    /// Los productos conocidos de entre los ids dados, en su orden
    /// </summary>
    public static Product[] GetProductList(string[] ids)
    {
      List<Product> lista = new List<Product>();
      foreach (string id in ids)
      {
        Product producto;
        if (productos.TryGetValue(id, out producto))
          lista.Add(producto);
      }
      return lista.ToArray();
    }

    /// <summary>
    /// Pide la compra a la tienda, que la deja pendiente de pago: no se entrega nada
    /// </summary>
    public static void Purchase(string productId)
    {
      CompraPendiente = productId;
      Debug.Log("PurchaseManager: compra de " + productId + " pendiente de pago");
    }

    /// <summary>
    /// Solo para pruebas: da por pagada la compra pendiente y, como el plugin nativo, envia el mensaje
    /// PurchaseSuccess(recibo) a cada GameObject activo con un MonoBehaviour que lo declare (una vez por
    /// GameObject). El recibo es JSON: {"orderId":"&lt;id de compra&gt;","productId":"&lt;producto&gt;"}.
    /// </summary>
    public static void ConfirmarCompraPendiente()
    {
      if (CompraPendiente == null)
        throw new InvalidOperationException("PurchaseManager: no hay ninguna compra pendiente");

      string recibo = "{\"orderId\":\"" + Guid.NewGuid().ToString("N") + "\",\"productId\":\"" +
        CompraPendiente.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"}";
      CompraPendiente = null;

      HashSet<GameObject> avisados = new HashSet<GameObject>(ReferenceEqualityComparer.Instance);
      foreach (MonoBehaviour componente in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
      {
        MethodInfo metodo = componente.GetType().GetMethod("PurchaseSuccess",
          BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(string) }, null);
        if (metodo != null && avisados.Add(componente.gameObject))
          componente.gameObject.SendMessage("PurchaseSuccess", recibo, SendMessageOptions.DontRequireReceiver);
      }
    }

    /// <summary>
    /// Solo para pruebas: vuelve la tienda a su estado inicial (sin productos ni compra pendiente)
    /// </summary>
    public static void Reiniciar()
    {
      idsPedidos.Clear();
      productos.Clear();
      Ready = false;
      CompraPendiente = null;
    }
  }
}
