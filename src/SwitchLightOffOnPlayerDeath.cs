using UnityEngine;

public class SwitchLightOffOnPlayerDeath : MonoBehaviour
{
    private Light m_light;

    // Start is called before the first frame update
    void Start()
    {
        m_light = GetComponent<Light>();
    }

    // Update is called once per frame
    void Update()
    {
        // Follows IsPlaying every frame, so the light comes back on when play resumes. Needs a
        // Light on this object.
        if(m_light.enabled == true)
        {
            if (!GameGlobals.Instance.IsPlaying())
            {
                m_light.enabled = false;
            }
        }
        else
        {
            if (GameGlobals.Instance.IsPlaying())
            {
                m_light.enabled = true;
            }
        }
    }
}
