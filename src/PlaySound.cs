/*
 * Plays a named sound effect through AudioManager at Start, tied to this transform when m_3d is
 * set, and can stop it when the object is destroyed.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour
{
    public string m_soundEffect;
    public bool m_stopOnDestroy;
    public bool m_3d = true;

    private void Start()
    {
        if (AudioManager.Instance)
        {
            if (m_3d)
            {
                AudioManager.Instance.PlaySFX(transform, m_soundEffect);
            }
            else
            {
                AudioManager.Instance.PlaySFX(null, m_soundEffect);
            }
        }
    }

    private void OnDestroy()
    {
        if (m_stopOnDestroy)
        {
            // A 3D sound is stopped by its transform and a 2D one by its name, matching how Start
            // played it.
            if (m_3d)
            {
                AudioManager.Instance.StopSFX(transform);
            }
            else
            {
                AudioManager.Instance.StopSFX(m_soundEffect);
            }
        }
    }

}
