/*
 * Shows one star at a level from 0 to the last HUD star colour: a level above zero swaps in the
 * full sprite, the colour follows the level, and an optional promotion overlay grows and fades
 * out.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class LevelUpStar : MonoBehaviour
{
    [Header("Images")]
    public Sprite m_full;
    public Sprite m_empty;

    [Header("Handles"), Space(5)]
    public RectTransform _promotedTransform;
    public CanvasGroup _promotedGroup;
    public Image _promotedImage;

    Image _image;
    RectTransform _rectTransform;

    int _level = 0;

    private void Start()
    {
        if(!_image)
            _image = GetComponent<Image>();
        _rectTransform = GetComponent<RectTransform>();
    }

    void SetColor()
    {
        if (!_image)
            _image = GetComponent<Image>();

        _promotedImage.color = LevelUpScreenHUD.Instance._starLevel[_level];

        if (_image.sprite == m_full)
        {
            // A full star never takes colour 0; at level 0 it uses colour 1.
            _image.color = LevelUpScreenHUD.Instance._starLevel[Mathf.Max(_level, 1)];
        }
        else
        {
            _image.color = LevelUpScreenHUD.Instance._starLevel[_level];
        }

        _promotedGroup.alpha = 0;
    }

    void MidAnimate()
    {
        _rectTransform.DOScale(1, 0.25f);
    }

    public void SetLevel(int Level, bool Animate = false)
    {
        // Clamping keeps the index valid: with 4 colours, level 7 becomes 3 and -1 becomes 0.
        _level = Mathf.Clamp(Level, 0, LevelUpScreenHUD.Instance._starLevel.Length-1);
        if (!_image)
            _image = GetComponent<Image>();

        if (_level > 0)
        {
            _image.sprite = m_full;
        }

        SetColor();

        if (Animate)
        {
            _promotedTransform.DOScale(4, 0.5f);
            _promotedGroup.alpha = 1;
            _promotedGroup.DOFade(0, 0.5f);
        }
    }
}
