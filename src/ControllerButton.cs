/*
 * Keeps an Image showing the controller glyph for one gameplay or UI action. Each frame it
 * compares the manager's controller type with the one it last drew and, when they differ, looks up
 * the action's sprite name in the manager's current button set. Calling UpdateButton directly
 * switches the action and redraws at once, creating the manager first if none exists.
 */
using UnityEngine;
using UnityEngine.UI;
using Rewired;

[RequireComponent( typeof(Image) )]
public class ControllerButton : MonoBehaviour
{
  public enum                                         Action
  {
    UI_Select,
    UI_Cancel,
    Fire_Primary,
    Fire_Secondary,
    Item_1,
    Item_2,
    Promote,
    Edit
  }

  public Action                                       buttonAction = Action.UI_Select;

  Image                                               m_image;

  /// <summary>
  /// Starts as the enum's first value, but Start forces a redraw, so the first drawn type is always
  /// recorded.
  /// </summary>
  ControllerType                                      m_oldControllerType;

  void    Start()
  {
    m_image = gameObject.GetComponent<Image>();

    CheckControllerType( true );
  }

  void    Update()
  {
    CheckControllerType( false );
  }

  public void   UpdateButton( Action newAction )
  {
    if( ControlContextManager.Instance == null )
      ControlContextManager.CreateControlContextManager();

    buttonAction = newAction;

    string                          buttonName = string.Empty;

    //  Set input string!
    switch( buttonAction )
    {
      case Action.UI_Select:        buttonName = "A";             break;
      case Action.UI_Cancel:        buttonName = "B";             break;
      case Action.Fire_Primary:     buttonName = "RightTrigger";  break;
      case Action.Fire_Secondary:   buttonName = "LeftTrigger";   break;
      case Action.Item_1:           buttonName = "LeftBumper";    break;
      case Action.Item_2:           buttonName = "RightBumper";   break;
      // Promote and Edit share the X glyph.
      case Action.Promote:          buttonName = "X";             break;
      case Action.Edit:             buttonName = "X";             break;
    }

    //  Set the image, if found in the set
    m_image.sprite = ControlContextManager.Instance.ButtonSet.FindSpriteForInput( buttonName );

    //  Update the controller type
    m_oldControllerType = ControlContextManager.Instance.ControllerType;
  }

  void    CheckControllerType( bool ForceUpdate )
  {
    if( ControlContextManager.Instance == null )
      ControlContextManager.CreateControlContextManager();

    if( ForceUpdate )
    {
      UpdateButton( buttonAction );
    }
    //  Only update if the controller has changed!
    else if( ControlContextManager.Instance.ControllerType != m_oldControllerType )
    {
      UpdateButton( buttonAction );
    }
  }
}
