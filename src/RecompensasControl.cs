/*
 * Shows a job's rewards and drives a one-way sequence. Init fills the labels and hides the next
 * button. Update then moves the progress bar from the old fraction to the new one over 0.75 s and
 * starts the components tween. Once TerminarCargaImagen and AcabarTweenComponentes have both been
 * called, it either plays the item tween (when there is a prize) or shows the next button, and it
 * does this only once.
 */
using System;
using UnityEngine;

public class RecompensasControl : MonoBehaviour {

	public WidgetsRecompensasCarrera widgetsResultados;
	GameObject btnSiguiente;

	ResolucionTrabajo _resultados;

	/// <summary>
	/// Both values are fractions 0–1 for the slider.
	/// </summary>
	float valorObjetivo = 0f;
	float valorInicial = 0f;
	float tiempo = 0f;
	float tiempoAnimacionbarra = 0.75f;

	bool acabadoProgreso = false;
	bool acabadosElementos = false;
	bool imagenCargada=false;
	bool animandoItem = false;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	public void Init(TrabajoCarrera  trabajoActual, ResolucionTrabajo r, GameObject bSig)
	{
		_resultados = r;
		btnSiguiente = bSig;
		if (trabajoActual.imagen != null) widgetsResultados.spIconoTrabajo.LoadTexture(Config.CDN, trabajoActual.imagen);
		widgetsResultados.lbTituloTrabajo.text = trabajoActual.titulo.ToUpper();
		widgetsResultados.lbDinero.text = "+" + _resultados.creditos.ToString() ;
		widgetsResultados.lbFama.text = "+"+ _resultados.fama.ToString() ;
		// Only the first prize is shown.
		PremioTrabajo beca = (_resultados.premios!=null && _resultados.premios.Count>0)?_resultados.premios[0]:null;
		if(beca != null)
		{
			// The bag label shows credits if positive, else shields if positive, else the prize
			// name.
			if(beca.creditos!=null && beca.creditos>0)
			{
				widgetsResultados.lbCreditosBolsa.text = "+" + beca.creditos;
			}
			else if (beca.escudos!=null && beca.escudos>0)
			{
				widgetsResultados.lbCreditosBolsa.text = "+" + beca.escudos;
			}
			else
			{
				widgetsResultados.lbCreditosBolsa.text = beca.nombre;
			}

			if(beca.imagen != null)
			{
				widgetsResultados.spIconoItem.LoadTexture(Config.CDN, beca.imagen);
			}
			else
			{
				// With no image to load, this is marked as loaded so the sequence does not wait
				// for it.
				TerminarCargaImagen();
			}
		}
		else
		{
			TerminarCargaImagen();
		}
		// Float casts avoid integer division. For example, 3 of 4 gives 0.75, and a previous 2 of
		// 4 makes the bar move from 0.5 to 0.75.
		valorObjetivo = ((float)_resultados.intactual / (float)_resultados.inttotal);
		valorInicial =  ((float)trabajoActual.intentosrealizados/(float)trabajoActual.intentosnecesarios);
		widgetsResultados.slProgreso.sliderValue = valorInicial;
		widgetsResultados.spProgreso.spriteName = (_resultados.intactual== _resultados.inttotal)?"barra-porcentaje-vert-verde":"barra-porcentaje-vert-allo";
		widgetsResultados.lbProgreso.text = (Mathf.RoundToInt(widgetsResultados.slProgreso.sliderValue *100)).ToString() + "\n%";

		NGUITools.SetActive(btnSiguiente, false);
	}

	public void AcabarTweenComponentes()
	{
		acabadosElementos=true;
	}

	public void TerminarCargaImagen()
	{
		imagenCargada = true;
	}

	public void ActivarbotonSiguiente()
	{
		NGUITools.SetActive(btnSiguiente, true);
	}

	public void EmpezarTweenComponentes()
	{
		
		widgetsResultados.InicioAnimacionComponentes.enabled = true;
		widgetsResultados.InicioAnimacionComponentes.Reset();
		widgetsResultados.InicioAnimacionComponentes.Play(true);
		// Cleared so that Update waits for the tween's completion signal.
		acabadosElementos=false;
	}

	public void EmpezarTweenItem()
	{
		widgetsResultados.InicioAnimacionItem.enabled = true;
		widgetsResultados.InicioAnimacionItem.Reset();
		widgetsResultados.InicioAnimacionItem.Play(true);
		animandoItem = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(!acabadoProgreso)
		{	tiempo += Time.deltaTime;
			// Lerp clamps its parameter. At 0.375 s the example bar is at 0.625, and after 0.75 s
			// it holds the target.
			widgetsResultados.slProgreso.sliderValue = Mathf.Lerp(valorInicial, valorObjetivo, tiempo / tiempoAnimacionbarra);
			
			widgetsResultados.lbProgreso.text =(Mathf.RoundToInt(widgetsResultados.slProgreso.sliderValue *100)).ToString()  + "\n%" ;
			if(tiempo >tiempoAnimacionbarra)
			{
				EmpezarTweenComponentes();
				acabadoProgreso = true;
			}

		}
		else{
			// Waits for both the image and the components tween.
			if(imagenCargada && acabadosElementos && !animandoItem)
			{


				if(_resultados.premios!=null && _resultados.premios.Count>0)
				{
					EmpezarTweenItem();
				}
				else
				{
					ActivarbotonSiguiente();
				}

				// Latched so this branch runs once, even when no item tween starts.
				animandoItem = true;
			}
		}
	}
}
[System.Serializable]
public class WidgetsRecompensasCarrera
{
	public UIRemoteTexture spIconoTrabajo;  
	public UILabel lbTituloTrabajo;         
	public UILabel lbDinero;                
	public UILabel lbFama;         
	
	public UILabel lbCreditosBolsa;      
	public UIRemoteTexture spIconoItem;     
	public UITweener InicioAnimacionItem;   
	public UITweener InicioAnimacionComponentes;
	
	public UISprite spProgreso;             
	public UILabel lbProgreso;              
	public UISlider slProgreso;             
}
