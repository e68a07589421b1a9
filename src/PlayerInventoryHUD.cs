/*
 * Drives the inventory slot icons and reacts to health items the player is carrying. Initialise
 * finds each slot's background, button and icon by child name and must run before Update or
 * SetSlot, since both index arrays it creates. SetSlot fades a slot in with the pickup's icon or
 * fades it out when given null, and records the pickup ID so Update can warn when the HUD and the
 * real inventory disagree. Update also runs a countdown that, when a life is missing, either uses
 * health items automatically or points the tutorial overlay at them. FlashFullInventory briefly
 * pulses a full-inventory background and plays a sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerInventoryHUD : MonoBehaviour
{
    public static PlayerInventoryHUD Instance;
    [Header("Debug")]
    private Image[] _slotBackgrounds;
    private Image[] _slotButtons;
    private GameObject[] _hookObjects;
    private Image[] _hookImages;
    [SerializeField] private PickupID[] _slotFilled;
    private float _inventoryCheckTimer;
    private CanvasGroup m_fullBackground;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
    }

    private void Update()
    {
        // Health handling only matters while a life is missing, the player is not invincible and
        // is in control.
        if (PlayerControls.Instance.Lives < BonusState.Instance.m_Data.MaxLives && !PlayerControls.Instance.Invincible && PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
        {
            if (_inventoryCheckTimer < 0.0f)
            {
                // Auto-use rechecks every second; otherwise the health-item tutorial is offered at
                // most every ten seconds.
                _inventoryCheckTimer = SaveManager.Save.Options.m_AutoUseHealth ? 1.0f : 10.0f;

                for (int I = 0; I < PlayerInventory.SLOT_COUNT; I++)
                {
                    if (PlayerControls.Instance.Inventory.GetSlot(I) == null)
                        continue;

                    if (PlayerControls.Instance.Inventory.GetSlot(I).IsHealthItem)
                    {
                        if (SaveManager.Save.Options.m_AutoUseHealth)
                        {
                            // Every health item found is used in the same pass, not just the
                            // first.
                            PlayerControls.Instance.Inventory.TryUse(I, PlayerControls.Instance.itemSpawnPoint);
                        }
                        else
                        {
                            // The tutorial is pointed at the slot's icon so the player can see
                            // which item restores health.
                            TutorialOverlay.Instance.DisplayTutorial(TutorialOverlay.Tutorial.TU_healthItem, _hookImages[I].transform.position, TutorialOverlay.HighlightSize.Large);
                        }
                    }
                }
            }
            else if (GameGlobals.Instance.IsPlaying() && PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
            {
                // The countdown pauses while the game is not playing, so time spent paused does
                // not bring the next check closer.
                _inventoryCheckTimer -= Time.deltaTime;
            }
        }
        else
        {
            // When no health check applies, the timer is held at its full interval, so the first
            // check waits a whole interval after a life is lost.
            _inventoryCheckTimer = SaveManager.Save.Options.m_AutoUseHealth ? 1.0f : 10.0f;
        }

        if(PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol)
        {
            for (int i = 0; i < PlayerInventory.SLOT_COUNT; i++)
            {
                // Only empty-inventory slots that the HUD still marks as filled are reported; a
                // filled slot with a stale HUD is not.
                if(PlayerControls.Instance.Inventory.GetSlot(i) == null && _slotFilled[i] != PickupID.NONE)
                {
                    Debug.LogWarning("Inventory slot " + i + " is empty but the inventory HUD thinks it is a " + _slotFilled[i]);
                }
            }
        }
    }

    public void Initialise()
    {
        // Requires a child named FullBackground with a CanvasGroup, and children Background0,
        // Background1 and so on, each holding Button and a matching Slot child.
        m_fullBackground = transform.Find("FullBackground").GetComponent<CanvasGroup>();
        m_fullBackground.alpha = 0.0f;
        _hookObjects = new GameObject[PlayerInventory.SLOT_COUNT];
        _hookImages = new Image[PlayerInventory.SLOT_COUNT];
        _slotBackgrounds = new Image[PlayerInventory.SLOT_COUNT];
        _slotButtons = new Image[PlayerInventory.SLOT_COUNT];
        _slotFilled = new PickupID[PlayerInventory.SLOT_COUNT];

        for (int I = 0; I < PlayerInventory.SLOT_COUNT; I++)
        {
            Transform Background = transform.Find("Background" + I);
            _slotBackgrounds[I] = Background.GetComponent<Image>();
            // A zero-duration fade sets the alpha at once, so empty slots start dimmed to a
            // quarter.
            _slotBackgrounds[I].DOFade(0.25f, 0.0f);
            _slotButtons[I] = Background.transform.Find("Button").GetComponent<Image>();
            _slotButtons[I].DOFade(0.0f, 0.0f);
            _hookObjects[I] = Background.transform.Find("Slot" + I).gameObject;
            _hookImages[I] = PrepareImage(_hookObjects[I]);
            _slotFilled[I] = PickupID.NONE;
        }
    }

    public void SetSlot(int slot, GameObject pickupObject)
    {
        // Killing running tweens on the icon, its transform, the background and the button first
        // lets a new fill or empty replace one still in progress.
        _hookImages[slot].DOKill();
        _hookImages[slot].transform.DOKill();
        _slotBackgrounds[slot].DOKill();
        _slotButtons[slot].DOKill();

        if (pickupObject == null)
        {
            _hookImages[slot].DOFade(0.0f, 0.5f);
            _hookImages[slot].transform.DOScale(Vector2.zero, 0.5f);
            _slotBackgrounds[slot].DOFade(0.25f, 0.5f);
            _slotButtons[slot].DOFade(0.0f, 0.5f);
            _slotFilled[slot] = PickupID.NONE;
        }
        else
        {
            Pickup P = pickupObject.GetComponent<Pickup>();

            if (P)
            {
                _slotFilled[slot] = P.ID;
                _hookImages[slot].sprite = P.Icon;
                _hookImages[slot].color = Color.white;
                // The icon starts at 1.1 scale and punches up before settling, and the items
                // tutorial is offered only once the punch finishes.
                _hookImages[slot].transform.localScale = Vector2.one * 1.1f;
                _hookImages[slot].transform.DOPunchScale(Vector2.one * 2.0f, 0.5f).OnComplete(() =>
                {
                    TryForItemTutorial(slot);
                });
            }
            else
            {
                Debug.LogWarning("Tried adding " + pickupObject.name + " to slot " + slot + " but it has no pickup?");
            }

            _slotBackgrounds[slot].DOFade(1.0f, 0.5f);
            _slotButtons[slot].DOFade(1.0f, 0.5f);
        }
    }

    public void FlashFullInventory()
    {
        // Only starts while the background is fully hidden, so repeated calls during a flash do
        // not restart it or replay the sound.
        if (m_fullBackground.alpha == 0.0f)
        {
            m_fullBackground.DOKill();
            // Fades in over half a second, then FlashFadeInventory fades it out over a quarter
            // second while the scale grows to 1.5.
            m_fullBackground.DOFade(1.0f, 0.5f).OnComplete(FlashFadeInventory);

            m_fullBackground.transform.DOKill();
            m_fullBackground.transform.localScale = Vector3.one;
            m_fullBackground.transform.DOScale(1.5f, 0.75f);

            AudioManager.Instance.PlayCantCollectItem();
        }
    }

    private void FlashFadeInventory()
    {
        m_fullBackground.DOKill();
        m_fullBackground.DOFade(0.0f, 0.25f);
    }

    Image PrepareImage(GameObject hook)
    {
        Image hookImage = hook.GetComponent<Image>();
        hookImage.sprite = null;
        // Transparent black hides the empty icon until SetSlot gives it a sprite and sets it to
        // white.
        hookImage.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
        return hookImage;
    }

    private void TryForItemTutorial(int Slot)
    {
        TutorialOverlay.Instance.DisplayTutorial(TutorialOverlay.Tutorial.TU_items, _hookImages[Slot].transform.position, TutorialOverlay.HighlightSize.Large);
    }
}
