/*
 * Places an office menu item and decides whether it is unlocked. Its horizontal anchored position
 * is scaled with its parent's width, relative to the layout seen on the first update. Setup sets
 * IsValid from jobs started and reports whether an intro cutscene for the item is still due.
 */
using UnityEngine;

public class OfficeMenuItem : MonoBehaviour
{
    public OfficeMenuItemID ItemID;
    public bool DebugUnlock;

    private RectTransform m_parentRect;
    private RectTransform m_rectTransform;
    
    private float m_parentWidth;
    private float m_parentOriginalWidth;
    private float m_rectOriginalXPos;
    private float m_rectOriginalYPos;

    /// <summary>
    /// Only Setup changes this; item IDs outside the three handled cases keep their current value.
    /// </summary>
    public bool IsValid = true;
    
    // Start is called before the first frame update
    void Start()
    {
        UpdateScale();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_parentRect.rect.width != m_parentWidth)
        {
            UpdateScale();
        }
    }

    /// <summary>
    /// Returns true only when the item is unlocked and its intro cutscene has not played yet.
    /// Challenges unlocks at 4 jobs started, Gallery at 6 and Handbook at 1. Gallery never returns
    /// true.
    /// </summary>
    public bool Setup()
    {
        switch (ItemID)
        {
            case OfficeMenuItemID.Challenges:
            {
                if (StatManager.Instance.GetJobsStarted() >= 4)
                {
                    IsValid = true;
                    if (!CutsceneManager.Instance.HasCutscenePlayed(Cutscenes.Challenge_intro))
                    {
                        return true;
                    }
                }
                else
                {
                    IsValid = false;
                }
            }
            break;
            case OfficeMenuItemID.Gallery:
            {
                if (StatManager.Instance.GetJobsStarted() >= 6)
                {
                    IsValid = true;
                }
                else
                {
                    IsValid = false;
                }
            }
                break;
            case OfficeMenuItemID.Handbook:
            {
                if (StatManager.Instance.GetJobsStarted() >= 1)
                {
                    IsValid = true;
                    if (!CutsceneManager.Instance.HasCutscenePlayed(Cutscenes.Handspook_Intro))
                    {
                        return true;
                    }
                }
                else
                {
                    IsValid = false;
                }
            }
                break;
        }
        
        // Debug overide
        if (DebugUnlock)
        {
            IsValid = true;
        }

        return false;
    }

    private void UpdateScale()
    {
        if (m_parentRect == null)
        {
            m_parentRect = transform.parent.GetComponent<RectTransform>();
            // The parent width seen on the first call is the reference that all later scaling is
            // measured against.
            m_parentOriginalWidth = m_parentRect.rect.width;
        }

        if (m_rectTransform == null)
        {
            m_rectTransform = GetComponent<RectTransform>();
            m_rectOriginalXPos = m_rectTransform.anchoredPosition.x;
            m_rectOriginalYPos = m_rectTransform.anchoredPosition.y;
        }

        

        m_parentWidth = m_parentRect.rect.width;
        float scaleAmount = m_parentWidth / m_parentOriginalWidth;
        
        Debug.Log(gameObject.name + " m_parentOriginalWidth " + m_parentOriginalWidth + " m_parentWidth " + m_parentWidth + " m_rectOriginalXPos " + m_rectOriginalXPos + " scaleAmount " + scaleAmount);

        // Only x scales; y keeps its original value. Example: reference width 1920, current 960,
        // original x 300 gives x 150.
        m_rectTransform.anchoredPosition = new Vector2(m_rectOriginalXPos * scaleAmount, m_rectOriginalYPos);
    }
}
