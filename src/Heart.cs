/*
 * Runs short DOTween animations on one sprite object: a heart that rises, grows and fades, or a
 * small piece that pops up, falls and spins while fading. Each animation entry point runs Setup if
 * needed, activates the object, kills its running tweens and resets transform and colour. Both
 * animations end by deactivating the object through SwitchOff.
 */
using DG.Tweening;
using UnityEngine;

public class Heart : MonoBehaviour
{
    #region Private
    private SpriteRenderer mySprite;
    /// <summary>
    /// Captured in Setup and restored by each animation, because the explosion leaves the object
    /// rotated 180 degrees.
    /// </summary>
    private Quaternion defaultRotation;
    private Vector2 startPosition;
    #endregion

    #region Const
    public const float MOVE_AMOUNT = 40f;
    #endregion

    private void Start()
    {
        // Setup also switches the object off, so it stays hidden until an animation starts; the
        // guard skips this if an animation already ran Setup before Start.
        if (!mySprite)
        {
            Setup();
        }
    }

    private void Update()
    {
    }

    private void Setup()
    {
        mySprite = GetComponent<SpriteRenderer>();
        defaultRotation = transform.rotation;
        SwitchOff();
    }

    public void AnimateLargeHeartUp(Vector2 Position, Color Colour)
    {
        if (!mySprite)
        {
            Setup();
        }

        gameObject.SetActive(true);
        // Killing old tweens first stops an unfinished earlier run from firing its SwitchOff or
        // moving the object during this one.
        mySprite.DOKill();
        transform.DOKill();
        transform.position = Position;
        transform.rotation = defaultRotation;
        transform.localScale = Vector3.one;
        mySprite.color = Colour;
        // A zero-duration fade forces alpha to fully opaque at once, overriding the alpha of
        // Colour and the faded state left by the last run.
        mySprite.DOFade(1f, 0f);
        transform.DOScale(new Vector3(2f, 2f, 1f), 0.5f).SetDelay(0.5f);
        // Rises 75 units over one second while, after a half-second delay, the scale doubles and
        // the alpha fades; the fade's completion hides the object.
        transform.DOMoveY(Position.y + 75f, 1f);
        mySprite.DOFade(0f, 0.5f).SetDelay(0.5f).OnComplete(SwitchOff);
    }

    public void AnimateSmallExplosion(Vector2 Position, Color Colour)
    {
        if (!mySprite)
        {
            Setup();
        }

        gameObject.SetActive(true);
        mySprite.DOKill();
        transform.DOKill();
        startPosition = Position;
        transform.position = Position;
        transform.rotation = defaultRotation;
        transform.localScale = new Vector3(0.5f, 0.5f, 1f);
        mySprite.color = Colour;
        mySprite.DOFade(1f, 0f);
        // Target X is the start offset by a random value in [-MOVE_AMOUNT, MOVE_AMOUNT]; a roll of
        // 10 gives 10 - 40, so x - 30.
        transform.DOMoveX(startPosition.x + Random.Range(0f, MOVE_AMOUNT * 2f) - MOVE_AMOUNT, 0.75f).SetEase(Ease.OutQuad);
        // Rises 40 to 80 units in 0.25 seconds, then FallDown takes over Y while the X move,
        // rotation and fade run on to 0.75 seconds.
        transform.DOMoveY(startPosition.y + Random.Range(0f, MOVE_AMOUNT) + MOVE_AMOUNT, 0.25f).SetEase(Ease.OutCirc).OnComplete(FallDown);
        transform.DORotate(new Vector3(0f, 0f, 180f), 0.75f);
        mySprite.DOFade(0f, 0.75f).OnComplete(SwitchOff);
    }

    private void FallDown()
    {
        // Lands MOVE_AMOUNT below the spawn point after 0.25 + 0.5 = 0.75 seconds, in step with
        // the fade that hides the object.
        transform.DOMoveY(startPosition.y - MOVE_AMOUNT, 0.5f).SetEase(Ease.InCirc);
    }

    private void SwitchOff()
    {
        gameObject.SetActive(false);
    }
}
