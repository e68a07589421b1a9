/*
 * Groups every ControlContextButton beneath it, inactive ones included, so one SetInteractive call
 * switches them all and fades the bar's own CanvasGroup in or out. Setup also runs lazily inside
 * SetInteractive, so the bar works when another script calls it before this Start has run.
 */
using UnityEngine;
using I2.Loc;
using DG.Tweening;

public class ControlContextButtonBar : MonoBehaviour
{
  [Header( "Debug" )]
  [SerializeField]
  bool                                            m_interactive;

  [Space( 5 )]
  [Header( "Settings" )]
  public bool                                     m_setActiveOnStart = true;

  ControlContextButton[]                          m_buttons;
  CanvasGroup                                     m_canvasGroup;

  public bool   Interactive   { get { return m_interactive; } }

  void    Start()
  {
    Setup();

    if( m_setActiveOnStart )
      SetInteractive( true );
  }

  public void   SetInteractive( bool Interactive, bool ImmediateFade = false )
  {
    m_interactive = Interactive;

    if( m_buttons == null )
    {
      Setup();
    }

    // Each button re-arms its release check and debounce here, whether it is being enabled or
    // disabled.
    foreach( ControlContextButton button in m_buttons )
    {
      button.SetInteractive( m_interactive );
    }

    if( m_canvasGroup )
    {
      m_canvasGroup.DOKill();
      m_canvasGroup.DOFade( Interactive ? 1.0f : 0.0f, ImmediateFade ? 0.0f : 0.5f );

      // Raycast blocking changes at once while the alpha is still fading; the group's interactable
      // flag is not touched.
      m_canvasGroup.blocksRaycasts = Interactive;
    }
  }

  void    Setup()
  {
    // The buttons are captured once; children added later are not switched unless Setup runs
    // again.
    m_buttons = transform.GetComponentsInChildren<ControlContextButton>( true );
    m_canvasGroup = GetComponent<CanvasGroup>();
  }
}
