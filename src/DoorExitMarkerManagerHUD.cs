using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks the open ways out of the current room: each open door or elevator gets a marker after its
/// own delay, placed over it on screen and kept inside the screen's edge.
/// </summary>
public class DoorExitMarkerManagerHUD : MonoBehaviour
{
    public static DoorExitMarkerManagerHUD Instance;

    [Header("Prefabs")]
    public RectTransform m_markerPrefab;

    [Header("Values")]
    [Tooltip("How far in from the screen's edge a marker stays, as a share of the screen")]
    public float m_screenEdge = 0.05f;

    private class Marker
    {
        public Entrance Entrance;
        public float Delay;
        public RectTransform Rect;
    }

    private List<Marker> m_markers = new List<Marker>();

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    private void Update()
    {
        if (GameGlobals.Instance.InAnyMenu())
        {
            return;
        }

        for (int i = 0; i < m_markers.Count; i++)
        {
            Marker marker = m_markers[i];

            if (marker.Delay > 0.0f)
            {
                marker.Delay -= Time.deltaTime;
                continue;
            }

            // A way out that has shut again, or gone, shows no marker.
            bool show = marker.Entrance && marker.Entrance.IsOpen;
            if (marker.Rect.gameObject.activeSelf != show)
            {
                marker.Rect.gameObject.SetActive(show);
            }

            if (show)
            {
                Vector3 viewport = CameraMover.Instance.m_camera.WorldToViewportPoint(marker.Entrance.transform.position);
                Vector2 anchor = new Vector2(Mathf.Clamp(viewport.x, m_screenEdge, 1.0f - m_screenEdge),
                                             Mathf.Clamp(viewport.y, m_screenEdge, 1.0f - m_screenEdge));
                marker.Rect.anchorMin = anchor;
                marker.Rect.anchorMax = anchor;
                marker.Rect.anchoredPosition = Vector2.zero;
            }
        }
    }

    /// <summary>
    /// A second call for the same way out restarts its delay.
    /// </summary>
    public void SetMarkerForEntrance(Entrance entrance, float Delay)
    {
        for (int i = 0; i < m_markers.Count; i++)
        {
            if (m_markers[i].Entrance == entrance)
            {
                m_markers[i].Delay = Delay;
                m_markers[i].Rect.gameObject.SetActive(false);
                return;
            }
        }

        Marker marker = new Marker();
        marker.Entrance = entrance;
        marker.Delay = Delay;
        marker.Rect = Instantiate<RectTransform>(m_markerPrefab, transform.position, transform.rotation);
        marker.Rect.SetParent(transform, false);
        marker.Rect.gameObject.SetActive(false);

        m_markers.Add(marker);
    }

    public void SwitchOffAllMarkers()
    {
        for (int i = 0; i < m_markers.Count; i++)
        {
            Destroy(m_markers[i].Rect.gameObject);
        }
        m_markers.Clear();
    }
}
