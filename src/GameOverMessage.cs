/*
 * Full-screen game-over panel dressed from the current environment's end graphics. Start stretches
 * it over its parent, caches the canvas group and WarpText children, then hides it at once.
 * SwitchOn reactivates it, swaps in background and foreground sprites, recolours particles and
 * runs a DOTween sequence: background fades in after 0.5 s while drifting from y -30 to 30 over 6
 * s, the canvas group fades in after 1 s, and the title drops from y 435 back to its layout
 * position after 2 s, starting particles when it lands. SwitchOff fades, stops particles and
 * deactivates the object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using DG.Tweening;

public class GameOverMessage : MonoBehaviour
{
    public static GameOverMessage Instance;

    public SpriteRenderer _background;
    public Transform _gameOverTransform;
    public Image[] _foreground;
    public ParticleSystem _particles;

    CanvasGroup _canvasGroup;

    private WarpText[] m_warpTexts;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(this.gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    void Start()
    {
        RectTransform rect = this.GetComponent<RectTransform>();
        rect.offsetMin = Vector2.zero;
        rect.offsetMax = Vector2.zero;
        rect.localScale = Vector3.one;

        _canvasGroup = GetComponent<CanvasGroup>();
        m_warpTexts = transform.GetComponentsInChildren<WarpText>();
        SwitchOff(true);
    }

    void StartParticles()
    {
        if (!_particles.isPlaying)
            _particles.Play();
    }

    public void SwitchOn()
    {
        gameObject.SetActive(true);

        _background.sprite = EnvironmentManager.Instance.EndGraphics.background;

        // Every slot is hidden first, so slots without a matching non-null piece stay hidden; e.g.
        // 4 slots and 2 pieces leave slots 2 and 3 off.
        for (int i = 0; i < _foreground.Length; i++)
        {
            if (_foreground[i] != null)
                _foreground[i].gameObject.SetActive(false);

            //Skip slots beyond the number of foreground pieces available
            if (i >= EnvironmentManager.Instance.EndGraphics.foregroundPieces.Length)
            {
                continue;
            }

            if (_foreground[i] != null && EnvironmentManager.Instance.EndGraphics.foregroundPieces[i] != null)
            {
                _foreground[i].sprite = EnvironmentManager.Instance.EndGraphics.foregroundPieces[i];
                _foreground[i].SetNativeSize();
                _foreground[i].gameObject.SetActive(true);
            }

        }

        // MainModule writes through to the particle system, but startColor is a copy, so it is
        // edited and assigned back.
        ParticleSystem.MainModule main = _particles.main;
        ParticleSystem.MinMaxGradient grad = main.startColor;
        grad.colorMin = EnvironmentManager.Instance.EndGraphics.particleColourRange[0];
        grad.colorMax = EnvironmentManager.Instance.EndGraphics.particleColourRange[1];
        main.startColor = grad;
        // Snaps the background to transparent so the delayed fade always starts from zero.
        _background.DOFade(0, 0);

        float delay = 0.5f;

        _background.DOFade(1, 2).SetDelay(delay);
        _background.transform.DOLocalMoveY(-30,0f);
        _background.transform.DOLocalMoveY(30, 6f);

        // Records the designed resting y before moving the title up to 435, so the bounce returns
        // it there.
        float yHold = _gameOverTransform.localPosition.y;
        _gameOverTransform.localPosition = new Vector3(_gameOverTransform.localPosition.x, 435, 0);
        _gameOverTransform.DOLocalMoveY(yHold, 1f).SetEase(Ease.OutBounce).SetDelay(2f).OnComplete(StartParticles);

        _canvasGroup.DOFade(1, .15f).SetDelay(1).SetEase(Ease.Linear);
    }

    public void SwitchOff(bool Immediate)
    {
        float speed = 1f;

        // Immediate gives zero-length fades, so Start can hide the panel without a visible
        // transition.
        if (Immediate)
            speed = 0;

        _canvasGroup.DOFade(0, speed);
        _background.enabled = true;
        _background.DOFade(0, speed);
        _particles.Stop();
        gameObject.SetActive(false);

    }
    /// <summary>
    /// Toggles all cached WarpText components together every 0.025 s until the coroutine is
    /// stopped; relies on Start having filled m_warpTexts.
    /// </summary>
    IEnumerator ActivateTextWarp()
    {
        yield return new WaitForEndOfFrame();

        bool on = true;
        while (true)
        {
            foreach (WarpText w in m_warpTexts)
                w.enabled = on;

            yield return new WaitForSeconds(0.025f);
            on = !on;
        }
    }

}
