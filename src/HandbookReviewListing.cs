/*
 * Shows a review card for one job environment once enough people have been rescued there, and
 * gives the card a slight random tilt and a random frame each time Setup runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandbookReviewListing : HandbookElement
{
    public JobEnvironment m_environment;
    //The index of the environment in the trigger list to set when we can show the reviews
    public int m_triggerIndex = 1;
    public Sprite[] _frameSprites;
    public Sprite[] _maskSprites;

    [Header("Component References")]
    public GameObject _review;
    public UnityEngine.UI.Image _maskImg;
    public UnityEngine.UI.Image _frameImg;
    RectTransform _rectTransform;


    public override void Setup()
    {
        _rectTransform = GetComponent<RectTransform>();
        _rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-1f, 1f)));
        // One index picks both sprites so frame and mask match; _maskSprites needs at least as
        // many entries as _frameSprites.
        int i = Random.Range(0, _frameSprites.Length);
        _frameImg.sprite = _frameSprites[i];
        _maskImg.sprite = _maskSprites[i];

        int promotionPoints = 1;
        // Thresholds: index 0 or 1 needs 1, 2 needs 5, 3 needs 25, 4 needs 60, and larger indexes
        // need 16 each, so index 5 needs 80.
        switch (m_triggerIndex)
        {
            case 0:
            case 1:
                promotionPoints = 1;
                break;
            case 2:
                promotionPoints = 5;
                break;
            case 3:
                promotionPoints = 25;
                break;
            case 4:
                promotionPoints = 60;
                break;
            default:
                promotionPoints = m_triggerIndex * 16;
                break;
        }


        // The comparison is strictly greater, so with index 2 the review appears from the sixth
        // rescue on.
        if(StatManager.Instance.GetTotalPeopleRescuedInAnEnvironment(m_environment) > promotionPoints)
        {
            _review.SetActive(true);
        }
        else
        {
            _review.SetActive(false);
        }
    }
}
