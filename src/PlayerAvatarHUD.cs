/*
 * Shows the player's avatar portrait, slides it in with a bounce, and swaps its sprite between
 * expressions. Start parks the avatar 100 units below its start height, and Initialise bounces it
 * back up after a two-second delay. SetExpression changes the sprite and restarts the timer;
 * Update, only while the game is playing, asks for Standard again once a non-standard expression
 * has lasted longer than _timeToSwitch.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerAvatarHUD : MonoBehaviour
{
    public enum Action
    {
        Standard,
        Capture,
        Hurt
    }

    public static PlayerAvatarHUD Instance;

    public RectTransform m_avatar;

    public float _timeToSwitch;

    public float _minTimeBeforeSwitch;
    public Sprite[] _sprites;
    private Image _image;

    private float _stateTimer;
    private Action _currentExpression;
    private float m_startY;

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
        _image = GetComponent<Image>();
        m_startY = m_avatar.anchoredPosition.y;
        m_avatar.anchoredPosition = new Vector2(m_avatar.anchoredPosition.x, m_startY - 100f);
    }

    private void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        _stateTimer += Time.deltaTime;

        if (_currentExpression != Action.Standard && _stateTimer > _timeToSwitch)
            SetExpression(Action.Standard);
    }

    public void Initialise()
    {
        m_avatar.DOKill();
        m_avatar.DOAnchorPosY(m_startY, 1f).SetEase(Ease.OutBounce).SetDelay(2f);
    }

    public void SetExpression(Action NewAction)
    {
        // Requests arriving before the current expression has lasted _minTimeBeforeSwitch are
        // dropped rather than queued.
        if (_stateTimer < _minTimeBeforeSwitch)
            return;

        if (_currentExpression == NewAction)
            return;

        // The enum value indexes _sprites, so the array needs one sprite per Action in declaration
        // order: Standard, Capture, Hurt.
        _image.sprite = _sprites[(int) NewAction];
        _currentExpression = NewAction;
        _stateTimer = 0.0f;
    }
}
