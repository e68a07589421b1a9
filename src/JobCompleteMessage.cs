/*
 * Results screen for a completed job. Go starts the results playlist, shows the object with a
 * localised title, dresses background and foreground from the environment's end graphics, hides
 * the pointer and registers a COMPLETE result. Once Skippable is called, holding Cancel in Update
 * ends the screen early; AnimationFinished stops the game with COMPLETE at most once, guarded by
 * m_triggeredEnd. The Hector methods switch the character's looping Spine animation.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using Rewired;
using DG.Tweening;
using I2.Loc;
using UnityEngine.UI;

public class JobCompleteMessage : MonoBehaviour {

    public static JobCompleteMessage Instance;

	public SkeletonGraphic m_hector;
	public JobTitleAnimator m_completeMessageAnimator;
    public Image m_background;
    public Image[] m_foreground;

	private Player 		m_player;

    [Header("Debug")]
    [SerializeField]
    private bool m_skippable;
    [SerializeField]
    private bool m_triggeredEnd;

	private void Awake()
	{
        if (Instance && Instance != this)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            Instance = this;
        }
    }

	void Start () {
        RectTransform rect = this.GetComponent<RectTransform>();
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;
        gameObject.SetActive (false);
	}
	
	/// <summary>
	/// The Rewired player is fetched lazily; button checks begin on the frame after it is found.
	/// </summary>
	void Update () {
        if (m_player == null)
        {
            if (ReInput.players != null)
            { 
                m_player = ReInput.players.GetPlayer(0);
            }
        }else
        {
            if (m_skippable)
            {
                if (!m_triggeredEnd)
                {
                    if (m_player.GetButton("UICancel"))
                    {
                        // Cleared before calling AnimationFinished so a held button cannot trigger
                        // it again on later frames.
                        m_skippable = false;
                        AnimationFinished();
                    }
                }
            }
        }
	}

	public void Go()
	{
		Debug.Log ("JobCompleteMessage GO!");
        if (AudioManager.Instance) {
            AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Results);
        }
        gameObject.SetActive (true);
        m_completeMessageAnimator.UpdateTitle(LocalizationManager.GetTranslation("UI_JOBCOMPLETE"));

        m_background.sprite = EnvironmentManager.Instance.EndGraphics.background;

        // Each slot is hidden first; only slots with a matching non-null piece are shown, sized to
        // the sprite's native size.
        for(int i = 0; i < m_foreground.Length; i++)
        {
            m_foreground[i].gameObject.SetActive(false);
            //Skip slots beyond the number of foreground pieces available
            if (i >= EnvironmentManager.Instance.EndGraphics.foregroundPieces.Length)
            {
                continue;
            }

            if (m_foreground[i] != null && EnvironmentManager.Instance.EndGraphics.foregroundPieces[i] !=null)
            {
                m_foreground[i].sprite = EnvironmentManager.Instance.EndGraphics.foregroundPieces[i];
                m_foreground[i].SetNativeSize();
                m_foreground[i].gameObject.SetActive(true);
            }
        }
		MousePointer.Instance.Hide (true);
		GameGlobals.Instance.RegisterJobResult (GameOverResults.Overall.COMPLETE);
	}

    public void Skippable()
    {
        m_skippable = true;
    }

    public void AnimationFinished()
    {
        // Guard keeps StopGame to a single call whether the end comes from the skip or from the
        // animation.
        if (m_triggeredEnd)
        {
            return;
        }
        m_triggeredEnd = true;

        GameGlobals.Instance.StopGame(GameOverResults.Overall.COMPLETE);
    }

	public void HectorCelebrates()
    {
		// Replaces whatever plays on track 0 with a looping animation; HectorLeaves does the same
		// with "Build_Walk".
		m_hector.AnimationState.SetAnimation (0, "Celebrate", true);
	}

	public void HectorLeaves()
    {
		m_hector.AnimationState.SetAnimation (0, "Build_Walk", true);
	}
}
