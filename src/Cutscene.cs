using UnityEngine;

/// <summary>
/// Root of a cutscene prefab. Its animator runs the scene once CutsceneManager calls Play, and an
/// animation event at the end of the timeline tells the manager the scene is over.
/// </summary>
public class Cutscene : MonoBehaviour
{
    [Tooltip("Colour of the final fade; a zero alpha means black")]
    public Color m_fadeOutColour = new Color(0f, 0f, 0f, 0f);
    [Tooltip("Length of the final fade in seconds; zero or less means 1 second")]
    public float m_fadeOutSpeed = 1f;
    [Tooltip("Other cutscenes recorded as played when this one ends")]
    public Cutscenes[] m_scenesToMarkDone = new Cutscenes[0];

    private Animator m_animator;
    private CutsceneElement[] m_elements;

    /// <summary>
    /// The timeline is held until Play, so nothing moves while the manager is still revealing the
    /// scene.
    /// </summary>
    private void Awake()
    {
        m_animator = GetComponent<Animator>();
        if (m_animator)
        {
            m_animator.enabled = false;
        }
        m_elements = GetComponentsInChildren<CutsceneElement>(true);
    }

    public void Play()
    {
        foreach (CutsceneElement element in m_elements)
        {
            element.SetCutscene(this);
        }
        if (m_animator)
        {
            m_animator.enabled = true;
        }
    }

    /// <summary>
    /// Called from the timeline, directly or through an element.
    /// </summary>
    public void AnimationEvent()
    {
        if (CutsceneManager.Instance)
        {
            CutsceneManager.Instance.SetCutsceneFinished();
        }
    }

    /// <summary>
    /// Fades out the dialogue of every actor in the scene.
    /// </summary>
    public void CleanUpAllAudio()
    {
        if (!AudioManager.Instance)
        {
            return;
        }
        foreach (CutsceneElement element in m_elements)
        {
            AudioManager.Instance.StopCutsceneDialogue(element.m_element);
        }
    }
}
