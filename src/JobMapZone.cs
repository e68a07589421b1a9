/*
 * Builds the job pins for one map zone and handles unlocking it. Setup runs its one-time work only
 * on the first call: it makes the per-slot flags, fully dissolves the coloured image and collects
 * and shuffles the hook transforms. After that it always calls MakeJobs. Unlock state lives in two
 * string lists in the shared save, keyed by the environment name. The "wants to unlock" flag is
 * raised from earnings, and DoUnlockSequence later moves the zone into the unlocked list. It then
 * fades the image back in and creates jobs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class JobMapZone : MonoBehaviour
{
    [Header("Values")]
    public JobEnvironment _environment;

    [Tooltip("How much money does the player need to unlock this environment?")]
    public int _unlockAmount;

    [Tooltip("Make one job for each difficulty")]
    public JobDifficultyDef[] _difficulties;

    [Space(5.0f)]
    [Tooltip("If this exists, and it's the 1st day of the 1st month, this job will get made rather than any others")]
    public JobDifficultyDef _tutorial;

    [Space(5.0f)]
    [Header("Show Jobs")]
    [Tooltip("Make one job for each difficulty same but for show jobs")]
    public JobDifficultyDef[] _showDifficulties;
    [Tooltip("Seed for each show job on this pin")]
    public uint[] _showJobSeeds;

    [Space(10.0f)]
    [Header("Handles")]
    public GameObject _lockedMessage;

    public Image _colouredImage;

    [Tooltip("What's the zone after this one?")]
    public JobMapZone _nextZone;

    [Space(10.0f)]
    [Header("Debug")]
    [SerializeField] bool _debugUnlock;

    private List<Transform> _hooks;

    private Menus.JobSelect _jobSelect;

    [SerializeField] private bool[] _generatedJobs;

    [SerializeField] private bool _doneSetup = false;

    _2dxFX_DesintegrationFX _disintegration;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Setting _debugUnlock in the inspector only raises the save flag, once, because
    /// SetWantsToUnlock returns early after the first add.
    /// </summary>
    private void Update()
    {
        if(_debugUnlock)
        {
            SetWantsToUnlock();
        }
    }

    public bool IsPlayingUnlockSequence { get; private set; } = false;

    /// <summary>
    /// Setup must run before DoUnlockSequence or GenerateJobs, because those use _disintegration,
    /// _hooks, _jobSelect and _generatedJobs, which are only assigned here.
    /// </summary>
    public void Setup(MersenneTwister rng, Menus.JobSelect jobSelect)
    {
        if(!_doneSetup)
        {
            _doneSetup = true;
            Debug.Log("Setting up zone " + _environment);
            _jobSelect = jobSelect;

            // There is one flag per entry in _difficulties, and at least one for the tutorial job,
            // so index i must stay below both this length and the hook count.
            _generatedJobs = new bool[Mathf.Max(1, _difficulties.Length)];


            if(_colouredImage)
            {
                _disintegration = _colouredImage.GetComponent<_2dxFX_DesintegrationFX>();
                _disintegration.Desintegration = 1;
            }

            if(_lockedMessage)
            {
                _lockedMessage.GetComponent<JobMapLockMessage>().SetUnlockValue(_unlockAmount);
            }

            FindHooks(rng);
        }
        
        MakeJobs(rng);
    }

    /// <summary>
    /// A locked zone never generates jobs here; at most it raises the wants-to-unlock flag for the
    /// unlock sequence to act on.
    /// </summary>
    public void MakeJobs(MersenneTwister rng)
    {
        if(IsUnlocked())
        {
            GenerateJobs(rng);
        }
        else
        {
            CheckForUnlock();
        }
    }

    /// <summary>
    /// Returns true only when this call newly raises the flag. A zone that was already flagged
    /// returns false even when it qualifies. A zone also qualifies without the earnings if the
    /// following zone is already unlocked.
    /// </summary>
    public bool CheckForUnlock()
    {
        Debug.Log(" Zone " + _environment.ToString() + " checking if it should unlock");
        if (SaveManager.Save.SharedState.PlayerEmployee.Earnings >= _unlockAmount)
        {
            if(SetWantsToUnlock())
            {
                return true;
            }
        }
        else if(_nextZone && _nextZone.IsUnlocked() && SetWantsToUnlock())
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// A locked Ghost zone shows its lock message only once Industrial is unlocked. The lock
    /// message of any other locked zone is left as it is.
    /// </summary>
    public void UpdateVisual()
    {
        if(IsUnlocked())
        {
            if(_disintegration)
            {
                _disintegration.Desintegration = 0.0f;
            }

            if(_lockedMessage)
            {
                _lockedMessage.GetComponent<CanvasGroup>().alpha = 0.0f;
            }
        }
        else
        {
            if(_environment == JobEnvironment.Ghost)
            {
                if(_lockedMessage)
                {
                    if(StatManager.Instance.IsEnvironmentUnlocked(JobEnvironment.Industrial))
                    {
                        _lockedMessage.GetComponent<CanvasGroup>().alpha = 1.0f;
                    }
                    else
                    {
                        _lockedMessage.GetComponent<CanvasGroup>().alpha = 0.0f;
                    }
                }
            }
        }
    }

    public bool WantsToUnlock()
    {
        return SaveManager.Save.SharedState.MapZoneWantsToUnlock.Contains(_environment.ToString());
    }

    public bool SetWantsToUnlock()
    {
        if (!WantsToUnlock())
        {
            Debug.Log(" map zone wants to unlock " + _environment.ToString());
            SaveManager.Save.SharedState.MapZoneWantsToUnlock.Add(_environment.ToString());
            return true;
        }

        return false;
    }

    public bool IsUnlocked()
    {
        return SaveManager.Save.SharedState.MapZoneUnlocked.Contains(_environment.ToString());
    }

    /// <summary>
    /// Setting this first means the zone counts as unlocked in the save even while the two-second
    /// reveal is still playing.
    /// </summary>
    public void SetIsUnlocked()
    {
        if(!IsUnlocked())
        {
            Debug.Log(" map zone now unlocked " + _environment.ToString());
            SaveManager.Save.SharedState.MapZoneUnlocked.Add(_environment.ToString());
        }
    }

    public void DoUnlockSequence()
    {
        Debug.Log("Zone " + _environment.ToString() + " playing unlock sequence");
        SetIsUnlocked();
        IsPlayingUnlockSequence = true;

        StatManager.Instance.RegisterEnvironmentUnlocked(_environment);

        if (_colouredImage)
        {
            // Tweens the dissolve value from its current value (1 after Setup) to 0 over two
            // seconds, then creates the jobs. IsPlayingUnlockSequence stays true until then.
            DOTween.To(() => _disintegration.Desintegration, x => _disintegration.Desintegration = x, 0.0f, 2.0f).OnComplete(CreateJobsPostUnlock);

            if(AudioManager.Instance)
            {
                AudioManager.Instance.PlayUIMapZoneUnlocked();
            }
        }
        else
        {
            CreateJobsPostUnlock();
        }

        if(_lockedMessage)
        {
            _lockedMessage.GetComponent<CanvasGroup>().DOFade(0.0f, 0.5f);
        }
    }

    private void CreateJobsPostUnlock()
    {
        Debug.Log("Zone " + _environment.ToString() + " finished unlock sequence, creating jobs");
        // This uses a freshly built generator, not the one given to Setup, so the jobs made after
        // an unlock are not drawn from that sequence.
        GenerateJobs(new MersenneTwister());
        IsPlayingUnlockSequence = false;
    }

    /// <summary>
    /// Collects children named Hook1, Hook2, and so on, stopping at the first missing number. With
    /// Hook1, Hook2 and Hook4, only two hooks are kept.
    /// </summary>
    private void FindHooks(MersenneTwister rng)
    {
        _hooks = new List<Transform>();
        int hookIndex = 1;

        while(true)
        {
            Transform hook = transform.Find("Hook" + hookIndex);

            if(hook == null)
            {
                break;
            }

            _hooks.Add(hook);

            foreach(Transform child in hook.transform)
            {
                // Clears pins left on the hook, so that jobs added later are the only children.
                Destroy(child.gameObject);
            }

            ++hookIndex;
        }

        //shuffle the hooks around
        for(int i = 0; i < 20; ++i)
        {
            // A pick where both indices match leaves the order unchanged, so some of the 20 passes
            // may do nothing.
            int first = rng.Range(0, _hooks.Count);
            int second = rng.Range(0, _hooks.Count);

            Transform temp = _hooks[first];
            _hooks[first] = _hooks[second];
            _hooks[second] = temp;
        }
    }

    private void GenerateJobs(MersenneTwister rng)
    {
        // Example of the cut below: with an unlock of 300 and a next-zone unlock of 1200,
        // stepsInUnlock is 300 and the threshold is 600. Earnings of 500 then make only one job
        // while the next zone is locked.
        int totalJobsToMake = _difficulties.Length;

        //if we don't have enough money for the next zone, reduce to one job
        if(_nextZone && !_nextZone.IsUnlocked())
        {
            int stepsInUnlock = (_nextZone._unlockAmount - _unlockAmount) / 3;
            int twoThirdsAmount = _unlockAmount + stepsInUnlock;

            if (SaveManager.Save.SharedState.PlayerEmployee.Earnings < twoThirdsAmount)
            {
                totalJobsToMake = 1;
            }
        }

        bool isTutorial = false;
        //if it's the first day overwrite it with the tutorial
        if(_tutorial && SaveManager.Save.SharedState.Day == 1 && StatManager.Instance.GetMonthsStarted() < 2)
        {
            totalJobsToMake = 1;
            isTutorial = true;
        }
        
        // This never makes more jobs than there are hooks, nor more than there are difficulties
        // outside the tutorial. The tutorial job is still made when _difficulties is empty.
        totalJobsToMake = Mathf.Clamp(totalJobsToMake, 1, _hooks.Count);
        if (!isTutorial)
            totalJobsToMake = Mathf.Min(totalJobsToMake, _difficulties.Length);

        Debug.Log(" total jobs to make in " + _environment + " : " + totalJobsToMake);

        for (int i = 0; i < totalJobsToMake; ++i)
        {
            // The flags persist between calls. If an earlier call made one job and this one allows
            // three, only slots 1 and 2 are filled now.
            if (_generatedJobs[i])
                continue;

            _generatedJobs[i] = true;

            // The seed is drawn before the job name and AddJob take their own values from the same
            // generator, so the order of these calls shapes every later job.
            uint seed = rng.RandomU32();

            JobDifficultyDef difficulty = isTutorial ? _tutorial : _difficulties[i];

            if(isTutorial)
            {
                difficulty = _tutorial;
            }

            bool isHighScore = false;
            if (_environment == JobEnvironment.Ghost)
            {
                isHighScore = true;
            }

            bool isVanguard = false;
            // Every job made on or after the final day is marked as vanguard.
            if(SaveManager.Save.SharedState.Day >= Manager.SharedState.MAX_DAYS)
            {
                isVanguard = true;
            }

            JobParams jobParams = new JobParams(seed, _environment, difficulty, _jobSelect.GetRandomJobNameForEnvironment(_environment, rng), isHighScore, isVanguard, false);

            Debug.Log("made job using difficulty def " + difficulty.gameObject.name);

            //let the rng go a bit to make different jobs!
            _jobSelect.AddJob(_hooks[i], jobParams, rng);
        }
    }
}
