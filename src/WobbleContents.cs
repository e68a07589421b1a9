/*
 * While its "suckable" child is being sucked, shakes _contents back and forth between two points
 * offset by _maxWobble from where it started, each short tween starting the next from its
 * OnComplete. When sucking stops it tweens the contents back, and Reset kills the tweens and snaps
 * them home.
 */
using UnityEngine;
using DG.Tweening;

public class WobbleContents : MonoBehaviour
{
    public Transform _contents;
    public Vector2 _maxWobble;

    private Suckable _suckable;

    private Vector3 _defaultPosition;
    
    private Vector3 _leftPosition;
    private Vector3 _rightPosition;

    private bool _wobblingLeft;
    private bool _wobbling;

    // Start is called before the first frame update
    void Start()
    {
        _suckable = transform.Find("suckable").GetComponent<Suckable>();

        if (_contents == null)
        {
            _contents = transform;
        }

        // Positions are world positions taken once; for _maxWobble (0.1, 0.05) and a start of (2,
        // 1, 0) the ends are (1.9, 0.95, 0) and (2.1, 1.05, 0).
        _defaultPosition = _contents.position;
        _leftPosition = _defaultPosition - (Vector3)_maxWobble;
        _rightPosition = _defaultPosition + (Vector3)_maxWobble;

        // The random start picks the side of the first swing, since SwitchDirection flips the flag
        // before moving.
        _wobblingLeft = Random.Range(0, 2) == 1;
    }

    // Update is called once per frame
    void Update()
    {
        // Unity's null check also catches a destroyed Suckable, after which the component turns
        // itself off.
        if (!_suckable)
        {
            enabled = false;
            return;
        }

        if (_suckable.BeingSucked)
        {
            if (!_wobbling)
            {
                SwitchDirection();
            }
        }
        else
        {
            if (_wobbling)
            {
                _wobbling = false;
                _contents.DOMove(_defaultPosition, 0.05f).SetEase(Ease.Linear).OnComplete(Reset);
            }
        }
    }

    private void SwitchDirection()
    {
        _wobbling = true;
        _wobblingLeft = !_wobblingLeft;

        float _interval = Random.Range(0.04f, 0.06f);

        if (_wobblingLeft)
        {
            _contents.DOMove(_leftPosition, _interval).SetEase(Ease.InOutBounce).OnComplete(SwitchDirection);
        }
        else
        {
            _contents.DOMove(_rightPosition, _interval).SetEase(Ease.InOutBounce).OnComplete(SwitchDirection);
        }
    }

    private void Reset(){
        _wobbling = false;
        _contents.DOKill();
        _contents.position = _defaultPosition;
    }
}
