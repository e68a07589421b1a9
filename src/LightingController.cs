/*
 * Controls the darkness around the player: a vignette sprite on this object, a heavier child
 * vignette, and the player's SFLight intensity. TurnOn and TurnOff fade the vignette and tween the
 * light between its high and low intensities, while LateUpdate keeps the object centred on the
 * player's body. All light tweens share the id "lightTween", so each change kills the previous one
 * before starting its own. Awake keeps one instance and destroys later copies.
 */
using DG.Tweening;
using UnityEngine;

public class LightingController : MonoBehaviour
{
    #region public

    public static LightingController Instance;
    public bool VignetteOn { get; private set; }

    [Header("Timing")]
    public float LightenTime = 2f;
    public float DarkenTime = 1f;
    
    [Header("Vignette")]
    public float Intensity = 0.3f;

    [Header("Player Light")]
    public float LightIntensityLow = 0.1f;
    public float LightIntensityHigh = 0.5f;
    public SFLight PlayerLight;
    #endregion

    #region private
    private SpriteRenderer _vignette;
    private Material _vignetteMaterial;
    private SpriteRenderer _heavyVignette;
    private Vector3 _position;

    [SerializeField]
    private Camera _camera;
    #endregion

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        _vignette = GetComponent<SpriteRenderer>();
        // The vignette starts transparent and the light low, matching the off state VignetteOn
        // reports by default.
        _vignette.DOFade(0f, 0f);

        PlayerLight.intensity = LightIntensityLow;

        // Needs a child named HeavyVignette with a SpriteRenderer; it starts transparent and only
        // TurnOutTheLights changes it.
        _heavyVignette = transform.Find("HeavyVignette").GetComponent<SpriteRenderer>();
        _heavyVignette.DOFade(0f, 0f);
    }

    private void LateUpdate()
    {
        if (PlayerControls.Instance)
        {
            if (!_vignette)
            {
                _vignette = GetComponent<SpriteRenderer>();
                _vignette.DOFade(0f, 0f);
            }
            else
            {
                _position = PlayerControls.Instance.CentreBody;
                // Keeps this object's own depth so only X and Y follow the player.
                _position.z = transform.position.z;
                transform.position = _position;
            }
        }
    }

    public void TemporaryTurnOffLight()
    {
        // Kills the light tween without completing it, so an ongoing fade cannot raise the
        // intensity again after it is zeroed.
        DOTween.Kill("lightTween", false);
        PlayerLight.intensity = 0f;
    }

    public void TurnOff(bool Immediate)
    {
        if (_vignette)
        {
            _vignette.DOKill();
            DOTween.Kill("lightTween", false);
            if (Immediate)
            {
                //Turn off instantly
                _vignette.DOFade(0f, 0f)
                         .SetDelay(0.05f);
                // Zero duration with a 0.05 second delay sets the light to its low value just
                // after this call rather than during it.
                DOTween.To(() => PlayerLight.intensity, x => PlayerLight.intensity = x, LightIntensityLow, 0f)
                       .SetDelay(0.05f)
                       .SetId("lightTween");
            }
            else
            {
                //Animate fade out
                _vignette.DOFade(0f, LightenTime);
                DOTween.To(() => PlayerLight.intensity, x => PlayerLight.intensity = x, LightIntensityLow, LightenTime)
                       .SetId("lightTween");
            }
        }

        VignetteFlasher.Instance.SetShotFlash(false);

        VignetteOn = false;
    }

    public void TurnOn()
    {
        if (_vignette)
        {
            _vignette.DOKill();
            DOTween.Kill("lightTween", false);
            _vignette.DOFade(Intensity, DarkenTime);
            DOTween.To(() => PlayerLight.intensity, x => PlayerLight.intensity = x, LightIntensityHigh, DarkenTime)
                   .SetId("lightTween");
        }

        VignetteFlasher.Instance.SetShotFlash(true);

        VignetteOn = true;
    }

    public void TurnOffPlayerLight()
    {
        PlayerLight.gameObject.SetActive(false);
    }

    public void TurnOutTheLights(bool lightsOut)
    {
        _heavyVignette.DOFade(lightsOut ? 1f : 0f, 0.5f);
    }
}
