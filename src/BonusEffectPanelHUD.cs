/*
 * Singleton panel that keeps one BonusEffectItemHUD per effect type. Each item is created lazily
 * from a prefab the first time its type is requested, and it gets the sprite at the type's integer
 * value. The panel also sets its own vertical anchored position to one of two configured heights,
 * depending on whether the beryl HUD is on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BonusEffectPanelHUD : MonoBehaviour
{
    public static BonusEffectPanelHUD Instance;

    [SerializeField]
    private List<BonusEffectItemHUD> m_effects = new List<BonusEffectItemHUD>();

    [Space(5)]
    public GameObject m_effectItemPrefab;

    [Space(5)]
    public Sprite[] m_images;

    // Position when beryl is turned on top, or map is on the side, otherwise is low
    public float m_noBerylYPos;
    public float m_withBerylYPos;

    private RectTransform m_rectTransform;

	void Awake ()
    {
        // Setup singleton
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Instance = this;
        }
	}

    private void Start()
    {
        // Replaces any serialized list, so every item comes from GetBonusEffectHUD.
        m_effects = new List<BonusEffectItemHUD>();
        SetBerylHUD(false);
    }
	
    public BonusEffectItemHUD GetBonusEffectHUD(BonusEffectItemType EffectType)
    {
        // Find it
        if (m_effects.Count > 0)
        {
            for (int i = 0; i < m_effects.Count; i++)
            {
                // Linear search that returns the first match. A newly created item is added to the
                // list, so this method builds each type at most once.
                if (m_effects[i].m_effectType == EffectType)
                {
                    return m_effects[i];
                }
            }
        }

        // Otherwise make one
        Debug.Log("Can't find effect HUD of type " + EffectType + " so making it");
        GameObject effect = Instantiate(m_effectItemPrefab, transform.position, transform.rotation);
        effect.transform.SetParent(transform);
        // A newly created item is placed first in the sibling order, ahead of existing effects.
        effect.transform.SetAsFirstSibling();
        effect.transform.localPosition = Vector3.zero;
        effect.transform.localScale = Vector3.one;

        BonusEffectItemHUD item = effect.GetComponent<BonusEffectItemHUD>();
        // m_images needs an entry at each effect type's integer value; for example, a type with
        // value 2 needs at least three sprites.
        item.Setup(m_images[(int)EffectType],EffectType);
        m_effects.Add(item);

        return item;
    }

    // On means beryl is on
    public void SetBerylHUD(bool on)
    {
        // Cached lazily because Start calls this method, and outside callers may reach it before
        // any caching has happened.
        if (!m_rectTransform)
        {
            m_rectTransform = GetComponent<RectTransform>();
        }

        if (on)
        {
            m_rectTransform.anchoredPosition = new Vector2(m_rectTransform.anchoredPosition.x, m_withBerylYPos);
        } else
        {
            m_rectTransform.anchoredPosition = new Vector2(m_rectTransform.anchoredPosition.x, m_noBerylYPos);
        }

    }
}
