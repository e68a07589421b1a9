/*
 * Keeps the vortex pinned to its parent's origin, registers it with the Elevator on the same
 * GameObject, and plays its open and close animations.
 */
using UnityEngine;

public class BossFightVortex : MonoBehaviour
{
    private Elevator m_elevator;
    private Animator m_animator;

    private void Awake()
    {
        // Reset in Awake and again every Update, so the vortex never drifts from its parent's
        // origin.
        transform.localPosition = Vector3.zero;
    }

    private void Start()
    {
        m_elevator = GetComponent<Elevator>();
        m_animator = GetComponent<Animator>();

        // The Elevator on this GameObject gets a reference back to this vortex.
        m_elevator.SetVortex(this);
    }

    private void Update()
    {
        transform.localPosition = Vector3.zero;
    }

    public void Open()
    {
        // Does nothing when no Animator was found.
        if (m_animator)
        {
            m_animator.Play("Vortex_Open", -1, 0);
        }
    }

    public void Close()
    {
        if (m_animator)
        {
            m_animator.Play("Vortex_Close", -1, 0);
        }
    }

    public bool IsAnimPlaying()
    {
        // Returns false only while base layer 0 is in one of the two idle states; any other state
        // counts as playing, and this method does not check for a missing Animator.
        AnimatorStateInfo info = m_animator.GetCurrentAnimatorStateInfo(0);

        if (info.IsName("Vortex_Open_Idle") || info.IsName("Vortex_Close_Idle"))
        {
            return false;
        }

        return true;
    }
}
