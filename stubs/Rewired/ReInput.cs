// Stand-in for Rewired (Rewired): not the real plug-in; just what the game code calls.
using System;
using System.Collections.Generic;

namespace Rewired
{
    // Two players as the game's input setup has (0: the hunter, 1: the ghost). The keyboard and mouse
    // belong to player 0; no joystick is connected until the host connects one.
    public static class ReInput
    {
        const int c_playerCount = 2;

        static PlayerHelper s_players;
        static ControllerHelper s_controllers;

        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static bool isReady { get { return true; } }

        public static PlayerHelper players
        {
            get { Init(); return s_players; }
        }

        public static ControllerHelper controllers
        {
            get { Init(); return s_controllers; }
        }

        static void Init()
        {
            if (s_players != null)
            {
                return;
            }
            s_controllers = new ControllerHelper();
            s_players = new PlayerHelper();
            s_players.all[0].controllers.AddController(s_controllers.Keyboard, false);
            s_players.all[0].controllers.AddController(s_controllers.Mouse, false);
        }

        // Host side: plug in a joystick. It goes to the first player that holds none.
        public static Joystick ConnectJoystick(string name, int vibrationMotorCount = 2)
        {
            Init();
            Joystick joystick = new Joystick(s_controllers.nextJoystickId++, name, vibrationMotorCount);
            s_controllers.joysticks.Add(joystick);
            foreach (Player player in s_players.all)
            {
                if (player.controllers.Joysticks.Count == 0)
                {
                    player.controllers.AddController(joystick, false);
                    break;
                }
            }
            return joystick;
        }

        // Host side: unplug a joystick.
        public static void DisconnectJoystick(Joystick joystick)
        {
            Init();
            if (!s_controllers.joysticks.Remove(joystick))
            {
                return;
            }
            foreach (Player player in s_players.all)
            {
                player.controllers.RemoveController(joystick);
            }
            if (ControllerDisconnectedEvent != null)
            {
                ControllerDisconnectedEvent(new ControllerStatusChangedEventArgs(joystick.name, joystick.id, joystick.type));
            }
        }

        // Host side: back to the start state (fresh players, no joysticks, no listeners), for test isolation.
        public static void Reset()
        {
            s_players = null;
            s_controllers = null;
            ControllerDisconnectedEvent = null;
        }

        public sealed class PlayerHelper
        {
            internal readonly List<Player> all = new List<Player>();

            internal PlayerHelper()
            {
                for (int i = 0; i < c_playerCount; i++)
                {
                    all.Add(new Player(i));
                }
            }

            public Player GetPlayer(int playerId)
            {
                return playerId >= 0 && playerId < all.Count ? all[playerId] : null;
            }

            internal IList<Player> GetPlayers()
            {
                return all.AsReadOnly();
            }
        }

        public sealed class ControllerHelper
        {
            internal readonly List<Joystick> joysticks = new List<Joystick>();
            internal int nextJoystickId;

            internal ControllerHelper()
            {
                Keyboard = new Controller(0, "Keyboard", ControllerType.Keyboard);
                Mouse = new Controller(0, "Mouse", ControllerType.Mouse);
            }

            // The keyboard and mouse, for the host to name as an input's source.
            public Controller Keyboard { get; private set; }
            public Controller Mouse { get; private set; }
            public IList<Joystick> Joysticks { get { return joysticks.AsReadOnly(); } }
        }
    }
}
