/*
 * Steps the loading van through its animations: enter, loop at the middle until the loading screen
 * reports completion, then exit and notify it. StartAnimation or StartPortal must run first to
 * fetch the Animator.
 */
using UnityEngine;

public class LoadingVanAnimation : MonoBehaviour
{
    private Animator m_animator;
    public void StartAnimation()
    {
        m_animator = GetComponent<Animator>();
        m_animator.Play("VanEnter",-1, 0);
    }

    public void StartPortal()
    {
        m_animator = GetComponent<Animator>();
        m_animator.Play("PortalIn",-1, 0);
    }

    public void EndPortal()
    {
        m_animator.Play("PortalOut", -1, 0);
    }

    public void VanReachedMiddle()
    {
        LoadingScreen.Instance.VanReachedMiddle();
        m_animator.Play("VanLoop", -1, 0);
    }

    public void VanMidLoopFinished()
    {
        // Each loop end rechecks completion, so the van keeps looping until loading is done.
        if (LoadingScreen.Instance.IsLoadingComplete)
        {
            m_animator.Play("VanExit", -1, 0);
            if (AudioManager.Instance)
                AudioManager.Instance.PlayUILoadingDriveOff();
        }
        else
        {
            m_animator.Play("VanLoop", -1, 0);
        }
    }

    public void VanExited()
    {
       LoadingScreen.Instance.VanExited();
    }
}
