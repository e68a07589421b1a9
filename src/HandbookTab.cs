/*
 * Handbook tab button that swaps between a selected and a normal sprite and, when clicked, asks
 * the handbook to select it and open its start page.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HandbookTab : MonoBehaviour, IPointerEnterHandler
{
    private Menus.Handbook _handbook = null;
	public HandbookPage _startPage = null;
	public Sprite _selected = null;
	private Sprite _unselected = null;
	private Image _image = null;

    public void OnPointerEnter(PointerEventData _data)
    {
    }

    public void Setup(Menus.Handbook Book)
    {
        _handbook = Book;

        // Cached once, so the sprite stored as unselected is the one on the Image at the first
        // Setup, even if Setup runs again while the tab is selected.
        if (!_image)
        {
            _image = GetComponent<Image>();
            _unselected = _image.sprite;
        }
    }

    public void Clicked()
    {
        _handbook.SelectTab(this, true);
    }

    /// <summary>
    /// Needs Setup first for the Image; without AlsoSelectPage only the sprite changes, which
    /// HandbookPage.Switch relies on to highlight its start tab without reselecting a page.
    /// </summary>
    public void Switch(bool On, bool AlsoSelectPage)
    {
        if (On)
        {
            _image.sprite = _selected;
        }
        else
        {
            _image.sprite = _unselected;
        }

        //Also switch on the page that is linked to this tab
        if(On && AlsoSelectPage)
        {
            _handbook.SelectPage(_startPage);
        }
    }
}
