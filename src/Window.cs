/*
 * Tints a window's "light" and "glow" child sprites with a palette colour. Component lookups are
 * null-guarded and repeated in Initialise, so the window can be tinted before Start has run.
 */
using UnityEngine;

public class Window : MonoBehaviour
{
    SpriteRenderer _LightSprite;
    SpriteRenderer _ShaftSprite;

    // Start is called before the first frame update
    void Start()
    {
        GrabComponents();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Initialise(Color palette)
    {
        GrabComponents();

        if(_LightSprite)
            _LightSprite.color = palette;
        if (_ShaftSprite)
            _ShaftSprite.color = palette;
    }

    void GrabComponents()
    {
        if(!_LightSprite)
            _LightSprite = transform.Find("light").GetComponent<SpriteRenderer>();

        if (!_ShaftSprite)
            _ShaftSprite = transform.Find("glow").GetComponent<SpriteRenderer>();
    }
}
