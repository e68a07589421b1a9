/*
 * Keeps a reusable pool of speech bubbles under this object and hands them out to attach text to a
 * target transform, creating a new bubble only when every pooled one is active. The typed overload
 * picks a random line for a speech category and rate-limits two speakers with separate cooldown
 * timers. Those timers count down in Update only while the game is playing. SpawnBubble can also
 * return null when the speech-bubble option is off or a cooldown is still running.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpeechBubbleManager : MonoBehaviour
{
    public static SpeechBubbleManager Instance;

    private const int INITIAL_POOL_SIZE = 2;

    public SpeechBubble bubblePrefab;

    private float m_hectorSpeechTimer = 0f;
    private float m_berylSpeechTimer = 0f;

    List<SpeechBubble> bubbles = new List<SpeechBubble>();

    /// <summary>
    /// Keeps one instance; a later duplicate destroys its own object at once so Instance keeps
    /// pointing at the first.
    /// </summary>
    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        // Prebuilds the starting pool parented to this manager and switched off, so SpawnBubble
        // can find them as inactive.
        for (int i = 0; i < INITIAL_POOL_SIZE; i++)
        {
            SpeechBubble bubble = Instantiate(bubblePrefab, transform.position, transform.rotation);
            bubble.transform.SetParent(transform);
            bubbles.Add(bubble);
            bubble.SwitchOff();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameGlobals.Instance.IsPlaying()) return;

        #region Speech Bubble Timer
        // Timers stop at or just below zero; a positive value means that speaker is still on
        // cooldown.
        if (m_hectorSpeechTimer > 0f)
        {
            m_hectorSpeechTimer -= Time.deltaTime;
        }
        if (m_berylSpeechTimer > 0f)
        {
            m_berylSpeechTimer -= Time.deltaTime;
        }
        #endregion
    }

    public void ClearAll()
    {
        for (int i = 0; i < bubbles.Count; i++)
        {
            SpeechBubble bubble = bubbles[i];
            // The Unity null check skips pooled bubbles whose objects have been destroyed.
            if (bubble)
                bubble.SwitchOff();
        }
    }

    public SpeechBubble SpawnBubble(Transform Target, Vector2 Offset, string Text, Color Colour)
    {
        SpeechBubble newBubble = null;
        // Reuses the first inactive bubble; the pool only grows when all existing bubbles are
        // showing.
        for (int i = 0; i < bubbles.Count; i++)
        {
            SpeechBubble bubble = bubbles[i];
            if (bubble && !bubble.gameObject.activeSelf)
            {
                newBubble = bubble;
                break;
            }
        }

        if (newBubble == null)
        {
            newBubble = Instantiate(bubblePrefab, transform.position, transform.rotation);
            newBubble.transform.SetParent(transform);
            bubbles.Add(newBubble);
        }

        if (newBubble) 
        { 
            newBubble.gameObject.SetActive(true);
            newBubble.SetUp(Target, Offset, Text, Colour);
        }
        else
        {
            Debug.Log(" bubble manager is fuckign up");
        }
        return newBubble;
    }

    public SpeechBubble SpawnBubble(Transform Target, Vector2 Offset, SpeechBubble.SpeechType Speech, Color Colour)
    {
        // The capture sound plays before the option and cooldown checks, so it is heard even when
        // no bubble appears.
        if (Speech == SpeechBubble.SpeechType.ST_GhostCaptured)
        {
            AudioManager.Instance.PlayHectorHappy(Target.position);
        }

        if (!SaveManager.Save.Options.m_SpeechBubbles) return null;

        #region Hector Speech Timer
        // ST_PlayerHarshLanguage is missing from this gate but present in the reset below, so it
        // always shows and still restarts Hector's cooldown, holding back his other lines.
        if (Speech == SpeechBubble.SpeechType.ST_GhostCaptured || Speech == SpeechBubble.SpeechType.ST_PlayerDamaged 
            || Speech == SpeechBubble.SpeechType.ST_PlayerNewEnemy || Speech == SpeechBubble.SpeechType.ST_PlayerNewItem || Speech == SpeechBubble.SpeechType.ST_AssistantLaugh)
        {
            if (m_hectorSpeechTimer > 0f)
                return null;
        }

        if (Speech == SpeechBubble.SpeechType.ST_GhostCaptured || Speech == SpeechBubble.SpeechType.ST_PlayerDamaged
            || Speech == SpeechBubble.SpeechType.ST_PlayerHarshLanguage || Speech == SpeechBubble.SpeechType.ST_PlayerNewEnemy 
            || Speech == SpeechBubble.SpeechType.ST_PlayerNewItem || Speech == SpeechBubble.SpeechType.ST_AssistantLaugh)
        {
            m_hectorSpeechTimer = SpeechBubble.SpeechTime;
        }
        #endregion

        #region Beryl Speech Timer
        // Beryl's lines are gated and reset together, independently of Hector's timer, so both
        // characters can talk at the same moment.
        if (Speech == SpeechBubble.SpeechType.ST_BerylSpawn || Speech == SpeechBubble.SpeechType.ST_BerylDespawn
            || Speech == SpeechBubble.SpeechType.ST_BerylCatch || Speech == SpeechBubble.SpeechType.ST_BerylEscape)
        {
            if (m_berylSpeechTimer > 0f)
                return null;

            m_berylSpeechTimer = SpeechBubble.SpeechTime;
        }
        #endregion

        SpeechBubble bubble = SpawnBubble(Target, Offset, SpeechBubble.GetRandomSpeech(Speech), Colour);
        return bubble;
    }
}
