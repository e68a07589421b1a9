/*
 * Makes a title flash by colouring every other character with a highlight colour and swapping
 * which half is coloured every _animSpeed seconds while active. The plain text stays in
 * _currentTitle and the tagged version is rebuilt from it.
 */
using UnityEngine;
using TMPro;

public class JobTitleAnimator : MonoBehaviour
{

    public float _animSpeed = 1.0f;
    public bool _startOn = false;


    private string _currentTitle = "default";
    public string _highlightHex;

    TextMeshProUGUI _title;

    private int _currentChar = 0;
    private float _timer = 0;
    bool _active = false;
    bool _updatedTitle = false;

    // Start is called before the first frame update
    void Start()
    {
        if(!_title)
            _title = GetComponent<TextMeshProUGUI>();

        // If UpdateTitle ran before Start, the label already holds tagged text, so it is not read
        // back as the title.
        if (!_updatedTitle)
        {
            _currentTitle = _title.text;
        }

        HighlightLetter();

        Animate(_startOn);
    }

    // Update is called once per frame
    void Update()
    {
        if (_active == false) return;

        _timer -= Time.deltaTime;
        if (_timer <= 0)
        {
            _currentChar += 1;
            // _currentChar only toggles between 0 and 1, the two phases of the alternation.
            if (_currentChar > 1)
            {
                _currentChar = 0;
            }

            HighlightLetter();
        }
    }

    public void UpdateTitle(string NewTitle)
    {
        _currentTitle = NewTitle;
        _currentChar = 0;
        _updatedTitle = true;

        if (!_title)
            _title = GetComponent<TextMeshProUGUI>();

        HighlightLetter();
    }

    public void Animate(bool On)
    {
        _active = On;
    }

    void HighlightLetter()
    {
        string newString = string.Empty;

        for (int i = 0; i < _currentTitle.Length; ++i)
        {
            // Example: in phase 0 characters 0, 2 and 4 are tagged; in phase 1 characters 1, 3 and
            // 5.
            if ((i + _currentChar) % 2 == 0)
            {
                newString += "<color=#";
                newString += _highlightHex;
                newString += ">";
                newString += _currentTitle.Substring(i, 1);
                newString += "</color>";
            }
            else
            {
                newString += _currentTitle.Substring(i, 1);
            }
        }

        _title.text = newString;
        // Rebuilding restarts the timer, so a title change delays the next swap by a full period.
        _timer = _animSpeed;
    }
}
