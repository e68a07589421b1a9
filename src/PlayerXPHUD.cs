/*
 * Draws XP progress toward the next target as a fill bar, with coloured chunks marking gains, plus
 * the job title and the combo multiplier. UpdateXPBar turns the saved XP into a fill width, fades
 * the bar in and restarts the show timer. Update counts that timer down and fades the bar out when
 * it ends. The timer does not count while any menu is open or while the player can be promoted.
 * Only one Instance is kept.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class PlayerXPHUD : MonoBehaviour
{
	public static PlayerXPHUD Instance;
    
	public RectTransform _fill;
	public Localize _jobTitleLocalise;
	public TextMeshProUGUI _jobTitle;

    public TextMeshProUGUI _minAmount;
    public TextMeshProUGUI _maxAmount;

	public Transform _smallChunkHolder;
	public ScoreBarChunk _smallChunkPrefab;

	public TextMeshProUGUI _comboMultiplier;
    
	[Space(10)]
	public float m_showTime;
    private float m_showTimer;
    private CanvasGroup m_canvasGroup;

    private float _currentFill;
	private float _xSize;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {       
        // _currentFill is still 0 at this point, so the bar starts empty.
        _fill.sizeDelta = new Vector2(_currentFill, _fill.sizeDelta.y);
        _xSize = GetComponent<RectTransform>().sizeDelta.x;

        m_canvasGroup = GetComponent<CanvasGroup>();
        // A zero-length fade hides the multiplier at once, until a combo above 1 arrives.
        _comboMultiplier.DOFade(0, 0f);

        if(m_canvasGroup)
        {
            m_canvasGroup.alpha = 0;
        }
    }

    private void Update()
    {
        if (GameGlobals.Instance.InAnyMenu())
        {
            return;
        }

        if (m_showTimer > 0)
        {
            // Holds the timer while promotion is possible, so the bar stays on screen for that
            // whole time.
            if (!PlayerControls.Instance.CanBePromoted)
            {
                m_showTimer -= Time.deltaTime;
            }
            if (m_showTimer <= 0 && m_canvasGroup)
            {
                m_canvasGroup.DOKill();
                m_canvasGroup.DOFade(0, 0.5f);
            }
        }
    }

    public void ClearXPBar()
    {
        ScoreBarChunk[] chunks = _smallChunkHolder.GetComponentsInChildren<ScoreBarChunk>();
        if (chunks.Length > 0)
        {
            for (int i = 0; i < chunks.Length; i++)
            {
                chunks[i].Remove();
            }
        }
				
		_fill.DOKill();
		_fill.sizeDelta = new Vector2(0, _fill.sizeDelta.y);
        m_showTimer = 0;
        m_canvasGroup.alpha = 0;
    }

    public void UpdateXPBar(Color Colour)
    {
		// Measures XP within the current level. For example, previous 100, next 300 and current
		// 150 give 50 out of 200, which is 0.25.
		float xp = SaveManager.Save.SharedState.CurrentXP - SaveManager.Save.SharedState.PreviousXPTarget;
		float full = SaveManager.Save.SharedState.NextXPTarget - SaveManager.Save.SharedState.PreviousXPTarget;

        float newFill = xp / full;
        // The 0.05 floor keeps a small piece of the bar visible even with no progress. The
        // fraction is then scaled to the bar's width from Start.
        newFill = Mathf.Clamp(newFill, 0.05f, 1);
        
		newFill *= _xSize;
        
        // A shrink or a white colour snaps the fill and clears all chunks. Any other gain spawns a
        // chunk at the new length in that colour right away, while the fill tweens up over half a
        // second.
        if (newFill <= _currentFill || Colour == Color.white)
        {
			ScoreBarChunk[] chunks = _smallChunkHolder.GetComponentsInChildren<ScoreBarChunk>();
			if (chunks.Length > 0)
			{
				for (int i = 0; i < chunks.Length; i++)
				{
					chunks[i].Remove();
				}
			}

			_fill.DOKill();
			_fill.sizeDelta = new Vector2(newFill, _fill.sizeDelta.y);			
		}
        else
        {
			ScoreBarChunk chunk2 = Instantiate<ScoreBarChunk>(_smallChunkPrefab, Vector2.zero, transform.rotation);
			chunk2.transform.SetParent(_smallChunkHolder);
			chunk2.Spawn(newFill, _fill.sizeDelta.y, Colour);

            _fill.DOKill();
			_fill.DOSizeDelta(new Vector2(newFill, _fill.sizeDelta.y), 0.5f);
        }

        _currentFill = newFill;

        if (m_canvasGroup)
        {
            m_canvasGroup.DOKill();
            m_canvasGroup.DOFade(1, 0.5f);
        }

        // Every update restarts the full show time, so steady gains keep the bar visible.
        m_showTimer = m_showTime;
    }

    public void UpdateJobTitle()
    {
		// Uses the localised term when a Localize component is assigned, and the plain text
		// otherwise.
		if (_jobTitleLocalise)
		{
            _jobTitleLocalise.Term = GameGlobals.Instance.SharedState.GetJobTitleTerm(0);
        }
		else
		{
			_jobTitle.text = GameGlobals.Instance.SharedState.GetJobTitle(0);
		}
    }

	public void SetComboMultipler(int amount)
	{
		// Shows the multiplier only above 1. For example, 3 shows "3x"; 1 or 0 fades it out.
		if(amount > 1)
		{
			_comboMultiplier.text = amount + "x";
			_comboMultiplier.DOFade(1, 0.5f);
		}
		else
		{
			_comboMultiplier.DOFade(0, 0.5f);
		}
	}
}
