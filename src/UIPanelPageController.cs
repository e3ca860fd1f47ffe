/*
 * Pages through the UIPanelPageElement children of a grid. Each page change deselects the old
 * element and selects the new one. It then notifies InvokeTarget, updates the arrows and markers,
 * and slides the grid so the page sits at x 0, using a tween if the grid has a TweenPosition.
 * Pages change through the arrow messages, horizontal drags past DragThreshold, or, with Carrusel,
 * a timed loop that wraps to the first page. Reset, called from Start, collects and numbers the
 * pages, so it must run before paging.
 */
using System;
using UnityEngine;
using System.Collections;

public class UIPanelPageController : MonoBehaviour
{
    public UIGrid Grid;
    public UnityEngine.GameObject InvokeTarget;
    public string InvokeMessage;
    public UnityEngine.GameObject FlechaDerecha;
    public UnityEngine.GameObject FlechaIzquierda;
    public UICheckbox[] PageMarkers;
    public bool Carrusel;
    public float TiempoCarrusel = 3.0f;
    public float DragThreshold = 100;
	/// <summary>
	/// Horizontal drag summed since the last press.
	/// </summary>
	private float _currentDrag;
    /// <summary>
    /// Cleared after one page change, so a single drag gesture moves at most one page until the
    /// next press.
    /// </summary>
    private bool _canDrag = true;
    /// <summary>
    /// -1 means no page has been shown yet, so GotoPage has no old page to deselect.
    /// </summary>
    private int _currentPageElement = -1;
    private UIPanelPageElement[] _pageElements;
    

    void Start()
    {
        Reset();
    }

    private void Reactivar()
    {
        if (this.Grid == null)
        {
            this.Grid = this.GetComponentInChildren<UIGrid>();
        }

        if (this.Grid != null)
        {
            _pageElements = this.Grid.GetComponentsInChildren<UIPanelPageElement>();
            // Pages are ordered by GameObject name, not hierarchy order, and PageNumber follows
            // that order.
            Array.Sort(_pageElements, (a, b) => a.name.CompareTo(b.name));
            for (int i = 0; i < _pageElements.Length; ++i)
            {
                _pageElements[i].PageNumber = i;
            }

            ActualizarFlechas();
        }
        else
        {
            Debug.LogWarning("UIPanelPageController:Reactivar: No encontré un UIGrid disponible !");
        }
    }

    public void Reset()
    {
        Reactivar();
        // force reselects page 0 even if it is already current.
        GotoPage(0, true);
        if (Carrusel)
        {
            // Stopping first prevents repeated Reset calls from running two carousel loops.
            // Stopping by name works because the loop is started by name.
            StopCoroutine("RutinaCarrusel");
            StartCoroutine("RutinaCarrusel");
        }
        else
        {
            StopCoroutine("RutinaCarrusel");
        }
    }


    private void ActualizarFlechas()
    {
        if (FlechaDerecha != null)
        {
            // With no pages, both arrows are hidden.
            NGUITools.SetActive(FlechaDerecha, !IsLastPage && _pageElements.Length > 0);
        }

        if (FlechaIzquierda != null)
        {
            NGUITools.SetActive(FlechaIzquierda, !IsFirstPage && _pageElements.Length > 0);
        }
    }

    private void ActualizarMarcadores()
    {
        for (int i = 0; i < PageMarkers.Length; ++i)
        {
            // Only markers with an index below the page count stay active; extra markers are
            // hidden.
            NGUITools.SetActive(PageMarkers[i].gameObject, (i < _pageElements.Length));
        }

        if (_currentPageElement >= 0 && _currentPageElement < PageMarkers.Length)
        {
            UICheckbox marker = PageMarkers[_currentPageElement];
            if (marker != null)
            {
                marker.isChecked = true;
            }
        }
    }

    /// <summary>
    /// pageIndex is clamped to the valid page range, so -1 stays on page 0 and Length stays on the
    /// last page; does nothing when there are no pages.
    /// </summary>
    public void GotoPage(int pageIndex, bool force)
    {
        if (_pageElements != null && _pageElements.Length > 0)
        {
            int oldPage = _currentPageElement;
            // Clamped to the page range, so with 5 pages a pageIndex of 7 becomes 4.
            _currentPageElement = Mathf.Min(_pageElements.Length - 1, Mathf.Max(0, pageIndex));


            // Without force, a request that lands on the current page does nothing, such as
            // NextPage on the last page.
            if (oldPage != _currentPageElement || force)
            {
                //Desactiva la pagina y su animacion
                if (oldPage >= 0 && oldPage < _pageElements.Length)
                {
                    _pageElements[oldPage].OnDeSelect();
                }

                UIPanelPageElement page = _pageElements[_currentPageElement];
                page.OnSelect();

                if (InvokeTarget != null)
                {
                    // Sends the new page index, and a missing receiver is ignored.
                    InvokeTarget.SendMessage(InvokeMessage, _currentPageElement, SendMessageOptions.DontRequireReceiver);
                }

                ActualizarFlechas();
                ActualizarMarcadores();

                TweenPosition tween = this.Grid.GetComponent<TweenPosition>();
				if (tween != null)
				{
					tween.enabled = true;
                    tween.from = this.Grid.transform.localPosition;
                    // The target x is the page's negated local x, so a page at x 600 moves the
                    // grid to -600. This branch also sets y to 0, while the branch without a tween
                    // keeps y.
                    tween.to = new Vector3(-page.transform.localPosition.x, 0, 0);
                    // Rewinds the tween so it plays fully from the grid's current position.
                    tween.Reset();
                    tween.Play(true);
                }
				else
                {
                    Vector3 pos = this.Grid.transform.localPosition;
                    pos.x = -page.transform.localPosition.x;
                    this.Grid.transform.localPosition = pos;
                }
            }
        }
    }

    public void NextPage(bool force)
    {
        GotoPage(_currentPageElement + 1, force);
    }

    public void PrevPage(bool force)
    {
        GotoPage(_currentPageElement - 1, force);
    }

    public void OnNextPage()
    {
        NextPage(false);
    }

    public void OnPrevPage()
    {
        PrevPage(false);
    }

    public bool IsFirstPage
    {
        get { return (_currentPageElement == 0); }
    }

    public bool IsLastPage
    {
        get { return (_currentPageElement >= (_pageElements.Length - 1)); }
    }

    public void OnPress(bool pressed)
    {
        // Each press starts a fresh drag gesture.
        _currentDrag = 0.0f;
        _canDrag = true;
    }

    public IEnumerator RutinaCarrusel()
    {
        while (true)
        {
            yield return new WaitForSeconds(TiempoCarrusel);
            if (_pageElements != null && _pageElements.Length > 0)
            {
                // Wraps around, so on page 3 of 4 the next page is 0.
                int nextpage = (_currentPageElement + 1) % _pageElements.Length;
                GotoPage(nextpage, false);
            }
        }
    }

    public void OnDrag(Vector2 delta)
    {
        if (_canDrag)
        {
            // Any drag stops the carousel, and only Reset starts it again.
            StopCoroutine("RutinaCarrusel");
			_currentDrag += delta.x;
            // A leftward (negative) drag past the threshold goes forward. With threshold 100,
            // deltas of -60 and -50 sum to -110, which triggers NextPage.
            if (_currentDrag < -DragThreshold)
            {
                _canDrag = false;
                NextPage(false);
            }
            else if (_currentDrag > DragThreshold)
            {
                _canDrag = false;
                PrevPage(false);
            }
        }
    }
}
