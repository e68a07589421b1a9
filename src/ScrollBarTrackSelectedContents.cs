/*
 * While a controller is in use, smoothly scrolls a scrollbar to keep the selected UI object in
 * view. A target value is derived from the selected object's local y within the content height,
 * and the scrollbar eases toward it each frame. Under mouse and keyboard the tracked selection is
 * cleared.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScrollBarTrackSelectedContents : MonoBehaviour
{
    public RectTransform m_dialogSize;
    public RectTransform m_viewport;
    public float m_scrollSpeed = 5;

    [Header("Debug")]
    float m_itemPosition = 0f;
    float m_scrollIntendedPosition = 0f;
    private Scrollbar m_scrollbar;
    private GameObject m_lastSelected;

    // Start is called before the first frame update
    void Start()
    {
        m_scrollbar = GetComponent<Scrollbar>();
    }

    // Update is called once per frame
    void Update()
    {
        if (m_scrollbar == null)
        {
            return;
        }
        
        // Clears the selection only when the scrollbar is both non-interactable and the object
        // inactive.
        if (!m_scrollbar.interactable && !this.gameObject.activeInHierarchy)
        {
            m_lastSelected = null;
        }
        else
        {
            if (!ControlContextManager.Instance.UsingMouseAndKeyboard)
            {
                if (m_lastSelected == null)
                {
                    // With no tracked selection the target is the current value, so nothing jumps
                    // until a selection is made.
                    m_scrollIntendedPosition = m_scrollbar.value;
                }

                if (m_lastSelected != UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject
                    && UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject != null)
                {
                    m_lastSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
                    m_itemPosition = Mathf.Abs(m_lastSelected.transform.localPosition.y);

                    // Items in the first half of the content height are pulled 32.5 back and the
                    // rest pushed 32.5 further.
                    if (m_itemPosition < m_dialogSize.rect.size.y / 2f)
                    {
                        m_itemPosition -= 32.5f;
                    }
                    else
                    {
                        m_itemPosition += 32.5f;
                    }

                    // Example: content height 1000, item y -200 gives 200 - 32.5 = 167.5, so the
                    // target is 1 - 0.1675 = 0.8325.
                    m_scrollIntendedPosition = Mathf.Clamp(1 - (m_itemPosition / m_dialogSize.rect.size.y), 0f, 1f);
                }

                if (m_scrollIntendedPosition != m_scrollbar.value)
                {
                    // Closes a fraction of the gap each frame: speed 5 at 0.02s per frame moves
                    // 10% of the remaining distance.
                    m_scrollbar.value += (m_scrollIntendedPosition - m_scrollbar.value) * m_scrollSpeed * Time.deltaTime;
                }
            }
            else
            {
                m_lastSelected = null;
            }
        }
    }
}
