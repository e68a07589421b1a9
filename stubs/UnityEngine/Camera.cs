// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.

namespace UnityEngine
{
    // An orthographic camera looking down its forward axis; it maps points, it draws nothing.
    public class Camera : Behaviour
    {
        float m_orthographicSize = 5f;
        float m_nearClipPlane = 0.3f;
        int m_cullingMask = -1;
        RenderTexture m_targetTexture;

        public float orthographicSize
        {
            get { return m_orthographicSize; }
            set { m_orthographicSize = value; }
        }

        public float nearClipPlane
        {
            get { return m_nearClipPlane; }
            set { m_nearClipPlane = value; }
        }

        public int cullingMask
        {
            get { return m_cullingMask; }
            set { m_cullingMask = value; }
        }

        public RenderTexture targetTexture
        {
            get { return m_targetTexture; }
            set { m_targetTexture = value; }
        }

        public int pixelWidth
        {
            get { return m_targetTexture != null ? m_targetTexture.width : Screen.width; }
        }

        public int pixelHeight
        {
            get { return m_targetTexture != null ? m_targetTexture.height : Screen.height; }
        }

        public float aspect
        {
            get { return pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f; }
        }

        // Takes the other camera's settings and its place, as the engine does.
        public void CopyFrom(Camera other)
        {
            m_orthographicSize = other.m_orthographicSize;
            m_nearClipPlane = other.m_nearClipPlane;
            m_cullingMask = other.m_cullingMask;
            m_targetTexture = other.m_targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
            gameObject.layer = other.gameObject.layer;
        }

        /// <summary>
        /// Draws nothing, unlike Unity, which renders the camera's view into targetTexture or onto
        /// the screen.
        /// </summary>
        public void Render()
        {
        }

        /// <summary>
        /// Always maps as an orthographic camera. A Unity camera is perspective unless orthographic
        /// is set, and then maps through its field of view.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = m_orthographicSize;
            float halfWidth = m_orthographicSize * aspect;
            Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = m_orthographicSize;
            float halfWidth = m_orthographicSize * aspect;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f, (local.y / halfHeight + 1f) * 0.5f, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
        }
    }
}
