using UnityEngine;
/// <summary>
/// Takes the children and toggles their active state after a certain amount of time.
/// </summary>
public class SetChildrenActive : MonoBehaviour
{
    [Tooltip("Choose whether you want the children to be activated or deactivated after a certain time")]
    public Activation activation;

    private float m_timer;
    public float activeTimer = 3;
    public bool pauseWithGame;

    public enum Activation { 
        active, 
        inactive
    }

    // Update is called once per frame
    void Update()
    {
        // With pauseWithGame off, the timer keeps running even while the game is not playing.
        if(pauseWithGame && !GameGlobals.Instance.IsPlaying()) 
            return;

        // The timer never resets, so once it passes activeTimer the children are set on every
        // frame, which overrides any change made to them elsewhere.
        m_timer += Time.deltaTime;
        if (m_timer >= activeTimer)
        {
            if (activation == Activation.active)
            {
                // Affects direct children only; grandchildren keep their own active state.
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(true);
                }
            }
            else
            {
                foreach (Transform child in transform)
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
    }
}
