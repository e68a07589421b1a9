/*
 * Plays the handbook's cover and page-turn animations with their sounds, and relays switch and
 * completion calls to the handbook it was given. SetUp must run first, because it stores the
 * handbook and finds the Animator that Play uses. This object is activated when a transition
 * starts and deactivated in TransitionComplete, before the handbook is told that the transition
 * has finished.
 */
using UnityEngine;

public class HandbookPageTurn : MonoBehaviour
{
    Menus.Handbook m_handbook;
    Animator m_animator;
    
    public void SetUp(Menus.Handbook handbook)
    {
        m_handbook = handbook;
        m_animator = GetComponent<Animator>();
    }

    public void Play(Menus.Handbook.TransitionType transitionType)
    {
        // Activated first so that the Animator on this object can play the state.
        gameObject.SetActive(true);
        // A type not listed here plays nothing but still leaves the object active.
        switch (transitionType)
        {
            case Menus.Handbook.TransitionType.Opening:
                //Opening
                AudioManager.Instance.PlayUIHandbookOpen();
                m_animator.Play("CoverOpen");
                break;
            case Menus.Handbook.TransitionType.Closing:
                //Closing
                AudioManager.Instance.PlayUIHandbookClose();
                m_animator.Play("CoverClose");
                break;
            case Menus.Handbook.TransitionType.TurnLeft:
                //Page Turn Left
                AudioManager.Instance.PlayUIHandbookPageTurn();
                m_animator.Play("PageTurnLeft");
                break;
            case Menus.Handbook.TransitionType.TurnRight:
                //Page Turn Right
                AudioManager.Instance.PlayUIHandbookPageTurn();
                m_animator.Play("PageTurnRight");
                break;
        }
    }

    public void TransitionComplete()
    {
        // Hidden before the handbook is notified, so a Play started from that notification is not
        // undone.
        gameObject.SetActive(false);
        m_handbook.TransitionComplete();
    }

    /// <summary>
    /// These relays call the handbook directly and need SetUp to have stored it.
    /// </summary>
    public void SwitchOnLeft()
    {
        m_handbook.SwitchOnLeft();
    }

    public void SwitchOffLeft()
    {
        m_handbook.SwitchOffLeft();
    }

    public void SwitchOnRight()
    {
        m_handbook.SwitchOnRight();
    }

    public void SwitchOffRight()
    {
        m_handbook.SwitchOffRight();
    }

    public void SwitchOnTabs()
    {
        m_handbook.SwitchOnTabs();
    }

    public void SwitchOffTabs()
    {
        m_handbook.SwitchOffTabs();
    }
}
