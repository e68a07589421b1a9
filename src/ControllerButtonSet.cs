/*
 * Holds one controller type's name-to-sprite table. FindSpriteForInput scans it in order and
 * returns the first exact name match, or null when nothing matches.
 */
using UnityEngine;

[System.Serializable]
public class ControllerButtonSet : MonoBehaviour
{
  public ControllerButtonImagePair[]            Buttons;

  public Sprite   FindSpriteForInput( string input )
  {
    for( int i = 0; i < Buttons.Length; i++ )
    {
      if( Buttons[i].Name == input )
      {
        return Buttons[i].ButtonSprite;
      }
    }

    return null;
  }
}
