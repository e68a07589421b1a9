/*
 * Runs a spider through a looping cycle: hidden, entering, wriggling, leaving, then hidden again.
 * Hidden and Wriggling last a random time that Update counts. Entering and Leaving end when their
 * Spine animation completes, and the animation's Complete callback moves the state on.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public class OfficeSpider : MonoBehaviour
{
    public float m_minHideTime;
    public float m_maxHideTime;
    public float m_minWriggleTime;
    public float m_maxWriggleTime;

    [Header("Debug")]
    [SerializeField] private State m_state;
    [SerializeField] private float m_timer;
    [SerializeField] private float m_targetTime;

    private SkeletonGraphic m_skeletonGraphic;

    // Start is called before the first frame update
    void Start()
    {
        m_skeletonGraphic = GetComponentInChildren<SkeletonGraphic>(true);
        SetState(State.Hidden);
    }

    // Update is called once per frame
    void Update()
    {
        // Only the two timed states advance here; m_state + 1 depends on the enum order, taking
        // Hidden to Entering and Wriggling to Leaving.
        switch(m_state)
        {
            case State.Hidden:
            case State.Wriggling:
            m_timer += Time.deltaTime;

            if (m_timer >= m_targetTime)
            {
                SetState(m_state + 1);
            }
            break;
        }
    }

    private void SetState(State newState)
    {
        switch(newState)
        {
            case State.Hidden:
            m_skeletonGraphic.gameObject.SetActive(false);
            // Random.Range on floats picks a time between the min and max, both inclusive.
            m_targetTime = Random.Range(m_minHideTime, m_maxHideTime);
            break;
            
            case State.Entering:
            m_skeletonGraphic.gameObject.SetActive(true);
            TrackEntry te = m_skeletonGraphic.AnimationState.SetAnimation(0, "in", loop: false);
            // The looping wriggle is queued behind "in", so it keeps playing through the Wriggling
            // state until "out" replaces it.
            m_skeletonGraphic.AnimationState.AddAnimation(0, "wriggle", loop: true, 0);
            te.Complete += (TrackEntry newTe) => { FinishedEnter(); };
            break;

            case State.Wriggling:
            m_targetTime = Random.Range(m_minWriggleTime, m_maxWriggleTime);
            break;

            case State.Leaving:
            te = m_skeletonGraphic.AnimationState.SetAnimation(0, "out", loop: false);
            te.Complete += (TrackEntry newTe) => { FinishedLeaving(); };
            break;
        }

        // Every transition restarts the timer, including those driven by animation callbacks.
        m_timer = 0f;
        m_state = newState;
    }

    private void FinishedEnter()
    {
        SetState(State.Wriggling);
    }

    private void FinishedLeaving()
    {
        SetState(State.Hidden);
    }

    [System.Serializable]
    private enum State
    {
        Hidden,
        Entering,
        Wriggling,
        Leaving
    }
}
