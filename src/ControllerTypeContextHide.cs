/*
 * Hides its CanvasGroup instantly, with no fade, while the manager reports the chosen controller
 * type, and shows it again otherwise. Showing restores the interactable and raycast flags the
 * group had at Start.
 */
using UnityEngine;
using Rewired;
using DG.Tweening;

[RequireComponent( typeof( CanvasGroup ) )]
public class ControllerTypeContextHide : MonoBehaviour
{
  public ControllerType                           m_hideIfThisControllerType;

  CanvasGroup                                     m_canvasGroup;

  bool                                            m_canvasStartInteractible;
  bool                                            m_canvasStartBlockRaycast;

  void Start()
  {
    m_canvasGroup = GetComponent<CanvasGroup>();

    // Captured once so that showing the group restores its configured flags rather than forcing
    // them on.
    m_canvasStartInteractible = m_canvasGroup.interactable;
    m_canvasStartBlockRaycast = m_canvasGroup.blocksRaycasts;
  }

  void    Update()
  {
    CheckControllerType();
  }

  void    CheckControllerType()
  {
    if( ControlContextManager.Instance == null )
      ControlContextManager.CreateControlContextManager();

    if( ControlContextManager.Instance.ControllerType == m_hideIfThisControllerType )
    {
      // The alpha checks mean the group is only rewritten when it needs to change. DOKill stops
      // any running tween that would otherwise drive the alpha back.
      if( m_canvasGroup.alpha > 0.0f )
      {
        m_canvasGroup.DOKill();
        m_canvasGroup.alpha = 0.0f;
        m_canvasGroup.interactable = false;
        m_canvasGroup.blocksRaycasts = false;
      }
    }
    else
    {
      if( m_canvasGroup.alpha < 1.0f )
      {
        m_canvasGroup.DOKill();
        m_canvasGroup.alpha = 1.0f;
        m_canvasGroup.interactable = m_canvasStartInteractible;
        m_canvasGroup.blocksRaycasts = m_canvasStartBlockRaycast;
      }
    }
  }
}
