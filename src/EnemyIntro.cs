/*
 * Shows a one-time full-screen intro the first time each enemy type is met, pausing play by
 * switching the game state to GS_EnemyIntro. StartIntro runs a chain of checks (options, seen
 * lists, game and player state, tutorial, on-screen position), then activates the intro object
 * registered for that type and plays its "Intro" state. Update counts display time: after
 * m_maxShowTime, or after m_minSkipTime once a submit, click or cancel button is pressed,
 * CloseIntro plays "Exit" and zeroes the timer. When the timer passes the length of the animator's
 * current state, RestartGameplay restores play and hides the intro. Seen types are recorded both
 * in this session's list and in the save data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;

public class EnemyIntro : MonoBehaviour
{
    public static EnemyIntro Instance;

    [Space(10)]
    [Header("Debug")]
    public bool m_debugResetIntros;

    [Space(5)]
    [Header("Debug")]
    bool _closing;

    [Space(10)]
    [Header("Values")]
    public float m_maxShowTime = 3f;
    public float m_minSkipTime = 0.5f;

    float _displayTimer;
    [SerializeField] private float _currentAnimTimer;
    GameObject _currentIntro;
    Animator _currentAnimator;
    bool _animationStarted = false;
    bool _animationFinished = false;
    Player _player;

    [SerializeField] private List<IntroReference> intros;
    [SerializeField] private List<EnemyType> _introSeen = new List<EnemyType>();

    private EnemyAudioSets _audioSet;

    public bool IntroShowing { get; private set; }


    /// <summary>
    /// Singleton: a later copy destroys its whole GameObject so the first instance stays in
    /// Instance.
    /// </summary>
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

    void Start()
    {
        IntroShowing = false;
    }

    void Update()
    {
        if (IntroShowing)
        {
            // Reads the length of whatever state layer 0 is in, so after CloseIntro this becomes
            // the exit clip's length; e.g. with a 1.2 s exit clip, RestartGameplay runs about 1.2
            // s after closing.
            _currentAnimTimer = _currentAnimator.GetCurrentAnimatorStateInfo(0).length;
            _displayTimer += Time.deltaTime;

            if (!_closing)
            {
                if (_displayTimer >= m_maxShowTime)
                {
                    CloseIntro();
                }
                else
                {
                    
                    if (_displayTimer >= m_minSkipTime)
                    {
                        // The Rewired player is fetched lazily; on the frame it is fetched the
                        // method returns without checking buttons.
                        if (_player == null)
                        {
                            if (ReInput.players != null)
                            {
                                _player = ReInput.players.GetPlayer(0);
                            }
                            return;
                        }

                        if (_player.GetButtonDown("UISubmit") || _player.GetButtonDown("UILMB") || _player.GetButtonDown("UICancel"))
                        {
                            CloseIntro();
                        }
                    }
                }
            } else
            {
                
                if (_displayTimer > _currentAnimTimer)
                {
                    RestartGameplay();
                }
            }
        }
        else
        {

        }
    }

    //Allow for dynamic intros like FOOTBALL 
    public void AddIntro(EnemyType EnemyID, GameObject Intro)
    {
        // Copies the prefab under this object, kept inactive until StartIntro shows it, with its
        // RectTransform stretched to fill the parent (the prefab must have one). GetIntroObject
        // returns the first match, so adding a second intro for an already listed type has no
        // visible effect.
        GameObject tempIntro = Instantiate(Intro, this.transform.position, this.transform.rotation);
        tempIntro.SetActive(false);
        tempIntro.transform.SetParent(this.transform);
        RectTransform rect = tempIntro.GetComponent<RectTransform>();
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;

        IntroReference newIntro = new IntroReference();
        newIntro.type = EnemyID;
        newIntro.intro = tempIntro;
        if (intros == null)
        {
            intros = new List<IntroReference>();
        }
        intros.Add(newIntro);


    }

    public void StartIntro(EnemyType Type, Vector2 Position, EnemyAudioSets enemyAudioSet)
    {
        // 0 turns intros off; 2 also skips types recorded in the save; any other value only checks
        // this session's list.
        if(SaveManager.Save.Options.m_BossIntros == 0)
        {
            return;
        }

        if (IntroShowing)
        {
            return;
        }

        if (_introSeen.Contains(Type))
        {
            return;
        }

        if ((SaveManager.Save.Options.m_BossIntros == 2) && (SaveManager.Save.SharedState.EnemyIntroSeen.Contains(Type.ToString())))
        {
            return;
        }

        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        if (PlayerControls.Instance.State != PlayerControls.PlayerState.PS_incontrol)
        {
            return;
        }

        if (TutorialOverlay.Instance.CurrentTutorial != TutorialOverlay.Tutorial.TU_none)
        {
            return;
        }

        //Try and get our intro for this enemy
        _currentIntro = GetIntroObject(Type);

        //Skip if we don't have an object for this enemy
        if (_currentIntro == null)
        {
            // With no intro object the type is still marked seen, so later encounters return early
            // without another lookup.
            SaveManager.Save.SharedState.EnemyIntroSeen.Add(Type.ToString());
            _introSeen.Add(Type);
            return;
        }

        // Intro only plays while the enemy is well inside the view: x in 0.1–0.9, y in 0.1–0.8.
        // E.g. viewport (0.5, 0.85) is too high; the type is not marked seen, so a later call can
        // still show it.
        Vector3 screenPos = CameraMover.Instance.m_camera.WorldToViewportPoint(Position);
        
        if(screenPos.x < 0.1f || screenPos.x > 0.9 || screenPos.y < 0.1f || screenPos.y > 0.8)
        {
            return;
        }

        _currentIntro.SetActive(true);
        _currentAnimator = _currentIntro.GetComponent<Animator>();
        _currentAnimator.Play("Intro");
        // Kept for Anim_PlayShout, which animation events call while the intro plays.
        _audioSet = enemyAudioSet;
        GameplayHUD.Instance.SwitchOff(0.25f);
        GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_EnemyIntro);
        MousePointer.Instance.Hide(true);
        AudioManager.Instance.MuteLoops(true);
        SaveManager.Save.SharedState.EnemyIntroSeen.Add(Type.ToString());
        _introSeen.Add(Type);
        _displayTimer = 0;
        IntroShowing = true;
        _closing = false;
    }

    public void Anim_PlayShout()
    {
        AudioManager.Instance.PlayGhostAttackForIntro(_audioSet);
    }

    GameObject GetIntroObject(EnemyType Type)
    {
        if (intros.Count == 0)
        {
            return null;
        }

        for (int i = 0; i < intros.Count; i++)
        {
            if (intros[i].type == Type)
            {
                return intros[i].intro;
            }
        }

        return null;

    }

    /// <summary>
    /// Zeroing the timer makes Update measure the exit animation from this point rather than from
    /// the intro's start.
    /// </summary>
    void CloseIntro()
    {
        _closing = true;
        _currentAnimator.Play("Exit",0);
        _displayTimer = 0;
        Debug.Log("length " + _displayTimer);
    }

    /// <summary>
    /// Reverses StartIntro's hud, pointer and game-state changes and clears IntroShowing so the
    /// next StartIntro can run.
    /// </summary>
    void RestartGameplay()
    {
        GameGlobals.Instance.ChangeState(GameGlobals.GameState.GS_Playing);
        GameplayHUD.Instance.SwitchOn(0.25f);
        MousePointer.Instance.Hide(false);
        _currentIntro.SetActive(false);
        _currentIntro = null;
        IntroShowing = false;
        TutorialOverlay.Instance.AddTutorialDelay();
    }

}
