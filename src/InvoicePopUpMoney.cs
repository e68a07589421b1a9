/*
 * Pops a money image: Start hides it at zero width, and Fire shows a random sprite from the job
 * results, stretches it to twice its width, then springs it back to its start width.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class InvoicePopUpMoney : MonoBehaviour
{
    float m_startScale;
    Image m_image;

    public bool Fired { get; private set; }

    // Start is called before the first frame update
    void Start()
    {
        m_startScale = transform.localScale.x;
        transform.DOScaleX(0, 0);
        m_image = GetComponent<Image>();
        m_image.enabled = false;
    }

    public void Fire(Menus.JobResults jobResults, int delayOffset)
    {
        Fired = true;
        m_image.enabled = true;
        m_image.sprite = jobResults.m_sprites[Random.Range(0, jobResults.m_sprites.Length)];
        transform.DOKill();
        // Each delayOffset step adds 0.25 s, so offset 2 starts the stretch at 0.5 s.
        transform.DOScaleX(m_startScale * 2, 0.25f).SetDelay(delayOffset * 0.25f).SetEase(Ease.OutCubic).OnComplete(SnapBack);
    }

    public void SnapBack()
    {
        transform.DOKill();
        transform.DOScaleX(m_startScale, 0.5f).SetEase(Ease.OutElastic);
    }
}
