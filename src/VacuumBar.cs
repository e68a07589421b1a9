/*
 * Drives a HUD gauge for the vacuum weapon's heat. SetCurrentValue turns a current and maximum
 * value into a fill fraction, shows it as a percentage and rotates the fill, mask and marker.
 * Above 80% it raises OverheatWarning, fades in a warning label that follows the player and turns
 * on the overheat sound. Freeze fades an ice overlay in or out. SetUp runs in Start, or earlier if
 * a value arrives before Start.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class VacuumBar : MonoBehaviour
{
    public static VacuumBar Instance;

    [Header("Handles")]
    public RectTransform _fillMask;
    public RectTransform _fill;
    public RectTransform _marker;
    public TextMeshProUGUI _warning;
    public TextMeshProUGUI _percentage;
    public Image _ice;
    public Image _coldBar;

    [Header("Values")]
    public float _warnRotMin;
    public float _warnRotMax;
    public float _warnRotSpeed;
    public float _warnScaleMax;
    public float _warnScaleSpeed;
    public Vector2 _warnOffset;

    private CanvasGroup _canvasGroup;
    /// <summary>
    /// Stored current and maximum are compared by value; a full current value means the bar reads
    /// 0%.
    /// </summary>
    float maxValue;
    float currentValue;
    Vector2 maxFill;
    bool _setup;
    RectTransform _warnTransform;

    public bool OverheatWarning { get; private set; }

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        SetUp();
    }

    void Update()
    {
        _warning.transform.position = PlayerControls.Instance.MessagePosition();
    }

    void WobbleLeft()
    {
        // Each wobble and scale tween starts its opposite when it finishes, so the pair loops for
        // as long as the tweens are not killed.
        _warnTransform.DOLocalRotate(new Vector3(0f, 0f, _warnRotMin), _warnRotSpeed).OnComplete(WobbleRight);
    }

    void WobbleRight()
    {
        _warnTransform.DOLocalRotate(new Vector3(0f, 0f, _warnRotMax), _warnRotSpeed).OnComplete(WobbleLeft);
    }

    void ScaleUp()
    {
        _warnTransform.DOScale(Vector2.one * _warnScaleMax, _warnScaleSpeed).OnComplete(ScaleDown);
    }

    void ScaleDown()
    {
        _warnTransform.DOScale(Vector2.one, _warnScaleSpeed).OnComplete(ScaleUp);
    }

    void SetUp()
    {
        _canvasGroup = GetComponent<CanvasGroup>();

        // A zero-length fade applies the alpha at once: the group becomes visible and the ice
        // overlays hidden.
        _canvasGroup.DOFade(1f, 0f);
        _warnTransform = _warning.GetComponent<RectTransform>();
        _warnTransform.rotation = Quaternion.Euler(0f, 0f, 0f);
        _ice.DOFade(0f, 0f);
        _coldBar.DOFade(0f, 0f);

        ScaleUp();
        _setup = true;

        OverheatWarning = false;
    }

    void FadeIn()
    {
        _canvasGroup.DOKill();
        _canvasGroup.DOFade(1f, 0.25f);
    }

    void FadeOut()
    {
        // Only fades out when the value is back at maximum, after a 0.5 s delay.
        if (currentValue != maxValue)
            return;

        _canvasGroup.DOKill();
        _canvasGroup.DOFade(0f, 0.5f).SetDelay(0.5f);
    }

    void UpdateNewHUD(float Percentage)
    {
        // Example: max 10, current 3 gives 0.7, shown as "70%" and rotated by (1 − 0.7) × 90 =
        // 27°, the fill at −27° and the mask at +27°.
        _percentage.text = ((int)(Percentage * 100)).ToString() + "%";

        float rotation = (1f - Percentage) * 90f;
        _fill.localRotation = Quaternion.Euler(0f, 0f, -rotation);
        _fillMask.localRotation = Quaternion.Euler(0f, 0f, rotation);
        _marker.localRotation = _fillMask.localRotation;

        // Runs on every update, so the overheat sound is set on or off each time the value
        // changes.
        if (Percentage > 0.8f)
        {
            OverheatWarning = true;
            _warning.DOFade(1f, 0.1f);
            AudioManager.Instance.PlayerWeaponOverheat(true);
        }
        else
        {
            OverheatWarning = false;
            _warning.DOFade(0f, 0.1f);
            AudioManager.Instance.PlayerWeaponOverheat(false);
        }
    }

    public void SetMaxValue(float Value)
    {
        maxValue = Value;
        // Passing the new maximum as the current value resets the gauge to 0% without fading it
        // in. This is skipped if the stored current value already equals the new maximum.
        SetCurrentValue(Value, false);
    }

    public void SetCurrentValue(float CurrentValue, bool Show = true)
    {
        // Repeating the same value does nothing, which also avoids fading in and restarting the
        // warning and sound.
        if (CurrentValue == currentValue)
        {
            return;
        }

        if (!_setup)
            SetUp();

        float percentage = 1f - (CurrentValue / maxValue);

        currentValue = CurrentValue;

        if (Show)
        {
            FadeIn();
            UpdateNewHUD(percentage);
        }
        else
        {
            UpdateNewHUD(percentage);
        }
    }

    public void Freeze(bool On)
    {
        // Ends any running ice fades first, so a quick on/off switch does not leave two fades
        // working against each other.
        _ice.DOKill();
        _coldBar.DOKill();
        if (On)
        {
            _ice.DOFade(1f, 0.5f);
            _coldBar.DOFade(1f, 0.5f);
        }
        else
        {
            _ice.DOFade(0f, 0.5f);
            _coldBar.DOFade(0f, 0.5f);
        }
    }
}
