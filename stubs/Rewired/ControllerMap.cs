// Stand-in for Rewired's InputAction, ControllerMap and ActionElementMap: action-to-element bindings that turn to JSON and back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;

namespace Rewired
{
    public class InputAction
    {
        public int id { get; }
        public string name { get; }
        public int categoryId { get; }

        internal InputAction(int id, string name, int categoryId)
        {
            this.id = id;
            this.name = name;
            this.categoryId = categoryId;
        }
    }

    public class ActionElementMap
    {
        static int s_nextId;
        internal static void ResetIds() { s_nextId = 0; }

        public int id { get; internal set; }
        public int actionId { get; internal set; }
        public ControllerElementType elementType { get; internal set; }
        public int elementIdentifierId { get; internal set; }
        public string elementIdentifierName { get; internal set; }
        public KeyCode keyCode { get; internal set; }
        public Pole axisContribution { get; internal set; }
        public AxisRange axisRange { get; internal set; }
        public ControllerMap controllerMap { get; internal set; }

        internal ActionElementMap() { id = s_nextId++; }

        // Whether this binding belongs in a key-binding field of the given range.
        public bool ShowInField(AxisRange fieldAxisRange)
        {
            bool fullAxis = elementType == ControllerElementType.Axis && axisRange == AxisRange.Full;
            switch (fieldAxisRange)
            {
                case AxisRange.Full: return fullAxis || (elementType == ControllerElementType.Button && axisContribution == Pole.Positive);
                case AxisRange.Positive: return !fullAxis && axisContribution == Pole.Positive;
                default: return !fullAxis && axisContribution == Pole.Negative;
            }
        }

        // Signed contribution of this element to its action; previous = last frame.
        internal float Value(bool previous)
        {
            float raw;
            // Keys and mouse buttons are read from InputFeed by KeyCode, where Rewired reads the
            // devices themselves.
            if (keyCode != KeyCode.None)
            {
                bool held = previous
                    ? (InputFeed.GetKey(keyCode) && !InputFeed.GetKeyDown(keyCode)) || InputFeed.GetKeyUp(keyCode)
                    : InputFeed.GetKey(keyCode);
                raw = held ? 1f : 0f;
            }
            else if (controllerMap != null && controllerMap.controllerType == ControllerType.Joystick)
            {
                // Joystick elements are read from StandInDevices by element name, where Rewired
                // reads the connected controller.
                raw = StandInDevices.JoystickElementValue(elementIdentifierName, previous);
            }
            else
            {
                raw = 0f; // mouse axes: no motion is fed
            }
            if (elementType == ControllerElementType.Axis)
            {
                if (axisRange == AxisRange.Positive) raw = Math.Max(raw, 0f);
                else if (axisRange == AxisRange.Negative) raw = Math.Max(-raw, 0f);
            }
            else
            {
                raw = raw != 0f ? 1f : 0f;
            }
            return axisContribution == Pole.Negative ? -raw : raw;
        }
    }

    public class ControllerMap
    {
        readonly List<ActionElementMap> m_maps = new List<ActionElementMap>();
        public int categoryId { get; }
        public int layoutId { get; }
        public int controllerId { get; internal set; }
        public ControllerType controllerType { get; }
        public Guid hardwareGuid { get; internal set; }
        public bool enabled { get; set; } = true;

        internal ControllerMap(ControllerType type, int controllerId, int categoryId, int layoutId, Guid hardwareGuid)
        {
            controllerType = type;
            this.controllerId = controllerId;
            this.categoryId = categoryId;
            this.layoutId = layoutId;
            this.hardwareGuid = hardwareGuid;
        }

        internal IList<ActionElementMap> AllMaps => m_maps;
        internal bool userAssignable => categoryId == 0;

        internal void AddElementMap(ActionElementMap aem)
        {
            aem.controllerMap = this;
            m_maps.Add(aem);
        }

        public IEnumerable<ActionElementMap> ElementMapsWithAction(int actionId)
        {
            return m_maps.Where(m => m.actionId == actionId).ToList();
        }

        public bool ContainsElementMap(int elementMapId) => GetElementMap(elementMapId) != null;

        public ActionElementMap GetElementMap(int elementMapId)
        {
            foreach (ActionElementMap m in m_maps) if (m.id == elementMapId) return m;
            return null;
        }

        public bool DeleteElementMap(int elementMapId)
        {
            ActionElementMap m = GetElementMap(elementMapId);
            if (m == null) return false;
            m_maps.Remove(m);
            m.controllerMap = null;
            return true;
        }

        // Binds an element for the InputMapper: replaces `toReplace` (keeping its id) and drops other
        // bindings of the same element in this map.
        internal ActionElementMap Assign(ActionElementMap created, ActionElementMap toReplace)
        {
            int index = toReplace != null ? m_maps.IndexOf(toReplace) : -1;
            if (index >= 0)
            {
                created.id = toReplace.id;
                toReplace.controllerMap = null;
                m_maps[index] = created;
            }
            else
            {
                m_maps.Add(created);
            }
            created.controllerMap = this;
            m_maps.RemoveAll(m => m != created && m.elementIdentifierId == created.elementIdentifierId &&
                                  m.elementIdentifierName == created.elementIdentifierName);
            return created;
        }

        // ---- JSON ----
        internal class JsonElement
        {
            public int actionId { get; set; }
            public string actionName { get; set; }
            public ControllerElementType elementType { get; set; }
            public int elementIdentifierId { get; set; }
            public string elementIdentifierName { get; set; }
            public KeyCode keyCode { get; set; }
            public Pole axisContribution { get; set; }
            public AxisRange axisRange { get; set; }
        }

        internal class JsonMap
        {
            public ControllerType controllerType { get; set; }
            public int categoryId { get; set; }
            public int layoutId { get; set; }
            public string hardwareGuid { get; set; }
            public bool enabled { get; set; }
            public List<JsonElement> elementMaps { get; set; } = new List<JsonElement>();
        }

        static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Converters = { new JsonStringEnumConverter() } };

        public string ToJsonString()
        {
            var j = new JsonMap
            {
                controllerType = controllerType, categoryId = categoryId, layoutId = layoutId,
                hardwareGuid = hardwareGuid.ToString(), enabled = enabled,
            };
            foreach (ActionElementMap m in m_maps)
            {
                j.elementMaps.Add(new JsonElement
                {
                    actionId = m.actionId, actionName = RewiredSetup.FindAction(m.actionId)?.name, elementType = m.elementType,
                    elementIdentifierId = m.elementIdentifierId, elementIdentifierName = m.elementIdentifierName,
                    keyCode = m.keyCode, axisContribution = m.axisContribution, axisRange = m.axisRange,
                });
            }
            return JsonSerializer.Serialize(j, s_json);
        }

        internal static ControllerMap FromJson(ControllerType type, int controllerId, string json)
        {
            JsonMap j;
            try { j = JsonSerializer.Deserialize<JsonMap>(json, s_json); }
            catch (JsonException) { return null; }
            if (j == null) return null;
            Guid.TryParse(j.hardwareGuid, out Guid guid);
            var map = new ControllerMap(type, controllerId, j.categoryId, j.layoutId, guid) { enabled = j.enabled };
            foreach (JsonElement e in j.elementMaps ?? new List<JsonElement>())
            {
                InputAction action = e.actionName != null ? RewiredSetup.FindAction(e.actionName) : RewiredSetup.FindAction(e.actionId);
                if (action == null) continue;
                map.AddElementMap(new ActionElementMap
                {
                    actionId = action.id, elementType = e.elementType, elementIdentifierId = e.elementIdentifierId,
                    elementIdentifierName = e.elementIdentifierName, keyCode = e.keyCode,
                    axisContribution = e.axisContribution, axisRange = e.axisRange,
                });
            }
            return map;
        }
    }
}
