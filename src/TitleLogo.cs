using UnityEngine;
using DG.Tweening;

public class TitleLogo : MonoBehaviour {
    // Start is called before the first frame update
    void Start() {
        // Needs a CanvasGroup on this object; alpha starts at 0 and rises to 1 over one second.
        CanvasGroup cg = GetComponent<CanvasGroup>();
        cg.alpha = 0;
        cg.DOFade(1.0f, 1.0f);
    }
}
