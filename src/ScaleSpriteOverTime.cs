/*
 * Tweens the object's uniform scale to FinalScale over TimeToScale seconds with a cubic ease-out,
 * once when it starts.
 */
using DG.Tweening;
using UnityEngine;

public class ScaleSpriteOverTime : MonoBehaviour
{
    private bool _startedScale = false;

    public float FinalScale = 1f;
    public float TimeToScale = 1f;

    // Use this for initialization
    void Start()
    {
        if (!_startedScale)
        {
            transform.DOScale(FinalScale, TimeToScale).SetEase(Ease.OutCubic);
            _startedScale = true;
        }
    }
}
