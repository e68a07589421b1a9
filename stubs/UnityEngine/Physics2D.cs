// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.

namespace UnityEngine
{
    // No physics simulation: bodies and colliders hold their values; queries find nothing.
    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return new Collider2D[0];
        }
    }

    public class Rigidbody2D : Component
    {
        float m_mass = 1f;
        Vector2 m_velocity;

        public float mass
        {
            get { return m_mass; }
            set { m_mass = value; }
        }

        public Vector2 velocity
        {
            get { return m_velocity; }
            set { m_velocity = value; }
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
        }

        /// <summary>
        /// Moves the transform at once in this stub; in Unity, MovePosition moves the body during
        /// the next physics step, and the position property reads the body rather than the
        /// transform.
        /// </summary>
        public void MovePosition(Vector2 position)
        {
            this.position = position;
        }

        // A force acts for one physics step, which is a frame here.
        public void AddForce(Vector2 force)
        {
            m_velocity += force / m_mass * Time.deltaTime;
        }
    }

    public class Collider2D : Behaviour
    {
        Vector2 m_offset;

        public Vector2 offset
        {
            get { return m_offset; }
            set { m_offset = value; }
        }
    }

    public class BoxCollider2D : Collider2D
    {
        Vector2 m_size = Vector2.one;

        public Vector2 size
        {
            get { return m_size; }
            set { m_size = value; }
        }
    }

    public class CircleCollider2D : Collider2D
    {
        float m_radius = 0.5f;

        public float radius
        {
            get { return m_radius; }
            set { m_radius = value; }
        }
    }

    public class CapsuleCollider2D : Collider2D
    {
    }

    public class PolygonCollider2D : Collider2D
    {
        Vector2[][] m_paths = new Vector2[1][] { new Vector2[0] };

        public int pathCount
        {
            get { return m_paths.Length; }
            set
            {
                int old = m_paths.Length;
                System.Array.Resize(ref m_paths, value);
                for (int i = old; i < value; i++)
                {
                    m_paths[i] = new Vector2[0];
                }
            }
        }

        public void SetPath(int index, Vector2[] points)
        {
            m_paths[index] = (Vector2[])points.Clone();
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;
    }

    // Reported by the physics step, which does not run here.
    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts = new ContactPoint2D[0];

        public GameObject gameObject
        {
            get { return collider != null ? collider.gameObject : null; }
        }

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public class AreaEffector2D : Behaviour
    {
        float m_forceAngle;

        public float forceAngle
        {
            get { return m_forceAngle; }
            set { m_forceAngle = value; }
        }
    }
}
