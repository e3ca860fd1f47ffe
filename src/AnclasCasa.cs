using System;

using UnityEngine;


    /// <summary>
    /// Representa las anclas fijas en la escena del lof que sirven de referencia espacial.
    /// </summary>
    [Serializable]
    public class AnclasCasa
    {
        /// <summary>
        /// El ancla del inventario.
        /// </summary>
        public Transform AnclaInventario;
     
    }
