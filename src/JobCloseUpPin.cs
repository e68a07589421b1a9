/*
 * Fills a close-up job card from a JobPinDriver, covering title, difficulty pips, boss marker,
 * sprite and position, and records button clicks in IsClicked for its owner to poll. Awake and
 * Start clear the flag, and nothing here sets it back to false.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class JobCloseUpPin : MonoBehaviour
{
	[Space(10)]
	[Header("Handles")]
	public TextMeshProUGUI _jobTitle;
	public GameObject _portal;
	public GameObject _arm;

	[Space(5)]
	public Image _bossDifficulty;
	public Image []_difficulty;

	[Space(10)]
	[Header("Difficulty Colours")]
	public Color _difficultyActive;
	public Color _difficultyInactive;
	public Color _difficultyMax;

	private Image m_image;

	/// <summary>
	/// Set by the button listener that Initialise adds; read each frame by the owning screen.
	/// </summary>
	public bool IsClicked { get; private set; }

	void Awake()
	{
		IsClicked = false;
	}

	void Start ()
	{
		IsClicked = false;
		m_image = GetComponent<Image>();
	}
	
	void Update ()
	{
		
	}

	/// <summary>
	/// Relies on m_image, which Start assigns, so this must run after Start. A VisibleDifficulty of
	/// 5 is the boss case: pips hidden, boss icon shown, title in _difficultyMax. Otherwise pips
	/// 0..VisibleDifficulty are active, so a value of 2 lights the first three.
	/// </summary>
	public void Initialise(JobPinDriver pinDriver)
	{
		_jobTitle.text = I2.Loc.LocalizationManager.GetTranslation(pinDriver.JobParams.Name);

		for (int i = 0; i < _difficulty.Length; i++)
		{
			if (pinDriver.VisibleDifficulty == 5)
			{
				_difficulty[i].enabled = false;
			}
			else
			{
				_difficulty[i].enabled = true;

				if (i <= pinDriver.VisibleDifficulty)
				{
					_difficulty[i].color = _difficultyActive;
				}
				else
				{
					_difficulty[i].color = _difficultyInactive;
				}
			}
		}


		if (pinDriver.VisibleDifficulty == 5)
		{
			_bossDifficulty.enabled = true;
			_jobTitle.color = _difficultyMax;
		}
		else
		{
			_bossDifficulty.enabled = false;
			_jobTitle.color = Color.white;
		}

		// Ghost jobs show the portal over a fully transparent background; other jobs show the
		// driver's pin sprite at full white.
		if (pinDriver.JobParams.Environment == JobEnvironment.Ghost)
		{
			_portal.SetActive(true);
			m_image.color = AWUtils.SetAlpha( m_image.color, 0f);
		}
		else
		{
			_portal.SetActive(false);
			m_image.color = Color.white;
			m_image.sprite = pinDriver.PinSprite;
		}

		// The arm is shown exactly when the portal is hidden.
		_arm.SetActive(!_portal.activeSelf);

		transform.position = pinDriver.transform.position;

		var button = GetComponent<Button>();
		if (button)
		{
			button.onClick.AddListener(OnButtonClick);
		}
	}

	void OnButtonClick()
	{
		IsClicked = true;
	}
}
