/*
 * Once at Start, tints this object's sprite with the RGB of its direct parent's SpriteRenderer,
 * then disables itself.
 */
using UnityEngine;

public class InheritParentColour : MonoBehaviour
{

    [Tooltip("Select this to also inherit the alpha from the parent color")]
    [SerializeField]
    private bool includeAlpha;

    // Use this for initialization
    void Start()
    {
        SpriteRenderer parent = transform.parent.GetComponent<SpriteRenderer>();
        SpriteRenderer me = GetComponent<SpriteRenderer>();
        if (parent != null)
        {
            float r = parent.color.r;
            float g = parent.color.g;
            float b = parent.color.b;
            float a = 0f;
            // With includeAlpha off the sprite keeps its own alpha so only the hue changes; with
            // it on, the parent's alpha is copied too.
            if (includeAlpha == false)
            {
                a = me.color.a;
            }
            else
            {
                a = parent.color.a;
            }

            me.color = new Color(r, g, b, a);
        }

        this.enabled = false;
    }

}
