// Stand-in for Rewired (Rewired): not the real plug-in; just what the game code calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    // Reads only what the host sets with SetButton/SetAxis. A change made during frame N (or between
    // frames N and N+1) is seen from frame N+1 on, as input is sampled at the start of a frame.
    public class Player
    {
        class ButtonState
        {
            public bool previous;
            public bool current;
            public int changedFrame = -1;

            public bool Value
            {
                get { return Time.frameCount > changedFrame ? current : previous; }
            }
        }

        readonly Dictionary<string, ButtonState> m_buttons = new Dictionary<string, ButtonState>();
        readonly Dictionary<string, float> m_axes = new Dictionary<string, float>();

        public int id { get; private set; }
        public ControllerHelper controllers { get; private set; }

        internal Player(int id)
        {
            this.id = id;
            controllers = new ControllerHelper(this);
        }

        public bool GetButton(string actionName)
        {
            ButtonState state;
            return m_buttons.TryGetValue(actionName, out state) && state.Value;
        }

        public bool GetButtonDown(string actionName)
        {
            ButtonState state;
            return m_buttons.TryGetValue(actionName, out state) && state.current && !state.previous
                && Time.frameCount == state.changedFrame + 1;
        }

        public float GetAxis(string actionName)
        {
            float value;
            return m_axes.TryGetValue(actionName, out value) ? value : 0f;
        }

        // Host side: press or release an action's button on one of this player's controllers
        // (default: its first one).
        public void SetButton(string actionName, bool down, Controller from = null)
        {
            from = controllers.Source(from);
            ButtonState state;
            if (!m_buttons.TryGetValue(actionName, out state))
            {
                state = new ButtonState();
                m_buttons[actionName] = state;
            }
            bool seen = state.Value;
            if (seen == down && state.current == down)
            {
                return;
            }
            state.previous = seen;
            state.current = down;
            state.changedFrame = Time.frameCount;
            if (down)
            {
                controllers.lastActive = from;
            }
        }

        // Host side: hold an axis at a value (-1..1) until set again.
        public void SetAxis(string actionName, float value, Controller from = null)
        {
            from = controllers.Source(from);
            m_axes[actionName] = Mathf.Clamp(value, -1f, 1f);
            if (value != 0f)
            {
                controllers.lastActive = from;
            }
        }

        public class ControllerHelper
        {
            readonly Player m_player;
            readonly List<Controller> m_controllers = new List<Controller>();
            readonly List<Joystick> m_joysticks = new List<Joystick>();
            internal Controller lastActive;

            public MapHelper maps { get; private set; }

            internal ControllerHelper(Player player)
            {
                m_player = player;
                maps = new MapHelper();
            }

            public IList<Joystick> Joysticks { get { return m_joysticks.AsReadOnly(); } }

            public bool hasMouse
            {
                get { return m_controllers.Contains(ReInput.controllers.Mouse); }
                set
                {
                    if (value)
                    {
                        AddController(ReInput.controllers.Mouse, false);
                    }
                    else
                    {
                        RemoveController(ReInput.controllers.Mouse);
                    }
                }
            }

            public Controller GetLastActiveController()
            {
                // Unlike Rewired, where this follows real device input, the stub reports only the
                // controller named by the last SetButton press or nonzero SetAxis, and null before
                // any or after that controller is removed.
                return lastActive;
            }

            public void AddController(Controller controller, bool removeFromOtherPlayers)
            {
                if (controller == null || m_controllers.Contains(controller))
                {
                    return;
                }
                if (removeFromOtherPlayers)
                {
                    foreach (Player other in ReInput.players.GetPlayers())
                    {
                        if (other != m_player)
                        {
                            other.controllers.RemoveController(controller);
                        }
                    }
                }
                m_controllers.Add(controller);
                if (controller is Joystick)
                {
                    m_joysticks.Add((Joystick)controller);
                }
                maps.Add(new ControllerMap(controller, "Default", "Default"));
            }

            internal void RemoveController(Controller controller)
            {
                if (!m_controllers.Remove(controller))
                {
                    return;
                }
                if (controller is Joystick)
                {
                    m_joysticks.Remove((Joystick)controller);
                }
                maps.RemoveOf(controller);
                if (lastActive == controller)
                {
                    lastActive = null;
                }
            }

            internal Controller Source(Controller from)
            {
                if (from == null)
                {
                    if (m_controllers.Count == 0)
                    {
                        throw new InvalidOperationException("Rewired player " + m_player.id + " holds no controller");
                    }
                    return m_controllers[0];
                }
                if (!m_controllers.Contains(from))
                {
                    throw new InvalidOperationException("Rewired player " + m_player.id + " does not hold " + from.name);
                }
                return from;
            }

            public class MapHelper
            {
                readonly List<ControllerMap> m_maps = new List<ControllerMap>();

                internal MapHelper()
                {
                }

                public IEnumerable<ControllerMap> GetAllMaps(ControllerType controllerType)
                {
                    return m_maps.FindAll(m => m.controller.type == controllerType);
                }

                public void SetMapsEnabled(bool state, ControllerType controllerType, string categoryName, string layoutName)
                {
                    foreach (ControllerMap map in m_maps)
                    {
                        if (map.controller.type == controllerType && map.categoryName == categoryName && map.layoutName == layoutName)
                        {
                            map.enabled = state;
                        }
                    }
                }

                internal void Add(ControllerMap map)
                {
                    m_maps.Add(map);
                }

                internal void RemoveOf(Controller controller)
                {
                    m_maps.RemoveAll(m => m.controller == controller);
                }
            }
        }
    }
}
