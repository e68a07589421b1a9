using UnityEngine;

public class WallCollision : MonoBehaviour
{
    public BoxCollider2D m_baseCollision;
    public BoxCollider2D m_shotCollision;

    /// <summary>
    /// Sets both collider widths to 32 units per size step while keeping their heights; for
    /// example, size 3 gives 96.
    /// </summary>
    public void SetSize(int size)
    {
        m_baseCollision.size = new Vector2(size * 32, m_baseCollision.size.y);
        m_shotCollision.size = new Vector2(size * 32, m_shotCollision.size.y);
    }
}
