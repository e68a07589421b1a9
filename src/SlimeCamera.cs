/*
 * Renders the main camera's view, filtered by this camera's own culling mask, into a screen-sized
 * render texture and feeds that texture to the slime sprite's material. Start saves the mask,
 * creates the texture and activates the slime. LateUpdate copies the main camera again each frame,
 * then restores the target texture and culling mask that CopyFrom overwrote.
 */
using UnityEngine;

public class SlimeCamera : MonoBehaviour
{
    #region Public

    [Header("Handles")]
    public Camera _mainCamera;
    public GameObject _slime;

    [Space(5)]
    [Header("Debug")]
    [SerializeField]
    private RenderTexture _renderTexture;
    #endregion

    #region Private
    private Camera _camera;
    private Material _slimeMaterial;
    private SpriteRenderer _spriteRenderer;

    private int _cullingMask;
    #endregion

    // Use this for initialization
    void Start()
    {
        _camera = GetComponent<Camera>();
        _cullingMask = _camera.cullingMask;
        _camera.CopyFrom(_mainCamera);

        _renderTexture = new RenderTexture(Screen.width, Screen.height, 24);
        _camera.targetTexture = _renderTexture;

        _slime.SetActive(true);
        _spriteRenderer = _slime.GetComponent<SpriteRenderer>();
        _slimeMaterial = _spriteRenderer.material;
    }

    private void LateUpdate()
    {
        _camera.CopyFrom(_mainCamera);
        _camera.targetTexture = _renderTexture;
        _camera.cullingMask = _cullingMask;

        _slimeMaterial.SetTexture("_SourceNewTex_1", _renderTexture);
        _spriteRenderer.material = _slimeMaterial;
    }
}
