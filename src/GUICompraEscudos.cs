/*
 * Lists shield or money packages and drives their purchase. On opening it uses the cached catalog
 * in Catalogo or fetches it, registers the product ids with PurchaseManager and waits for the
 * store, then fills the table with one PaqueteEscudos row per package. A purchase runs in this
 * order: OnComprar asks the server to validate, ValidarCompraProducto starts the store purchase,
 * PurchaseSuccess signs the receipt and sends it, and VerificarRecibo unblocks the rows. The
 * spinner also acts as a busy flag, because OnCerrar will not close the panel while it is active.
 */
using System.Collections;
using System.Collections.Generic;
using PRINOTRA;
using JsonFx.Json;
using UnityEngine;

public class GUICompraEscudos : GUIPanelesFront
{
    public UITable tbElementos;
    public GameObject PrefabPaquete;
    public GameObject SpinnerCompra;
    public bool Dinero = false;
    /// <summary>
    /// Seconds to wait for the store, counted as one-second waits in UpdateProductDatabase.
    /// </summary>
    public float StoreTimeout = 10.0f;
    private PurchaseManager.Product[] _catalogoProductosInterno;
    /// <summary>
    /// Store product id of the package being bought. It is kept here because the validation
    /// callback only receives an error and data.
    /// </summary>
    private string _productoAComprar;


    protected override void ConfigurarWidgets(MensajeGUI mensaje)
    {
        base.ConfigurarWidgets(mensaje);

        // A non-null catalog for the current mode counts as cached, so it is fetched once per mode
        // and reused when the panel opens again.
        bool hayCatalogo = false;
        //Primero comprobamos si ya tenemos catálogo
        if (Dinero && Catalogo.Dinero!=null)
        {
            hayCatalogo = true;
        }
        else if (Dinero==false && Catalogo.Escudos!=null)
        {
            hayCatalogo = true;
        }

        //Si no hay que obtenerlo
        if (hayCatalogo==false)
        {
            // The spinner stays on until GetCatalogo runs, which also stops OnCerrar from closing
            // the panel meanwhile.
            StartCoroutine(UtilidadesRedTienda.GetCatalogo(Dinero, GetCatalogo));
            NGUITools.SetActive(SpinnerCompra, true);
        }
        else
        {
            NGUITools.SetActive(SpinnerCompra, false);
            RellenarFormulario();
        }
    }

    void GetCatalogo(ErrorRedBase error, CambioPaquete[] status)
    {
        if (error.isOK)
        {
            foreach (var s in status)
            {
                Debug.Log(string.Format("id:{0} nombre:{1} escudos:{2} \tprecio:{3}", s.id, s.product, s.escudos, s.precio));
            }

            if (Dinero)
            {
                Catalogo.Dinero = status;
            }
            else
            {
                Catalogo.Escudos = status;
            }


            //Un método que espere a que los productos se hayan actualizados y luego ejecute el relleno
            StartCoroutine("UpdateProductDatabase");

        }
        else
        {
            // The spinner must be off before OnCerrar, which otherwise returns without closing.
            NGUITools.SetActive(SpinnerCompra, false);

            //Sacamos un mensaje explicativo
            ColaMensajes.EncolarMensajeBasico(I18N.GetString(error.titulo), I18N.GetString(error.mensaje));

            //Nos cepillamos el panel
            OnCerrar();

        }
    }

    /// <summary>
    /// Registers each catalog product, asks the store to fetch them and polls Ready once per
    /// second. With the default StoreTimeout of 10 it gives up after ten waits. The table is filled
    /// either way, but the store's product list is read only if the store became ready.
    /// </summary>
    IEnumerator UpdateProductDatabase()
    {
        //Lo primero es obtener la lista de productos a refrescar
        CambioPaquete[] cat;
        if (Dinero)
        {
            cat = Catalogo.Dinero;
        }
        else
        {
            cat = Catalogo.Escudos;
        }

        foreach (var producto in cat)
        {           
            PurchaseManager.AddProductId(producto.product);
        }


        PurchaseManager.FetchProducts();

        int timecounter = 0;

        while (!PurchaseManager.Ready)
        {
            yield return new WaitForSeconds(1);
            timecounter++;

            if (timecounter >= StoreTimeout)
            {
                Debug.LogWarning("Timeout while waiting for store !");
                break;
            }
        }


        if (PurchaseManager.Ready)
        {
            //la lista de ids
            string[] ids = new string[cat.Length];
            for (int i = 0; i < ids.Length; i++)
            {
                ids[i] = cat[i].product;
            }


            _catalogoProductosInterno = PurchaseManager.GetProductList(ids);

		foreach(var producto in _catalogoProductosInterno)
		{
			Debug.Log("Got Product ! " + producto.id + " Price " + producto.price + " " + producto.currency_code);
		}

        }
        

        
        RellenarFormulario();





    }

    /// <summary>
    /// Children are copied to a list before destruction so the transform is not changed while it is
    /// enumerated. DestroyImmediate removes them at once, so the new rows can be added in the same
    /// frame.
    /// </summary>
    private void LimpiarFormulario()
    {
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in tbElementos.gameObject.transform) children.Add(child.gameObject);
        children.ForEach(child => DestroyImmediate(child));
        tbElementos.repositionNow = true;
    }

    private void RellenarFormulario()
    {
        //Primero nos cepillamos el listado
        LimpiarFormulario();

        CambioPaquete[] cat;
        if (Dinero)
        {
            cat = Catalogo.Dinero;
        }
        else
        {
            cat = Catalogo.Escudos;
        }

        // Each row is named after its store product id and linked back to this panel through
        // Controlador.
        foreach (var producto in cat)
        {
            Debug.Log("Añadiendo " + producto.product);
            GameObject goPaquete = NGUITools.AddChild(tbElementos.gameObject, PrefabPaquete);
            goPaquete.name = producto.product;
            PaqueteEscudos controlador = goPaquete.GetComponent<PaqueteEscudos>();
            controlador.Asignar(producto);
            controlador.Controlador = this;
        }


        tbElementos.repositionNow = true;

        // New rows start unblocked, which also hides the spinner and shows the table.
        BloquearProductos(false);
    }

    public void OnComprar(CambioPaquete paquete)
    {

		Debug.Log ("Voy a comprar producto " + paquete.product + " con id " + paquete.id);
        //Lo primero es validar la compra con la base de datos
        _productoAComprar = paquete.product;




        // The server gets the package's numeric id, while the store id waits in _productoAComprar
        // for the store purchase.
        StartCoroutine(UtilidadesRedTienda.SetCompra(Dinero, paquete.id.ToString(), ValidarCompraProducto));



        //Bloqueamos la pantalla
        BloquearProductos(true);



    }

    /// <summary>
    /// Bloquea o desbloquea para no poder pulsar en la compra de Escudos (la operación tardará un rato)
    /// </summary>
    /// <param name="accion"></param>
    private void BloquearProductos(bool accion)
    {
        // The table is switched on while the rows are blocked or unblocked, then left active only
        // when unblocking. A block therefore hides the packages behind the spinner.
        NGUITools.SetActive(tbElementos.gameObject, true);
        List<GameObject> children = new List<GameObject>();
        foreach (Transform child in tbElementos.gameObject.transform) children.Add(child.gameObject);
        children.ForEach(child => child.GetComponent<PaqueteEscudos>().Bloquear(accion));
        NGUITools.SetActive(tbElementos.gameObject, !accion);



        NGUITools.SetActive(SpinnerCompra, accion);


    }

    void ValidarCompraProducto(ErrorRedBase error, string data)
    {
        //El server dice que mola la compra, procedemos (lol) a decirle a la tienda que compre
        if (error.isOK)
        {
            Debug.Log("Compra de producto validada. Comprando producto");

            // The rows stay blocked during the store purchase, until VerificarRecibo unblocks
            // them.
            PurchaseManager.Purchase(_productoAComprar);          
        }
        else
        {
            //Había problemas, sacar un globo
            BloquearProductos(false);
            NGUITools.SetActive(SpinnerCompra, false);
            ColaMensajes.EncolarMensajeBasico(I18N.GetString(error.titulo), I18N.GetString(error.mensaje));
            EncolaMensajePropio();
            //Nos cepillamos el panel
            OnCerrar();


        }
    }

    public override void OnCerrar()
    {
        // Closing is refused while the spinner shows, that is, during a catalog fetch or a
        // purchase.
        if (SpinnerCompra.active == false)
        {
            LimpiarFormulario();
            base.OnCerrar();
        }
    }

    public void EncolaMensajePropio()
    {
        if (Dinero)
        {
            ColaMensajes.EncolarMensajeTiendaDinero();
        }
        else
        {
            ColaMensajes.EncolarMensajeTiendaEscudos();
        }
    }

    public void VerificarRecibo(ErrorRedBase error, string data)
    {
        // Unblocking first hides the spinner, so OnCerrar on the error path can close the panel.
        BloquearProductos(false);

        if (error.isOK)
        {
            Debug.Log("Recibo verificado con éxito!");
        }
        else
        {
            NGUITools.SetActive(SpinnerCompra, false);
            //Había problemas, sacar un globo
            ColaMensajes.EncolarMensajeBasico(I18N.GetString(error.titulo), I18N.GetString(error.mensaje));
            EncolaMensajePropio();
            //Nos cepillamos el panel
            OnCerrar();

        }
    }

    /// <summary>
    /// Invocado al completarse la compra
    /// </summary>
    public void PurchaseSuccess(string receipt)
    {
		
        Debug.Log("PurchaseSuccess !:" + receipt);

        //Hay que validar la compra con la transacción recibida, calcula la firma para que sea buena

        string sIdusuario = "1";
        string sIdpersonaje = "1";
        string momento = "1";
        string secreto = "SHARED_SECRET_PLACEHOLDER";

        if(UtilidadesRedRegistro.TicketActual != null){
            sIdusuario = UtilidadesRedRegistro.TicketActual.idusuario.ToString();
            sIdpersonaje = UtilidadesRedRegistro.TicketActual.idpersonaje.ToString();
        }
        // The MD5 is taken over device id, receipt, user id, character id, secret and moment,
        // joined in that order. The ids stay "1" when there is no ticket. Changing any field or
        // the order changes firma.
        string cosafea = string.Format("{0}{1}{2}{3}{4}{5}", SystemInfo.deviceUniqueIdentifier, receipt, sIdusuario, sIdpersonaje, secreto, momento);
        string firma = ComunRed.Md5Sum(cosafea);

        Debug.Log("La firma a enviar es " + firma);

        StartCoroutine(UtilidadesRedTienda.ValidarCompra(receipt, firma, 1, VerificarRecibo));

    }
}
