using UnityEngine;
using JetFistGames.RetroTVFX;

/// <summary>
/// Renders UI with the same orthographic zoom as the main camera.
/// </summary>
public class UICamera : MonoBehaviour
{
    public static UICamera Instance;

    public Camera m_mainCamera;
    private Camera m_camera;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        m_camera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void LateUpdate()
    {
        // LateUpdate picks up zoom changes made in this frame's Update.
        m_camera.orthographicSize = m_mainCamera.orthographicSize;
    }

    /// <summary>
    /// Needs a CRTEffect on this same object.
    /// </summary>
    public void CRTEffect(bool On)
    {
        ((Behaviour)GetComponent<CRTEffect>()).enabled = On;
    }
}
