/*
 * Shows one save slot's summary in the character-select menu, or an empty-slot look when no file
 * exists. For an existing file, SetState loads that save through SaveManager and copies the name,
 * play time and day counts into fields. UpdateText then writes them to the labels and can be
 * called again to refresh translated text.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using I2.Loc;

public class SaveSlotSelect : MonoBehaviour
{
    public int _saveSlot;
    [Space(5.0f)]
    public GameObject _slotInfo;
    public GameObject _slotEmpty;
    public Sprite _emptySlotSprite;
    [Space(5.0f)]
    public TextMeshProUGUI _name;
    public TextMeshProUGUI _totalPlayTime;
    public TextMeshProUGUI _totalDays;
    public TextMeshProUGUI _currentDays;
    [Space(5.0f)]
    public SaveSlotDelete _deleteButton;

    public Menus.CharSelect _charSelect;

    private Image m_image;
    private Sprite m_fullSlotSprite;
    private string m_lastGrabbedName;
    private int m_lastGrabbedPlayTime;
    private int m_lastGrabbedCurrentDayInTheMonth;
    private int m_lastGrabbedCurrentMonth;
    
    // Start is called before the first frame update
    void Start()
    {
        m_image = GetComponent<Image>();
        // The sprite set in the scene is kept as the full-slot look, to be swapped back after
        // showing the empty sprite.
        m_fullSlotSprite = m_image.sprite;
        SetState();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void SetState()
    {
        if (!SaveManager.FileExists(_saveSlot))
        {
            _slotInfo.SetActive(false);
            _deleteButton.SetState(false);
            m_image.sprite = _emptySlotSprite;
        }
        else
        {
            // Loading selects this slot as SaveManager's current save, so the last slot shown
            // stays loaded.
            SaveManager.SetSaveSlot(_saveSlot);
            SaveManager.Load();
            // Clamped to at least 1 so a fresh save shows day 1 of month 1.
            m_lastGrabbedCurrentDayInTheMonth = Mathf.Max(SaveManager.Save.SharedState.Day, 1);
            m_lastGrabbedCurrentMonth = Mathf.Max(StatManager.Instance.GetMonthsStarted(), 1);
            m_lastGrabbedName = SaveManager.Save.IDCard.m_name;
            m_lastGrabbedPlayTime = StatManager.Instance.GetTotalPlayTime();
            UpdateText();
            _slotInfo.SetActive(true);
            _deleteButton.SetState(true);
            m_image.sprite = m_fullSlotSprite;
        }

        _slotEmpty.SetActive(!_slotInfo.activeSelf);
    }

    public void UpdateText()
    {
        _name.text = m_lastGrabbedName;
        _totalPlayTime.text = LocalizationManager.GetTranslation("STAT_TOTAL_PLAY_TIME") + ": " + AWUtils.FormatToHoursMinutes(m_lastGrabbedPlayTime);
        // Months count as 30 days: day 5 of month 3 shows 5 + 2*30 = 65, and the total shows "/
        // 90".
        _currentDays.text = (m_lastGrabbedCurrentDayInTheMonth + ((m_lastGrabbedCurrentMonth - 1) * 30)).ToString();
        _totalDays.text = "/ " + (m_lastGrabbedCurrentMonth * 30).ToString();

    }

    public void OnSelect()
    {
        _charSelect.Button_SelectSlot(_saveSlot);
    }
}
