/*
 * Spins the object around local Z at m_speed degrees per second, pausing while GameGlobals reports
 * the game is not playing unless m_ignoreGameGlobals is set.
 */
using UnityEngine;

public class RotateZAxis : MonoBehaviour
{

    public float m_speed = 10f;

    private float m_currentAngle;

    public bool m_ignoreGameGlobals;

    // Use this for initialization
    void Start()
    {
        m_currentAngle = transform.localEulerAngles.z;
    }

    // Update is called once per frame
    void Update()
    {
        if (GameGlobals.Instance && !m_ignoreGameGlobals)
        {
            if (!GameGlobals.Instance.IsPlaying())
            {
                return;
            }
        }

        m_currentAngle += (m_speed * Time.deltaTime);
        // Wraps the stored angle, so 365 becomes 5, keeping it from growing without bound.
        if (m_currentAngle > 360f)
        {
            m_currentAngle -= 360f;
        }
        transform.localEulerAngles = new Vector3(0f, 0f, m_currentAngle);
    }
}
