/*
 * One lookup entry in a button set: an input name and its sprite.
 */
using UnityEngine;

[System.Serializable]
public class ControllerButtonImagePair
{
  public string                               Name;
  public Sprite                               ButtonSprite;
}
