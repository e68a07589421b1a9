/*
 * Runs one two-sided handbook page: it sets up its child handbook elements on demand, shows or
 * hides the left and right sub-pages, and keeps a selection on one of its listings for non-mouse
 * input while the page is on. Setup marks the page inactive, hides both halves and activates the
 * page object. Switch(true) finishes setup, picks a default listing and asks the handbook to
 * highlight the start tab without reselecting a page. Update then records whichever listing the
 * player moves to, and restores that listing when the event system has nothing selected.
 * ClearSetupFlag lets the next setup pass run the child elements' Setup again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HandbookPage : HandbookElement
{
    /// <summary>
    /// Listing selected when the page opens; FindDefaultObject fills it only when it is empty, and
    /// Update overwrites it with the last listing the player selected, so reopening the page
    /// returns to that listing.
    /// </summary>
    public HandbookListing _defaultStartObject;
    public HandbookTab _startTab;
    public GameObject m_leftPage;
    public GameObject m_rightPage;
    public HandbookElement[] _elementsToSetup;
    public GameObject[] m_turnOffForThisPage;

    [Header("Debug")]
    [SerializeField] bool _selectedDefault;
    [SerializeField] private bool _active;
    [SerializeField] HandbookListing[] m_validListings;
    HandbookListing m_tempListing;
    /// <summary>
    /// Seconds spent with nothing selected since FindDefaultObject reset it; Update forces the
    /// default selection only once this passes 0.1, and that forced selection does not reset it.
    /// </summary>
    [SerializeField] private float m_activateTimer = 0;
    /// <summary>
    /// Guards DoSetup so the child elements are set up once, until ClearSetupFlag clears it.
    /// </summary>
    [SerializeField] bool m_doneSetup = false;
    private void Update()
    {
        if(_selectedDefault && _active && Menus.Handbook.Instance != null && Menus.Handbook.Instance.IsInteractive)
        {
            // Only for non-mouse input; with mouse and keyboard the current selection is left
            // alone.
            if(ControlContextManager.Instance.UsingMouseAndKeyboard == false)
            {
                if(EventSystem.current.currentSelectedGameObject != null)
                {
                    m_tempListing = GetListingForObject(EventSystem.current.currentSelectedGameObject);
                    if(m_tempListing != null)
                    {
                        _defaultStartObject = m_tempListing;
                    }
                }
                else
                {
                    // Once 0.1 seconds have accumulated (about six frames at 60 fps), the default
                    // listing is reselected whenever the selection is found empty.
                    m_activateTimer += Time.deltaTime;
                    if(_defaultStartObject != null && m_activateTimer > 0.1f)
                    {
                        EventSystem.current.SetSelectedGameObject(_defaultStartObject.SelectableObject);
                    }
                }
            }
        }
    }

    public override void Setup()
    {
        _active = false;
        if(!m_leftPage || !m_rightPage)
        {
            Debug.LogWarning("Page hasn't been linked to its sub-pages", this.gameObject);
        }
        ShowLeft(false);
        ShowRight(false);
        DoSetup();
        gameObject.SetActive(true);
    }

    public void Switch(bool On)
    {
        // Acts only on a real change, so repeated calls with the same value neither rerun default
        // selection nor toggle the buttons again.
        if(_active != On)
        {
            _active = On;
            if (On)
            {
                DoSetup();
                 // Clears the current selection and resets the timer, so Update selects the
                 // default after the short delay.
                 FindDefaultObject();
                if (Menus.Handbook.Instance != null)
                {
                    Menus.Handbook.Instance.SelectTab(_startTab, false);
                }
                else
                {
                    Debug.LogError("HandbookPage failed to find Handbook Instance. Is one present?",this.gameObject);
                }
            }
            else
            {
                _selectedDefault = false;
            }
            // Objects in m_turnOffForThisPage are hidden while this page is on and shown again
            // when it turns off.
            TurnButtonsOnAndOff(!On);
        }
    }


    public void ShowLeft(bool On)
    {
        // Child elements are set up before a half is shown or hidden, so nothing appears before
        // its Setup has run.
        DoSetup();
        m_leftPage.SetActive(On);
    }

    public void ShowRight(bool On)
    {
        DoSetup();
        m_rightPage.SetActive(On);
    }
    /// <summary>
    /// Allow the turn to reset this
    /// </summary>
    public void ClearSetupFlag()
    {
        m_doneSetup = false;
    }
    /// <summary>
    /// Selects the default listing after the current frame has finished rendering and marks it as
    /// selected; _defaultStartObject must already be set.
    /// </summary>
    IEnumerator SelectDefaultObjectNextFrame()
    {
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(_defaultStartObject.SelectableObject);
        _selectedDefault = true;
    }

    void FindDefaultObject()
    {
        if(_defaultStartObject == null)
        {
            // Inactive children are included; the first listing that reports IsVisible becomes the
            // default, and the array is kept for GetListingForObject.
            m_validListings = GetComponentsInChildren<HandbookListing>(true);
            if(m_validListings.Length > 0)
            {
                foreach(HandbookListing listing in m_validListings)
                {
                    if(listing.IsVisible)
                    {
                        _defaultStartObject = listing;
                        break;
                    }
                }
            }
        }

        _selectedDefault = true;
        m_activateTimer = 0;
        EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Linear search of the listings cached by FindDefaultObject; returns null when the object is
    /// not one of them.
    /// </summary>
    HandbookListing GetListingForObject(GameObject test)
    {
        foreach(HandbookListing listing in m_validListings)
        {
            if(listing.SelectableObject == test)
            {
                return listing;
            }
        }
        return null;
    }

    private void TurnButtonsOnAndOff(bool on)
    {
        if(m_turnOffForThisPage.Length == 0)
        {
            return;
        }

        foreach(GameObject button in m_turnOffForThisPage)
        {
            if(button != null)
            {
                button.SetActive(on);
            }
        }
    }

    private void DoSetup()
    {
        if (m_doneSetup == false)
        {
            m_doneSetup = true;
            for (int i = 0; i < _elementsToSetup.Length; i++)
            {
                if(_elementsToSetup[i] != null)
                {
                    _elementsToSetup[i].Setup();
                }
            }
        }
    }
}
