/*
 * Builds a text list of the player's perks, either those currently held or every perk ever held,
 * with one prefab instance per entry. Setup clears the previous entries, creates one line per
 * bonus (or a single empty-list line), records the count, and flags the scroll bar for a check on
 * the next Update. That check shows the scroll bar only when the content is taller than its mask.
 * Outside Japanese, each line gets a small random tilt and left margin.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HandbookPerkList : HandbookElement
{
    /// <summary>
    /// Number of bonuses found, so it is 0 when only the empty-list line is shown.
    /// </summary>
    public int PerksListed { get; private set; }
    [Tooltip("Only show the perks the player currently has? (false = show all perks they've ever had")]
    public bool m_currentOnly;
    public TextMeshProUGUI m_listPrefab;
    public GameObject m_scrollBar;
    public RectTransform m_contentHolder;
    public RectTransform m_mask;
    public bool m_applyMarginJitter = true;

    [Header("Debug")]
    [SerializeField]bool m_refreshList = false;
    bool m_updatedScrollBar = false;

    private void Update()
    {
        // Runs once after each Setup; for example, content 600 tall inside a mask 400 tall turns
        // the bar on.
        if (m_updatedScrollBar == false)
        {
            //Turn scroll bar on or off
            m_scrollBar.SetActive(m_contentHolder.rect.size.y > m_mask.rect.size.y);
            m_updatedScrollBar = true;
        }

        if (m_refreshList)
        {
            m_refreshList = false;
            Setup();
        }
    }

    public override void Setup()
    {
        DestroyOldData();
        List<BonusWrapper> bonusesToUse = GetPerkListToUse();
        if(bonusesToUse.Count > 0)
        {
            foreach(BonusWrapper bonus in bonusesToUse)
            {
                InstantiatePerkForBonus(bonus);
            }
        }
        else
        {
            InstantiateEmptyPerkListItem();
        }
        PerksListed = bonusesToUse.Count;
        m_updatedScrollBar = false;
    }

    bool DestroyOldData()
    {
        // Only active TextMeshProUGUI objects under this one are found and destroyed; the result
        // says whether any were.
        TextMeshProUGUI[] textOptions = GetComponentsInChildren<TextMeshProUGUI>();
        if(textOptions.Length > 0)
        {
            foreach(TextMeshProUGUI text in textOptions)
            {
                Destroy(text.gameObject);
            }
            return true;
        }
        return false;
    }

    List<BonusWrapper> GetPerkListToUse()
    {
        if(m_currentOnly)
        {
            return BonusState.Instance.GetAllUnlocks();
        }
        return BonusState.Instance.GetAllLifetimeUnlocks();
    }

    void InstantiatePerkForBonus(BonusWrapper bonus)
    {
        TextMeshProUGUI instance = Instantiate(m_listPrefab, transform.position, transform.rotation, transform);
        // The key is "PERK_" plus the upper-case bonus ID.
        instance.text = I2.Loc.LocalizationManager.GetTranslation("PERK_" + bonus.Bonus.ID.ToString().ToUpper(),true, 0, true, false, null, null);
        //If more than 1, display use count on the number of bonuses.
        if(bonus.UseCount > 1 && bonus.Bonus.ID != BonusID.NO_FORCE)
        {
            instance.text += " " + AWUtils.ToRoman(bonus.UseCount);
        }

        if (LanguageManager.CurrentLanguage == Languages.Japanese)
        {
            return;
        }

        if (m_applyMarginJitter)
        {
            instance.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-1f, 1f)));
            // Integer Random.Range excludes its maximum, so the margin is 20 to 39; the tilt is up
            // to one degree either way.
            instance.margin = new Vector4(Random.Range(20, 40), 0, 0, 0);
        }
    }

    void InstantiateEmptyPerkListItem()
    {
        TextMeshProUGUI instance = Instantiate(m_listPrefab, transform.position, transform.rotation, transform);
        instance.text = I2.Loc.LocalizationManager.GetTranslation("UI_PERKLIST_EMPTY", true, 0, true, false, null, null);

        if (LanguageManager.CurrentLanguage == Languages.Japanese)
        {
            return;
        }

        if (m_applyMarginJitter)
        {
            instance.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-1f, 1f)));
            instance.margin = new Vector4(Random.Range(20, 40), 0, 0, 0);
        }
    }
}
