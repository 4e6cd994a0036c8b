// Stand-in for Rewired's ReInput (players, controllers, mapping, controller connect/disconnect events).
using System;
using System.Collections.Generic;

namespace Rewired
{
    public static class ReInput
    {
        static ReInput() { StandInDevices.Hook(); }

        public static event Action<ControllerStatusChangedEventArgs> ControllerConnectedEvent;
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        public static PlayerHelper players { get; } = new PlayerHelper();
        public static ControllerHelper controllers { get; } = new ControllerHelper();
        public static MappingHelper mapping { get; } = new MappingHelper();

        internal static readonly List<Player> s_players = new List<Player>();

        internal static void RaiseConnected(ControllerStatusChangedEventArgs args) => ControllerConnectedEvent?.Invoke(args);
        internal static void RaiseDisconnected(ControllerStatusChangedEventArgs args) => ControllerDisconnectedEvent?.Invoke(args);

        internal static void Clear()
        {
            s_players.Clear();
            ControllerConnectedEvent = null;
            ControllerDisconnectedEvent = null;
        }

        public sealed class PlayerHelper
        {
            internal PlayerHelper() { }

            // The game has one player (id 0).
            public Player GetPlayer(int playerId)
            {
                StandInDevices.Hook();
                if (playerId != 0) return null;
                // Rewired builds its players when the Input Manager starts. Here player 0 is made
                // on the first call, and it is made again after Clear empties the list.
                if (s_players.Count == 0) s_players.Add(new Player());
                return s_players[0];
            }
        }

        public sealed class ControllerHelper
        {
            internal ControllerHelper() { }
            public int joystickCount => StandInDevices.Joysticks.Count;
        }

        public sealed class MappingHelper
        {
            internal MappingHelper() { }

            // null if the game's input setup has no action of that name (as Rewired).
            public InputAction GetAction(string actionName) => RewiredSetup.FindAction(actionName);
        }
    }
}
