/*
 * Hides each listed object on Awake, then activates it once playing time reaches its timestamp;
 * nothing is hidden again afterwards.
 */
using UnityEngine;

/// <summary>
/// Sequence the game objects enable
/// </summary>

[System.Serializable]
public class SequenceData
{
    [Tooltip("Timestamp")]
    public float Timestamp;
    [Tooltip("Gameobject to activate")]
    public GameObject SequenceObject;
}

public class Sequence : MonoBehaviour
{
    public SequenceData[] _sequenceData;

    private float m_stateTimer = 0.0f;

    private void Awake()
    {
        for (int i = 0; i < _sequenceData.Length; ++i)
        {
            if (_sequenceData[i].SequenceObject != null)
                _sequenceData[i].SequenceObject.SetActive(false);
        }
    }

    private void Update()
    {
        // Time spent not playing is not counted, so timestamps measure playing time only, and the
        // timer never resets.
        if (!GameGlobals.Instance.IsPlaying())
            return;

        m_stateTimer += Time.deltaTime;

        for (int i = 0; i < _sequenceData.Length; ++i)
        {
            if (m_stateTimer >= _sequenceData[i].Timestamp)
            {
                if (_sequenceData[i].SequenceObject != null)
                {
                    // Skips objects that are already active instead of calling SetActive every
                    // frame.
                    if (!_sequenceData[i].SequenceObject.activeSelf)
                        _sequenceData[i].SequenceObject.SetActive(true);
                }
            }
        }
    }
}
