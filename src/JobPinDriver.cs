/*
 * Drives one job pin button on the map. Initialise shows the job's difficulty, picks the pin art
 * and leaves the pin hidden, non-interactive and unanimated. Update then counts the pause down and
 * starts the animator only while the office is on the job-select map and the select screen has
 * animated on. Clicks are stored in IsClicked for other code to poll and clear with ResetClicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class JobPinDriver : MonoBehaviour, IPointerEnterHandler
{
    [Space(10.0f)]
    [Header("Handles")]
    public Sprite[] _backgrounds;
    public Sprite[] _selectedBackgrounds;
    public Sprite _disabledBackground;

    public GameObject _portal;

    [Space(5.0f)]
    public Image _bossDifficulty;
    public Image[] _difficulty;

    [Space(10.0f)]
    [Header("Difficulty Colours")]
    public Color _difficultyActive;
    public Color _difficultyInactive;

    private Image _image;

    /// <summary>
    /// Picks the same slot in _backgrounds and _selectedBackgrounds, so both arrays need at least
    /// as many entries.
    /// </summary>
    private int _backIndex = 0;

    [Space(10.0f)]
    [Header("Debug")]
    [SerializeField] private JobParams _jobParams;

    private float _activateTimer = 0.0f;

    private Animator _animator;
    private Button _button;

    private Menus.JobSelect _jobSelect;

    public bool IsClicked { get; private set; } = false;
    public JobParams JobParams { get { return _jobParams; } private set { _jobParams = value; } } 
    public Sprite PinSprite { get; private set; }
    public int VisibleDifficulty { get; private set; }
    /// <summary>
    /// Reads false until Initialise has found a Button component.
    /// </summary>
    public bool IsInteractive
    {
        get
        {
            if(_button == null)
            {
                return false;
            }

            return _button.interactable;
        }
    }


    private void Awake()
    {
        IsClicked = false;
    }

    void Start()
    {
        IsClicked = false;

    }

    private void Update()
    {
        // The countdown only advances while every condition holds, so the pause resumes wherever
        // it stopped if the menu leaves the map.
        if(_jobSelect.m_officeCode.State == Menus.Office.FrontEndState.JobSelect && _jobSelect.State == Menus.JobSelect.JobSelectState.Map && _jobSelect.HasAnimatedOn && !_animator.enabled)
        {
            _activateTimer -= Time.deltaTime;

            if(_activateTimer <= 0.0f)
            {
                _animator.enabled = true;

                if(JobParams.Environment == JobEnvironment.Ghost)
                {
                    // Ghost pins restart on the portal placement clip; other pins run the
                    // animator's default state.
                    _animator.Play("JobPinPlacedPortal", -1, 0.0f);
                }
            }
        }
    }

    //called from the event system
    public void OnPointerEnter(PointerEventData _data)
    {
        // Selecting the pin on hover makes mouse hover and navigation selection share the same
        // highlighted state.
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    public void Initialise(JobParams jobParams, int index, float pauseTimer, Menus.JobSelect jobSelect)
    {
        JobParams = jobParams;
        _jobSelect = jobSelect;

        // A value of 5 is treated as the boss level: every pip is hidden and only the boss icon
        // shows.
        VisibleDifficulty = (int)JobParams.Difficulty.Difficulty;

        for (int i = 0; i < _difficulty.Length; ++i)
        {
            if(VisibleDifficulty == 5)
            {
                _difficulty[i].enabled = false;
            }
            else
            {
                _difficulty[i].enabled = true;

                // Pips up to and including the difficulty index are lit. A difficulty of 2 with
                // five pips colours pips 0, 1 and 2 active and pips 3 and 4 inactive.
                if (i <= VisibleDifficulty)
                {
                    _difficulty[i].color = _difficultyActive;
                }
                else
                {
                    _difficulty[i].color = _difficultyInactive;
                }
            }
        }

        if (VisibleDifficulty == 5)
        {
            _bossDifficulty.enabled = true;
        }
        else
        {
            _bossDifficulty.enabled = false;
        }


        _button = GetComponent<Button>();

        if(_button)
        {
            _button.onClick.AddListener(OnButtonClick);

            if(JobParams.Environment == JobEnvironment.Ghost)
            {
                _button.transition = Selectable.Transition.None;

                _portal.SetActive(true);
                // Ghost pins hide the button image and show the portal, with no sprite transition.
                _button.image.color = AWUtils.SetAlpha(_button.image.color, 0.0f);
            }
            else
            {
                _portal.SetActive(false);

                _button.image.color = AWUtils.SetAlpha(_button.image.color, 1.0f);
                // Background art cycles with the pin index. Index 7 with three backgrounds uses
                // slot 1.
                _backIndex = index % _backgrounds.Length;
                _button.image.sprite = _backgrounds[_backIndex];
                PinSprite = _button.image.sprite;

                SpriteState state = new SpriteState();
                state.pressedSprite = _selectedBackgrounds[_backIndex];
                state.highlightedSprite = _selectedBackgrounds[_backIndex];
                state.disabledSprite = _backgrounds[_backIndex];
                _button.spriteState = state;
            }

            // The pin starts unclickable.
            _button.interactable = false;
        }

        CanvasGroup group = GetComponent<CanvasGroup>();

        group.alpha = 0.0f;

        _animator = GetComponent<Animator>();

        _animator.enabled = false;

        // The animator stays off until this delay has run out in Update.
        _activateTimer = pauseTimer;
    }

    public void PlayNavigationNoise()
    {
        if (AudioManager.Instance)
        {
            AudioManager.Instance.PlayUINavigationPaper();
        }
    }

    public void ResetClicked()
    {
        IsClicked = false;
    }

    void OnButtonClick()
    {
        IsClicked = true;
    }
}
