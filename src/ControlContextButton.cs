/*
 * Shows one on-screen prompt for a UI action, either a clickable child "Button" in mouse mode or a
 * child "Controller" image whose sprite comes from the manager's current button set. It can also
 * fire the action from Rewired input. DoSetup finds the children and applies localisation and
 * colours. Refresh maps the action to a Rewired action name and redraws the prompt, and Update
 * redraws it whenever the manager's controller type changes and polls player 0 for that action. A
 * UI click and a controller press both pass through UIButtonPressed, which applies the same
 * interactive check, sound and m_onActivated event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Rewired;
using DG.Tweening;

public class ControlContextButton : MonoBehaviour
{
  public enum                                     Action
  {
    Select,
    Cancel,
    Special,
    Page_Left,
    Page_Right,
    Tab_Left,
    Tab_Right,
    Left,
    Right,
    Pause,
    Pause2
  }

  public enum                                     ButtonColour
  {
    Green,
    Amber,
    Red
  }

  /// <summary>
  /// Frames after arming during which controller presses are ignored; it is static, so every prompt
  /// shares one value.
  /// </summary>
  public static int                               BUTTON_DEBOUNCE_FRAMES = 15;

  [Tooltip( "What input does this button do?" )]
  public Action                                   m_buttonAction = Action.Select;

  [Tooltip( "Which string to display alongside the button prompt?" )]
  public string                                   m_localisationString;

  [Tooltip( "What colour set of images to use for this button?" )]
  public ButtonColour                             m_buttonColour;

  [Tooltip( "Should this automatically set the images of the UI buttons?" )]
  public bool                                     m_updateButtonImages = true;

  [Tooltip( "Should this handle Rewired input for controllers (if not another script in the scene will need to)?" )]
  public bool                                     m_handleRewiredInput = true;

  [Tooltip( "Should this use Rewired input even if it's a mouse & keyboard control input?" )]
  public bool                                     m_handleRewiredInputEvenOnMouseController = false;

  [Tooltip( "Should this remove itself from the layout in mouse & keyboard mode?" )]
  public bool                                     m_removeFromLayoutInMouseMode = false;

  [Tooltip( "Should this play generic UI event noises?" )]
  public bool                                     m_playGenericAudio = true;

  [Space( 5 )]
  [Header( "Debug" )]
  [SerializeField]
  bool                                            m_interactive;
  [SerializeField]
  bool                                            m_rewiredButtonHasBeenNegative;
  [SerializeField]
  ControllerType                                  m_oldControllerType;
  [SerializeField]
  string                                          m_rewiredInputString;
  /// <summary>
  /// Counts down once per polled Update, and only while the prompt is interactive and on the
  /// controller path, so frames in mouse mode do not use it up.
  /// </summary>
  [SerializeField]
  int                                             m_rewiredButtonDebounceFrames;

  [Space( 5 )]
  [Tooltip( "What function to call when this button is activated?" )]
  public UnityEvent                               m_onActivated;

  bool                                            m_doneSetup = false;

  /// <summary>
  /// Exactly one of these two children is active at a time, chosen by UpdateButton from the
  /// manager's mouse-and-keyboard flag.
  /// </summary>
  GameObject                                      m_controllerObject;
  GameObject                                      m_buttonObject;

  Image                                           m_image;
  /// <summary>
  /// Only the x scale is stored; FlashContolButton uses it for both x and y.
  /// </summary>
  float                                           m_imageOriginalScale;
  CanvasGroup                                     m_canvasGroup;
  LayoutElement                                   m_layoutElement;

  Player                                          m_player;

  public bool   Interactive  { get  { return m_interactive; } }

  void    Start()
  {
    DoSetup();
    Refresh();
  }

  void    Update()
  {
    CheckControllerType( false );

    if( m_interactive )
    {
      if( !ControlContextManager.Instance.UsingMouseAndKeyboard || m_handleRewiredInputEvenOnMouseController )
      {
        // The player is fetched lazily once Rewired is ready, and that frame returns without
        // polling input.
        if( m_player == null )
        {
          if( ReInput.players != null )
          {
            m_player = ReInput.players.GetPlayer( 0 );
          }
          return;
        }

        // The release check comes before the press check; on a frame with GetButtonDown the button
        // is held, so the flag can only have been set on an earlier frame.
        if( !m_player.GetButton( m_rewiredInputString ) )
        {
          m_rewiredButtonHasBeenNegative = true;
        }

        // With BUTTON_DEBOUNCE_FRAMES at 15, the check sees 15, 14 … 1 on the first 15 polled
        // frames and the decrement reaches 0 after the fifteenth, so the earliest press that
        // counts is on the sixteenth frame.
        if( m_player.GetButtonDown( m_rewiredInputString ) && m_rewiredButtonHasBeenNegative && m_rewiredButtonDebounceFrames <= 0 )
        {
          // The flash happens even when m_handleRewiredInput is false, so the prompt still reacts
          // visually while another script handles the action.
          FlashContolButton();

          if( m_handleRewiredInput )
          {
            UIButtonPressed();
          }
        }

        if( m_rewiredButtonDebounceFrames > 0 )
        {
          m_rewiredButtonDebounceFrames--;
        }
      }
    }
  }

  /// <summary>
  /// Shared entry point for a UI click and a controller press. Pause2 falls to the default case and
  /// plays no sound.
  /// </summary>
  public void   UIButtonPressed()
  {
    if( m_interactive == false )
      return;

    if( AudioManager.Instance && m_playGenericAudio )
    {
      switch( m_buttonAction )
      {
        case Action.Select:     AudioManager.Instance.PlayUISelect();         break;
        case Action.Special:    AudioManager.Instance.PlayUISelect();         break;
        case Action.Pause:      AudioManager.Instance.PlayUISelect();         break;

        case Action.Page_Left:  AudioManager.Instance.PlayUINavigation();     break;
        case Action.Page_Right: AudioManager.Instance.PlayUINavigation();     break;
        case Action.Tab_Left:   AudioManager.Instance.PlayUINavigation();     break;
        case Action.Tab_Right:  AudioManager.Instance.PlayUINavigation();     break;
        case Action.Left:       AudioManager.Instance.PlayUINavigation();     break;
        case Action.Right:      AudioManager.Instance.PlayUINavigation();     break;

        case Action.Cancel:     AudioManager.Instance.PlayUICancel();         break;

        default:                                                              break;
      }
    }

    m_onActivated.Invoke();
  }

  /// <summary>
  /// Plays the navigation sound when the prompt is highlighted, but only while it is interactive.
  /// </summary>
  public void   UIButtonHighlighted()
  {
    if( m_interactive == false )
      return;

    if( AudioManager.Instance )
    {
      AudioManager.Instance.PlayUINavigation();
    }
  }

  public void   Refresh()
  {
    switch( m_buttonAction )
    {
      // These strings must match action names in the Rewired input setup, or GetButton never
      // reports a press.
      case Action.Select:       m_rewiredInputString = "UISubmit";      break;
      case Action.Cancel:       m_rewiredInputString = "UICancel";      break;
      case Action.Special:      m_rewiredInputString = "UI Special";    break;
      case Action.Page_Left:    m_rewiredInputString = "UI Page Left";  break;
      case Action.Page_Right:   m_rewiredInputString = "UI Page Right"; break;
      case Action.Tab_Left:     m_rewiredInputString = "UI Tab Left";   break;
      case Action.Tab_Right:    m_rewiredInputString = "UI Tab Right";  break;
      case Action.Left:         m_rewiredInputString = "UI Left";       break;
      case Action.Right:        m_rewiredInputString = "UI Right";      break;
      case Action.Pause:        m_rewiredInputString = "Pause";         break;
      case Action.Pause2:       m_rewiredInputString = "Pause2";        break;
    }

    // A forced redraw, then re-arming the release check and debounce as SetInteractive does.
    CheckControllerType( true );

    m_rewiredButtonHasBeenNegative = false;
    m_rewiredButtonDebounceFrames = BUTTON_DEBOUNCE_FRAMES;
  }

  public void   DoSetup()
  {
    // transform.Find returns null when no child has this exact name, and reading .gameObject then
    // throws, so the prefab must have children named "Controller" and "Button".
    m_controllerObject = transform.Find( "Controller" ).gameObject;
    m_buttonObject = transform.Find( "Button" ).gameObject;

    m_image = m_controllerObject.transform.Find( "Image" ).GetComponent<Image>();
    m_canvasGroup = GetComponent<CanvasGroup>();
    m_layoutElement = GetComponent<LayoutElement>();

    m_imageOriginalScale = m_controllerObject.transform.localScale.x;

    SetUpLocalisation();

    if( m_updateButtonImages )
    {
      // Inactive children are included so the hidden mouse button also gets the colours; the
      // enum's int value (Green 0, Amber 1, Red 2) is passed as the image index.
      FrontEndButton[]                buttons = GetComponentsInChildren<FrontEndButton>( true );

      foreach( FrontEndButton button in buttons )
      {
        button.SetImages( (int)m_buttonColour );
      }
    }

    m_doneSetup = true;
  }

  public void   SetUpLocalisation()
  {
    // An empty string leaves the children's existing localisation terms as they are.
    if( m_localisationString != string.Empty )
    {
      I2.Loc.Localize[]           locs = GetComponentsInChildren<I2.Loc.Localize>( true );

      foreach( I2.Loc.Localize loc in locs )
      {
        loc.Term = m_localisationString;
      }
    }
  }

  /// <summary>
  /// Re-arms the release check and debounce on every call, so enabling the prompt never fires on
  /// the same press that opened its screen.
  /// </summary>
  public void   SetInteractive( bool Interactive )
  {
    m_interactive = Interactive;

    m_rewiredButtonHasBeenNegative = false;
    m_rewiredButtonDebounceFrames = BUTTON_DEBOUNCE_FRAMES;
  }

  public void   Visible( bool Visible, bool Immediate = false )
  {
    // Setup runs lazily because this can be called before Start. Only alpha changes here;
    // interactivity is left as it is.
    if( m_doneSetup == false )
    {
      DoSetup();
    }

    m_canvasGroup.DOKill();
    // Immediate gives a zero-length tween, so the alpha changes at once.
    m_canvasGroup.DOFade( Visible ? 1.0f : 0.0f, Immediate ? 0.0f : 0.5f );
  }

  /// <summary>
  /// Creates the manager if none exists, then redraws when forced or when the manager's controller
  /// type differs from the one last drawn. A change to another controller of the same type is not
  /// redrawn here.
  /// </summary>
  void    CheckControllerType( bool ForceUpdate )
  {
    if( ControlContextManager.Instance == null )
      ControlContextManager.CreateControlContextManager();

    if( ForceUpdate )
    {
      UpdateButton();
    }
    //  Only update if the controller has changed!
    else if( ControlContextManager.Instance.ControllerType != m_oldControllerType )
    {
      UpdateButton();
    }
  }

  void    UpdateButton()
  {
    string                          buttonName = string.Empty;

    //  Set input string!
    switch( m_buttonAction )
    {
      // These names must match the Name entries of the loaded ControllerButtonSet; if none
      // matches, the sprite becomes null.
      case Action.Select:       buttonName = "A";             break;
      case Action.Cancel:       buttonName = "B";             break;
      case Action.Special:      buttonName = "Y";             break;

      case Action.Page_Left:    buttonName = "LeftTrigger";   break;
      case Action.Page_Right:   buttonName = "RightTrigger";  break;
      case Action.Tab_Left:     buttonName = "LeftBumper";    break;
      case Action.Tab_Right:    buttonName = "RightBumper";   break;

      case Action.Pause:        buttonName = "Pause";         break;

      case Action.Left:         buttonName = "Left";          break;
      case Action.Right:        buttonName = "Right";         break;

      case Action.Pause2:       buttonName = "Quit";          break;
    }

    if( buttonName != string.Empty )
    {
      //  Set the image, if found in the set
      m_image.sprite = ControlContextManager.Instance.ButtonSet.FindSpriteForInput( buttonName );
    }

    // Mouse mode shows the clickable button and controller mode shows the glyph image, never both.
    m_buttonObject.SetActive( ControlContextManager.Instance.UsingMouseAndKeyboard );
    m_controllerObject.SetActive( !ControlContextManager.Instance.UsingMouseAndKeyboard );

    if( m_removeFromLayoutInMouseMode && m_layoutElement )
    {
      // Ignoring layout lets a parent layout group close the gap left by the hidden prompt.
      m_layoutElement.ignoreLayout = ControlContextManager.Instance.UsingMouseAndKeyboard;
    }

    //  Update the controller type
    m_oldControllerType = ControlContextManager.Instance.ControllerType;
  }

  /// <summary>
  /// Sets the scale to 1.25 times the stored x scale (1 becomes 1.25), then tweens it to unit scale
  /// over half a second.
  /// </summary>
  void    FlashContolButton()
  {
    m_controllerObject.transform.DOKill();
    m_controllerObject.transform.localScale = new Vector3( m_imageOriginalScale * 1.25f, m_imageOriginalScale * 1.25f, 1.0f );

    m_controllerObject.transform.DOScale( Vector3.one, 0.5f );
  }
}
