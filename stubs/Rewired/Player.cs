// Stand-in for Rewired's Player: answers buttons and axes by action name from the fed input (UnityEngine.InputFeed)
// and from the keys/joystick elements bound to the action in this player's enabled controller maps.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class Player
    {
        // Press timing (unscaled seconds).
        internal const float ShortPressMaxTime = 0.5f;  // a press held shorter than this is "short"
        internal const float LongPressTime = 1.0f;      // a press held at least this long is "long"

        public ControllerHelper controllers { get; }

        readonly List<ControllerMap> m_maps = new List<ControllerMap>();
        readonly float[] m_pressStart = new float[RewiredSetup.Actions.Length];
        readonly float[] m_releasedAfter = new float[RewiredSetup.Actions.Length];
        readonly float[] m_motors = new float[2];
        readonly float[] m_motorEnd = new float[2];
        readonly bool[] m_timed = new bool[RewiredSetup.Actions.Length];   // actions asked about press timing
        int m_tickFrame = -1;
        float m_prevTickTime;
        float m_tickTime;

        internal Player()
        {
            controllers = new ControllerHelper(this);
            m_maps.AddRange(RewiredSetup.DefaultMaps(ControllerType.Keyboard, 0, Guid.Empty));
            m_maps.AddRange(RewiredSetup.DefaultMaps(ControllerType.Mouse, 0, Guid.Empty));
            foreach (Joystick j in StandInDevices.Joysticks)
                m_maps.AddRange(RewiredSetup.DefaultMaps(ControllerType.Joystick, j.id, j.hardwareTypeGuid));
        }

        internal List<ControllerMap> Maps => m_maps;

        // ---- values ----
        float Value(InputAction a, bool previous)
        {
            float v = 0f;
            bool categoryHasMap = false, categoryEnabled = false;
            foreach (ControllerMap map in m_maps)
            {
                if (map.categoryId == a.categoryId)
                {
                    categoryHasMap = true;
                    categoryEnabled |= map.enabled;
                }
                if (!map.enabled) continue;
                foreach (ActionElementMap aem in map.AllMaps)
                {
                    if (aem.actionId != a.id) continue;
                    float e = aem.Value(previous);
                    if (Math.Abs(e) > Math.Abs(v)) v = e;
                }
            }
            if (categoryEnabled || !categoryHasMap)
            {
                float fed = previous ? InputFeed.GetPreviousAction(a.name) : InputFeed.GetAction(a.name);
                if (Math.Abs(fed) >= Math.Abs(v) && fed != 0f) v = fed;
            }
            return v;
        }

        InputAction Find(string actionName)
        {
            InputAction a = RewiredSetup.FindAction(actionName);
            if (a == null) Debug.LogError("Rewired: action \"" + actionName + "\" does not exist.");
            return a;
        }

        float Now(string actionName) { InputAction a = Find(actionName); return a == null ? 0f : Value(a, false); }
        float Prev(string actionName) { InputAction a = Find(actionName); return a == null ? 0f : Value(a, true); }

        // Once a frame: note when each action's button went down and how long a released one was held.
        internal void Tick()
        {
            if (m_tickFrame == Time.frameCount) return;
            m_tickFrame = Time.frameCount;
            m_prevTickTime = m_tickTime;
            m_tickTime = Time.unscaledTime;
            if (InputFeed.AnyKeyDown) StandInDevices.NoteKeyboardActive();
            foreach (InputAction a in RewiredSetup.Actions)
            {
                if (!m_timed[a.id]) continue;
                bool now = Value(a, false) > 0f, prev = Value(a, true) > 0f;
                m_releasedAfter[a.id] = -1f;
                if (now && !prev) m_pressStart[a.id] = m_tickTime;
                else if (!now && prev) m_releasedAfter[a.id] = m_tickTime - m_pressStart[a.id];
            }
        }

        float HeldTime(string actionName, out bool held, out float releasedAfter, out float prevHeldTime)
        {
            InputAction a = RewiredSetup.FindAction(actionName);
            if (a != null && !m_timed[a.id])
            {
                // first time asked: a press already going on counts from now
                m_timed[a.id] = true;
                m_releasedAfter[a.id] = -1f;
                m_pressStart[a.id] = Time.unscaledTime;
            }
            Tick();
            held = Now(actionName) > 0f;
            releasedAfter = a == null ? -1f : m_releasedAfter[a.id];
            if (!held || a == null) { prevHeldTime = -1f; return 0f; }
            prevHeldTime = m_pressStart[a.id] < m_tickTime ? m_prevTickTime - m_pressStart[a.id] : -1f;
            return m_tickTime - m_pressStart[a.id];
        }

        public float GetAxis(string actionName) => Now(actionName);
        /// <summary>
        /// Returns the same value as GetAxis; in Rewired only GetAxisRaw skips the action's input
        /// behavior settings such as sensitivity and gravity, so the two can differ there, while
        /// here they never do.
        /// </summary>
        public float GetAxisRaw(string actionName) => Now(actionName);
        public Vector2 GetAxis2D(string xAction, string yAction) => new Vector2(Now(xAction), Now(yAction));
        /// <summary>
        /// Likewise identical to GetAxis2D here, unlike Rewired, where the raw form skips the input
        /// behavior settings.
        /// </summary>
        public Vector2 GetAxis2DRaw(string xAction, string yAction) => new Vector2(Now(xAction), Now(yAction));

        public bool GetButton(string actionName) => Now(actionName) > 0f;
        public bool GetButtonDown(string actionName) => Now(actionName) > 0f && !(Prev(actionName) > 0f);
        public bool GetButtonUp(string actionName) => !(Now(actionName) > 0f) && Prev(actionName) > 0f;
        public bool GetNegativeButton(string actionName) => Now(actionName) < 0f;
        public bool GetNegativeButtonDown(string actionName) => Now(actionName) < 0f && !(Prev(actionName) < 0f);

        // Short press: held for less than ShortPressMaxTime; Up = released before that time.
        public bool GetButtonShortPress(string actionName)
        {
            float t = HeldTime(actionName, out bool held, out _, out _);
            return held && t < ShortPressMaxTime;
        }
        public bool GetButtonShortPressDown(string actionName) => GetButtonDown(actionName);
        public bool GetButtonShortPressUp(string actionName)
        {
            HeldTime(actionName, out _, out float released, out _);
            return released >= 0f && released < ShortPressMaxTime;
        }

        // Long press: held for at least LongPressTime; Down = the frame it gets there; Up = released after it.
        public bool GetButtonLongPress(string actionName)
        {
            float t = HeldTime(actionName, out bool held, out _, out _);
            return held && t >= LongPressTime;
        }
        public bool GetButtonLongPressDown(string actionName)
        {
            float t = HeldTime(actionName, out bool held, out _, out float prevT);
            return held && t >= LongPressTime && prevT < LongPressTime;
        }
        public bool GetButtonLongPressUp(string actionName)
        {
            HeldTime(actionName, out _, out float released, out _);
            return released >= LongPressTime;
        }

        // Any button on any of this player's controllers (keys, mouse buttons, joystick elements, fed actions).
        public bool GetAnyButton()
        {
            if (InputFeed.AnyKey || StandInDevices.AnyJoystickElement(false)) return true;
            foreach (string a in InputFeed.ActiveActions) if (InputFeed.GetAction(a) != 0f) return true;
            return false;
        }

        public bool GetAnyButtonDown()
        {
            if (InputFeed.AnyKeyDown) return true;
            if (StandInDevices.AnyJoystickElement(false) && !StandInDevices.AnyJoystickElement(true)) return true;
            foreach (string a in InputFeed.ActiveActions)
                if (InputFeed.GetAction(a) != 0f && InputFeed.GetPreviousAction(a) == 0f) return true;
            return false;
        }

        // ---- vibration ----
        public void SetVibration(int motorIndex, float motorLevel) => SetVibration(motorIndex, motorLevel, 0f);

        /// <summary>
        /// The level is only stored for GetVibration to read back until the duration runs out; no
        /// device is driven, whereas Rewired passes the level on to the player's joysticks.
        /// </summary>
        public void SetVibration(int motorIndex, float motorLevel, float duration)
        {
            if (motorIndex < 0 || motorIndex >= m_motors.Length) return;
            m_motors[motorIndex] = motorLevel;
            m_motorEnd[motorIndex] = duration > 0f ? Time.unscaledTime + duration : float.PositiveInfinity;
        }

        public float GetVibration(int motorIndex)
        {
            if (motorIndex < 0 || motorIndex >= m_motors.Length) return 0f;
            return Time.unscaledTime < m_motorEnd[motorIndex] ? m_motors[motorIndex] : 0f;
        }

        public void StopVibration()
        {
            for (int i = 0; i < m_motors.Length; i++) { m_motors[i] = 0f; m_motorEnd[i] = 0f; }
        }

        // ---- controllers and maps ----
        public class ControllerHelper
        {
            readonly Player m_player;
            public MapHelper maps { get; }

            internal ControllerHelper(Player player)
            {
                m_player = player;
                maps = new MapHelper(player);
            }

            public IList<Joystick> Joysticks => StandInDevices.Joysticks.ToList();

            public Controller GetLastActiveController()
            {
                m_player.Tick();    // this frame's input counts, as Rewired updates before the scripts
                // Only the keyboard or the first joystick can come back here, never the mouse or
                // another joystick, both of which Rewired can return.
                return StandInDevices.LastActive == ControllerType.Joystick ? StandInDevices.Joysticks[0] : StandInDevices.Keyboard;
            }

            public class MapHelper
            {
                readonly Player m_player;
                internal MapHelper(Player player) { m_player = player; }

                public ControllerMap GetMap(ControllerType controllerType, int controllerId, string categoryName, string layoutName)
                {
                    int cat = RewiredSetup.CategoryId(categoryName), layout = RewiredSetup.LayoutId(layoutName);
                    foreach (ControllerMap m in m_player.m_maps)
                        if (m.controllerType == controllerType && m.controllerId == controllerId && m.categoryId == cat && m.layoutId == layout)
                            return m;
                    return null;
                }

                public void ClearMaps(ControllerType controllerType, bool userAssignableOnly)
                {
                    m_player.m_maps.RemoveAll(m => m.controllerType == controllerType && (!userAssignableOnly || m.userAssignable));
                }

                // Adds (or replaces the map of the same category and layout) from ControllerMap.ToJsonString output.
                public bool AddMapFromJson(ControllerType controllerType, int controllerId, string json)
                {
                    if (controllerType == ControllerType.Joystick && !StandInDevices.Joysticks.Any(j => j.id == controllerId)) return false;
                    ControllerMap map = ControllerMap.FromJson(controllerType, controllerId, json);
                    if (map == null) return false;
                    if (controllerType == ControllerType.Joystick)
                        map.hardwareGuid = StandInDevices.Joysticks.First(j => j.id == controllerId).hardwareTypeGuid;
                    m_player.m_maps.RemoveAll(m => m.controllerType == controllerType && m.controllerId == controllerId &&
                                                   m.categoryId == map.categoryId && m.layoutId == map.layoutId);
                    m_player.m_maps.Add(map);
                    return true;
                }

                public void LoadDefaultMaps(ControllerType controllerType)
                {
                    m_player.m_maps.RemoveAll(m => m.controllerType == controllerType);
                    if (controllerType == ControllerType.Joystick)
                    {
                        foreach (Joystick j in StandInDevices.Joysticks)
                            m_player.m_maps.AddRange(RewiredSetup.DefaultMaps(controllerType, j.id, j.hardwareTypeGuid));
                    }
                    else
                    {
                        m_player.m_maps.AddRange(RewiredSetup.DefaultMaps(controllerType, 0, Guid.Empty));
                    }
                }

                public void SetMapsEnabled(bool state, int categoryId)
                {
                    foreach (ControllerMap m in m_player.m_maps) if (m.categoryId == categoryId) m.enabled = state;
                }

                public void SetMapsEnabled(bool state, string categoryName)
                {
                    SetMapsEnabled(state, RewiredSetup.CategoryId(categoryName));
                }
            }
        }
    }
}
