// Stand-in only (not in Rewired): the pretend hardware behind the Rewired stand-in. Hosts and tests connect a
// joystick, press its elements, choose the last active controller and read the vibration calls here.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public static class StandInDevices
    {
        public static readonly Guid XboxOneGuid = new Guid("19002688-7406-4f4a-8340-8d25335406c8");
        public static readonly Guid PlayStation4Guid = new Guid("cd9718bf-a87a-44bc-8716-60a0def28a9f");

        public sealed class VibrationCall
        {
            public readonly int playerId, motorIndex;
            public readonly float motorLevel, duration;
            public readonly bool stop;
            internal VibrationCall(int playerId, int motorIndex, float motorLevel, float duration, bool stop)
            {
                this.playerId = playerId; this.motorIndex = motorIndex; this.motorLevel = motorLevel;
                this.duration = duration; this.stop = stop;
            }
        }

        // Every Player.SetVibration / StopVibration call, in order.
        public static readonly List<VibrationCall> Vibrations = new List<VibrationCall>();

        internal static readonly Keyboard Keyboard = new Keyboard();
        internal static readonly Mouse Mouse = new Mouse();
        internal static readonly List<Joystick> Joysticks = new List<Joystick>();
        static int s_nextJoystickId;

        public static ControllerType LastActive { get; private set; } = ControllerType.Keyboard;
        internal static void NoteKeyboardActive() { LastActive = ControllerType.Keyboard; }

        // Plugs in a joystick: it joins player 0 with the default joystick maps, then ControllerConnectedEvent fires.
        public static Joystick ConnectJoystick(Guid hardwareTypeGuid, string name = "Xbox One Controller")
        {
            Hook();
            var j = new Joystick(s_nextJoystickId++, name, hardwareTypeGuid);
            Joysticks.Add(j);
            foreach (Player p in ReInput.s_players)
                p.Maps.AddRange(RewiredSetup.DefaultMaps(ControllerType.Joystick, j.id, j.hardwareTypeGuid));
            ReInput.RaiseConnected(new ControllerStatusChangedEventArgs(j.name, j.id, ControllerType.Joystick));
            return j;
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
            Vibrations.Clear();
            LastActive = ControllerType.Keyboard;
            ActionElementMap.ResetIds();
        }
    }
}
