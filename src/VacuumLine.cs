/*
 * Draws one animated streak inside the vacuum cone with DOTween. Start(width, length) shows the
 * line and begins a loop: CreateLine randomises a three-point line and fades it in, then
 * FadeOutLine fades it out and calls CreateLine again. Stop kills the running tweens, which ends
 * the loop, and hides the line.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]
public class VacuumLine : MonoBehaviour
{
    private LineRenderer _line;
    private float _width;
    private float _length;

    private Color2 _fadeOutColour;
    private Color2 _fadeInColour;
    public float _greyScaleMin = 0.4f;
    public float _greyScaleMax = 0.7f;

    private void Start()
    {
        // Start(float, float) relies on _line, so it works only after Unity has run this Start.
        _line = GetComponent<LineRenderer>();
        _line.enabled = false;
        _fadeOutColour = new Color2(new Color(_greyScaleMin, _greyScaleMin, _greyScaleMin, 0.0f), new Color(_greyScaleMin, _greyScaleMin, _greyScaleMin, 0.0f));
    }

    void Update()
    {

    }

    private void CreateLine()
    {
        float tempAngle = 90.0f + UnityEngine.Random.Range(-_width, _width);
        float tempLength = UnityEngine.Random.Range(_length * 0.7f, _length * 1.0f);
        // With length 10, the tip lands 7 to 10 units out. The back length is scaled by 0.1, so
        // the tail lands 0.1 to 4 units out. Both lie on the same random angle within ±_width
        // degrees of up.
        float tempBackLength = UnityEngine.Random.Range(_length * 0.1f, _length * 4.0f);
        Vector2 tempPosition = new Vector2((tempLength * Mathf.Cos(tempAngle * Mathf.Deg2Rad)), (tempLength * Mathf.Sin(tempAngle * Mathf.Deg2Rad)));
        Vector2 tempBackPosition = new Vector2((tempBackLength * 0.1f * Mathf.Cos(tempAngle * Mathf.Deg2Rad)), (tempBackLength * 0.1f * Mathf.Sin(tempAngle * Mathf.Deg2Rad)));
        _line.positionCount = 3;
        _line.SetPosition(0, tempBackPosition);
        _line.SetPosition(1, tempBackPosition + ((tempPosition - tempBackPosition) * 0.5f));
        _line.SetPosition(2, tempPosition);

        float tempGrey = UnityEngine.Random.Range(_greyScaleMin, _greyScaleMax);

        _fadeInColour = new Color2(new Color(tempGrey, tempGrey, tempGrey, 0.5f), new Color(tempGrey, tempGrey, tempGrey, 0.5f));
        _fadeOutColour = new Color2(new Color(tempGrey, tempGrey, tempGrey, 0.0f), new Color(tempGrey, tempGrey, tempGrey, 0.0f));

        _line.DOColor(_fadeOutColour, _fadeInColour, 0.1f).SetDelay(UnityEngine.Random.Range(0.0f, 0.5f)).OnComplete(FadeOutLine);
    }

    private void FadeOutLine()
    {
        _line.DOColor(_fadeInColour, _fadeOutColour, 0.1f).OnComplete(CreateLine);
    }

    public void Start(float Width, float Length)
    {
        _width = Width;
        _length = Length;

        _line.enabled = true;

        // A zero-length tween makes the line fully transparent before the first fade-in.
        _line.DOColor(_fadeOutColour, _fadeOutColour, 0.0f);
        CreateLine();
    }

    public void Stop()
    {
        _line.DOKill(); _line.enabled = false;
    }
}
