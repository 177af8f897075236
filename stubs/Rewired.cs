// Stand-in for the Rewired input package: players with named actions (buttons and axes), joysticks
// and custom controllers. The host and tests press buttons and set axes through Player.SetButton /
// SetAxis or a mapped CustomController; a change shows from the next frame on.
using System;
using System.Collections.Generic;
using Rewired.Utils;
using UnityEngine;

namespace Rewired
{
    public enum ControllerType
    {
        Joystick,
        Custom
    }

    public static class ReInput
    {
        private static PlayerSet m_Players = new PlayerSet();
        private static ControllerSet m_Controllers = new ControllerSet();

        public static PlayerSet players
        {
            get { return m_Players; }
        }

        public static ControllerSet controllers
        {
            get { return m_Controllers; }
        }

        private static Action<ControllerStatusChangedEventArgs> m_ControllerConnected;

        // Nothing connects a controller here, so handlers are kept but never raised.
        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent
        {
            add { m_ControllerConnected += value; }
            remove { m_ControllerConnected -= value; }
        }

        // For tests: drops players, custom controllers, joysticks and event handlers.
        public static void Reset()
        {
            m_Players = new PlayerSet();
            m_Controllers = new ControllerSet();
            m_ControllerConnected = null;
        }

        public class PlayerSet
        {
            private readonly Dictionary<int, Player> m_ById = new Dictionary<int, Player>();

            public Player GetPlayer(int id)
            {
                if (!m_ById.TryGetValue(id, out Player player))
                {
                    player = new Player();
                    m_ById[id] = player;
                }
                return player;
            }

            internal IEnumerable<Player> All
            {
                get { return m_ById.Values; }
            }
        }

        public class ControllerSet
        {
            private readonly List<Joystick> m_Joysticks = new List<Joystick>();
            private readonly Dictionary<int, CustomController> m_Custom = new Dictionary<int, CustomController>();

            public int joystickCount
            {
                get { return m_Joysticks.Count; }
            }

            public IList<Joystick> Joysticks
            {
                get { return m_Joysticks; }
            }

            public Joystick GetJoystick(int id)
            {
                return m_Joysticks.Find(j => j.id == id);
            }

            public CustomController GetCustomController(int id)
            {
                if (!m_Custom.TryGetValue(id, out CustomController controller))
                {
                    controller = new CustomController();
                    m_Custom[id] = controller;
                }
                return controller;
            }
        }
    }

    public class Joystick
    {
        private readonly int m_Id;

        internal Joystick(int id)
        {
            m_Id = id;
        }

        public int id
        {
            get { return m_Id; }
        }
    }

    public class Player
    {
        private readonly Dictionary<string, ActionHistory> m_Actions = new Dictionary<string, ActionHistory>();
        private readonly PlayerControllers m_Controllers;

        public Player()
        {
            m_Controllers = new PlayerControllers(this);
        }

        public PlayerControllers controllers
        {
            get { return m_Controllers; }
        }

        public bool GetButton(string actionName)
        {
            return Effective(actionName, Time.frameCount) != 0f;
        }

        public bool GetButtonDown(string actionName)
        {
            int frame = Time.frameCount;
            return Effective(actionName, frame) != 0f && Effective(actionName, frame - 1) == 0f;
        }

        public bool GetButtonUp(string actionName)
        {
            int frame = Time.frameCount;
            return Effective(actionName, frame) == 0f && Effective(actionName, frame - 1) != 0f;
        }

        public float GetAxisRaw(string actionName)
        {
            return Effective(actionName, Time.frameCount);
        }

        // Host: press or release a button action as a gamepad would (reads 1 or 0 as an axis).
        public void SetButton(string action, bool down)
        {
            SetAxis(action, down ? 1f : 0f);
        }

        // Host: set an action's value; it shows from the next frame on.
        public void SetAxis(string action, float value)
        {
            if (!m_Actions.TryGetValue(action, out ActionHistory history))
            {
                history = new ActionHistory();
                m_Actions[action] = history;
            }
            history.Set(Time.frameCount, value);
        }

        private float Effective(string action, int frame)
        {
            if (!m_Actions.TryGetValue(action, out ActionHistory history))
            {
                return 0f;
            }
            return history.ValueAt(frame);
        }

        // The values an action was set to, by the frame they were set in.
        private class ActionHistory
        {
            private readonly List<KeyValuePair<int, float>> m_Entries = new List<KeyValuePair<int, float>>();

            public void Set(int frame, float value)
            {
                int last = m_Entries.Count - 1;
                if (last >= 0 && m_Entries[last].Key == frame)
                {
                    m_Entries[last] = new KeyValuePair<int, float>(frame, value);
                }
                else
                {
                    m_Entries.Add(new KeyValuePair<int, float>(frame, value));
                }
                Trim(frame);
            }

            // The last value set in a frame before this one; 0 if none.
            public float ValueAt(int frame)
            {
                Trim(frame);
                float value = 0f;
                foreach (KeyValuePair<int, float> entry in m_Entries)
                {
                    if (entry.Key >= frame)
                    {
                        break;
                    }
                    value = entry.Value;
                }
                return value;
            }

            // Reads from this frame on need only the last entry set before the previous frame.
            private void Trim(int frame)
            {
                while (m_Entries.Count >= 2 && m_Entries[1].Key < frame - 1)
                {
                    m_Entries.RemoveAt(0);
                }
            }
        }
    }

    public class PlayerControllers
    {
        private readonly Player m_Player;
        private readonly List<Joystick> m_Joysticks = new List<Joystick>();

        internal PlayerControllers(Player player)
        {
            m_Player = player;
        }

        public void AddController(Joystick joystick, bool removeFromOtherPlayers)
        {
            if (joystick == null)
            {
                return;
            }
            if (removeFromOtherPlayers)
            {
                foreach (Player other in ReInput.players.All)
                {
                    if (other != m_Player)
                    {
                        other.controllers.m_Joysticks.Remove(joystick);
                    }
                }
            }
            if (!m_Joysticks.Contains(joystick))
            {
                m_Joysticks.Add(joystick);
            }
        }
    }

    public class CustomController
    {
        private readonly Dictionary<string, List<Binding>> m_Map = new Dictionary<string, List<Binding>>();

        // Host: pressing element sets that player's action to value; releasing sets it to 0.
        public void Map(string element, int playerId, string action, float value)
        {
            if (!m_Map.TryGetValue(element, out List<Binding> bindings))
            {
                bindings = new List<Binding>();
                m_Map[element] = bindings;
            }
            bindings.Add(new Binding(playerId, action, value));
        }

        public void SetButtonValue(string element, bool value)
        {
            if (!m_Map.TryGetValue(element, out List<Binding> bindings))
            {
                return;
            }
            foreach (Binding binding in bindings)
            {
                ReInput.players.GetPlayer(binding.PlayerId).SetAxis(binding.Action, value ? binding.Value : 0f);
            }
        }

        private class Binding
        {
            public Binding(int playerId, string action, float value)
            {
                PlayerId = playerId;
                Action = action;
                Value = value;
            }

            public int PlayerId { get; }

            public string Action { get; }

            public float Value { get; }
        }
    }
}

namespace Rewired.Utils
{
    public class ControllerStatusChangedEventArgs : EventArgs
    {
        private readonly Rewired.ControllerType m_ControllerType;
        private readonly int m_ControllerId;

        public ControllerStatusChangedEventArgs(Rewired.ControllerType controllerType, int controllerId)
        {
            m_ControllerType = controllerType;
            m_ControllerId = controllerId;
        }

        public Rewired.ControllerType controllerType
        {
            get { return m_ControllerType; }
        }

        public int controllerId
        {
            get { return m_ControllerId; }
        }
    }
}
