// Stand-in for Rewired (Rewired): not the real plug-in; just what the game code calls.
using System;

namespace Rewired
{
    public enum ControllerType
    {
        Keyboard,
        Mouse,
        Joystick
    }

    public class Controller
    {
        public int id { get; private set; }
        public string name { get; private set; }
        public ControllerType type { get; private set; }

        internal Controller(int id, string name, ControllerType type)
        {
            this.id = id;
            this.name = name;
            this.type = type;
        }
    }

    public sealed class Joystick : Controller
    {
        readonly int m_vibrationMotorCount;

        internal Joystick(int id, string name, int vibrationMotorCount) : base(id, name, ControllerType.Joystick)
        {
            m_vibrationMotorCount = vibrationMotorCount;
        }

        public bool supportsVibration { get { return m_vibrationMotorCount > 0; } }
        public int vibrationMotorCount { get { return m_vibrationMotorCount; } }

        // There is no device here to shake.
        public void SetVibration(int motorIndex, float motorLevel)
        {
        }

        public void StopVibration()
        {
        }
    }

    // The maps (which element fires which action) are data of the input setup, not here: each controller a
    // player holds gets one map in category and layout "Default" that only keeps its on/off state. The host
    // sets actions directly, so maps don't filter them.
    public class ControllerMap
    {
        public bool enabled = true;
        internal readonly Controller controller;
        internal readonly string categoryName;
        internal readonly string layoutName;

        internal ControllerMap(Controller controller, string categoryName, string layoutName)
        {
            this.controller = controller;
            this.categoryName = categoryName;
            this.layoutName = layoutName;
        }
    }

    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public string name { get; private set; }
        public int controllerId { get; private set; }
        public ControllerType controllerType { get; private set; }

        public ControllerStatusChangedEventArgs(string name, int controllerId, ControllerType controllerType)
        {
            this.name = name;
            this.controllerId = controllerId;
            this.controllerType = controllerType;
        }
    }
}
