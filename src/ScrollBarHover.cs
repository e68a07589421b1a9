/*
 * Scrolls a vertical scrollbar from the Rewired "UI Scroll Vertical" axis with momentum. Input
 * adds velocity up to a cap, and the velocity decays toward zero once input stops. The step is
 * scaled by how much of the content the viewport shows. Two border images fade in when the view is
 * away from each end.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using DG.Tweening;

public class ScrollBarHover : MonoBehaviour
{
    public RectTransform m_dialogSize;
    public RectTransform m_viewport;
    public float m_scrollMultiplier;
    public float m_scrollDeceleration;
    public float m_scrollMaxVelocity;
    public bool m_analogueScroll;
    public Image m_topBorder;
    public Image m_bottomBorder;

    [Header("Debug")]
    [SerializeField] private float m_ScrollVelocity = 0;
    private float m_scrollSize = 0f;
    private bool m_previousFrameScrolling = false;
    private Player m_player;
    private Scrollbar m_scrollbar;
    private bool m_topOn;
    private bool m_bottomOn;

    // Start is called before the first frame update
    void Start()
    {
        m_scrollbar = GetComponent<Scrollbar>();
        m_bottomBorder.DOFade(0, 0);
        m_topBorder.DOFade(0, 0);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_scrollbar == null)
        {
            return;
        }
        
        if (!m_scrollbar.interactable || !this.gameObject.activeInHierarchy)
        {
            m_ScrollVelocity = 0f;
            return;
        }

        // Player 0 is fetched lazily; the frame that fetches it does no scrolling.
        if (m_player == null)
        {
            if (ReInput.players != null)
            {
                m_player = ReInput.players.GetPlayer(0);
            }
            return;
        }

        float scrollMovement = m_player.GetAxis("UI Scroll Vertical");
        bool movementNegative = scrollMovement < 0;
        scrollMovement = Mathf.Abs(scrollMovement);
        // A 10% dead zone, then rescaled to 0..1: raw 0.5 gives 0.4*1.25 = 0.5, and raw 0.9 or
        // more gives 1.0.
        scrollMovement = Mathf.Clamp(scrollMovement - 0.1f, 0f, 0.8f) * 1.25f;         //account for 10% dead zone

        float analogeScrollMultiplayer = 1f;
        if (m_analogueScroll)
        {
            // In analogue mode the stick amount caps the velocity and scales the final step, so a
            // half-pushed stick scrolls more slowly on both counts.
            analogeScrollMultiplayer = scrollMovement;
        }

        if (movementNegative)
        {
            scrollMovement = -scrollMovement;
        }
        
        if (Mathf.Abs(scrollMovement) > 0)
        {
            float additiveScroll = scrollMovement * m_scrollMultiplier * Time.deltaTime;
            // When scrolling starts in the direction opposite to the leftover velocity, that
            // velocity is dropped so the reversal is immediate. Mathf.Sign(0) is 1, so zero
            // velocity with downward input also resets it, to no effect.
            if (!m_previousFrameScrolling && Mathf.Sign(m_ScrollVelocity) != Mathf.Sign(additiveScroll))
            {
                m_ScrollVelocity = 0;
            }

            if (m_analogueScroll)
            {
                m_ScrollVelocity = Mathf.Clamp(m_ScrollVelocity + additiveScroll, -m_scrollMaxVelocity * analogeScrollMultiplayer, m_scrollMaxVelocity * analogeScrollMultiplayer);
            }
            else
            {
                m_ScrollVelocity = Mathf.Clamp(m_ScrollVelocity + additiveScroll, -m_scrollMaxVelocity, m_scrollMaxVelocity);
            }
            m_previousFrameScrolling = true;
        }
        else
        {
            // Deceleration moves toward zero and the clamp stops it at zero instead of flipping
            // the sign.
            if (m_ScrollVelocity < 0)
            {
                m_ScrollVelocity = Mathf.Clamp(m_ScrollVelocity + m_scrollDeceleration * Time.deltaTime, -m_scrollMaxVelocity, 0);
            }
            else
            {
                m_ScrollVelocity = Mathf.Clamp(m_ScrollVelocity - m_scrollDeceleration * Time.deltaTime, 0, m_scrollMaxVelocity);
            }
            m_previousFrameScrolling = false;
        }
        
        // Shorter relative viewports take smaller steps: a 400 viewport over 1600 of content gives
        // 0.25.
        m_scrollSize = Mathf.Clamp(m_viewport.rect.size.y / m_dialogSize.rect.size.y, 0f, 1f);

        m_scrollbar.value = Mathf.Clamp(m_scrollbar.value + m_ScrollVelocity * m_scrollSize * Time.deltaTime * analogeScrollMultiplayer, 0f, 1f);
        // Hitting either end kills the momentum so it does not keep pressing against the limit.
        if (m_scrollbar.value == 0 || m_scrollbar.value == 1)
        {
            m_ScrollVelocity = 0;
        }

        if (m_topBorder != null)
        {
            if (!m_topOn)
            {
                // Fades in at half opacity once the value drops below 0.97, and out again at 0.97
                // or more.
                if (m_scrollbar.value < 0.97f)
                {
                    m_topOn = true;
                    m_topBorder.DOKill();
                    m_topBorder.DOFade(0.5f, 0.5f);
                }
            }
            else
            {
                if (m_scrollbar.value >= 0.97f)
                {
                    m_topOn = false;
                    m_topBorder.DOKill();
                    m_topBorder.DOFade(0, 0.5f);
                }
            }
        }

        if (m_bottomBorder != null)
        {
            if (!m_bottomOn)
            {
                // Mirrors the top border at the 0.03 end of the range.
                if (m_scrollbar.value > 0.03f)
                {
                    m_bottomOn = true;
                    m_bottomBorder.DOKill();
                    m_bottomBorder.DOFade(0.5f, 0.5f);
                }
            }
            else
            {
                if (m_scrollbar.value <= 0.03f)
                {
                    m_bottomOn = false;
                    m_bottomBorder.DOKill();
                    m_bottomBorder.DOFade(0, 0.5f);
                }
            }
        }
    }
}
