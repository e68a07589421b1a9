/*
 * Singleton that flashes whichever vignette effect, UI Image or SpriteRenderer is on its object.
 * Start hides each one, Flash tweens them up to the current flash value, and FlashDown tweens them
 * back to zero.
 */
using DG.Tweening;
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.UI;

public class VignetteFlasher : MonoBehaviour
{
    public static VignetteFlasher Instance;

    private VignetteAndChromaticAberration _vignette;

    private Image _image;

    private SpriteRenderer _sprite;
    private float _flashValue;

    public float FlashUpTime = 0.5f;
    public float FlashDownTime = 0.5f;
    public float FlashIntensity = 0.1f;

    private void Awake()
    {
        // A duplicate destroys its whole GameObject, which keeps the first instance.
        if (Instance && Instance != this)
        {
            DestroyImmediate(this.gameObject);
            return;
        }

        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        _vignette = GetComponent< VignetteAndChromaticAberration >();

        if(_vignette)
        {
            // The vignette's designed intensity becomes the flash peak. Without a vignette, the
            // peak stays 0 until SetShotFlash(true) sets it.
            _flashValue = _vignette.intensity;
            _vignette.intensity = 0f;
        }

        _image = GetComponent<Image>();
        if(_image)
        {
            _image.DOFade(0f, 0f);
        }

        _sprite = GetComponent<SpriteRenderer>();

        if(_sprite)
        {
            _sprite.DOFade(0f, 0f);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Flash()
    {
        // Does nothing when screen flash is turned off in the saved options.
        if (!SaveManager.Save.Options.m_Screenflash)
            return;

        if(_vignette)
        {
            // Each target's OnComplete calls FlashDown, so a flash lasts FlashUpTime plus
            // FlashDownTime, which is 1 s with the defaults.
            DOTween.To(() => _vignette.intensity, x => _vignette.intensity = x, _flashValue, FlashUpTime).OnComplete(FlashDown);
        }
        if(_image)
        {
            _image.DOKill();
            _image.DOFade(_flashValue, FlashUpTime).OnComplete(FlashDown);
        }

        if(_sprite)
        {
            _sprite.DOKill();
            _sprite.DOFade(_flashValue, FlashUpTime).OnComplete(FlashDown);
        }
    }

    /// <summary>
    /// Overwrites the peak. Turning it off makes later flashes invisible, and the vignette's
    /// captured intensity is not restored.
    /// </summary>
    public void SetShotFlash(bool On)
    {
        if (On)
        {
            _flashValue = FlashIntensity;
        }
        else
        {
            _flashValue = 0f;
        }
    }

    private void FlashDown()
    {
        if (_vignette)
        {
            DOTween.To(() => _vignette.intensity, x => _vignette.intensity = x, 0f, FlashDownTime);
        }

        if (_image)
        {
            _image.DOFade(0f, FlashDownTime);
        }

        if (_sprite)
        {
            _sprite.DOFade(0f, FlashDownTime);
        }
    }
}
