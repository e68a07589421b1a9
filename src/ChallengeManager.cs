/*
 * Keeps a list of up to three randomly generated challenges, each tracking how far a game
 * statistic has moved since the challenge was created, and prices their rewards. Update drives
 * startup every frame. It first requests the additive ChallengeTicker scene. Challenges are then
 * initialised once a save slot is selected, the intro cutscene has played (or m_shouldInitialise
 * is set) and the ticker instance exists. StatUpdated receives stat changes, matches them to
 * challenges by id, recomputes progress and reports milestone crossings to ChallengeTicker.
 * CreateChallenge rolls type, environment and target, rejects near-duplicates, and pays in cash
 * or, on one creation in four, tokens.
 */
using DG.Tweening;
using Manager;
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System;


public class ChallengeManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; other scripts reach the manager through it.
    /// </summary>
    public static ChallengeManager Instance;
    /// <summary>
    /// Count that InitialiseChallenges and ResetAllChallenges fill the list up to; TokenCounter
    /// also wraps to 0 once it goes past this value.
    /// </summary>
    const int TOTAL_CHALLENGES = 3;

    /// <summary>
    /// Set once the ticker scene load has been requested, so LoadChallengeTicker does not queue
    /// another additive load every frame while the first one is still in progress.
    /// </summary>
    bool m_startedLoadingTickerScene = false;

    /// <summary>
    /// Set by InitialiseChallenges only once the ticker exists; after that StartChallenges and
    /// InitialiseChallenges return at once, and ResetAllChallenges does not clear it.
    /// </summary>
    [SerializeField]
    bool m_initialised = false;
    /// <summary>
    /// Can be set in the inspector to start challenges without waiting for the intro cutscene;
    /// StartChallenges also sets it once that cutscene has played.
    /// </summary>
    [SerializeField]
    bool m_shouldInitialise = false;

    /// <summary>
    /// Challenges are read out by index, changed and written back into this list rather than edited
    /// in place.
    /// </summary>
    [SerializeField]
    List<Challenge> m_challenges = new List<Challenge>();
    public bool ChallengesActive
    {
        get;
        private set;
    }
    /// <summary>
    /// Position in the four-step reward cycle used by CreateChallenge; SetTokenCounter lets callers
    /// restore it alongside a restored list.
    /// </summary>
    public int TokenCounter
    {
        get;
        private set;
    }

    /// <summary>
    /// Keeps a single instance: a second manager destroys its own GameObject immediately and leaves
    /// Instance pointing at the first.
    /// </summary>
    void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    /// <summary>
    /// The ticker load is requested first because InitialiseChallenges returns without doing
    /// anything until ChallengeTicker.Instance exists, so StartChallenges keeps retrying on later
    /// frames until the scene has loaded.
    /// </summary>
    void Update()
    {
        LoadChallengeTicker();
        StartChallenges();
    }

    /// <summary>
    /// True when any challenge has reached its target; flaggedAsCompleted is set in StatUpdated and
    /// nothing in this class clears it except replacing the list.
    /// </summary>
    public bool AreAnyChallengesReadyToCollect()
    {
        for (int i = 0; i < m_challenges.Count; i++)
        {
            if (m_challenges[i].flaggedAsCompleted)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the live list, not a copy, so changes made by the caller affect the manager
    /// directly.
    /// </summary>
    public List<Challenge> GetAllChallenges()
    {
        return m_challenges;
    }

    /// <summary>
    /// Replaces the list reference wholesale with no count or duplicate check; InitialiseChallenges
    /// only tops it up to three if it has not run yet.
    /// </summary>
    public void SetAllChallenges(List<Challenge> Challenges)
    {
        m_challenges = Challenges;
    }

    public void SetTokenCounter(int counter)
    {
        TokenCounter = counter;
    }

    public void StartChallenges()
    {
        if (!SaveManager.Instance.SlotHasBeenSelected)
        {
            return;
        }

        if (m_initialised)
        {
            return;
        }

        // Once the intro cutscene has played the flag stays set, so later frames go straight to
        // InitialiseChallenges.
        if (CutsceneManager.Instance && CutsceneManager.Instance.HasCutscenePlayed(Cutscenes.Challenge_intro))
        {
            m_shouldInitialise = true;
        }
        if (!m_shouldInitialise)
        {
            return;
        }
        InitialiseChallenges();
    }
    /// <summary>
    /// Index is used directly, so it must be within 0..Count-1.
    /// </summary>
    public Challenge GetChallengeInfo(int Index)
    {
        return m_challenges[Index];
    }
    /// <summary>
    /// Updates every challenge whose id equals the stat id and skips completed ones, so a finished
    /// challenge keeps its final progress.
    /// </summary>
    public void StatUpdated(PlayStat Stat)
    {
        for (int i = 0; i < m_challenges.Count; i++)
        {
            if (m_challenges[i].id == Stat.id)
            {
                if (!m_challenges[i].flaggedAsCompleted)
                {
                    Challenge challenge = m_challenges[i];

                    // Progress is measured from the stat value captured when the challenge was
                    // created: startValue 120 and a stat value of 122 give progress 2.
                    challenge.progress = Stat.value - challenge.startValue;
                    // Rounded percentage clamped to 0..100; with target 4 and progress 2 it is 50.
                    float prevProgressPercent = Mathf.Clamp(Mathf.Round(challenge.progress /
                        challenge.target * 100.0f), 0.0f, 100.0f);
                    Debug.Log(" Challenge updated: " + challenge.id + " " + challenge.progress + " > " +
                        challenge.target + " (" + prevProgressPercent + "%)");

                    if (challenge.progress >= challenge.target)
                    {
                        challenge.flaggedAsCompleted = true;
                    }
                    // The ticker is told when the percentage passes the next marker, or on
                    // completion even without passing it. Markers step 25, 50, 75, 100, one step
                    // per accepted update: with marker 25 at 60% the update is reported and the
                    // marker becomes 50, and the next update at 60% reports again and moves it to
                    // 75.
                    if (prevProgressPercent > challenge.nextProgressMarker || challenge.flaggedAsCompleted)
                    {
                        // The marker moves only when ChallengeTicker accepts the update; if it
                        // returns false, the same crossing is reported again on the next stat
                        // update.
                        if (ChallengeTicker.Instance.ChallengeUpdated(challenge))
                        {
                            if (challenge.nextProgressMarker < 25.0f)
                            {
                                challenge.nextProgressMarker = 25.0f;
                            }
                            else if (challenge.nextProgressMarker < 50.0f)
                            {
                                challenge.nextProgressMarker = 50.0f;
                            }
                            else if (challenge.nextProgressMarker < 75.0f)
                            {
                                challenge.nextProgressMarker = 75.0f;
                            }
                            else
                            {
                                challenge.nextProgressMarker = 100.0f;
                            }
                        }
                    }
                    // Have to rewrite as the change isn't kept otherwise.
                    m_challenges[i] = challenge;
                }
            }
        }
    }
    /// <summary>
    /// Builds a localisation key from the type, adding the upper-case environment name for
    /// environment challenges, so ClearRooms in Park gives CHALLENGE_CLEAR_ROOM_PARK. UseItem never
    /// gets a suffix, and unhandled types return a readable placeholder instead of a key.
    /// </summary>
    public string GetTextKeyForChallenge(Challenge challenge)
    {
        string textKey = string.Empty;

        switch (challenge.type)
        {
            case ChallengeType.KillEnemies:
                textKey = "CHALLENGE_KILL_GHOSTS";
                if (challenge.inEnvironment)
                {
                    textKey = textKey + "_" + challenge.environment.ToString().ToUpper();
                }
                return textKey;
            case ChallengeType.ClearRooms:
                textKey = "CHALLENGE_CLEAR_ROOM";
                if (challenge.inEnvironment)
                {
                    textKey = textKey + "_" + challenge.environment.ToString().ToUpper();
                }
                return textKey;
            case ChallengeType.ClearFloors:
                textKey = "CHALLENGE_CLEAR_FLOOR";
                if (challenge.inEnvironment)
                {
                    textKey = textKey + "_" + challenge.environment.ToString().ToUpper();
                }
                return textKey;
            case ChallengeType.CompleteJob:
                textKey = "CHALLENGE_COMPLETE_JOBS";
                if (challenge.inEnvironment)
                {
                    textKey = textKey + "_" + challenge.environment.ToString().ToUpper();
                }
                return textKey;
            case ChallengeType.UseItem:
                return "CHALLENGE_USE_ITEMS";
            default:
                return "CHALLENGE TEXT KEY MISSING: " + challenge.type.ToString();
        }
    }
    /// <summary>
    /// Returns false without touching the list when the rolled challenge matches an existing one,
    /// leaving callers to retry. Index -1 appends; any other value must be a valid index and
    /// overwrites that slot.
    /// </summary>
    public bool CreateChallenge(int Index)
    {
        ChallengeType type = ChallengeType.KillEnemies;
        string id = "STAT_";
        string name = string.Empty;
        float startValue = 0.0f;
        float target = 1.0f;
        bool inEnvironment = false;
        JobEnvironment environment = JobEnvironment.Office;
        ChallengeReward tokenType = ChallengeReward.Cash;
        int reward = 2000;
        int minTarget = 0;
        int maxTarget = 0;
        float rewardMult = 1.0f;

        int maxEnvironment = 0;

        // Which challenge type?
        type = (ChallengeType)UnityEngine.Random.Range(0, 5);
        // UseItem never takes an environment, so its maxEnvironment stays 0 and its reward gets no
        // difficulty multiplier later.
        if (type != ChallengeType.UseItem)
        {
            // Which environment to have this be in?
            for (int i = 0; i < 4; ++i)
            {
                // Keeps the highest unlocked index among the first four environments; whether
                // lower ones are unlocked is not checked.
                if (StatManager.Instance.IsEnvironmentUnlocked((JobEnvironment)i))
                {
                    maxEnvironment = i;
                }
            }
            Debug.Log("ChallengeManager: maxEnv " + (JobEnvironment)maxEnvironment);
            // With nothing unlocked above environment 0, challenges are never tied to an
            // environment.
            if (maxEnvironment > 0)
            {
                if (UnityEngine.Random.Range(0, 2) == 0)
                {
                    inEnvironment = true;
                    // Rolling 0..2*max-1 and clamping to max favours the highest unlocked
                    // environment: with max 2, rolls 0 and 1 give those environments while rolls 2
                    // and 3 both give 2, so it comes up half the time.
                    environment = (JobEnvironment)UnityEngine.Random.Range(0, maxEnvironment * 2);
                    if (environment > (JobEnvironment)maxEnvironment)
                    {
                        environment = (JobEnvironment)maxEnvironment;
                    }
                    if (type == ChallengeType.ClearFloors)
                    {
                        // No floors on these envs
                        if (environment == JobEnvironment.Park || environment == JobEnvironment.Restaurant)
                        {
                            // environment keeps its rolled value here, but the duplicate check and
                            // envRewardMult ignore it while inEnvironment is false.
                            inEnvironment = false;
                        }
                    }
                } 
            }
        }

        // Check that a similar challenge doesn't exist already.
        //  These aren't duplicates: type Office, Cemetery, Park, OfficeLab.
        //  This is duplicate: same as other challenge.
        for (int i = 0; i < m_challenges.Count; ++i)
        {
            // A match needs the same type, same inEnvironment flag and, for environment
            // challenges, the same environment value.
            if (type == m_challenges[i].type)
            {
                if (inEnvironment == m_challenges[i].inEnvironment)
                {
                    if (!inEnvironment || environment == m_challenges[i].environment)
                    {
                        return false;
                    }
                }
            }
        }

        switch (type)
        {
            case ChallengeType.KillEnemies:
                id = id + "ALL_ENEMIES_KILLED";
                if (inEnvironment)
                {
                    id = id + "_ENV_" + environment.ToString().ToUpper();
                    // startValue captures the current stat so StatUpdated can measure progress
                    // from here, and the id built alongside, such as
                    // STAT_ALL_ENEMIES_KILLED_ENV_PARK, must equal the PlayStat id reported for
                    // that stat.
                    startValue = (float)StatManager.Instance.GetTotalEnemiesKilled(environment);
                }
                else
                {
                    startValue = (float)StatManager.Instance.GetTotalEnemiesKilled(false);
                }
                minTarget = 50;
                maxTarget = 100;
                rewardMult = 1.0f;
                break;
            case ChallengeType.ClearRooms:
                id = id + "ROOMS_COMPLETED";
                if (inEnvironment)
                {
                    id = id + "_ENV_" + environment.ToString().ToUpper();
                    startValue = (float)StatManager.Instance.GetRoomsCompletedEnvironment(environment);
                }
                else
                {
                    startValue = (float)StatManager.Instance.GetRoomsCompleted();
                }
                minTarget = 10;
                maxTarget = 20;
                rewardMult = 1.0f;
                break;
            case ChallengeType.ClearFloors:
                id = id + "FLOORS_COMPLETED";
                if (inEnvironment)
                {
                    id = id + "_ENV_" + environment.ToString().ToUpper();
                    startValue = (float)StatManager.Instance.GetFloorsCompletedEnvironment(environment);
                }
                else
                {
                    startValue = (float)StatManager.Instance.GetFloorsCompleted();
                }
                minTarget = 2;
                maxTarget = 4;
                rewardMult = 3.0f;
                break;
            case ChallengeType.CompleteJob:
                id = id + "JOBS_PASSED";
                if (inEnvironment)
                {
                    id = id + "_ENV_" + environment.ToString().ToUpper();
                    startValue = (float)StatManager.Instance.GetJobsPassedEnvironment(environment);
                }
                else
                {
                    startValue = (float)StatManager.Instance.GetJobsPassed();
                }
                minTarget = 2;
                maxTarget = 4;
                rewardMult = 2.5f;
                break;
            case ChallengeType.UseItem:
                id = id + "ALL_ITEMS_USED";
                startValue = (float)StatManager.Instance.GetTotalItemsUsed(false);
                minTarget = 5;
                maxTarget = 10;
                rewardMult = 0.75f;
                break;
        }
        // Random.Range with ints excludes the upper bound, so maxTarget + 1 makes the range
        // inclusive; KillEnemies targets run from 50 to 100.
        target = (float)(UnityEngine.Random.Range(minTarget, maxTarget + 1));

        // Tokens are chosen when the counter is 2 before incrementing; the counter then runs 0, 1,
        // 2, 3 and wraps to 0, so successive creations go cash, cash, tokens, cash and repeat.
        if (TokenCounter == 2)
        {
            tokenType = ChallengeReward.Tokens;
        }
        else
        {
            tokenType = ChallengeReward.Cash;
        }
        TokenCounter++;
        if (TokenCounter > TOTAL_CHALLENGES)
        {
            TokenCounter = 0;
        }
        Debug.Log("----");
        // The base reward scales linearly from 4000 at minTarget to 8000 at maxTarget before
        // multipliers: a KillEnemies target of 75 gives 2000 + 4000 = 6000, times rewardMult 1.0.
        reward = (int)(4000.0f * ((target - minTarget) / ((float)maxTarget - (float)minTarget)));
        Debug.Log(reward + " : " + minTarget + " " + maxTarget + ":" + target);
        reward += 4000;
        Debug.Log(reward);
        reward = (int)((float)reward * rewardMult);
        Debug.Log(reward + " : " + rewardMult);
        if (inEnvironment)
        {
            // The newest unlocked environment gets 1.5 and each step below it takes 0.1 off. With
            // maxEnvironment 2 and environment 2, 6000 becomes 9000; the (1 + maxEnvironment)
            // multiplier then triples it to 27000, and rounding up to a hundred leaves 27000.
            float envRewardMult = 1.5f - ((maxEnvironment - (int)environment) * 0.1f);
            reward = (int)((float)reward * envRewardMult);
            Debug.Log(reward + " : " + envRewardMult);
        }
        // More cash when more difficult.
        reward = (int)((float)reward * (1.0f + ((float)maxEnvironment * 1.0f)));
        Debug.Log(reward);
        // Round up to nearest 100 cash.
        reward = Mathf.CeilToInt((float)reward / 100.0f);
        Debug.Log(reward);
        reward = reward * 100;
        Debug.Log(reward);

        // Token rewards convert the cash figure at 750 per token and clamp to 2..10. A UseItem
        // challenge with target 5 and nothing unlocked above environment 0 comes to 3000 cash and
        // so 4 tokens.
        if (tokenType == ChallengeReward.Tokens)
        {
            // Give no less than 2 tokens.
            reward = Mathf.Clamp((int)((float)reward / 750.0f), 2, 10);
        }

        Challenge challengeInfo = new Challenge(type, id, name,
            startValue, target, inEnvironment, environment,
            reward, tokenType);

        // Create a new one - add to the end.
        if (Index == -1)
        {
            m_challenges.Add(challengeInfo);
        }
        // Overwrite an existing one - preserves order.
        else
        {
            m_challenges[Index] = challengeInfo;
        }
        return true;
    }
    /// <summary>
    /// Empties the list and restarts the token cycle. New challenges are created only if
    /// CutsceneManager exists and the intro cutscene has played; otherwise the list is left empty.
    /// Creation gives up after 100 attempts, since CreateChallenge can keep rolling duplicates.
    /// </summary>
    public void ResetAllChallenges()
    {
        m_challenges = new List<Challenge>();
        TokenCounter = 0;

        if (!CutsceneManager.Instance)
        {
            return;
        }
        if (!CutsceneManager.Instance.HasCutscenePlayed(Cutscenes.Challenge_intro))
        {
            return;
        }

        int tries = 0;
        while (m_challenges.Count < TOTAL_CHALLENGES)
        {
            if (tries >= 100)
            {
                break;
            }
            CreateChallenge(-1);
            tries++;
        }
    }
    /// <summary>
    /// Returns without setting m_initialised while the ticker is missing, so the caller retries
    /// next frame. The token cycle is reset only when the list is empty, keeping a counter restored
    /// through SetTokenCounter alongside restored challenges; existing entries are kept and only
    /// topped up to three.
    /// </summary>
    void InitialiseChallenges()
    {
        if (m_initialised)
        {
            return;
        }

        if (ChallengeTicker.Instance == null)
        {
            return;
        }
        Debug.Log("+ Initialising challenges +");

        m_initialised = true;

        if (m_challenges.Count == 0)
        {
            TokenCounter = 0;
        }

        int tries = 0;
        while (m_challenges.Count < TOTAL_CHALLENGES)
        {
            if (tries >= 100)
            {
                break;
            }
            CreateChallenge(-1);
            tries++;
        }
        ChallengesActive = true;
    }
    void LoadChallengeTicker()
    {
        if (ChallengeTicker.Instance != null)
        {
            return;
        }

        if (m_startedLoadingTickerScene)
        {
            return;
        }
        m_startedLoadingTickerScene = true;

        SceneManager.LoadSceneAsync("Scenes/GameExtra/ChallengeTicker", LoadSceneMode.Additive);
    }
}
