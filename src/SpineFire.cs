/*
 * Plays a Spine fire with a random flip, speed and idle offset. While the game is playing, it
 * shrinks the fire away after a random lifetime and then destroys it.
 */
using Spine.Unity;
using DG.Tweening;
using UnityEngine;

public class SpineFire : MonoBehaviour
{
    public bool neverFadeOut;

    float m_timer;
    float m_fadeTime;

    [Tooltip("How long before it starts shrinking out? 0 == lasts forever")]
    public float m_fadeTimeMax = 7f;
    public float m_fadeTimeMin = 5f;

    void Start()
    {
        SkeletonAnimation skeletonAnimation = GetComponent<SkeletonAnimation>();
        skeletonAnimation.state.SetAnimation(0, "start", false);
        // A random start time of up to 2 s keeps neighbouring fires out of step.
        skeletonAnimation.state.AddAnimation(0, "idle", true, 0f).TrackTime = Random.value * 2f;
        if(Random.Range(0,2) == 0)
            skeletonAnimation.skeleton.FlipX = true;
        skeletonAnimation.timeScale = 0.9f + Random.Range(0f, 0.2f);

        // A max of zero disables the component, so Update never runs and the fire lasts forever.
        if (m_fadeTimeMax == 0)
        {
            this.enabled = false;
        }
        else
        {
            m_timer = 0f;
            m_fadeTime = Random.Range(m_fadeTimeMin, m_fadeTimeMax);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
            return;

        m_timer += Time.deltaTime;

        if (m_timer >= m_fadeTime && !neverFadeOut)
        {
            float scale = transform.localScale.x;

            // The fire shrinks by 0.8 per second, starting from the x scale. From a scale of 1 it
            // drops below 0.1 after about 1.1 s.
            scale -= 0.8f * Time.deltaTime;

            transform.localScale = Vector3.one * scale;

            if (transform.localScale.x < 0.1f)
            {
                Destroy(gameObject);
            }
        }
    }
}
