/*
 * Draws one coloured segment of the XP bar. Spawn caches its components, then sets colour, scale,
 * position at the holder's origin and size. It also moves the segment to first sibling so it is
 * drawn before the later siblings. Remove destroys it.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class ScoreBarChunk : MonoBehaviour {

    private Image _image;
    private RectTransform _rectTransform;

	void Start () {
		
	}
	
	void Update () {
		
	}

    private void Setup()
    {
        _image = GetComponent<Image>();
        _rectTransform = GetComponent<RectTransform>();
    }

    public void Spawn(float Length, float Width, Color Colour)
    {
        Setup();
        _image.color = Colour;
		transform.SetAsFirstSibling();
        _rectTransform.localScale = Vector2.one;
        _rectTransform.anchoredPosition = Vector2.zero;
        _rectTransform.sizeDelta = new Vector2(Length, Width);
    }

    public void Remove()
    {
        Destroy(gameObject);
    }
	
}
