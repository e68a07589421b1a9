/*
 * Adds three sprite effects: flashing by toggling _FlashAmount on a per-object copy of the
 * Silhouette material, a hop up and back with a bounce, and a drop in from above. Flashing is
 * stepped in Update, while bouncing and dropping use DOTween chains whose completion callbacks
 * clear the Bouncing and DroppingIn flags.
 */
using DG.Tweening;
using UnityEngine;

public class SimpleSpriteEffects : MonoBehaviour
{    
    #region public

    public bool Flashing { get; private set; }

    [Header("Flashing")]
    public float _flashTime = 0.02f;
    public Color _flashColour = Color.clear;
    
    [Space(10)]
    [Header("Bouncing")]
    public float bounceTime = 0.5f;
    public float bounceHeight = 40f;
    #endregion

    #region private
    private SpriteRenderer mySprite;

    private float flashTimer;
    private bool flashOn;

    private bool bouncing;
    private float bounceSettleY;

    private bool droppingIn;

    private Material startMaterial;
    private Material silhouetteMaterial;
    #endregion

    private void Start()
    {
        mySprite = GetComponent<SpriteRenderer>();
        if (mySprite)
        {
            startMaterial = mySprite.material;

            // A copy, so changing _FlashAmount here leaves other objects using the asset
            // unchanged; it needs a Silhouette material under Resources and a parent for its name.
            silhouetteMaterial = new Material(Resources.Load("Silhouette") as Material);
            silhouetteMaterial.renderQueue = startMaterial.renderQueue;
            silhouetteMaterial.name += "_" + transform.parent.gameObject.name;
            // HideAndDontSave keeps this material out of the scene, so OnDestroy destroys it by
            // hand.
            silhouetteMaterial.hideFlags = HideFlags.HideAndDontSave;
            silhouetteMaterial.SetColor("_FlashColor", _flashColour);

            mySprite.material = silhouetteMaterial;
        }
    }

    private void OnDestroy()
    {
        if (silhouetteMaterial)
        {
            Destroy(silhouetteMaterial);
        }
    }

    private void Update()
    {
        if (Flashing)
        {
            flashTimer += Time.deltaTime;
            // Toggles every _flashTime seconds, so 0.02 gives 25 full flash cycles a second;
            // frames longer than that toggle only once per frame.
            if (flashTimer >= _flashTime)
            {
                flashTimer = 0f;
                flashOn = !flashOn;
                if (flashOn)
                {
                    silhouetteMaterial.SetFloat("_FlashAmount", 1);
                }
                else
                {
                    silhouetteMaterial.SetFloat("_FlashAmount", 0);
                }
            }
        }
    }

    #region Flashing

    public void StartFlashing()
    {
        Flashing = true;

        // Starting the timer full makes the next Update switch the flash on at once.
        flashTimer = _flashTime;
        flashOn = false;
    }

    public void StopFlashing()
    {
        silhouetteMaterial.SetFloat("_FlashAmount", 0);

        Flashing = false;
    }

    #endregion

    #region Bouncing

    public void StartBounce()
    {
        // The settle height is stored only on the first bounce, so a bounce restarted mid-air
        // still returns to the original height.
        if (!bouncing)
        {
            bouncing = true;
            bounceSettleY = transform.localPosition.y;
        }
        // bounceHeight is an absolute local Y, not an offset from the current position.
        transform.DOLocalMoveY(bounceHeight, bounceTime / 2f).SetEase(Ease.OutQuint).OnComplete(MidBounce);
    }

    private void MidBounce()
    {
        transform.DOLocalMoveY(bounceSettleY, bounceTime / 2f).SetEase(Ease.OutBounce).OnComplete(EndBounce);
    }

    private void EndBounce()
    {
        bouncing = false;
    }

    public bool Bouncing
    {
        get { return bouncing; }
    }

    #endregion

    #region Dropping

    public void DropIn()
    {
        // Starts at local Y 200 with local Z reset to 0, then bounces down to local Y 0 over one
        // second.
        transform.localPosition = new Vector3(transform.localPosition.x, 200f, 0f);
        transform.DOLocalMoveY(0f, 1f).SetEase(Ease.OutBounce).OnComplete(EndDropIn);
        droppingIn = true;
    }

    private void EndDropIn()
    {
        droppingIn = false;
    }

    public bool DroppingIn
    {
        get { return droppingIn; }
    }

    #endregion

}
