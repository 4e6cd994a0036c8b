// Stand-in only (not in Rewired): the pretend hardware behind the Rewired stand-in. Tests connect and disconnect a
// joystick and press its elements here. The last active controller is the joystick after one of its elements was
// pressed, the keyboard after a key went down or the last joystick was unplugged.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class StandInDevices
    {
        public static readonly Guid XboxOneGuid = new Guid("19002688-7406-4f4a-8340-8d25335406c8");
        public static readonly Guid PlayStation4Guid = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");

        internal static readonly Keyboard Keyboard = new Keyboard();
        internal static readonly List<Joystick> Joysticks = new List<Joystick>();
        static int s_nextJoystickId;

        internal static ControllerType LastActive { get; private set; } = ControllerType.Keyboard;
        internal static void NoteKeyboardActive() { LastActive = ControllerType.Keyboard; }

        // Plugs in a joystick: it joins player 0 with the default joystick maps, then ControllerConnectedEvent fires.
        public static Joystick ConnectJoystick(Guid hardwareTypeGuid)
        {
            Hook();
            var j = new Joystick(s_nextJoystickId++, hardwareTypeGuid);
            Joysticks.Add(j);
            foreach (Player p in ReInput.s_players)
                p.Maps.AddRange(RewiredSetup.DefaultMaps(ControllerType.Joystick, j.id, j.hardwareTypeGuid));
            ReInput.RaiseConnected(new ControllerStatusChangedEventArgs(j.id, ControllerType.Joystick));
            return j;
        }

        // Unplugs it: its maps leave the players, then ControllerDisconnectedEvent fires.
        public static void DisconnectJoystick(Joystick joystick)
        {
            if (!Joysticks.Remove(joystick)) return;
            foreach (Player p in ReInput.s_players)
                p.Maps.RemoveAll(m => m.controllerType == ControllerType.Joystick && m.controllerId == joystick.id);
            if (Joysticks.Count == 0) LastActive = ControllerType.Keyboard;
            ReInput.RaiseDisconnected(new ControllerStatusChangedEventArgs(joystick.id, ControllerType.Joystick));
        }

        // Joystick element input (names as in the default joystick map: "A", "B", "Left Stick Y", "D-Pad Up" ...),
        // held with `value` from the next frame for `seconds` (at least one frame). Makes the joystick the last active controller.
        struct Held { public float value; public int startFrame, frames; }
        static readonly Dictionary<string, Held> s_elements = new Dictionary<string, Held>();
        static readonly List<string> s_elementOrder = new List<string>();

        public static void PressJoystickElement(string elementName, float value = 1f, float seconds = 0f)
        {
            int frames = Math.Max(1, (int)Math.Ceiling(seconds / FrameDriver.StepSeconds - 1e-4));
            s_elements[elementName] = new Held { value = value, startFrame = Time.frameCount + 1, frames = frames };
            s_elementOrder.Remove(elementName);
            s_elementOrder.Add(elementName);
            if (Joysticks.Count > 0) LastActive = ControllerType.Joystick;
        }

        internal static float JoystickElementValue(string elementName, bool previous)
        {
            if (Joysticks.Count == 0 || elementName == null || !s_elements.TryGetValue(elementName, out Held h)) return 0f;
            int frame = Time.frameCount - (previous ? 1 : 0);
            return frame >= h.startFrame && frame < h.startFrame + h.frames ? h.value : 0f;
        }

        internal static bool AnyJoystickElement(bool previous)
        {
            foreach (string e in s_elementOrder) if (JoystickElementValue(e, previous) != 0f) return true;
            return false;
        }

        // Elements that became active this frame (for the InputMapper).
        internal static IEnumerable<string> JoystickElementsDown()
        {
            var list = new List<string>();
            foreach (string e in s_elementOrder)
                if (JoystickElementValue(e, false) != 0f && JoystickElementValue(e, true) == 0f) list.Add(e);
            return list;
        }

        // ---- frame driver hooks ----
        internal static void Hook()
        {
            FrameDriver.Resetting -= OnResetting;
            FrameDriver.Resetting += OnResetting;
            FrameDriver.Updating -= OnUpdating;
            FrameDriver.Updating += OnUpdating;
        }

        static void OnUpdating()
        {
            foreach (Player p in ReInput.s_players.ToArray()) p.Tick();
            InputMapper.UpdateAll();
        }

        static void OnResetting()
        {
            InputMapper.ClearAll();
            ReInput.Clear();
            Joysticks.Clear();
            s_nextJoystickId = 0;
            s_elements.Clear();
            s_elementOrder.Clear();
            LastActive = ControllerType.Keyboard;
            ActionElementMap.ResetIds();
        }
    }
}
