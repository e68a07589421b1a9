using DG.Tweening;
using UnityEngine;

/// <summary>
/// A mark a shot leaves on a wall; the room fades out the oldest once it holds too many.
/// </summary>
public class BulletHole : MonoBehaviour
{
    public float m_fadeOutTime = 0.5f;

    /// <summary>
    /// Fades the mark to nothing and then destroys it; with no sprite it goes at once.
    /// </summary>
    public void TotallyFadeOut()
    {
        SpriteRenderer sprite = GetComponent<SpriteRenderer>();
        if (sprite)
        {
            sprite.DOKill(false);
            sprite.DOFade(0f, m_fadeOutTime).OnComplete(() => Destroy(gameObject));
        }
        else
        {
            Destroy(gameObject);
        }
    }
}
