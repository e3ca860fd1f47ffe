/*
 * Shows a row of win/loss markers. For Actualizar(n), the first n entries show their won sprite
 * and the rest their lost sprite: n=2 of 5 gives two wins and three losses.
 */
using System;
using UnityEngine;

public class UIPanelGanadas : MonoBehaviour
{
    public Jugada[] ListadoSprites;

	public UIPanelGanadas() {}

    public void Actualizar(int ganadas)
    {
        for (var k = 0; k < ListadoSprites.Length; k++)
        {
            bool ganado = k < ganadas;
            NGUITools.SetActive(ListadoSprites[k].SpriteGanada, ganado);
            NGUITools.SetActive(ListadoSprites[k].SpritePerdida, !ganado);
        }
    }

    [Serializable]
    public class Jugada
    {
        public GameObject SpriteGanada;

        public GameObject SpritePerdida;
    }
}
