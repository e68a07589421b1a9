/*
 * Each collected token raises the count for its colour and turns on the matching entry of
 * m_crystals.
 */
using UnityEngine;

/// <summary>
/// Counts the coloured tokens collected and lights the crystal of each colour found.
/// </summary>
public class CrystalManager : MonoBehaviour
{
    public enum TokenType
    {
        Red,
        Green,
        Blue,
        Yellow
    }

    public static CrystalManager Instance;

    [Tooltip("Lit when a token of that colour is collected, in TokenType order")]
    public GameObject[] m_crystals;

    /// <summary>
    /// Sized from the enum, so a colour added to TokenType gets its own counter.
    /// </summary>
    private int[] m_tokens = new int[System.Enum.GetValues(typeof(TokenType)).Length];

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    public void TokenCollected(TokenType type)
    {
        m_tokens[(int)type]++;
        Debug.Log("Crystal token " + type + " collected, " + m_tokens[(int)type] + " so far");

        // A missing, short or unset crystal array only skips the lighting; the count is still
        // kept.
        if (m_crystals != null && (int)type < m_crystals.Length && m_crystals[(int)type])
        {
            m_crystals[(int)type].SetActive(true);
        }
    }
}
