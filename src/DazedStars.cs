/*
 * SetTarget starts LateUpdate following the target at m_offset, and the stars destroy themselves
 * once the target object is destroyed. SetVisible switches all child renderers.
 */
using UnityEngine;

/// <summary>
/// Stars circling a dazed head. Follows its target and removes itself once the target is gone.
/// </summary>
public class DazedStars : MonoBehaviour
{
    public Vector2 m_offset;

    private Transform m_target;
    /// <summary>
    /// Kept apart from m_target, so stars never given a target wait instead of being destroyed as
    /// if their target had died.
    /// </summary>
    private bool m_hasTarget;
    private Renderer[] m_renderers;

    private void LateUpdate()
    {
        if (!m_hasTarget)
        {
            return;
        }

        if (!m_target)
        {
            Destroy(gameObject);
            return;
        }

        transform.position = (Vector2)m_target.position + m_offset;
    }

    public void SetTarget(Transform target)
    {
        m_target = target;
        m_hasTarget = target != null;
    }

    public void SetVisible(bool visible)
    {
        if (m_renderers == null)
        {
            m_renderers = GetComponentsInChildren<Renderer>(true);
        }

        for (int i = 0; i < m_renderers.Length; i++)
        {
            m_renderers[i].enabled = visible;
        }
    }
}
