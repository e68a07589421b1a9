using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An enemy's health bar with its status icons. Normal bars hover over their enemy; the boss bar
/// stays where the HUD puts it and shows the boss's name.
/// </summary>
public class HealthBar : MonoBehaviour
{
    [Header("Handles")]
    public Image m_fill;
    public TextMeshProUGUI m_name;
    public GameObject m_dazedIcon;
    public GameObject m_poisonedIcon;
    public GameObject m_slowedIcon;
    public GameObject m_keyEnemyIcon;

    [Header("Values")]
    [Tooltip("Hover over the enemy (off for a bar fixed on screen)")]
    public bool m_followEnemy = true;
    public Vector2 m_offset = new Vector2(0f, 40f);
    public float m_fadeTime = 0.25f;

    private CanvasGroup m_canvasGroup;
    private Enemy m_enemy;
    private bool m_on;
    private bool m_disabled;

    public CanvasGroup Canvas { get { return m_canvasGroup; } }

    private void Awake()
    {
        m_canvasGroup = GetComponent<CanvasGroup>();
        if (!m_canvasGroup)
        {
            m_canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    private void LateUpdate()
    {
        if (m_followEnemy && m_enemy)
        {
            transform.position = (Vector2)m_enemy.transform.position + m_offset;
        }
    }

    /// <summary>
    /// Starts hidden and full, with every icon off, until TurnOn.
    /// </summary>
    public void Setup(Enemy enemy)
    {
        m_enemy = enemy;
        m_on = false;

        m_canvasGroup.DOKill();
        m_canvasGroup.alpha = 0f;

        if (m_fill)
        {
            m_fill.fillAmount = 1f;
        }

        if (m_name)
        {
            m_name.text = EnemyManager.Instance.GetEnemyCurrentName(enemy.TypeData);
        }

        SetIcon(m_dazedIcon, false);
        SetIcon(m_poisonedIcon, false);
        SetIcon(m_slowedIcon, false);
        SetIcon(m_keyEnemyIcon, false);

        LateUpdate();
    }

    public void NewHealth(float health)
    {
        if (m_fill && m_enemy && m_enemy.StartHealth > 0f)
        {
            m_fill.fillAmount = health / m_enemy.StartHealth;
        }
    }

    public void TurnOn()
    {
        m_on = true;

        if (m_disabled)
        {
            return;
        }

        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(1f, m_fadeTime);
    }

    public void TurnOff()
    {
        m_on = false;

        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(0f, m_fadeTime);
    }

    /// <summary>
    /// A disabled bar stays hidden, even through TurnOn, and comes back as it was when enabled.
    /// </summary>
    public void Disable(bool disable)
    {
        m_disabled = disable;

        m_canvasGroup.DOKill();
        m_canvasGroup.alpha = (!m_disabled && m_on) ? 1f : 0f;
    }

    public void SetDazed(bool dazed)
    {
        SetIcon(m_dazedIcon, dazed);
    }

    public void SetPoisoned(bool poisoned)
    {
        SetIcon(m_poisonedIcon, poisoned);
    }

    public void SetSlowed(bool slowed)
    {
        SetIcon(m_slowedIcon, slowed);
    }

    public void SetKeyEnemy()
    {
        SetIcon(m_keyEnemyIcon, true);
    }

    private void SetIcon(GameObject icon, bool on)
    {
        if (icon)
        {
            icon.SetActive(on);
        }
    }
}
