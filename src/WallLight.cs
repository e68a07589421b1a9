using UnityEngine;

public class WallLight : MonoBehaviour
{
    SpriteRenderer _LightSprite;

    // Start is called before the first frame update
    void Start()
    {
        GrabComponents();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    /// <summary>
    /// Safe to call before Start; it grabs components itself so the colour is applied on first use.
    /// </summary>
    public void Initialise(Color palette)
    {
        GrabComponents();

        if (_LightSprite)
            _LightSprite.color = palette;
    }

    /// <summary>
    /// A "light" child is required; Find returning null would throw.
    /// </summary>
    void GrabComponents()
    {
        if (!_LightSprite)
            _LightSprite = transform.Find("light").GetComponent<SpriteRenderer>();
    }
}
