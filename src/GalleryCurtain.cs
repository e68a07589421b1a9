/*
 * Replays the Curtain animation from its start and forwards its two other calls to the gallery.
 */
using UnityEngine;

public class GalleryCurtain : MonoBehaviour
{
    public Gallery m_gallery;

    public void PlayCurtain()
    {

        var animator = GetComponent<Animator>();
        animator.Play("Curtain", -1, 0);
    }

    public void SwapArtwork()
    {
        m_gallery.Anim_SwapArtwork();
    }

    public void AnimationComplete()
    {
        m_gallery.Anim_Complete();
    }
}
