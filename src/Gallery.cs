/*
 * Runs the concept-art gallery screen: one item from m_items is shown at a time, with arrows that
 * wrap around the list, and the player can buy an item with tokens. DisplayItem picks one of three
 * panels for the current index: the bought artwork, a locked or not-enough-tokens message, or a
 * buy prompt. TurnConcept, TurnLockedMessage and TurnBuyMessage each hide the other panels when
 * turned on. Buying takes the tokens, records the item's index in the save and plays the curtain.
 * Anim_SwapArtwork then shows the bought art and restarts the spotlights, and Anim_Complete hands
 * control back. The m_interactive flag blocks every button handler except the close-up ones until
 * the opening fade has finished.
 */
using DG.Tweening;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Gallery : MonoBehaviour
{
    [Space(5), Header("Handles")]
    public CanvasGroup              m_canvasGroup;
    public Office                   m_officeCode;
    public TextMeshProUGUI          m_numberText;
    public TextMeshProUGUI          m_playerTokens;
    public GalleryCurtain           m_curtain;
    public Animator                 m_spotLights;

    [Space(5)]
    public TextMeshProUGUI          m_buyMessage;
    public ControlContextButtonBar  m_buttonBar;
    public ControlContextButton     m_buyButton;
    public TextMeshProUGUI[]        m_cost;
    public ControlContextButton     m_backButton;

    [Space(5)]
    public Image[]  m_frame;
    public Image[]  m_imageBackground;
    public Image    m_image;

    [Space(5)]
    public CanvasGroup  m_descriptionBar;
    public Image        m_descriptionBackground;
    public TextMeshProUGUI   m_description;

    [Space(5), Header("Sprites")]
    public Sprite[] m_textBackgrounds;

    [Space(5), Header("CloseUp")]
    public ControlContextButton m_closeUpButton;
    public ControlContextButton m_closeCloseUpButton;
    public CanvasGroup          m_closeup;
    public Image                m_closeupImage;
    public RectTransform        m_closeupBackground;

    [Space(5), Header("Items")]
    [ArrayElementTitle("image")]
    public GalleryItem[]        m_items;

    /// <summary>
    /// Indexes into m_textBackgrounds: the plain backing is used for the artwork description, and
    /// the error backing for the locked and need-tokens messages.
    /// </summary>
    private const int           BACKGROUND_DESCRIPTION = 0;
    private const int           BACKGROUND_ERROR = 1;

    /// <summary>
    /// Indexes into m_frame and m_imageBackground, which hold the portrait and landscape frame
    /// pair.
    /// </summary>
    private const int           FRAME_PORTRAIT = 0;
    private const int           FRAME_LANDSCAPE = 1;

    [Space(5), Header("Debug")]
    [SerializeField]
    private bool                m_interactive;
    private int                 m_currentIndex;

    #region MONOBEHAVIOUR_METHODS

    // START - Hide the gallery on start.
    private void Start()
    {
        // The gallery starts hidden, non-interactive and inactive. The root rect offsets are
        // zeroed and its scale reset, so it fills its parent when SwitchOn later shows it.
        m_canvasGroup.alpha = 0f;
        m_canvasGroup.interactable = false;
        m_canvasGroup.blocksRaycasts = false;

        RectTransform rectTrans = m_canvasGroup.GetComponent<RectTransform>();
        rectTrans.offsetMin = Vector2.zero;
        rectTrans.offsetMax = Vector2.zero;
        rectTrans.localScale = Vector3.one;

        m_interactive = false;

        m_canvasGroup.gameObject.SetActive(false);
        m_currentIndex = 0;
    }

    // UPDATE
    private void Update()
    {
    }

    #endregion

    // SWITCHON - Switch the gallery on and off.
    public void SwitchOn()
    {
        // The panels are filled before the screen becomes visible, so the 0.5s fade-in never shows
        // stale content.
        UpdatePlayerTokens();
        DisplayItem();

        m_canvasGroup.blocksRaycasts = true;
        m_canvasGroup.interactable = true;
        m_canvasGroup.gameObject.SetActive(true);

        // Jumps the spotlight animator to normalized time 1 and sets its speed to 0, so the lights
        // hold still. Anim_SwapArtwork restarts them from 0 after a purchase.
        m_spotLights.Play(string.Empty, -1, 1f);
        m_spotLights.speed = 0f;

        HideCloseUp();

        // The buttons stay ignored until this fade completes and MakeInteractive sets the flag.
        m_canvasGroup.DOFade(1f, 0.5f).OnComplete(MakeInteractive);
    }


    private void MakeInteractive()
    {
        m_interactive = true;
    }

    private void TurnOff()
    {
        m_canvasGroup.gameObject.SetActive(false);
        m_officeCode.ReturnedFromOtherScreen();
    }

    // DISPLAYITEM - Puts the image and description into the window.
    private void DisplayItem()
    {
        // Shows a one-based counter; for example, index 0 of 12 items reads "1/12".
        m_numberText.text = (m_currentIndex + 1).ToString() + "/" + m_items.Length.ToString();

        m_frame[FRAME_LANDSCAPE].enabled = m_items[m_currentIndex].landscape;
        m_imageBackground[FRAME_LANDSCAPE].enabled = m_items[m_currentIndex].landscape;
        
        m_frame[FRAME_PORTRAIT].enabled = !m_items[m_currentIndex].landscape;
        m_imageBackground[FRAME_PORTRAIT].enabled = !m_items[m_currentIndex].landscape;
        
        // The concept has been bought.
        if (SaveManager.Save.ConceptArt.m_boughtConcept.Contains(m_currentIndex))
        {
            TurnConcept(true);
        }
        // The concept is locked for some reason.
        else if (IsConceptLocked() || 
                    SaveManager.Save.SharedState.Tokens < m_items[m_currentIndex].cost)
        {
            // When the item is both locked and unaffordable, the second argument is true and the
            // need-tokens message wins. For example, cost 5 with 3 tokens shows the money message
            // even if the environment lock also applies.
            TurnLockedMessage(true, (SaveManager.Save.SharedState.Tokens < m_items[m_currentIndex].cost));
        }
        // Sure, you can buy it.
        else
        {
            TurnBuyMessage(true);
        }
    }

    private void UpdatePlayerTokens()
    {
        m_playerTokens.text = SaveManager.Save.SharedState.Tokens.ToString();
    }

    private bool IsConceptLocked()
    {
        // Either lock is enough on its own. The environment lock holds until at least one job has
        // been started in unlockEnvironment, and the months lock holds while fewer than
        // unlockMonthsPassed months have passed. Items with neither flag set are never locked.
        if (m_items[m_currentIndex].lockOnEnvironment && 
            StatManager.Instance.GetJobsStartedEnvironment(m_items[m_currentIndex].unlockEnvironment) < 1)
        {
            return true;
        }
        
        if (m_items[m_currentIndex].lockOnMonthsPassed && 
            StatManager.Instance.GetMonthsPassed() < m_items[m_currentIndex].unlockMonthsPassed)
        {
            return true;
        }

        return false;
    }

    private void TurnLockedMessage(bool On, bool BecauseOfMoney)
    {
        if (On)
        {
            // Turning a panel on first turns the other two off. The off branches call nothing
            // else, so these three methods never recurse into each other endlessly.
            TurnConcept(false);
            TurnBuyMessage(false);

            // DOKill stops any running fade on the bar first, so a half-finished fade-out cannot
            // fight this fade-in.
            m_descriptionBar.DOKill();
            m_descriptionBar.DOFade(1f, 0.5f);
            m_descriptionBackground.sprite = m_textBackgrounds[BACKGROUND_ERROR];
            
            if (BecauseOfMoney)
            {
                // The localized text takes the item's cost as its {0} argument.
                m_description.text = string.Format(I2.Loc.LocalizationManager.GetTranslation("UI_GALLERY_NEED_MONEY"), m_items[m_currentIndex].cost);
            }
            else
            {
                m_description.text = I2.Loc.LocalizationManager.GetTranslation("UI_GALLERY_LOCKED");
            }

        }
        else
        {
            m_descriptionBar.DOKill();
            m_descriptionBar.DOFade(0f, 0.5f);
        }

    }
    
    private void TurnBuyMessage(bool On)
    {
        if (On)
        {
            m_buyButton.gameObject.SetActive(true);

            TurnConcept(false);
            TurnLockedMessage(false, false);

            m_buyMessage.DOKill();
            m_buyMessage.DOFade(1f, 0.5f);
            m_buyButton.Visible(true);
            m_buyButton.SetInteractive(true);
            

            // Every cost label shows the same value, the current item's cost.
            foreach (TextMeshProUGUI cost in m_cost)
            {
                cost.text = m_items[m_currentIndex].cost.ToString();
            }

        }
        else
        {
            m_buyMessage.DOKill();
            m_buyMessage.DOFade(0f, 0.5f);
            m_buyButton.Visible(false);
            m_buyButton.SetInteractive(false);
        }
    }

    private void TurnConcept(bool On)
    {
        if (On)
        {
            TurnBuyMessage(false);

            m_closeUpButton.Visible(true);
            m_closeUpButton.SetInteractive(true);

            m_image.enabled = true;
            m_image.sprite = m_items[m_currentIndex].image;
            // SetNativeSize loads the sprite's pixel size into sizeDelta. The branches below then
            // scale it to the frame's width (landscape) or height (portrait) while keeping the
            // aspect ratio. For example, an 800x600 landscape image in a frame 400 wide becomes
            // 400x300.
            m_image.SetNativeSize();

            bool landscape = m_items[m_currentIndex].landscape;
            RectTransform trans = m_image.GetComponent<RectTransform>();
            RectTransform back;

            if (landscape)
            {
                back = m_imageBackground[FRAME_LANDSCAPE].GetComponent<RectTransform>();
            }
            else
            {
                back = m_imageBackground[FRAME_PORTRAIT].GetComponent<RectTransform>();
            }

            if (landscape)
            {
                trans.sizeDelta = new Vector2(back.sizeDelta.x, trans.sizeDelta.y / trans.sizeDelta.x * back.sizeDelta.x); 
            }
            else
            {
                trans.sizeDelta = new Vector2(trans.sizeDelta.x / trans.sizeDelta.y * back.sizeDelta.y, back.sizeDelta.y); 
            }
            

            m_descriptionBar.DOKill();
            m_descriptionBar.DOFade(1f, 0.5f);
            m_descriptionBackground.sprite = m_textBackgrounds[BACKGROUND_DESCRIPTION];

            // Builds two keys: "GALLERY_" plus the artist value's text in upper case, and
            // "GALLERY_" plus the two-digit index. Index 3 gives "GALLERY_03", so the description
            // keys follow the item order in m_items.
            m_description.text = string.Format("{0} - {1}", I2.Loc.LocalizationManager.GetTranslation("GALLERY_" + m_items[m_currentIndex].artist.ToString().ToUpper()), I2.Loc.LocalizationManager.GetTranslation("GALLERY_" + m_currentIndex.ToString("00")));
        }
        else
        {
            m_image.enabled = false;
            m_closeUpButton.Visible(false);
            m_closeUpButton.SetInteractive(false);
        }
    }

    /// <summary>
    /// Fits the image to m_closeupBackground in the same way TurnConcept fits the frame. It
    /// disables the back button while the close-up is open, so Back cannot close the gallery
    /// underneath it. HideCloseUp re-enables it.
    /// </summary>
    private void DisplayCloseUp()
    {
        m_closeupImage.sprite = m_items[m_currentIndex].image;
        m_closeupImage.SetNativeSize();

        bool landscape = m_items[m_currentIndex].landscape;
        RectTransform trans = m_closeupImage.GetComponent<RectTransform>();

        if (landscape)
        {
            trans.sizeDelta = new Vector2(m_closeupBackground.sizeDelta.x, trans.sizeDelta.y / trans.sizeDelta.x * m_closeupBackground.sizeDelta.x);
        }
        else
        {
            trans.sizeDelta = new Vector2(trans.sizeDelta.x / trans.sizeDelta.y * m_closeupBackground.sizeDelta.y, m_closeupBackground.sizeDelta.y);
        }

        m_closeup.interactable = true;
        m_closeup.blocksRaycasts = true;
        m_closeup.alpha = 1f;
        m_closeup.gameObject.SetActive(true);
        m_closeCloseUpButton.SetInteractive(true);

        m_backButton.SetInteractive(false);
    }

    private void HideCloseUp()
    {
        m_closeup.interactable = false;
        m_closeup.blocksRaycasts = false;
        m_closeup.alpha = 0f;
        m_closeup.gameObject.SetActive(false);
        m_closeCloseUpButton.SetInteractive(false);

        m_backButton.SetInteractive(true);
    }

    #region Button_Methods

    // BUTTON_LEFT -
    public void Button_Left()
    {
        if (!m_interactive)
        {
            return;
        }

        // Wraps around: stepping left from index 0 goes to the last item.
        m_currentIndex--;

        if (m_currentIndex < 0)
        {
            m_currentIndex = (m_items.Length - 1);
        }

        DisplayItem();
    }

    // BUTTON_RIGHT -
    public void Button_Right()
    {
        if (!m_interactive)
        {
            return;
        }

        // Wraps around: stepping right past the last item goes back to index 0.
        m_currentIndex++;

        if (m_currentIndex >= m_items.Length)
        {
            m_currentIndex = 0;
        }

        DisplayItem();
    }

    // BUTTON_BUY -
    public void Button_Buy()
    {
        if (!m_interactive)
        {
            return;
        }
        
        // Checks the tokens again at press time, because the buy button is only shown by
        // DisplayItem's affordable branch and the balance could have changed since.
        if (SaveManager.Save.SharedState.Tokens >= m_items[m_currentIndex].cost)
        {
            // Buy the thing.
            SaveManager.Save.SharedState.Tokens -= m_items[m_currentIndex].cost;
            // The index is recorded and the save requested before the curtain plays, so the
            // purchase is stored whatever happens during the animation.
            SaveManager.Save.ConceptArt.m_boughtConcept.Add(m_currentIndex);
            SaveManager.RequestSave(true);


            // The button bar stays disabled until Anim_Complete turns it back on.
            m_buttonBar.SetInteractive(false);

            m_curtain.PlayCurtain();
        }
        else
        {
            // No money!
        }
    }

    // BUTTON_BACK -
    public void Button_Back()
    {
        if (!m_interactive)
        {
            return;
        }

        // Input is cut off at once. TurnOff deactivates the object only after the 0.5s fade-out
        // completes.
        m_canvasGroup.DOFade(0f, 0.5f).OnComplete(TurnOff);
        m_canvasGroup.interactable = false;
        m_canvasGroup.blocksRaycasts = false;
        m_interactive = false;
        m_officeCode.ReturnedFromOtherScreen();
    }

    #endregion


    #region Animation_Triggers

    /// <summary>
    /// Runs DisplayItem after the purchase, so the bought branch now shows the artwork. It then
    /// refreshes the token count and restarts the spotlight animation from 0 at normal speed. The
    /// sound only plays if an AudioManager exists.
    /// </summary>
    public void Anim_SwapArtwork()
    {
        DisplayItem();
        UpdatePlayerTokens();
        TurnBuyMessage(false);
        m_spotLights.Play("Spotlights", -1, 0f);
        m_spotLights.speed = 1f;

        if (AudioManager.Instance)
        {
            AudioManager.Instance.PlayUIConceptBought();
        }
    }

    /// <summary>
    /// Restores input that Button_Buy turned off, making the gallery fully usable again.
    /// </summary>
    public void Anim_Complete()
    {
        m_interactive = true;
        m_buttonBar.SetInteractive(true);
        TurnBuyMessage(false);
    }

    #endregion

    public void Button_OpenCloseUp()
    {
        DisplayCloseUp();
    }

    public void Button_CloseCloseUp()
    {
        HideCloseUp();
    }

}
