/*
 * Reveals a TextMeshPro text one character at a time, with one character shown for each
 * RevealSpeed seconds that pass. Go restarts the reveal from zero and may shorten RevealSpeed so
 * the text fits a target time. Update then adds to a timer and calls DisplayNextCharacter until
 * Completed is set, unless SkipToTheEnd shows everything first.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TeleType : MonoBehaviour
{
    private TMP_Text m_textMeshPro;

    private bool m_animating;
    private float m_timer;

    private int m_visibleCount;
    /// <summary>
    /// Starts as the raw string length, which counts rich-text tags; DisplayNextCharacter replaces
    /// it with TextMeshPro's parsed character count.
    /// </summary>
    [SerializeField]private int m_totalVisibleCharacters;

    public float RevealSpeed = 0.025f;

    public bool Completed { get; private set; }


    // Start is called before the first frame update
    void Start()
    {
        if (!m_textMeshPro)
        {
            Initialise();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_animating)
        {
            m_timer += Time.deltaTime;
            // A long frame can reveal several characters; the leftover time stays in m_timer for
            // the next frame.
            while (m_timer >= RevealSpeed)
            {
                DisplayNextCharacter();
            }
        }
    }

    public void Go(float targetTime = 0.0f)
    {
        if (!m_textMeshPro)
        {
            Initialise();
        }

        m_animating = true;
        m_totalVisibleCharacters = m_textMeshPro.text.Length;
        m_textMeshPro.maxVisibleCharacters = 0;
        m_timer = 0f;
        m_visibleCount = 0;
        Completed = false;
        // Example: 100 characters at 0.025 needs 2.5 s; with a target of 2 s the speed becomes 2 /
        // 105 ≈ 0.019 s per character, about 1.9 s in total. The extra 5 characters leave some
        // slack.
        if(targetTime > 0.0f)
        {
            RevealSpeed = 0.025f;
            if(m_totalVisibleCharacters * RevealSpeed > targetTime)
            {
                RevealSpeed = targetTime / (m_totalVisibleCharacters + 5);
                Debug.Log("Text too long for timings. New reveal speed: " + RevealSpeed);
            }
        }
    }

    public void SkipToTheEnd()
    {
        m_textMeshPro.maxVisibleCharacters = m_totalVisibleCharacters;
        Completed = true;
        m_animating = false;
    }

    private void Initialise()
    {
        m_textMeshPro = GetComponent<TMP_Text>();
        m_textMeshPro.ForceMeshUpdate();    
    }

    private void DisplayNextCharacter()
    {
        m_visibleCount++;
        m_timer -= RevealSpeed;
        m_textMeshPro.maxVisibleCharacters = m_visibleCount;

        if (m_textMeshPro.textInfo.characterCount != m_totalVisibleCharacters)
        {
            m_totalVisibleCharacters = m_textMeshPro.textInfo.characterCount;
            Debug.Log("m_totalVisibleCharacters changed: " + m_totalVisibleCharacters);
        }

        // Rebuilds the mesh so textInfo.characterCount is current the next time it is read.
        m_textMeshPro.ForceMeshUpdate();
        if (m_visibleCount >= m_totalVisibleCharacters)
        {
            Completed = true;
            m_animating = false;
        }
    }
}
