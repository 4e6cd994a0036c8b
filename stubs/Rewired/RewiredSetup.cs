// Stand-in for the game's Rewired Input Manager asset: the actions, map categories and default maps the game was set up with.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace Rewired
{
    internal static class RewiredSetup
    {
        // Map categories: 0 "Default" (gameplay, user assignable), 1 "UI" (menus, fixed).
        internal static readonly string[] MapCategories = { "Default", "UI" };
        internal static readonly string[] Layouts = { "Default" };

        internal static readonly InputAction[] Actions = BuildActions();

        static InputAction[] BuildActions()
        {
            var list = new List<InputAction>();
            void Add(string name, int category)
            {
                list.Add(new InputAction(list.Count, name, category));
            }
            Add("MoveHorizontal", 0);
            Add("MoveVertical", 0);
            Add("CameraHorizontal", 0);
            Add("CameraVertical", 0);
            Add("Action", 0);
            Add("Run", 0);
            Add("Crouch", 0);
            Add("FlashLight", 0);
            Add("Menu", 0);
            Add("Map", 0);
            Add("File", 0);
            Add("Pause", 0);
            Add("Recovery", 0);
            Add("LookBack", 0);
            Add("LeanLeft", 0);
            Add("LeanRight", 0);
            Add("Focus", 0);
            Add("UIHorizontal", 1);
            Add("UIVertical", 1);
            Add("UIZoom", 1);
            Add("UISubmit", 1);
            Add("UICancel", 1);
            Add("UIClick", 1);
            Add("UIApply", 1);
            Add("UIDefault", 1);
            Add("UIPrevTab", 1);
            Add("UINextTab", 1);
            Add("UISub", 1);
            Add("UISkip", 1);
            Add("UIDelete", 1);
            return list.ToArray();
        }

        internal static InputAction FindAction(string name)
        {
            foreach (InputAction a in Actions) if (a.name == name) return a;
            return null;
        }

        internal static InputAction FindAction(int id)
        {
            return (id >= 0 && id < Actions.Length) ? Actions[id] : null;
        }

        internal static int CategoryId(string name) => Array.IndexOf(MapCategories, name);
        internal static int LayoutId(string name) => Array.IndexOf(Layouts, name);

        // Default bindings: action, element, contribution. Keyboard/mouse elements are KeyCode names,
        // joystick elements are names from JoystickElements.
        static readonly string[,] KeyboardDefault =
        {
            { "MoveVertical", "W", "+" }, { "MoveVertical", "S", "-" },
            { "MoveHorizontal", "D", "+" }, { "MoveHorizontal", "A", "-" },
            { "Action", "E", "+" }, { "Run", "LeftShift", "+" }, { "Crouch", "LeftControl", "+" },
            { "FlashLight", "F", "+" }, { "Menu", "Tab", "+" }, { "Map", "M", "+" }, { "File", "J", "+" },
            { "Pause", "Escape", "+" }, { "Recovery", "H", "+" }, { "LookBack", "X", "+" },
            { "LeanLeft", "Q", "+" }, { "LeanRight", "C", "+" },
        };
        static readonly string[,] KeyboardUI =
        {
            { "UIVertical", "UpArrow", "+" }, { "UIVertical", "W", "+" }, { "UIVertical", "DownArrow", "-" }, { "UIVertical", "S", "-" },
            { "UIHorizontal", "RightArrow", "+" }, { "UIHorizontal", "D", "+" }, { "UIHorizontal", "LeftArrow", "-" }, { "UIHorizontal", "A", "-" },
            { "UISubmit", "Return", "+" }, { "UISubmit", "Space", "+" }, { "UICancel", "Escape", "+" }, { "UICancel", "Backspace", "+" },
            { "UIApply", "F", "+" }, { "UIDefault", "R", "+" }, { "UIPrevTab", "Q", "+" }, { "UINextTab", "E", "+" },
            { "UIZoom", "Z", "+" }, { "UIZoom", "X", "-" }, { "UISub", "Tab", "+" }, { "UISkip", "Space", "+" }, { "UIDelete", "Delete", "+" },
        };
        static readonly string[,] MouseDefault =
        {
            { "CameraHorizontal", "Mouse Horizontal", "+" }, { "CameraVertical", "Mouse Vertical", "+" }, { "Focus", "Mouse1", "+" },
        };
        static readonly string[,] MouseUI =
        {
            { "UIClick", "Mouse0", "+" }, { "UIZoom", "Mouse Wheel", "+" },
        };
        static readonly string[,] JoystickDefault =
        {
            { "MoveHorizontal", "Left Stick X", "+" }, { "MoveVertical", "Left Stick Y", "+" },
            { "CameraHorizontal", "Right Stick X", "+" }, { "CameraVertical", "Right Stick Y", "+" },
            { "Action", "A", "+" }, { "Crouch", "B", "+" }, { "FlashLight", "Y", "+" }, { "Recovery", "X", "+" },
            { "Run", "Left Stick Button", "+" }, { "LookBack", "Right Stick Button", "+" },
            { "LeanLeft", "Left Shoulder", "+" }, { "LeanRight", "Right Shoulder", "+" }, { "Focus", "Left Trigger", "+" },
            { "Menu", "Back", "+" }, { "Pause", "Start", "+" }, { "Map", "D-Pad Up", "+" }, { "File", "D-Pad Down", "+" },
        };
        static readonly string[,] JoystickUI =
        {
            { "UIHorizontal", "Left Stick X", "+" }, { "UIHorizontal", "D-Pad Right", "+" }, { "UIHorizontal", "D-Pad Left", "-" },
            { "UIVertical", "Left Stick Y", "+" }, { "UIVertical", "D-Pad Up", "+" }, { "UIVertical", "D-Pad Down", "-" },
            { "UIZoom", "Right Stick Y", "+" }, { "UISubmit", "A", "+" }, { "UIClick", "A", "+" }, { "UICancel", "B", "+" },
            { "UIApply", "Y", "+" }, { "UIDefault", "X", "+" }, { "UIDelete", "X", "+" },
            { "UIPrevTab", "Left Shoulder", "+" }, { "UINextTab", "Right Shoulder", "+" }, { "UISub", "Back", "+" }, { "UISkip", "Start", "+" },
        };

        // Xbox-style joystick elements: id = index, first six are axes.
        internal static readonly string[] JoystickElements =
        {
            "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger",
            "A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button",
            "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left",
        };
        internal const int JoystickAxisCount = 6;

        // Mouse axes (no KeyCode): id, name.
        internal static readonly string[] MouseAxes = { "Mouse Horizontal", "Mouse Vertical", "Mouse Wheel" };

        internal static List<ControllerMap> DefaultMaps(ControllerType type, int controllerId, Guid hardwareGuid)
        {
            var maps = new List<ControllerMap>();
            // Every joystick gets the same Xbox-style table, whatever its hardware guid, so a
            // PlayStation 4 pad is named "A", "B" and so on. Rewired picks joystick maps and
            // element names per hardware definition.
            string[,] def = type == ControllerType.Keyboard ? KeyboardDefault : type == ControllerType.Mouse ? MouseDefault : JoystickDefault;
            string[,] ui = type == ControllerType.Keyboard ? KeyboardUI : type == ControllerType.Mouse ? MouseUI : JoystickUI;
            maps.Add(Build(type, controllerId, hardwareGuid, 0, def));
            maps.Add(Build(type, controllerId, hardwareGuid, 1, ui));
            return maps;
        }

        static ControllerMap Build(ControllerType type, int controllerId, Guid hardwareGuid, int categoryId, string[,] table)
        {
            var map = new ControllerMap(type, controllerId, categoryId, 0, hardwareGuid);
            for (int i = 0; i < table.GetLength(0); i++)
            {
                InputAction action = FindAction(table[i, 0]);
                Pole pole = table[i, 2] == "-" ? Pole.Negative : Pole.Positive;
                map.AddElementMap(MakeElement(type, table[i, 1], action.id, pole, AxisRange.Full));
            }
            return map;
        }

        // An element map for a keyboard/mouse KeyCode name, a mouse axis or a joystick element name.
        internal static ActionElementMap MakeElement(ControllerType type, string element, int actionId, Pole pole, AxisRange range)
        {
            var aem = new ActionElementMap { actionId = actionId, axisContribution = pole, axisRange = range };
            if (type == ControllerType.Joystick)
            {
                int id = Array.IndexOf(JoystickElements, element);
                aem.elementIdentifierId = id;
                aem.elementIdentifierName = element;
                aem.elementType = id >= 0 && id < JoystickAxisCount ? ControllerElementType.Axis : ControllerElementType.Button;
            }
            else if (type == ControllerType.Mouse && Array.IndexOf(MouseAxes, element) >= 0)
            {
                aem.elementIdentifierId = Array.IndexOf(MouseAxes, element);
                aem.elementIdentifierName = element;
                aem.elementType = ControllerElementType.Axis;
            }
            else
            {
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), element);
                aem.keyCode = key;
                aem.elementIdentifierId = (int)key;
                aem.elementIdentifierName = KeyName(key);
                aem.elementType = ControllerElementType.Button;
            }
            if (aem.elementType == ControllerElementType.Button) aem.axisRange = AxisRange.Full;
            return aem;
        }

        internal static bool IsMouseKey(KeyCode k) => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6;

        internal static bool IsModifierKey(KeyCode k) =>
            k == KeyCode.LeftShift || k == KeyCode.RightShift || k == KeyCode.LeftControl || k == KeyCode.RightControl ||
            k == KeyCode.LeftAlt || k == KeyCode.RightAlt || k == KeyCode.LeftCommand || k == KeyCode.RightCommand;

        // Rewired-style element name of a key: "Left Shift", "Up Arrow", "1", "Left Mouse Button".
        internal static string KeyName(KeyCode key)
        {
            if (key == KeyCode.Mouse0) return "Left Mouse Button";
            if (key == KeyCode.Mouse1) return "Right Mouse Button";
            if (IsMouseKey(key)) return "Mouse Button " + ((int)key - (int)KeyCode.Mouse0 + 1);
            string s = key.ToString();
            if (s.StartsWith("Alpha") && s.Length == 6) return s.Substring(5);
            if (s.StartsWith("Keypad") && s.Length == 7) return "Keypad " + s.Substring(6);
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1])) sb.Append(' ');
                sb.Append(s[i]);
            }
            return sb.ToString();
        }
    }
}
