/*
 * Animates one heart in the lives display. SetIndex places the heart by its position in the row,
 * raises its draw order and turns it on, optionally staggered by index. TurnOn grows the heart to
 * three times size, then snaps it back with an elastic ease and fades in the background; TurnOff
 * swaps to a broken heart, grows it and fades it away. Remove fades the whole heart out, destroys
 * it and has the lives HUD relayout.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class PlayerLife : MonoBehaviour
{
    public Image myHeart;
    public Sprite BrokenHeart;
    [SerializeField] bool _on;
    int _index;
    RectTransform _rectTransform;
    Image _background;
    Sprite _fullHeart;
    Canvas _childHeartCanvas;
    private CanvasGroup m_canvasGroup;

    void Start ()
    {
        Assign();
	}

    public void TurnOn(bool Delay = false)
    {
        // The animation plays only on an off-to-on change; _on is set either way.
        if (_on == false)
        {
            float Delayed = 0.0f;

            if (Delay)
            {
                // Hearts appear one after another: index 0 waits 2 seconds, index 2 waits 4.
                Delayed = (_index + 1) * 1.0f + 1.0f;
            }

            myHeart.sprite = _fullHeart;
            myHeart.DOKill();
            myHeart.transform.DOKill();
            myHeart.DOFade(1f, 0.5f);
            myHeart.transform.localScale = Vector3.zero;
            myHeart.transform.DOScale(Vector2.one * 3.0f, 0.5f).SetDelay(Delayed).SetEase(Ease.OutQuad).OnComplete(SnapBack);
        }

        _on = true;
    }

    public void TurnOff()
    {
        if (_on)
        {
            myHeart.DOKill();
            myHeart.transform.DOKill();
            // After a half-second delay the sprite turns broken and grows over a second, while the
            // fade starts at one second.
            myHeart.transform.DOScale(Vector3.one * 3.0f, 1.0f).SetEase(Ease.Linear).SetDelay(0.5f).OnStart(SetBrokenHeart);
            myHeart.DOFade(0.0f, 0.5f).SetDelay(1.0f);
        }

        _on = false;
    }
    
	public void SetIndex(int Index, bool Delay)
    {
        _index = Index;
        Assign();
        transform.localPosition = Vector3.zero;
        // Adds the index to the child canvas's sorting order so later hearts draw above earlier
        // ones.
        _childHeartCanvas.sortingOrder += Index;
        _rectTransform = GetComponent<RectTransform>();
        // Hearts sit 60 units apart: index 0 at x = -10, index 1 at 50.
        _rectTransform.anchoredPosition = new Vector2(_index * 60.0f - 10.0f, 0.0f);
        _rectTransform.localScale = Vector3.one * 1.5f;
        TurnOn(Delay);
    }

    public void Remove()
    {
        m_canvasGroup.DOKill();
        myHeart.transform.DOKill();
        m_canvasGroup.DOFade(0.0f, 1.0f).OnComplete(EndRemove);
        myHeart.transform.DOScale(Vector3.one * 3.0f, 1.0f).SetEase(Ease.Linear);
    }

    public void GameOver()
    {
        m_canvasGroup.DOKill();
        m_canvasGroup.DOFade(0.0f, 0.5f).SetDelay(2.0f);
    }

    private void SetBrokenHeart()
    {
        myHeart.sprite = BrokenHeart;
    }

    void SnapBack()
    {
        _background.DOKill();
        myHeart.transform.DOKill();
        myHeart.transform.DOScale(Vector3.one, 0.5f).SetEase(Ease.OutElastic);
        _background.DOFade(1.0f, 1.0f).SetDelay(0.5f);
    }

    void Assign()
    {
        // Runs once, whether Start or SetIndex comes first; _fullHeart keeps the heart sprite as
        // it was before any swap to BrokenHeart.
        if (_background != null)
            return;

        _background = GetComponent<Image>();
        _fullHeart = myHeart.sprite;
        _childHeartCanvas = myHeart.GetComponent<Canvas>();
        m_canvasGroup = GetComponent<CanvasGroup>();
    }

    private void EndRemove()
    {
        // Destroy takes effect at the end of the frame, so this heart still exists while the lives
        // HUD updates.
        Destroy(gameObject);
        PlayerLivesHUD.Instance.UpdateSizePosition();
    }
}
