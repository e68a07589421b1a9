/*
 * Singleton sprite overlay that dims the world: to half alpha over half a second for a promotion,
 * and to full alpha over two seconds on death. PromotionEnd restores the player's render layer and
 * hides the overlay again.
 */
using DG.Tweening;
using UnityEngine;

public class WorldBlanker : MonoBehaviour {
    private SpriteRenderer _mySpriteRenderer;
    public static WorldBlanker Instance;
    
    private void Awake() {
        if (Instance && Instance != this) {
            DestroyImmediate( gameObject);
        }else {
            Instance = this;
        }
    }

    void Start() {
        _mySpriteRenderer = GetComponent<SpriteRenderer>();
        _mySpriteRenderer.enabled = false;
        // A zero-length fade to alpha 0 makes later fades start from clear.
        _mySpriteRenderer.DOFade( 0f, 0f);
    }
    
    public void PromotionStart() {
        _mySpriteRenderer.enabled = true;
        _mySpriteRenderer.DOFade( 0.5f, 0.5f);
    }
    
    public void PromotionEnd() {
        PlayerControls.Instance.ChangeRenderLayer( false, PlayerAnimationController.LayerChange.LC_Capture, false);
        Reset();
    }
    
    public void PlayerDead() {
        _mySpriteRenderer.enabled = true;
        _mySpriteRenderer.DOFade( 1f, 2f);
    }
    
    private void Reset() {
        // Stops any running fade without completing it, so it can't override the reset alpha.
        _mySpriteRenderer.DOKill( false);
        _mySpriteRenderer.DOFade( 0f, 0f);
        _mySpriteRenderer.enabled = false;
    }
}
