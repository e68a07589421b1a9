/*
 * Drives a modal yes/no dialogue. Start hides it, turns off its button bar at once and stretches
 * it to fill its parent. SwitchOn stores the two callbacks, fades the group in, pops the dialogue
 * from zero scale with an elastic ease and turns the bar on. Each button handler hides the
 * dialogue, plays a sound and only then runs its stored callback. SwitchOn has to run before
 * either button can act, because that is what sets the callbacks and makes the group interactable.
 */
using UnityEngine;
using DG.Tweening;

public class ConfirmDialogue : MonoBehaviour
{
  public delegate   void                          OnButtonPressedEvent();

  public Transform                                m_dialogue;

  public ControlContextButtonBar                  m_controlContextBar;
  
  CanvasGroup                                     m_canvasGroup;

  OnButtonPressedEvent                            m_onConfirm;
  OnButtonPressedEvent                            m_onCancel;

  void    Start()
  {
    m_canvasGroup = GetComponent<CanvasGroup>();

    m_canvasGroup.alpha = 0.0f;
    m_canvasGroup.blocksRaycasts = false;
    m_canvasGroup.interactable = false;

    // The second argument makes the bar's fade instant, so it is not seen fading out on the first
    // frame.
    m_controlContextBar.SetInteractive( false, true );

    RectTransform           rectTransform = GetComponent<RectTransform>();
    
    // Zero offsets stretch the rect exactly to its anchors, whatever size the prefab was saved at.
    rectTransform.offsetMin = Vector2.zero;
    rectTransform.offsetMax = Vector2.zero;
    rectTransform.localScale = Vector3.one;
  }

  public void               SwitchOn( OnButtonPressedEvent OnConfirm, OnButtonPressedEvent OnCancel )
  {
    m_onConfirm = OnConfirm;
    m_onCancel = OnCancel;

    // Killing first stops a half-finished fade-out from fighting the new fade-in.
    m_canvasGroup.DOKill();
    m_canvasGroup.DOFade( 1.0f, 0.5f );
    m_canvasGroup.blocksRaycasts = true;
    m_canvasGroup.interactable = true;

    // The scale is reset to zero so the pop-in starts from nothing each time, even if a close
    // tween was still running.
    m_dialogue.localScale = Vector3.zero;

    m_dialogue.DOKill();
    m_dialogue.DOScale( Vector3.one, 0.5f ).SetEase( Ease.OutElastic );

    m_controlContextBar.SetInteractive( true );

    if( AudioManager.Instance )
    {
      AudioManager.Instance.PlayUIPopup();
    }
  }

  public void               SwitchOff()
  {
    if( AudioManager.Instance )
    {
      AudioManager.Instance.PlayUIPopupClose();
    }

    m_canvasGroup.DOKill();
    m_canvasGroup.DOFade( 0.0f, 0.5f );

    m_dialogue.DOKill();
    m_dialogue.DOScale( Vector3.zero, 0.5f );

    // Input is cut at once while the visuals keep fading, so clicks during the half-second
    // fade-out are ignored.
    m_canvasGroup.blocksRaycasts = false;
    m_canvasGroup.interactable = false;

    m_controlContextBar.SetInteractive( false );
  }

  public void               Button_Cancel()
  {
    // The interactable flag doubles as an "is open" check; SwitchOff clears it before the callback
    // runs, so a second press in the same frame or during the fade does nothing.
    if( m_canvasGroup.interactable == false )
      return;

    SwitchOff();

    if( AudioManager.Instance )
    {
      AudioManager.Instance.PlayUICancel();
    }

    // The callback runs after SwitchOff, so a callback that calls SwitchOn again opens the
    // dialogue cleanly.
    m_onCancel();
  }

  public void               Button_Confirm()
  {
    if( m_canvasGroup.interactable == false )
      return;

    SwitchOff();

    if( AudioManager.Instance )
    {
      AudioManager.Instance.PlayUISelect();
    }

    m_onConfirm();
  }
}
