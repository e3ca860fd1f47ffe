/*
 * Runs the pre-match lineup screen as a GUI state. Awake turns both cameras off and loads the
 * "Estadio" scene additively, and the cameras come back on only once that load completes. The
 * first Update that finds the config indexes the plays by id and requests the match. The match
 * response lands in Retos.PartidoJugado, and its action icons are pre-fetched. BeginState starts
 * RealizarCapturas, which poses the two characters, takes screenshots, fills the lineup slots,
 * dresses the characters and waits for pending image downloads. When a match exists and both
 * _capturasRealizadas and _animacionTerminada are set, Update reveals the continue button, and
 * Continuar fades out and switches to "JugarReto".
 */
using System;
using System.Collections;
using UnityEngine;

public class GUIAlineacion : GUIEstadoBase
{
       /// <summary>
       /// Per-slot lineup data. Contenedor holds the name and number labels, the remote texture and
       /// the role sprite, and Textura is the fallback picture used when a player has no
       /// downloadable image.
       /// </summary>
       [Serializable]
       public class JugadorPrevia
       {
              public string Nombre;

              public int Numero;

              public Texture2D Textura;

              public GameObject Contenedor;
       }

       /// <summary>
       /// 1-based lineup slot of the local player. ActualizarJugadores overwrites it from the
       /// account's idposicion before the slots are filled.
       /// </summary>
       public int MiJugador;

       /// <summary>
       /// Slot at index i represents lineup position i + 1.
       /// </summary>
       public GUIAlineacion.JugadorPrevia[] Jugadores;

       public GameObject BotonContinuar;

       public GameObject LabelCargando;

       public Camera CamaraTravelling;

       public Camera CamaraNGUI;

       public GameObject FadeObject;

       public ScreenshotCamera CamaraJugador;

       public ScreenshotCamera CamaraOponente;

       public ScreenshotCamera CamaraAlineacion;

       public Texture2D TexturaJugador;

       public Texture2D TexturaOponente;

       public Texture2D TexturaAlineacion;

       public Material MaterialFotoJugador;

       public Character Jugador;

       public Character Oponente;

       public string SpritePortero;

       public string SpriteDelantero;

       public string SpriteDefensa;

       public string SpriteCentral;

       public string SpriteTu;

       /// <summary>
       /// Ensures the continue button is revealed and animated only once.
       /// </summary>
       private bool _showContinuar;

       /// <summary>
       /// Stops Continuar from starting the transition twice. Only BeginState resets it.
       /// </summary>
       private bool _entrandoPartido;

       /// <summary>
       /// Cleared at the start of RealizarCapturas and set at its very end, after screenshots,
       /// dressing and image downloads.
       /// </summary>
       private bool _capturasRealizadas;

       /// <summary>
       /// Set only by AnimacionTerminada. BeginState does not reset it.
       /// </summary>
       private bool _animacionTerminada;

       /// <summary>
       /// Maps idjugada to its play. It stays null until Config.ConfigActual exists, and that null
       /// test is what makes Update's one-time setup run.
       /// </summary>
       private System.Collections.Generic.Dictionary<int, Config.Jugada> _jugadas;

       private void RecibirImagenJugador(Texture2D tex)
       {
       }

       /// <summary>
       /// Forces the first TweenAlpha under FadeObject to go from opaque to transparent, revealing
       /// the screen, then plays every tween there. Callers use the returned value as a wait time.
       /// </summary>
       private float FadeIn()
       {
              TweenAlpha tweenAlpha = this.FadeObject.GetComponentInChildren<TweenAlpha>();
              if (tweenAlpha)
              {
                     tweenAlpha.from = 1f;
                     tweenAlpha.to = 0f;
              }
              return UtilidadesNGUI.PlayAllTweens(this.FadeObject, true, true);
       }

       /// <summary>
       /// Mirror of FadeIn, going from transparent to opaque so the overlay covers the screen.
       /// </summary>
       private float FadeOut()
       {
              TweenAlpha tweenAlpha = this.FadeObject.GetComponentInChildren<TweenAlpha>();
              if (tweenAlpha)
              {
                     tweenAlpha.from = 0f;
                     tweenAlpha.to = 1f;
              }
              return UtilidadesNGUI.PlayAllTweens(this.FadeObject, true, true);
       }

       public override void Awake()
       {
              base.Awake();
              // Both cameras stay off while the stadium scene streams in, so nothing renders a
              // half-loaded scene.
              this.CamaraTravelling.enabled = false;
              this.CamaraNGUI.enabled = false;
              // Started by name, which is what allows it to be stopped by name later.
              base.StartCoroutine("LoadEstadio");
       }

       private IEnumerator LoadEstadio()
       {
              // Yielding the async operation resumes this coroutine only after the stadium scene
              // has finished loading.
              yield return Application.LoadLevelAdditiveAsync("Estadio");
              this.CamaraTravelling.enabled = true;
              this.CamaraNGUI.enabled = true;
              yield break;
       }

       public override void Start()
       {
              base.Start();
              // Falls back to id "1" when there is no current ticket. The response goes to
              // RecibirImagenJugador.
              string id_personaje = "1";
              if (UtilidadesRedRegistro.TicketActual != null)
              {
                     id_personaje = UtilidadesRedRegistro.TicketActual.idpersonaje.ToString();
              }
              base.StartCoroutine(UtilidadesRedRetos.GetImagenRival(id_personaje, null, new ComunRed.CallbackImagenRed(this.RecibirImagenJugador)));
       }

       /// <summary>
       /// pos is 1-based. The local player's slot always gets SpriteTu, then 10 and above map to
       /// forward, 6–9 to centre, 2–5 to defence and 1 to goalkeeper. For example, pos 7 yields
       /// SpriteCentral unless MiJugador is 7.
       /// </summary>
       private string GetNombreSprite(int pos)
       {
              if (pos == this.MiJugador)
              {
                     return this.SpriteTu;
              }
              if (pos > 9)
              {
                     return this.SpriteDelantero;
              }
              if (pos > 5)
              {
                     return this.SpriteCentral;
              }
              if (pos > 1)
              {
                     return this.SpriteDefensa;
              }
              return this.SpritePortero;
       }

       private IEnumerator RutinaContinuar()
       {
              // FadeOut returns the fade length. The extra 0.1 s lets the overlay fully cover the
              // screen before the state changes.
              float t = this.FadeOut();
              yield return new WaitForSeconds(t + 0.1f);
              StateManager.Instance.currentState = "JugarReto";
              Resources.UnloadUnusedAssets();
              yield break;
       }

       /// <summary>
       /// All four conditions must hold. Stopping any running copy before starting keeps only one
       /// transition coroutine alive.
       /// </summary>
       private void Continuar()
       {
              if (Retos.PartidoJugado != null && !this._entrandoPartido && this._capturasRealizadas && this._animacionTerminada)
              {
                     this._entrandoPartido = true;
                     base.StopCoroutine("RutinaContinuar");
                     base.StartCoroutine("RutinaContinuar");
              }
       }

       public override void Update()
       {
              base.Update();
              // One-time setup. If two plays share an idjugada, the later one wins. The return
              // skips the button check for this frame.
              if (this._jugadas == null && Config.ConfigActual != null)
              {
                     this._jugadas = new System.Collections.Generic.Dictionary<int, Config.Jugada>();
                     Config.Jugada[] jugadas = Config.ConfigActual.config.jugadas;
                     for (int i = 0; i < jugadas.Length; i++)
                     {
                            Config.Jugada jugada = jugadas[i];
                            // _jugadas must be filled before ObtenerPartido, because
                            // GetStatusPartido calls CachearIcono, which indexes this dictionary.
                            this._jugadas[jugada.idjugada] = jugada;
                     }
                     this.ObtenerPartido();
                     return;
              }
              // The button appears only when the match has arrived and both the animation and the
              // capture sequence have finished.
              if (Retos.PartidoJugado != null && !this._showContinuar && this._animacionTerminada && this._capturasRealizadas)
              {
                     this._showContinuar = true;
                     NGUITools.SetActive(this.BotonContinuar, true);
                     NGUITools.SetActive(this.LabelCargando, false);
                     UtilidadesNGUI.PlayAllTweens(this.BotonContinuar, true, true);
              }
       }

       /// <summary>
       /// Sorts the received lineup by posicion, then walks the slots in order. The local player's
       /// slot gets a blank JugadorPartido filled from the account. Every other slot consumes the
       /// next received entry. For example, with MiJugador 3, slots 1 and 2 take entries 0 and 1,
       /// and slot 4 takes entry 2. The index stops at the last entry, so if fewer players arrive
       /// than there are other slots, the last one is repeated.
       /// </summary>
       private void ActualizarJugadores()
       {
              Retos.JugadorPartido[] alineacion = Retos.PartidoJugado.alineacion;
              Debug.Log("Recibida alineacion de " + alineacion.Length);
              // Sorting in place reorders the array stored in Retos.PartidoJugado itself.
              Array.Sort<Retos.JugadorPartido>(alineacion, (Retos.JugadorPartido a, Retos.JugadorPartido b) => a.posicion.CompareTo(b.posicion));
              Debug.Log("Total de jugadores obtenidos " + alineacion.Length);
              this.MiJugador = Config.ConfigActual.cuenta.idposicion;
              int indiceRecibido = 0;
              for (int i = 0; i < this.Jugadores.Length; i++)
              {
                     bool esMiJugador = i + 1 == this.MiJugador;
                     Retos.JugadorPartido jugadorPartido;
                     if (esMiJugador)
                     {
                            jugadorPartido = new Retos.JugadorPartido();
                     }
                     else
                     {
                            jugadorPartido = alineacion[indiceRecibido];
                            if (indiceRecibido < alineacion.Length - 1)
                            {
                                   indiceRecibido++;
                            }
                     }
                     GUIAlineacion.JugadorPrevia jugadorPrevia = this.Jugadores[i];
                     GameObject contenedor = jugadorPrevia.Contenedor;
                     NGUITools.SetActive(contenedor, true);
                     string nombre = jugadorPartido.nombre;
                     string numero = jugadorPartido.numero.ToString();
                     if (esMiJugador)
                     {
                            if (Config.ConfigActual != null)
                            {
                                   nombre = Config.ConfigActual.cuenta.nombreusuario;
                                   numero = Config.ConfigActual.cuenta.dorsal.ToString();
                            }
                     }
                     else if (jugadorPartido.numero == Config.ConfigActual.cuenta.dorsal)
                     {
                            numero = jugadorPartido.dorsalalternativo.ToString();
                     }
                     UILabel[] labels = contenedor.GetComponentsInChildren<UILabel>();
                     for (int j = 0; j < labels.Length; j++)
                     {
                            UILabel label = labels[j];
                            if (label.name == "LabelNombre")
                            {
                                   label.text = nombre;
                                   if (esMiJugador)
                                   {
                                          label.color = Color.black;
                                   }
                            }
                            else if (label.name == "LabelNumero")
                            {
                                   label.text = numero;
                            }
                     }
                     UIRemoteTexture texturaRemota = contenedor.GetComponentInChildren<UIRemoteTexture>();
                     if (texturaRemota != null)
                     {
                            UITexture textura = texturaRemota.GetComponent<UITexture>();
                            if (esMiJugador)
                            {
                                   // TexturaAlineacion is the screenshot RealizarCapturas took
                                   // before calling this method.
                                   textura.mainTexture = this.TexturaAlineacion;
                            }
                            else if (jugadorPartido.imagen != null)
                            {
                                   texturaRemota.LoadTexture(Config.CDN, jugadorPartido.imagen);
                            }
                            else
                            {
                                   Debug.LogWarning("El jugador " + jugadorPartido.nombre + " no tiene textura para descarga ");
                                   textura.mainTexture = jugadorPrevia.Textura;
                            }
                     }
                     UISprite sprite = contenedor.GetComponentInChildren<UISprite>();
                     if (sprite != null)
                     {
                            sprite.spriteName = this.GetNombreSprite(i + 1);
                     }
              }
       }

       /// <summary>
       /// The order of steps matters. The lineup screenshot must exist before ActualizarJugadores,
       /// because the local slot shows it, and the match must have arrived before slots are filled.
       /// After the fade-in, the player and opponent shots are taken one after the other. Only then
       /// are the characters dressed, and the flag is set once no image requests remain.
       /// </summary>
       private IEnumerator RealizarCapturas()
       {
              // Clearing the flag first keeps Update and Continuar waiting while a new run is in
              // progress.
              this._capturasRealizadas = false;
              while (Config.ConfigActual == null || !this.Jugador.IsCharacterReady || !this.Oponente.IsCharacterReady)
              {
                     yield return new WaitForEndOfFrame();
              }
              this.Jugador.StopIdle();
              this.Oponente.StopIdle();
              this.Jugador.PlayAnimation("posefoto", false, 0.01f, 1f, false);
              this.Oponente.PlayAnimation("posefoto", false, 0.01f, 1f, false);
              // Gives the "posefoto" animation one second before the lineup screenshot is taken.
              yield return new WaitForSeconds(1f);
              this.CamaraAlineacion.RequestScreenshot(512, 512);
              while (!this.CamaraAlineacion.ScreenShotReady)
              {
                     yield return new WaitForEndOfFrame();
              }
              this.TexturaAlineacion = this.CamaraAlineacion.LastScreenShot;
              while (Retos.PartidoJugado == null)
              {
                     yield return new WaitForEndOfFrame();
              }
              this.ActualizarJugadores();
              UtilidadesNGUI.PlayAllTweens(this.CamaraTravelling.gameObject, true, true);
              this.FadeIn();
              this.CamaraJugador.RequestScreenshot(512, 512);
              while (!this.CamaraJugador.ScreenShotReady)
              {
                     yield return new WaitForEndOfFrame();
              }
              this.TexturaJugador = this.CamaraJugador.LastScreenShot;
              this.CamaraOponente.RequestScreenshot(512, 512);
              while (!this.CamaraOponente.ScreenShotReady)
              {
                     yield return new WaitForEndOfFrame();
              }
              this.TexturaOponente = this.CamaraOponente.LastScreenShot;
              while (!this.Jugador.IsCharacterReady || !this.Oponente.IsCharacterReady || Config.ConfigActual == null)
              {
                     yield return new WaitForEndOfFrame();
              }
              Debug.Log("Equipando al jugador");
              this.ShowPartFromDictionary(this.Jugador, "camisa-1", "equipo_oficial_camisa");
              this.ShowPartFromDictionary(this.Jugador, "pantalon-1", "equipo_oficial_pantalon");
              this.ShowPartFromDictionary(this.Jugador, "medias-1", "equipo_oficial_medias");
              // The opponent is dressed only when Retos.IdTrabajo is negative, and both branches
              // apply the equipo_oficial2 kit.
              if (Retos.IdTrabajo < 0)
              {
                     Debug.Log("Equipando al oponente");
                     if (Retos.GetInfoFranquicia(Retos.RivalSeleccionado.idjuego) != null)
                     {
                            this.ShowPartFromDictionary(this.Oponente, "camisa-1", "equipo_oficial2_camisa");
                            this.ShowPartFromDictionary(this.Oponente, "pantalon-1", "equipo_oficial2_pantalon");
                            this.ShowPartFromDictionary(this.Oponente, "medias-1", "equipo_oficial2_medias");
                     }
                     else
                     {
                            this.ShowPartFromDictionary(this.Oponente, "camisa-1", "equipo_oficial2_camisa");
                            this.ShowPartFromDictionary(this.Oponente, "pantalon-1", "equipo_oficial2_pantalon");
                            this.ShowPartFromDictionary(this.Oponente, "medias-1", "equipo_oficial2_medias");
                     }
              }
              // Waits again until both characters report ready before hiding part groups and the
              // ball.
              while (!this.Jugador.IsCharacterReady || !this.Oponente.IsCharacterReady)
              {
                     yield return new WaitForEndOfFrame();
              }
              this.Oponente.HideShowPartGroups();
              this.Jugador.HideShowPartGroups();
              this.Oponente.HidePartType("balon");
              this.Jugador.HidePartType("balon");
              // Polls once a second until ImageManager has no pending requests. That includes the
              // action icons from CachearIcono and the rival team textures.
              while (ImageManager.Instance.PendingRequests > 0)
              {
                     yield return new WaitForSeconds(1f);
              }
              this._capturasRealizadas = true;
              yield break;
       }

       /// <summary>
       /// Looks up img_name in Config.DiccionarioImagenes and shows that remote image on the named
       /// part, using the entry's route and version. A missing config or a missing key only logs a
       /// warning and leaves the part unchanged.
       /// </summary>
       private void ShowPartFromDictionary(Character char_perso, string part, string img_name)
       {
              if (Config.ConfigActual != null)
              {
                     ImagenCacheable imagenCacheable = null;
                     if (Config.DiccionarioImagenes.TryGetValue(img_name, out imagenCacheable))
                     {
                            char_perso.ShowRemotePart(part, Config.CDN, imagenCacheable.ruta, imagenCacheable.version);
                     }
                     else
                     {
                            Debug.LogWarning("ShowPartFromDictionary: Entry " + img_name + " does no exists");
                     }
              }
              else
              {
                     Debug.LogWarning("ShowPartFromDictionary: null config !");
              }
       }

       /// <summary>
       /// Hides the continue button and shows the loading label, then starts the capture sequence.
       /// _showContinuar is not reset here.
       /// </summary>
       public override void BeginState()
       {
              base.BeginState();
              this._entrandoPartido = false;
              NGUITools.SetActive(this.BotonContinuar, false);
              NGUITools.SetActive(this.LabelCargando, true);
              base.StartCoroutine(this.RealizarCapturas());
       }

       /// <summary>
       /// The texture itself is ignored. On a successful or cached fetch this only unloads unused
       /// assets.
       /// </summary>
       private void RecibirIcono(ImageManager.RequestStatus status, Texture2D tex)
       {
              if (status == ImageManager.RequestStatus.DONE || status == ImageManager.RequestStatus.DONE_CACHED)
              {
                     Resources.UnloadUnusedAssets();
              }
       }

       /// <summary>
       /// A null action id becomes 0 through GetValueOrDefault. Both ids must be keys of _jugadas,
       /// or the dictionary indexer throws. Each play with an image gets one RequestImage call, and
       /// plays without one only log a warning.
       /// </summary>
       private void CachearIcono(Retos.LineaPartido linea)
       {
              int idJugada1 = linea.acciones.idjugada1.GetValueOrDefault();
              int idJugada2 = linea.acciones.idjugada2.GetValueOrDefault();
              if (this._jugadas[idJugada1].imagen != null)
              {
                     ImageManager.Instance.RequestImage(Config.CDN, this._jugadas[idJugada1].imagen.ruta, this._jugadas[idJugada1].imagen.version, true, true, true, new ImageManager.ImageRequestCallback(this.RecibirIcono));
              }
              else
              {
                     Debug.LogWarning("No pude pillar el icono de imagen para la jugada " + idJugada1);
              }
              if (this._jugadas[idJugada2].imagen != null)
              {
                     ImageManager.Instance.RequestImage(Config.CDN, this._jugadas[idJugada2].imagen.ruta, this._jugadas[idJugada2].imagen.version, true, true, true, new ImageManager.ImageRequestCallback(this.RecibirIcono));
                     return;
              }
              Debug.LogWarning("No pude pillar el icono de imagen para la jugada " + idJugada2);
       }

       /// <summary>
       /// The error argument is not read. A non-null status is stored globally, each line computes
       /// its type, and only ACCION lines pre-fetch icons. A null status is logged, and
       /// PartidoJugado is left as it was, so the screen keeps waiting.
       /// </summary>
       private void GetStatusPartido(ErrorRedBase error, Retos.StatusGetPartido status)
       {
              if (status != null)
              {
                     Retos.PartidoJugado = status;
                     Debug.Log("Recibido partido " + status.idpartido);
                     Retos.LineaPartido[] partido = Retos.PartidoJugado.partido;
                     for (int i = 0; i < partido.Length; i++)
                     {
                            Retos.LineaPartido linea = partido[i];
                            linea.calcularTipo();
                            if (linea.tipo == Retos.TipoLinea.ACCION)
                            {
                                   this.CachearIcono(linea);
                            }
                     }
                     return;
              }
              FTBDebug.LogError("LogicaPartido: No pude obtener el partido ! null status");
       }

       /// <summary>
       /// Installs the downloaded texture as the "low2" override on the RetosPlayer found under
       /// StateManager. A null texture is ignored.
       /// </summary>
       private void ObtenerTexturaLow(ImageManager.RequestStatus status, Texture2D texture)
       {
              if (texture != null)
              {
                     StateManager.Instance.GetComponentInChildren<RetosPlayer>().SetTextureOverride("low2", texture);
              }
       }

       /// <summary>
       /// Same as ObtenerTexturaLow, but for the "ultralow2" override.
       /// </summary>
       private void ObtenerTexturaUltralow(ImageManager.RequestStatus status, Texture2D texture)
       {
              if (texture != null)
              {
                     StateManager.Instance.GetComponentInChildren<RetosPlayer>().SetTextureOverride("ultralow2", texture);
              }
       }

       /// <summary>
       /// Requests whichever of the rival's low and ultralow textures are present. Nothing is
       /// requested when DetallesRival is null.
       /// </summary>
       private void ObtenerTexturasEquipoRival()
       {
              if (Retos.DetallesRival != null)
              {
                     if (Retos.DetallesRival.imagenlow != null)
                     {
                            ImageManager.Instance.RequestImage(Config.CDN, Retos.DetallesRival.imagenlow.ruta, Retos.DetallesRival.imagenlow.version, true, true, false, new ImageManager.ImageRequestCallback(this.ObtenerTexturaLow));
                     }
                     if (Retos.DetallesRival.imagenultralow != null)
                     {
                            ImageManager.Instance.RequestImage(Config.CDN, Retos.DetallesRival.imagenultralow.ruta, Retos.DetallesRival.imagenultralow.version, true, true, false, new ImageManager.ImageRequestCallback(this.ObtenerTexturaUltralow));
                     }
              }
       }

       /// <summary>
       /// A negative rival id only logs an error, and no match is requested. With a negative
       /// IdTrabajo, the match is fetched from the network for the current tournament. Otherwise,
       /// the already stored PartidoJugado is passed through GetStatusPartido, so its lines are
       /// typed and their icons cached the same way.
       /// </summary>
       private void ObtenerPartido()
       {
              int idRival = Retos.RivalSeleccionado.idpersonaje;
              if (idRival >= 0)
              {
                     if (Retos.IdTrabajo < 0)
                     {
                            base.StartCoroutine(UtilidadesRedRetos.GetPartido(idRival.ToString(), Torneos.GetId(), new ComunRed.CallbackGen<Retos.StatusGetPartido>(this.GetStatusPartido)));
                     }
                     else
                     {
                            this.GetStatusPartido(new ErrorRedBase(), Retos.PartidoJugado);
                     }
                     this.ObtenerTexturasEquipoRival();
                     return;
              }
              FTBDebug.LogError("LogicaPartido: Jugador inválido seleccionado ! Están bien las pantallas ? ");
       }

       /// <summary>
       /// Marks the intro animation as done. This is the only writer of _animacionTerminada in this
       /// class.
       /// </summary>
       private void AnimacionTerminada()
       {
              this._animacionTerminada = true;
       }
}
