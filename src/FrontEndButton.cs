using UnityEngine;
using UnityEngine.UI;

public class FrontEndButton : MonoBehaviour
{
    [System.Serializable]
    public struct ButtonSet
    {
        public Sprite Base;
        public Sprite Highlight;
        public Sprite Disabled;
    }

    public ButtonSet[] m_imageSets;

    /// <summary>
    /// ColourIndex must be a valid index into m_imageSets.
    /// </summary>
    public void SetImages(int ColourIndex)
    {
        Image image = this.GetComponent<Image>();
        image.sprite = m_imageSets[ColourIndex].Base;

        var button = this.GetComponent<Button>();
        var state = button.spriteState;     // this is a copy of the struct

        state.highlightedSprite = m_imageSets[ColourIndex].Highlight;
        state.disabledSprite = m_imageSets[ColourIndex].Disabled;

        button.spriteState = state;         // assign back the struct with the modified sprite
    }
}
