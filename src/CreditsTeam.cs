/*
 * Drops a row of team images into place one after another. Start parks each image far below and
 * squashed, and SwitchOn moves each back to y zero, then springs its scale to one.
 */
using DG.Tweening;
using UnityEngine;

public class CreditsTeam : MonoBehaviour
{
    public RectTransform[] m_images;

    void Start()
    {
        for (int i = 0; i < m_images.Length; ++i)
        {
            m_images[i].anchoredPosition = new Vector2(m_images[i].anchoredPosition.x, -1100);
            m_images[i].localScale = new Vector2(0.5f, 1.5f);
        }
    }

    public void SwitchOn()
    {
        // The turn numbers set the order: image 1 drops first, then 4, 2, 3 and 0, so at least
        // five images are needed.
        SetupImage(0, 5);
        SetupImage(1, 1);
        SetupImage(2, 3);
        SetupImage(3, 4);
        SetupImage(4, 2);
    }

    void SetupImage(int image, int turn)
    {
        float INITIAL_DELAY = 0.5f;
        float TURN_TIME = 0.25f;
        float FLIP_TIME = 0.25f;
        float SCALE_TIME = 0.5f;

        // Example: turn 3 moves after 0.25 * 3 + 0.5 = 1.25 s, and its scale starts at 1.5 s, once
        // the move is done.
        m_images[image].DOLocalMoveY(0, FLIP_TIME).SetEase(Ease.Linear).SetDelay((TURN_TIME * turn) + INITIAL_DELAY);
        m_images[image].DOScaleY(1, SCALE_TIME).SetEase(Ease.OutElastic).SetDelay((TURN_TIME * turn) + FLIP_TIME + INITIAL_DELAY);
        m_images[image].DOScaleX(1, SCALE_TIME).SetEase(Ease.OutElastic).SetDelay((TURN_TIME * turn) + FLIP_TIME + INITIAL_DELAY);
    }
}
