// Stand-in for the Unity engine (UnityEngine.EventSystems): not the real engine; just what the game code calls.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public class UIBehaviour : MonoBehaviour
    {
    }

    // Keeps the selection; no input module drives it here, the game code and the host select.
    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> s_systems = new List<EventSystem>();

        GameObject m_selected;
        bool m_selecting;

        public static EventSystem current
        {
            get
            {
                s_systems.RemoveAll(s => s == null);
                return s_systems.Count > 0 ? s_systems[0] : null;
            }
        }

        public GameObject currentSelectedGameObject
        {
            get { return m_selected; }
        }

        public bool alreadySelecting
        {
            get { return m_selecting; }
        }

        protected virtual void OnEnable()
        {
            s_systems.Add(this);
        }

        protected virtual void OnDisable()
        {
            s_systems.Remove(this);
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            if (m_selecting)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            if (selected == m_selected)
            {
                return;
            }
            m_selecting = true;
            m_selected = selected;
            // The object selected before gets no OnDeselect in this stub, while Unity sends it one
            // before it selects the new object.
            if (selected != null)
            {
                BaseEventData data = new BaseEventData(this);
                foreach (ISelectHandler handler in selected.GetComponents<ISelectHandler>())
                {
                    Behaviour b = handler as Behaviour;
                    if (b == null || b.isActiveAndEnabled)
                    {
                        handler.OnSelect(data);
                    }
                }
            }
            m_selecting = false;
        }
    }
}
