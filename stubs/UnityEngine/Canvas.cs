// Stand-in for the Unity engine (UnityEngine): not the real engine; just what the game code calls.

namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        int m_sortingOrder;

        /// <summary>
        /// Stored only. In Unity it orders a root canvas, or a nested one with overrideSorting,
        /// within its sorting layer.
        /// </summary>
        public int sortingOrder
        {
            get { return m_sortingOrder; }
            set { m_sortingOrder = value; }
        }
    }

    public class CanvasGroup : Behaviour
    {
        /// <summary>
        /// These settings are only stored here. In Unity, alpha multiplies the alpha of the
        /// graphics under the group, and interactable and blocksRaycasts switch input off for them,
        /// unless a lower group sets ignoreParentGroups.
        /// </summary>
        float m_alpha = 1f;
        bool m_interactable = true;
        bool m_blocksRaycasts = true;
        bool m_ignoreParentGroups;

        public float alpha
        {
            get { return m_alpha; }
            set { m_alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_interactable; }
            set { m_interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_blocksRaycasts; }
            set { m_blocksRaycasts = value; }
        }

        public bool ignoreParentGroups
        {
            get { return m_ignoreParentGroups; }
            set { m_ignoreParentGroups = value; }
        }
    }

    // A Transform with a rectangle: the anchors sit in the parent's rectangle (none when the
    // parent is a plain Transform), anchoredPosition is the pivot's offset from them.
    public class RectTransform : Transform
    {
        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_sizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin
        {
            get { return m_anchorMin; }
            set { KeepPosition(() => m_anchorMin = value); }
        }

        public Vector2 anchorMax
        {
            get { return m_anchorMax; }
            set { KeepPosition(() => m_anchorMax = value); }
        }

        public Vector2 pivot
        {
            get { return m_pivot; }
            set { KeepPosition(() => m_pivot = value); }
        }

        public Vector2 sizeDelta
        {
            get { return m_sizeDelta; }
            set { KeepPosition(() => m_sizeDelta = value); }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 p = localPosition;
                return new Vector2(p.x, p.y) - AnchorReference();
            }
            set
            {
                Vector2 p = value + AnchorReference();
                localPosition = new Vector3(p.x, p.y, localPosition.z);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 position = anchoredPosition;
                m_sizeDelta -= offset;
                anchoredPosition = position + Vector2.Scale(offset, Vector2.one - m_pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 position = anchoredPosition;
                m_sizeDelta += offset;
                anchoredPosition = position + Vector2.Scale(offset, m_pivot);
            }
        }

        // In local space: the pivot at the origin.
        public Rect rect
        {
            get
            {
                Vector2 size = m_sizeDelta + Vector2.Scale(m_anchorMax - m_anchorMin, ParentRect().size);
                return new Rect(-Vector2.Scale(size, m_pivot), size);
            }
        }

        Rect ParentRect()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect != null ? parentRect.rect : new Rect(0f, 0f, 0f, 0f);
        }

        Vector2 AnchorReference()
        {
            Rect p = ParentRect();
            Vector2 anchor = m_anchorMin + Vector2.Scale(m_anchorMax - m_anchorMin, m_pivot);
            return p.position + Vector2.Scale(anchor, p.size);
        }

        // Changing the anchors, pivot or size keeps anchoredPosition, as the engine does.
        void KeepPosition(System.Action change)
        {
            Vector2 position = anchoredPosition;
            change();
            anchoredPosition = position;
        }
    }
}
