using UnityEngine;

/// <summary>
/// Helpers for the immediate-mode interface that turn normalized values into screen pixels and lay
/// out common areas.
/// </summary>
public class UtilidadesGUI{
    static bool _inicializado;

	public static Rect _areaFrameGUI;
	public static Rect _areaRealGUI;
    /// <summary>
    /// Width to height ratio of the main area; 1.5 keeps a 3:2 shape.
    /// </summary>
    public static float _ratioAreaReal = 1.5f;
    
    public static Rect _areaRecursos;
    public static float _altoRecursos = 0.05f;

    public static Rect _areaPopup;
    public static float _altoPopup = 0.9f;

    const float AnchuraBase = 921.6f; // Ancho base que teniamos antes de introducir la mejora.
    static float factorEscala;

    static void Inicializar() {
        //Inciamos los valores para Área base y Scale Factor

        //Calculamos el área base. Siempre manteniendo las caracteristicas del celular.
        float AnchuraDefinida = (Screen.width * 1.5f > Screen.height ? Screen.height / 1.5f : Screen.width);

        // Se calcula el factor de escala (Teniendo en cuenta que en la versión inicial no hacia calculos de aspecto, la primera vez que cree el juegos me base en un dispositivo con H/V = 960/540, esa sería la escala base, por eso se divide siempre por 921.6 px que es la altura que hay que obtener ahora).
        factorEscala = AnchuraDefinida / AnchuraBase;
        _inicializado = true;

    }


    /// <summary>
    /// Must be called again after the screen size changes, because every area depends on
    /// Screen.width and Screen.height.
    /// </summary>
    public static void RecalcularDimensiones() {
        // Leaves a 2% margin on each side of the screen.
        _areaFrameGUI = GetCoordenadasAbsolutas(0.02f, 0.02f, 0.96f, 0.96f);
        _areaRealGUI = CalcularAreaMaximaRatio(_areaFrameGUI,_ratioAreaReal);

        _areaRecursos = _areaRealGUI;

        _areaRecursos.height *= _altoRecursos;

        _areaPopup = _areaRealGUI;

        _areaPopup.height *= _altoPopup;
        // Moves the popup down by 5% of its own height, since 1 - 0.9 - 0.05 = 0.05.
        _areaPopup.y +=  _areaPopup.height * (1 - _altoPopup - _altoRecursos);
    }

    public static Rect GetCoordenadasAbsolutas(float x, float y, float w, float h) {
        if (!_inicializado)
            Inicializar();

        // Inputs are fractions of the screen, e.g. 0.5 at 800 pixels wide gives 400.
        return new Rect(x * Screen.width, y * Screen.height, w * Screen.width, h * Screen.height);
    }

    public static Rect GetCoordenadasAbsolutas(Rect coordenadas) {
        if (!_inicializado)
            Inicializar();

        return GetCoordenadasAbsolutas(coordenadas.x, coordenadas.y, coordenadas.width, coordenadas.height);
    }

    public static float GetAnchoAbsoluto(float w) {
        return w*Screen.width;
    }

    public static float GetAltoAbsoluto(float h) {
        return h*Screen.height;
    }

    /// <summary>
    /// Returns the biggest rectangle with width = height * ratio that fits in limites, centred in it.
    /// </summary>
    public static Rect CalcularAreaMaximaRatio(Rect limites, float ratioAMantener) {
		float alto = limites.height;
        
        // With limits 900x300 and ratio 1.5 this gives 450 wide by 300 high; with 300x900 the
        // width is clamped to 300 and the height becomes 200.
        float ancho = alto*ratioAMantener;

        if (ancho > limites.width){
			ancho = limites.width;
			alto = ancho / ratioAMantener;
		}

        return new Rect(limites.x + limites.width/2 - ancho/2, limites.y + limites.height/2 - alto/2, ancho, alto);
	}


    public static GUILayoutOption[] GenerarLayoutOptions(float ancho, float alto) {
        return new GUILayoutOption[]{GUILayout.Width(ancho), GUILayout.Height(alto)};
    }

    //
    // Metodos para la normalización.
    //

    public static Rect GetCoordenadasNormalizadas(Rect coordenadas) {
        if (!_inicializado)
            Inicializar();

        return new Rect(coordenadas.x / Screen.width, coordenadas.y / Screen.height, coordenadas.width / Screen.width, coordenadas.height / Screen.height);
    }

    public static Vector2 GetCoordenadasNormalizadas(Vector2 coordenadas) {
        if (!_inicializado)
            Inicializar();

        return new Vector2(coordenadas.x / Screen.width, coordenadas.y / Screen.height);
    }

    public static Vector2 GetDeltaPositionRect(Rect rect) {
        if (Input.touchCount > 0) {
            if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                Touch t = Input.GetTouch(0);
                if (rect.Contains(t.position)) {
                    // X is negated so that dragging left gives a positive value.
                    return new Vector2(-t.deltaPosition.x, t.deltaPosition.y);
                }
            }
        }
        return Vector2.zero;
    }

    /// <summary>
    /// Like GetDeltaPositionRect but eases the previous value back to zero when no drag happens:
    /// quickly while the touch stays inside rect, slowly otherwise.
    /// </summary>
    public static Vector2 GetDeltaPositionRectInercia(Rect rect, Vector2 valorPrevio) {
        if (Input.touchCount > 0) {
            Touch t = Input.GetTouch(0);
            if (rect.Contains(t.position)) {
                if (Input.GetTouch(0).phase == TouchPhase.Moved) {
                    return new Vector2(-t.deltaPosition.x, t.deltaPosition.y);
                }
                else {
                    // Decays ten times faster while the finger rests inside the area.
                    return Vector2.Lerp(valorPrevio, Vector2.zero, Time.deltaTime * 10);
                }
            }
        }

        return Vector2.Lerp(valorPrevio, Vector2.zero, Time.deltaTime);
    }

    /// <summary>
    /// Scales the following drawing by the screen factor times sizeFuente, around the centre of r.
    /// </summary>
    private static void AutoescalarSegunResolucion(Rect r,float sizeFuente) {
		float scale_factor = CalcularFactorEscala(sizeFuente);

		GUIUtility.ScaleAroundPivot(new Vector2(scale_factor, scale_factor), r.center);
	}

    /// <summary>
    /// Calcula el Scale Factor respecto a la anchura definida en el Editor. Sería usado para la fuente cuando queremos ajustarla Depende de la Scale Factor inicial. El valor calculado sería igual a la que se utilizará en NGUI.
    /// </summary>
    /// <param name="factorAdicional"></param>
    /// <returns></returns>
    private static float CalcularFactorEscala(float factorAdicional) {
        if (!_inicializado)
            Inicializar();
        
        return factorEscala * factorAdicional;
    }

    public static void LabelAutoescalado(Rect recinto, string texto, TextAnchor alineamiento, float sizeFuente) {
		GUIStyle l = new GUIStyle("label");
		l.alignment = alineamiento;
		
		LabelAutoescalado(recinto, texto, l, sizeFuente);
	}

	public static void LabelAutoescalado(Rect recinto, string texto, TextAnchor alineamiento, Color textColor, float sizeFuente) {
		GUIStyle l = new GUIStyle("label");
		l.alignment = alineamiento;
		l.normal.textColor = textColor;
		
		LabelAutoescalado(recinto, texto, l, sizeFuente);
	}

	public static void LabelAutoescalado(Rect recinto, string texto, GUIStyle estilo, float sizeFuente) {
		GUI.Label(recinto, texto, estilo);
	}

    public static bool ButtonAutoescalado (Rect recinto, string content, GUIStyle estilo, GUIStyle estilolabel, float sizeFuente) {
        // Draws the button with no content and then its label on top, so the label can have its
        // own style.
        bool ret = GUI.Button(recinto, GUIContent.none, estilo);
        LabelAutoescalado (recinto, content, estilolabel, sizeFuente);
		return ret;
	}

    public static bool ButtonAutoescalado (Rect recinto, string content, GUIStyle estilo, float sizeFuente){
		return ButtonAutoescalado(recinto, content,estilo,estilo,sizeFuente);
	}


    public static string TextFieldAutoescalado (Rect recinto, string valor, GUIStyle estilo, float sizeFuente){
		string ret  = GUI.TextField(recinto, valor,estilo);

        return ret;
	}

    /// <summary>
    /// Passing the callback in the last slot puts it after both flexible spaces, aligning it to the
    /// right.
    /// </summary>
    public static void AlineaDerecha(GUIStyle style, DibujaCallback cb) {
        AlineaHorizontal(style, null, null, cb);
    }
    public static void AlineaIzquierda(GUIStyle style, DibujaCallback cb) {
        AlineaHorizontal(style, cb, null, null);
    }
    public static void AlineaCentro(GUIStyle style, DibujaCallback cb) {
        AlineaHorizontal(style, null, cb, null);
    }
    public static void AlineaArriba(GUIStyle style, DibujaCallback cb) {
        AlineaVertical(style, cb, null, null);
    }
    /// <summary>
    /// The callback goes in the last slot, after the flexible spaces.
    /// </summary>
    public static void AlineaAbaj(GUIStyle style, DibujaCallback cb) {
        AlineaVertical(style, null, null, cb);
    }
    public static void AlineaCentroVertical(GUIStyle style, DibujaCallback cb) {
        AlineaVertical(style, null, cb, null);
    }

    /// <summary>
    /// The two flexible spaces split the free room, pushing izq left, der right and centro to the
    /// middle.
    /// </summary>
    public static void AlineaHorizontal(GUIStyle style, DibujaCallback izq, DibujaCallback centro, DibujaCallback der) {

        GUILayout.BeginHorizontal(style);

        if (izq != null)
            izq();

        GUILayout.FlexibleSpace();

        if (centro != null)
            centro();

        GUILayout.FlexibleSpace();

        if (der != null)
            der();

        GUILayout.EndHorizontal();
    }

    public static void AlineaVertical(GUIStyle style, DibujaCallback arr, DibujaCallback centro, DibujaCallback abajo) {

        GUILayout.BeginVertical(style);

        if (arr != null)
            arr();

        GUILayout.FlexibleSpace();

        if (centro != null)
            centro();

        GUILayout.FlexibleSpace();

        if (abajo != null)
            abajo();

        GUILayout.EndVertical();
    }

    /// <summary>
    /// Encuadra un area de tipo GUILayout en concreto dentro de un rectangulo. Las medidas han de estar definidas en formato normalizado (entre 0 y 1 en cada eje)
    /// </summary>
    /// <param name="r"></param>
    /// <param name="w"></param>
    /// <param name="h"></param>
    /// <returns></returns>
    public static Rect GetLayoutRect(Rect r, float w, float h) {
        // w and h are fractions of r, e.g. 0.5 of a 400 wide rectangle asks for 200.
        return GUILayoutUtility.GetRect(r.width * w, r.height * h);
    }

    /// <summary>
    /// Ajusta un area de tipo GUILayout al area del popup de la aplicación
    /// </summary>
    /// <param name="w"></param>
    /// <param name="h"></param>
    /// <returns></returns>
    public static Rect GetLayoutRect(float w, float h) {
        return GetLayoutRect(UtilidadesGUI._areaPopup, w, h);
    }

    /// <summary>
    /// Crea un area interior a un rectangulo. Toma como referencia el rect_base y aplica los factores de altura y anchura. Luego alinea el area resultante al punto idicado. El rectangulo resultante no presenta offset y las medidas w y h estan normalizadas (entre 0 y 1 en cada eje)
    /// </summary>
    /// <param name="rect_base"></param>
    /// <param name="w"></param>
    /// <param name="h"></param>
    /// <param name="anchor"></param>
    /// <returns></returns>
    public static Rect GetAlignedRect(Rect rect_base, float w, float h, TextAnchor anchor) {
        // In GUI coordinates y grows downwards: the Upper cases place the area at y = 0 and Lower
        // at the largest y.
        var r = new Rect(0,0,rect_base.width*w, rect_base.height*h);

        switch (anchor) {
            #region TODO LO QUE SEA DE ARRIBA SE DIBUJA CENTRADO HORIZONTAL.
            case TextAnchor.UpperCenter:
                r.y = 0;
                r.x = rect_base.width / 2 - r.width / 2;
                break;
            case TextAnchor.UpperLeft:
                r.y = 0;
                r.x = 0;
                break;
            case TextAnchor.UpperRight:
                r.y = 0;
                r.x = rect_base.width - r.width;
                break;
            #endregion
            #region TODO LO QUE SEA DE MIDLE ESTA CENTRADO HORIZONTAL Y VERTICAL
            case TextAnchor.MiddleCenter:
                r.y = rect_base.height / 2 - r.height / 2;
                r.x = rect_base.width / 2 - r.width / 2;
                break;
            case TextAnchor.MiddleLeft:
                r.y = rect_base.height / 2 - r.height / 2;
                r.x = 0;
                break;
            case TextAnchor.MiddleRight:
                r.y = rect_base.height / 2 - r.height / 2;
                r.x = rect_base.width - r.width;
                break;
            #endregion
            #region TODO LO QUE SEA DE INFERIOR SEGÚN PARAMETROS
            case TextAnchor.LowerCenter:
                r.y = rect_base.height - r.height;
                r.x = rect_base.width / 2 - r.width / 2;
                break;
            case TextAnchor.LowerLeft:
                r.y = rect_base.height - r.height;
                r.x = 0;
                break;
            case TextAnchor.LowerRight:
                r.y = rect_base.height - r.height;
                r.x = rect_base.width - r.width;
                break;
            #endregion
            // Any other anchor keeps the area at the top left corner of rect_base.
            default:
                break;
        }

        r.x += rect_base.x;
        r.y += rect_base.y;

        return r;
    }
    /// <summary>
    /// Usa un rectangulo base.
    /// Se pide un rectangulo normalizado, representando la posición y el tamaño que ocuparía el rectangulo de salida
    /// Por ultimo se le indica cuantos pixeles se separan del los bordes.
    /// </summary>
    /// <param name="rect_base"></param>
    /// <param name="normalized"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static Rect GetInsideRect(Rect rect_base, Rect normalized, Rect offset) {
        var r = new Rect();

        // offset is added in pixels after scaling, e.g. width 0.5 of 400 with offset -10 gives
        // 190.
        r.width = normalized.width * rect_base.width + offset.width;
        r.height = normalized.height * rect_base.height + offset.height;

        r.x = normalized.x * rect_base.width + offset.x;
        r.y = normalized.y * rect_base.height + offset.y;
                
        r.x += rect_base.x;
        r.y += rect_base.y;

        return r;
    }

    public static Rect GetInsideRect(Rect rect_base, Rect normalized) {
        return GetInsideRect(rect_base, normalized, new Rect(0, 0, 0, 0));
    }

    public static void MostrarIconoCargando() {
    }

    public static void VerticalSpace(float factor) {
        GUILayout.Space(factor * UtilidadesGUI._areaRealGUI.height);
    }

    public static void HorizontalSpace(float factor) {
        GUILayout.Space(factor * UtilidadesGUI._areaRealGUI.width);
    }

    public delegate void DibujaCallback();
}
