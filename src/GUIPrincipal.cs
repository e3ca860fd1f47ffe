/*
 * Drives the home screen state. BeginState resets the player camera, requests player data once per
 * component instance, re-dresses the character and uploads a screenshot of it. It also refreshes
 * the missions badge and requests the mail list. Update first diverts once each to the daily bonus
 * and news states. It then waits until the home has loaded, hooks up the buttons, and pans the
 * player camera sideways by the last drag value, clamped to the loft's limits and mirrored on the
 * GUI camera.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GUIPrincipal : GUIEstadoBase
{
       public Camera CamaraJugador;

       public GameObject Jugador;

       public GameObject SpinnerJugador;

       public CargaCasaJugador procesoCarga;

       public ScreenshotCamera camaraCapturas;

       public LoftControl DatosLoft;

       public UnitHUD btnInventario;

       public GameObject btnMail;

       public GameObject goMailNuevos;

       public UILabel lbMailNuevos;

       public GameObject btnMisiones;

       public GameObject btnMisionesNuevas;

       public Camera GUICamera;

       /// <summary>
       /// Last value passed to OnDrag. Update applies it every frame, so panning continues at that
       /// rate until another drag value arrives.
       /// </summary>
       private float deltaScroll;

       /// <summary>
       /// True from BeginState until procesoCarga reports the home as loaded. While it is true,
       /// Update stops before the panning code, which needs DatosLoft.
       /// </summary>
       private bool enCarga;

       /// <summary>
       /// Once true, later EquiparJugador runs skip dressing and only pose, capture and upload.
       /// </summary>
       private bool _equipamientoCargado;

       /// <summary>
       /// Prevents ReequiparJugador from starting a second EquiparJugador while one is running.
       /// BeginState clears it first, so every entry into the state starts a new run.
       /// </summary>
       private bool _reequipandoJugador;

       /// <summary>
       /// Makes the equipment and physique refresh happen only once per component instance, not on
       /// every BeginState.
       /// </summary>
       private bool _datosPedidos;

       public override void BeginState()
       {
              base.BeginState();
              ControlesJugador controles = this.Jugador.GetComponent<ControlesJugador>();
              controles.CambiarZoomYFijar(EPosicionesCamaraJugador.General);
              NGUITools.SetActive(this.SpinnerJugador, false);
              if (!this._datosPedidos)
              {
                     DatosJugador.ActualizarEquipoYEquipamiento();
                     DatosJugador.ActualizarFisico();
                     this._datosPedidos = true;
              }
              this._reequipandoJugador = false;
              this.ReequiparJugador();
              this.enCarga = true;
              // The full-screen loading overlay stays up until Update sees the home loaded.
              pnFullScreen.MostrarLoading(true);
              base.StartCoroutine(this.ProcesarMisiones());
              DatosJugador.RecibirMisionesAcabadas();
              base.StartCoroutine(UtilidadesRedMail.GetListaMails(new ComunRed.CallbackGen<ListaMensajesMail>(this.ProcesarMensajes)));
       }

       public override void EndState()
       {
              base.EndState();
              // The player camera stays off after leaving the state. EquiparJugador turns it back
              // on when it finishes.
              this.CamaraJugador.enabled = false;
       }

       public override void Update()
       {
              base.Update();
              // Daily bonus has priority over news. Each flag is set when the redirect happens, so
              // each screen is shown once, and the rest of Update is skipped on that frame.
              if (!DatosJugador.Jugador.DailyBonus)
              {
                     StateManager.Instance.currentState = "GUIDailyBonus";
                     DatosJugador.Jugador.DailyBonus = true;
                     return;
              }
              if (!DatosJugador.Jugador.NoticiasPrimero)
              {
                     StateManager.Instance.currentState = "GUINews";
                     DatosJugador.Jugador.NoticiasPrimero = true;
                     return;
              }
              if (this.enCarga)
              {
                     if (this.procesoCarga.CasaCargada)
                     {
                            this.enCarga = false;
                            // DatosLoft is looked up by the "Loft" tag only after loading, because
                            // the loft object comes from the loaded home.
                            this.DatosLoft = GameObject.FindGameObjectWithTag("Loft").GetComponent<LoftControl>();
                            this.AsignarFotos();
                            this.AsignarBotones();
                            pnFullScreen.MostrarLoading(false);
                     }
                     else
                     {
                            return;
                     }
              }
              // Moves 0.04 units per unit of drag each frame. The target x is clamped to
              // [limitePanCamaraIzda, limitePanCamaraDrcha], and the offset is recomputed from the
              // clamped target. For example, at x 4.9 with a right limit of 5 and drag 10, the
              // target 5.3 clamps to 5, so the camera moves 0.1.
              Vector3 desplazamiento = new Vector3(this.deltaScroll * 0.04f, 0f, 0f);
              float destinoX = this.CamaraJugador.transform.position.x + desplazamiento.x;
              destinoX = (destinoX > this.DatosLoft.limitePanCamaraDrcha) ? this.DatosLoft.limitePanCamaraDrcha : ((destinoX < this.DatosLoft.limitePanCamaraIzda) ? this.DatosLoft.limitePanCamaraIzda : destinoX);
              desplazamiento.x = destinoX - this.CamaraJugador.transform.position.x;
              this.CamaraJugador.transform.position += desplazamiento;
              // The GUI camera gets the same offset, so both cameras stay aligned horizontally.
              this.GUICamera.transform.position += desplazamiento;
       }

       public void OnDrag(float drag)
       {
              this.deltaScroll = drag;
       }

       public void OnJugador()
       {
              StateManager.Instance.currentState = "GUIJugador";
       }

       public void OnNews()
       {
              StateManager.Instance.currentState = "GUINews";
       }

       public void OnFans()
       {
              StateManager.Instance.currentState = "GUIFans";
       }

       public void OnMail()
       {
              StateManager.Instance.currentState = "GUIMail";
       }

       public void OnPhotos()
       {
              StateManager.Instance.currentState = "GUIPhotos";
       }

       public void OnInventario()
       {
              StateManager.Instance.currentState = "GUIInventario";
       }

       public void OnMisiones()
       {
              StateManager.Instance.currentState = "GUIMisiones";
       }

       private void AsignarFotos()
       {
       }

       private void AsignarBotones()
       {
              // Attaches the inventory HUD button to the loft's inventory anchor.
              this.btnInventario.target = this.DatosLoft.Anclas.AnclaInventario;
              base.StartCoroutine(this.OcultarBotonesBloqueados());
       }

       /// <summary>
       /// Waits for the player resources and level to arrive (nivel stays 0 until then), polling
       /// once a second, before deciding which home buttons are unlocked.
       /// </summary>
       private IEnumerator OcultarBotonesBloqueados()
       {
              while (DatosJugador.Jugador.recursos == null || DatosJugador.Jugador.recursos.nivel == 0)
              {
                     yield return new WaitForSeconds(1f);
              }
              // Only the inventory and mail buttons depend on the unlock check. Each is shown or
              // hidden by CheckPermitido for its section key.
              NGUITools.SetActive(this.btnInventario.gameObject, BloqueoSubsecciones.CheckPermitido("SCENE_Home_SUB_Inventario"));
              NGUITools.SetActive(this.btnMail.gameObject, BloqueoSubsecciones.CheckPermitido("SCENE_Home_SUB_Mail"));
              yield break;
       }

       private void ReequiparJugador()
       {
              if (!this._reequipandoJugador)
              {
                     base.StartCoroutine(this.EquiparJugador());
              }
       }

       /// <summary>
       /// Failure only logs the error code. The screenshot is not resent.
       /// </summary>
       private void CapturaRecibida(ErrorRedBase error, string nada)
       {
              if (!error.isOK)
              {
                     Debug.Log("Error mandando captura " + error.codigo);
              }
       }

       /// <summary>
       /// Waits for outstanding player data requests, then for the character to be ready. On the
       /// first run it applies equipment and skin options. It then saves the config, hides the
       /// ball, poses, screenshots at 512×512, returns to idle and uploads the PNG. If no Character
       /// is found, it goes straight to re-enabling the camera and hiding the spinner.
       /// </summary>
       private IEnumerator EquiparJugador()
       {
              this._reequipandoJugador = true;
              this.CamaraJugador.enabled = false;
              NGUITools.SetActive(this.SpinnerJugador, true);
              // Equipment and physique come from the requests BeginState fired. Dressing before
              // they resolve would use stale data.
              while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
              {
                     yield return new WaitForEndOfFrame();
              }
              Debug.Log("Obtenido físico y equipamiento");
              Character char_jugador = this.Jugador.GetComponentInChildren<Character>();
              ControlesJugador control_jugador = this.Jugador.GetComponentInChildren<ControlesJugador>();
              if (char_jugador != null)
              {
                     while (!char_jugador.IsCharacterReady)
                     {
                            yield return new WaitForEndOfFrame();
                     }
                     // The character is rotated 180 before dressing and capture.
                     control_jugador.SetRotacion(180f);
                     if (!this._equipamientoCargado)
                     {
                            Debug.Log("Equipando al jugador ...");
                            if (DatosJugador.Jugador.equipo != null)
                            {
                                   char_jugador.ShowFromEquipo(DatosJugador.Jugador.equipo);
                            }
                            else
                            {
                                   FTBDebug.LogError("EquiparJugador: Equipo == null!");
                            }
                            if (DatosJugador.Jugador.caracteristicas.fisico != null)
                            {
                                   Debug.Log("Colocando características");
                                   char_jugador.SetSkinOptions(DatosJugador.Jugador.caracteristicas.fisico.cabeza, DatosJugador.Jugador.caracteristicas.fisico.pelo, DatosJugador.Jugador.caracteristicas.fisico.piel, DatosJugador.Jugador.caracteristicas.fisico.colorpelo, 0, 0);
                                   this._equipamientoCargado = false;
                                   // Skin changes can leave the character not ready, so this waits
                                   // again before continuing.
                                   while (!char_jugador.IsCharacterReady)
                                   {
                                          yield return new WaitForEndOfFrame();
                                   }
                            }
                            else
                            {
                                   FTBDebug.LogError("EquiparJugador: Fisico == null!");
                            }
                            this._equipamientoCargado = true;
                     }
                     char_jugador.SaveConfig();
                     char_jugador.HidePartType("balon");
                     char_jugador.PlayAnimation("pose", false, 0f, 1f, false);
                     // Waiting one frame lets the pose be applied before the screenshot is
                     // requested.
                     yield return new WaitForEndOfFrame();
                     this.camaraCapturas.RequestScreenshot(512, 512);
                     while (!this.camaraCapturas.ScreenShotReady)
                     {
                            yield return new WaitForEndOfFrame();
                     }
                     Debug.Log("Captura realizada !");
                     char_jugador.GoIdle();
                     // The upload runs as a separate coroutine, so camera and spinner restore
                     // without waiting for the server.
                     base.StartCoroutine(UtilidadesRedJugador.SetCapturaPersonaje(this.camaraCapturas.LastScreenShot.EncodeToPNG(), new ComunRed.CallbackGen<string>(this.CapturaRecibida)));
              }
              this.CamaraJugador.enabled = true;
              NGUITools.SetActive(this.SpinnerJugador, false);
              this._reequipandoJugador = false;
              yield break;
       }

       /// <summary>
       /// If missions already report new entries, the badge is shown straight away. Otherwise the
       /// plain button is shown, a missions refresh is requested and polled once a second, and the
       /// badge appears only if the refreshed count is above zero.
       /// </summary>
       private IEnumerator ProcesarMisiones()
       {
              int countNuevas = (DatosJugador.Jugador.misiones != null) ? DatosJugador.Jugador.misiones.GetNuevasCount() : 0;
              if (countNuevas > 0)
              {
                     this.MostrarbtnMisionesNuevas(countNuevas);
              }
              else
              {
                     NGUITools.SetActive(this.btnMisionesNuevas, false);
                     NGUITools.SetActive(this.btnMisiones, true);
                     DatosJugador.ActualizarMisiones();
                     while (DatosJugador.ObtenerDatosJugador().ResolviendoPeticiones)
                     {
                            yield return new WaitForSeconds(1f);
                     }
                     countNuevas = ((DatosJugador.Jugador.misiones != null) ? DatosJugador.Jugador.misiones.GetNuevasCount() : 0);
                     if (countNuevas > 0)
                     {
                            this.MostrarbtnMisionesNuevas(countNuevas);
                     }
              }
              yield return null;
       }

       /// <summary>
       /// Swaps the plain missions button for the badge, writes the count into its first label and
       /// starts the wiggle.
       /// </summary>
       private void MostrarbtnMisionesNuevas(int countNuevas)
       {
              NGUITools.SetActive(this.btnMisionesNuevas, true);
              NGUITools.SetActive(this.btnMisiones, false);
              UILabel lbCuenta = this.btnMisionesNuevas.GetComponentInChildren<UILabel>();
              if (lbCuenta != null)
              {
                     lbCuenta.text = countNuevas.ToString();
              }
              TweenRotation giro = this.btnMisionesNuevas.GetComponentInChildren<TweenRotation>();
              base.StartCoroutine(this.EncenderEsperarDetener(giro));
       }

       /// <summary>
       /// Waits 0.2 s, then three times plays the rotation in ping-pong for 0.2 s, stops it, snaps
       /// the rotation back and rests 0.5 s. This takes about 2.35 s in total. It ends by restoring
       /// the Once style and straightening the object again.
       /// </summary>
       private IEnumerator EncenderEsperarDetener(TweenRotation efecto)
       {
              int repeticiones = 3;
              yield return new WaitForSeconds(0.2f);
              efecto.style = UITweener.Style.PingPong;
              efecto.Reset();
              int i = 0;
              while (i < repeticiones)
              {
                     efecto.enabled = true;
                     efecto.Reset();
                     yield return new WaitForSeconds(0.2f);
                     efecto.enabled = false;
                     efecto.gameObject.transform.rotation = Quaternion.identity;
                     yield return new WaitForSeconds(0.5f);
                     i++;
              }
              efecto.style = UITweener.Style.Once;
              yield return new WaitForSeconds(0.05f);
              efecto.gameObject.transform.rotation = Quaternion.identity;
              yield return null;
       }

       /// <summary>
       /// Pops one new mission and queues its message, with that mission's OnCambiarSeccion as the
       /// confirmation callback. Rerunning ProcesarMisiones then shows the reduced count, or the
       /// plain button when none are left.
       /// </summary>
       public void OnMisionesNuevas()
       {
              Mision mision = DatosJugador.Jugador.misiones.PopMisionNueva();
              ColaMensajes.EncolarMensajeObtencionesMisiones(mision, new MensajeGUI.CallBackMensajeConfirmacion(mision.OnCambiarSeccion), true);
              base.StartCoroutine(this.ProcesarMisiones());
       }

       /// <summary>
       /// A server error is queued as a message, and an empty list is used, as it is when mensajes
       /// is null, so the unread count is still computed. "N0" formats the count with group
       /// separators and no decimals. The badge shows only when the count is above zero.
       /// </summary>
       public void ProcesarMensajes(ErrorRedBase error, ListaMensajesMail msg)
       {
              if (!error.isOK)
              {
                     ColaMensajes.EncolarMensajeBasicoServer(error);
              }
              if (error.isOK && msg.mensajes != null)
              {
                     DatosJugador.Jugador.mensajesMail = msg;
              }
              else
              {
                     DatosJugador.Jugador.mensajesMail = new ListaMensajesMail();
              }
              int cuentaMensajesNoLeidos = DatosJugador.Jugador.mensajesMail.GetCuentaMensajesSinLeer();
              this.lbMailNuevos.text = cuentaMensajesNoLeidos.ToString("N0");
              NGUITools.SetActive(this.goMailNuevos, cuentaMensajesNoLeidos > 0);
       }
}
