/*
 * Runs a one-shot steam jet as a small state machine that only advances while the game is playing.
 * The mesh stays hidden for waitTime, then a cool-down animation plays for loopTime, followed by a
 * closing animation. The timers count the serialised fields down directly, so the sequence happens
 * once and ends in Steam_None with no reset.
 */
using Spine.Unity;
using UnityEngine;

public class Steamjet : MonoBehaviour
{
    private enum SteamState { Steam_Wait, Steam_Loop, Steam_Loop_Time, Steam_None}; // What state the steam is currently on
    /// <summary>
    /// The state starts as Steam_Wait, which is the enum's first value and the field's default.
    /// </summary>
    private SteamState m_steamState;

    [Space]
    [Tooltip("How long should it wait before starting the steam?")]
    [SerializeField]
    private float waitTime = 1f;

    [Tooltip("How long to loop the steam for?")]
    [SerializeField]
    private float loopTime = 2f; // How long to loop the `cooldown` animation


    void Awake()
    {
        // The mesh stays hidden until the wait ends, so nothing shows before the steam starts.
        gameObject.GetComponent<MeshRenderer>().enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        HandleSteam();
    }

    void HandleSteam()
    {
        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        switch (m_steamState)
        {
            case SteamState.Steam_Wait: // Wait for the `waitTime` before `Steaming`
                {
                    waitTime -= Time.deltaTime;
                    if (waitTime <= 0) // When finished waiting go to steam state
                    {
                        gameObject.GetComponent<MeshRenderer>().enabled = true;
                        m_steamState = SteamState.Steam_Loop;
                    }
                    break;
                }
            // This state lasts a single frame: it picks the animation and moves on to the timed
            // state.
            case SteamState.Steam_Loop: // Pick the loopTime you want to spin it
                {
                    // A zero loopTime plays the start clip once instead of the looping clip.
                    if (loopTime == 0)
                    {
                        gameObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Cool_Down_Start", false);
                        m_steamState = SteamState.Steam_Loop_Time;
                    }
                    else
                    {
                        gameObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Cool_Down", true);
                        m_steamState = SteamState.Steam_Loop_Time;
                    }
                    break;
                }
            case SteamState.Steam_Loop_Time:
                {
                    // With the defaults, the mesh appears after 1 s of play and Cool_Down loops
                    // for about 2 s.
                    loopTime -= Time.deltaTime;
                    if (loopTime <= 0)
                    {
                        // Replaces whatever is on track 0 with the non-looping end clip.
                        gameObject.GetComponent<SkeletonAnimation>().state.SetAnimation(0, "Cool_Down_End", false);
                        m_steamState = SteamState.Steam_None;
                    }
                    break;
                }
            case SteamState.Steam_None:
                break;
            default:
                break;
        }
    }
}
