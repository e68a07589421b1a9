/*
 * Copies the colour of the assigned colourSource renderer onto this object's own sprite once at
 * Start, skipping if either is missing, then disables itself.
 */
using UnityEngine;

public class GrabColourFrom : MonoBehaviour
{

    public SpriteRenderer colourSource;

    // Use this for initialization
    void Start()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite != null && colourSource != null)
        {
            sprite.color = colourSource.color;
        }

        this.enabled = false;
    }

}
