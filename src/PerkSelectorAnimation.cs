/*
 * Cycles an Image through a sprite array, showing each sprite for _cycleTime seconds and wrapping
 * back to the first.
 */
using UnityEngine;
using UnityEngine.UI;

public class PerkSelectorAnimation : MonoBehaviour
{
    public Sprite[] _sprites;
    public float _cycleTime;
    
    private Image _image;
    private float _timer;
    private int _currentIndex;

    // Start is called before the first frame update
    void Start()
    {
        _image = GetComponent<Image>();
        _currentIndex = 0;
        SetImage(_currentIndex);
    }

    // Update is called once per frame
    void Update()
    {
        // Counts down; SetImage refills the timer, so with _cycleTime 0.2 the sprite changes about
        // every 0.2 seconds.
        _timer -= Time.deltaTime;
        if (_timer <= 0)
        {
            int newIndex = _currentIndex + 1;
            if (newIndex >= _sprites.Length)
            {
                newIndex = 0;
            }
            SetImage(newIndex);
        }
    }

    void SetImage(int Index)
    {
        _image.sprite = _sprites[Index];
        _currentIndex = Index;
        _timer = _cycleTime;
    }
}
