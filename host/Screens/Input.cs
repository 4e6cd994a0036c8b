using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static partial class GameScenes
    {
        // The UI actions whose button images the screens show (UIPartsButtonIcon, the fallback of UIPartsActionButtonIcon).
        static readonly string[] UiIconNames = { "UISubmit", "UICancel", "UIHorizontal", "UIVertical", "UIPrevTab", "UINextTab", "UIApply", "UIDefault", "UISub" };

        // The pad's elements (Rewired's names; every pad kind has the Xbox-style layout here).
        static readonly string[] PadElements =
        {
            "Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger", "A", "B", "X", "Y",
            "Left Shoulder", "Right Shoulder", "Back", "Start", "Left Stick Button", "Right Stick Button", "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left",
        };

        /// <summary>NsInputManager as the GameManager prefab holds it: camera sensitivity ranges, a button image per UI action
        /// and device, and an image per key or pad element (a keyboard key without one cannot be bound).</summary>
        static NsInputManager BuildInput(GameObject root)
        {
            var input = Prefab.Add<NsInputManager>(root);
            Prefab.Set(input, "m_cameraSensitivityRangeMouse", new Vector3(0.1f, 1f, 3f));
            Prefab.Set(input, "m_cameraSensitivityRangePad", new Vector3(30f, 120f, 360f));
            Vector2 size = new Vector2(40f, 40f);
            Prefab.Set(input, "m_buttonIcons", Array.ConvertAll(UiIconNames, n => new NsInputManager.ButtonIconParam
            {
                iconName = n, mouseKeyBoardIcon = IconSprite(n), xboxIcon = IconSprite(n), playstationIcon = IconSprite(n),
                mouseKeyBoardSize = size, xboxSize = size, playstationSize = size,
            }));
            var keys = new List<string> { "Space", "Tab", "Escape", "Left Shift", "Left Control", "Left Alt",
                "Left Mouse Button", "Right Mouse Button", "Mouse Button 3", "Mouse Horizontal", "Mouse Vertical" };
            for (char c = 'A'; c <= 'Z'; c++) keys.Add(c.ToString());
            for (char c = '0'; c <= '9'; c++) keys.Add(c.ToString());
            var maps = new NsInputManager.ButtonIconMaps[Enum.GetValues(typeof(NsInputManager.ControllerKind)).Length];
            for (int i = 0; i < maps.Length; i++)
            {
                maps[i] = new NsInputManager.ButtonIconMaps
                {
                    maps = Array.ConvertAll(i == 0 ? keys.ToArray() : PadElements, n => new NsInputManager.ButtonIconMapOne { identifierName = n, sprite = IconSprite(n) }),
                };
            }
            Prefab.Set(input, "m_buttonIconMaps", maps);
            return input;
        }

        // A blank sprite named after what it shows.
        static Sprite IconSprite(string name)
        {
            var sprite = Prefab.Sprite();
            sprite.name = name;
            return sprite;
        }
    }
}
