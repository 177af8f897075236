// Stand-in for the Rewired input package: players with named actions (buttons and axes), joysticks
// and custom controllers. The host and tests press buttons and set axes on a player, or through a
// custom controller's mapped elements; a change shows from the next frame on.
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired.Utils;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Joystick
    }

    public static class ReInput
    {
        public static PlayerSet players { get; private set; } = new PlayerSet();

        public static ControllerSet controllers { get; private set; } = new ControllerSet();

        /// <summary>
        /// Nothing connects a controller here, so no handler is kept.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent
        {
            add
            {
            }
            remove
            {
            }
        }

        /// <summary>
        /// For a fresh start (tests): drops players and controllers.
        /// </summary>
        public static void Reset()
        {
            players = new PlayerSet();
            controllers = new ControllerSet();
        }

        public class PlayerSet
        {
            private readonly Dictionary<int, Player> m_players = new Dictionary<int, Player>();

            public Player GetPlayer(int id)
            {
                if (!m_players.ContainsKey(id))
                {
                    m_players[id] = new Player();
                }
                return m_players[id];
            }
        }

        public class ControllerSet
        {
            private readonly Dictionary<int, CustomController> m_custom = new Dictionary<int, CustomController>();

            public IList<Joystick> Joysticks { get; } = new List<Joystick>();

            public int joystickCount { get { return Joysticks.Count; } }

            public Joystick GetJoystick(int id)
            {
                return Joysticks.ElementAtOrDefault(id);
            }

            public CustomController GetCustomController(int id)
            {
                if (!m_custom.ContainsKey(id))
                {
                    m_custom[id] = new CustomController();
                }
                return m_custom[id];
            }
        }
    }

    public class Joystick
    {
    }

    public class Player
    {
        private readonly FrameValues<string> m_actions = new FrameValues<string>();

        public Player()
        {
            controllers = new PlayerControllers();
        }

        public PlayerControllers controllers { get; }

        public bool GetButton(string actionName)
        {
            return m_actions.At(actionName, Time.frameCount) != 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            return m_actions.Down(actionName);
        }

        public bool GetButtonUp(string actionName)
        {
            return m_actions.Up(actionName);
        }

        public float GetAxisRaw(string actionName)
        {
            return m_actions.At(actionName, Time.frameCount);
        }

        /// <summary>
        /// For the host: a button action as a gamepad presses it; it reads 1 or 0 as an axis.
        /// </summary>
        public void SetButton(string action, bool down)
        {
            SetAxis(action, down ? 1f : 0f);
        }

        public void SetAxis(string action, float value)
        {
            m_actions.Set(action, value);
        }
    }

    public class PlayerControllers
    {
        // Input here is set on a player directly, so which player owns a joystick changes nothing.
        public void AddController(Joystick joystick, bool removeFromOtherPlayers)
        {
        }
    }

    public class CustomController
    {
        private readonly Dictionary<string, List<(int player, string action, float value)>> m_map = new Dictionary<string, List<(int, string, float)>>();

        /// <summary>
        /// For the host, as the editor's map would set it: pressing element sets that player's action
        /// to value, releasing sets it to 0.
        /// </summary>
        public void Map(string element, int playerId, string action, float value)
        {
            if (!m_map.ContainsKey(element))
            {
                m_map[element] = new List<(int, string, float)>();
            }
            m_map[element].Add((playerId, action, value));
        }

        public void SetButtonValue(string element, bool value)
        {
            foreach (var (player, action, actionValue) in m_map.GetValueOrDefault(element, new List<(int, string, float)>()))
            {
                ReInput.players.GetPlayer(player).SetAxis(action, value ? actionValue : 0f);
            }
        }
    }
}

namespace Rewired.Utils
{
    public class ControllerStatusChangedEventArgs : EventArgs
    {
        public ControllerType controllerType { get; set; }

        public int controllerId { get; set; }
    }
}
