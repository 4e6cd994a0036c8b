// Stand-in for Rewired's InputMapper: while listening it binds the next key / mouse button / joystick element that
// goes down (UnityEngine.InputFeed, StandInDevices) to the context's action in the context's map, then stops; it times out.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
    public class InputMapper
    {
        public enum Status { Idle = 0, Listening = 1 }

        public class Options
        {
            public float timeout = 5f;
            /// <summary>
            /// The two mouse-axis options and allowKeyboardKeysWithModifiers are never read here:
            /// only keys and buttons in InputFeed.KeysDown become candidates, so no mouse axis is
            /// ever bound and no key is bound together with held modifiers, both of which Rewired's
            /// InputMapper can do.
            /// </summary>
            public bool ignoreMouseXAxis = true;
            public bool ignoreMouseYAxis = true;
            public bool allowKeyboardModifierKeyAsPrimary = true;
            public bool allowKeyboardKeysWithModifiers = true;
            public Func<ControllerPollingInfo, bool> isElementAllowedCallback;
        }

        public class Context
        {
            public int actionId { get; set; }
            public ControllerMap controllerMap { get; set; }
            public AxisRange actionRange { get; set; }
            public ActionElementMap actionElementMapToReplace { get; set; }
        }

        public class InputMappedEventData
        {
            public ActionElementMap actionElementMap { get; }
            internal InputMappedEventData(ActionElementMap aem) { actionElementMap = aem; }
        }

        public class StoppedEventData
        {
            internal StoppedEventData() { }
        }

        public Options options { get; } = new Options();
        public Status status { get; private set; } = Status.Idle;

        public event Action<InputMappedEventData> InputMappedEvent;
        public event Action<StoppedEventData> StoppedEvent;

        static readonly List<InputMapper> s_listening = new List<InputMapper>();
        Context m_context;
        float m_elapsed;
        int m_startFrame;

        public bool Start(Context context)
        {
            if (context == null || context.controllerMap == null) return false;
            StandInDevices.Hook();
            m_context = context;
            m_elapsed = 0f;
            m_startFrame = Time.frameCount;
            status = Status.Listening;
            if (!s_listening.Contains(this)) s_listening.Add(this);
            return true;
        }

        public void Stop()
        {
            if (status != Status.Listening) return;
            status = Status.Idle;
            s_listening.Remove(this);
            StoppedEvent?.Invoke(new StoppedEventData());
        }

        internal static void UpdateAll()
        {
            foreach (InputMapper m in s_listening.ToArray()) m.Poll();
        }

        internal static void ClearAll()
        {
            foreach (InputMapper m in s_listening) m.status = Status.Idle;
            s_listening.Clear();
        }

        void Poll()
        {
            if (status != Status.Listening || Time.frameCount == m_startFrame) return;
            m_elapsed += Time.unscaledDeltaTime;
            ControllerMap map = m_context.controllerMap;
            foreach (ControllerPollingInfo info in Candidates(map))
            {
                if (options.isElementAllowedCallback != null && !options.isElementAllowedCallback(info)) continue;
                ActionElementMap created = Create(map.controllerType, info);
                // Rewired's InputMapper can check for conflicts and raise ConflictFoundEvent
                // before binding; here the element is bound at once, and Assign drops any other
                // binding of the same element in this map.
                map.Assign(created, m_context.actionElementMapToReplace);
                InputMappedEvent?.Invoke(new InputMappedEventData(created));
                Stop();
                return;
            }
            if (options.timeout > 0f && m_elapsed >= options.timeout) Stop();
        }

        IEnumerable<ControllerPollingInfo> Candidates(ControllerMap map)
        {
            var list = new List<ControllerPollingInfo>();
            if (map.controllerType == ControllerType.Joystick)
            {
                foreach (string e in StandInDevices.JoystickElementsDown())
                {
                    int id = Array.IndexOf(RewiredSetup.JoystickElements, e);
                    if (id < 0) continue;
                    float v = StandInDevices.JoystickElementValue(e, false);
                    list.Add(new ControllerPollingInfo
                    {
                        controllerType = ControllerType.Joystick,
                        elementIdentifierId = id, elementIdentifierName = e,
                        elementType = id < RewiredSetup.JoystickAxisCount ? ControllerElementType.Axis : ControllerElementType.Button,
                        axisPole = v < 0f ? Pole.Negative : Pole.Positive,
                    });
                }
                return list;
            }
            foreach (KeyCode k in InputFeed.KeysDown)
            {
                bool mouse = RewiredSetup.IsMouseKey(k);
                if (mouse != (map.controllerType == ControllerType.Mouse)) continue;
                if (!mouse && !options.allowKeyboardModifierKeyAsPrimary && RewiredSetup.IsModifierKey(k)) continue;
                list.Add(new ControllerPollingInfo
                {
                    controllerType = map.controllerType,
                    elementIdentifierId = (int)k, elementIdentifierName = RewiredSetup.KeyName(k),
                    elementType = ControllerElementType.Button,
                });
            }
            return list;
        }

        ActionElementMap Create(ControllerType type, ControllerPollingInfo info)
        {
            Pole pole = m_context.actionRange == AxisRange.Negative ? Pole.Negative : Pole.Positive;
            if (type != ControllerType.Joystick)
            {
                KeyCode key = (KeyCode)info.elementIdentifierId;
                return RewiredSetup.MakeElement(type, key.ToString(), m_context.actionId, pole, AxisRange.Full);
            }
            AxisRange range = AxisRange.Full;
            if (info.elementType == ControllerElementType.Axis && m_context.actionRange != AxisRange.Full)
                range = info.axisPole == Pole.Negative ? AxisRange.Negative : AxisRange.Positive;
            return RewiredSetup.MakeElement(type, info.elementIdentifierName, m_context.actionId, pole, range);
        }
    }
}
