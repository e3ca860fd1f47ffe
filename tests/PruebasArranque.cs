/*
 * Runs the Preloader scene against the test game server and checks that it reaches Login. It
 * checks the status texts in order, a CDN built from the server URL, and a translated dictionary
 * entry. When the server is down or its configuration is unreadable, the scene stays on Preloader
 * and retries until the server or the configuration is restored.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Trabajo "precarga": de Preloader a Login
/// </summary>
public class PruebasArranque : PruebaJuego
{
  [Fact]
  public void LaPrecargaDescargaLaConfiguracionYCargaLogin()
  {
    Precargar();

    // Los textos de estado, en su orden
    string[] esperados = { "Checking server status", "Authorizing", "Downloading configuration", "Setting language",
      "Downloading levels", "Warming up" };
    // Looks for the expected texts as an ordered subsequence of Vistos: i moves on only when the
    // next expected prefix is seen, so unrelated lines in between are skipped.
    int i = 0;
    foreach (string visto in Vistos)
    {
      if (i < esperados.Length && visto.StartsWith("Estado de la precarga: " + esperados[i]))
      {
        i++;
      }
    }
    // Min keeps the index in range when every text was found, because the message is built even
    // when the assertion passes.
    Assert.True(i == esperados.Length, "Faltan textos desde '" + esperados[System.Math.Min(i, esperados.Length - 1)] + "': " + string.Join(" | ", Vistos));
    Assert.Equal(Servidor.Url + "cdn/", Config.CDN);
    Assert.Equal(Config.ConfigActual.diccionario.First().Value, I18N.GetString(Config.ConfigActual.diccionario.First().Key));
  }

  [Fact]
  public void SinServidorAvisaYSigueLlamandoHastaQueVuelve()
  {
    int puerto = PuertoLibre();
    Servidor.Detener();
    Reproductor.Preparar("http://127.0.0.1:" + puerto + "/", ConstruirEscena);
    Application.LoadLevel("Preloader");
    Pasar(25f);
    Assert.Equal("Preloader", Application.loadedLevelName);
    Assert.Contains("Estado de la precarga: No internet connection", Vistos);

    Servidor = ServidorJuego.Iniciar(puerto);
    Correr(() => Application.loadedLevelName == "Login");
  }

  [Fact]
  public void UnaConfiguracionIlegibleSeVuelveAPedir()
  {
    JToken bundles = Servidor.Mundo["bundles"];
    Servidor.Mundo["bundles"] = "ilegible";
    Application.LoadLevel("Preloader");
    Pasar(30f);
    Assert.Equal("Preloader", Application.loadedLevelName);

    Servidor.Mundo["bundles"] = bundles;
    Correr(() => Application.loadedLevelName == "Login");
  }

  static int PuertoLibre()
  {
    TcpListener l = new TcpListener(IPAddress.Loopback, 0);
    l.Start();
    int puerto = ((IPEndPoint)l.LocalEndpoint).Port;
    l.Stop();
    return puerto;
  }
}
