/*
 * Builds the options screen from two tables. OptionTabs lists each tab and its rows, and each row
 * gives a setting type, label, value range, default and value texts, or marks a key-binding
 * button. KeyBindKeyboard and KeyBindPad list the actions on the two binding pages. BuildOption
 * makes the canvas, guides and description, then for each tab a button, a scrolled page and one
 * UIPartsOptionItem per row from OptionItem, and finally both pages from KeyBindPage. Scroll
 * serves both page kinds and returns the transform that rows are parented to.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Item = UIOption.OptionItemType;

namespace Host
{
    public static partial class GameScenes
    {
        /// <summary>
        /// Two-state value texts; every row that uses them has range 0 to 1, giving one text per
        /// value.
        /// </summary>
        static readonly string[] OffOn = { "OFF", "ON" };
        /// <summary>
        /// Four-step value texts; the rows using them all have range 0 to 3.
        /// </summary>
        static readonly string[] Levels4 = { "OFF", "LOW", "MEDIUM", "HIGH" };

        // One row of an options tab: the setting, its label, its range and default (-1: not reset), its value labels.
        sealed class OptionRow
        {
            /// <summary>
            /// texts may be null, and OptionItem then gives the item an empty text array. loop
            /// reaches the item as m_loop.
            /// </summary>
            public Item type; public string label; public int min, max, def = -1; public bool loop; public string[] texts;
            public bool? keyBindPad;   // a button row that opens key binding (false: keyboard/mouse, true: pad)
        }

        /// <summary>
        /// Row leaves keyBindPad null, so every row it builds becomes a Select item in OptionItem.
        /// Only the two rows built with new OptionRow become key-binding buttons.
        /// </summary>
        static OptionRow Row(Item type, string label, int min, int max, int def, string[] texts = null, bool loop = false)
            => new OptionRow { type = type, label = label, min = min, max = max, def = def, texts = texts, loop = loop };

        // The tabs and rows of the options screen, with the defaults of OptionData.
        static readonly (string tab, OptionRow[] rows)[] OptionTabs =
        {
            ("GAME", new[]
            {
                Row(Item.TextLanguage, "Language", 0, 8, -1, new[] { "日本語", "English", "简体中文", "한국어", "Deutsch", "Italiano", "Русский", "Bahasa Indonesia", "Português (Brasil)" }, true),
                Row(Item.SubtitleTextSize, "Subtitle Size", 0, 4, 2, new[] { "EXTRA SMALL", "SMALL", "MEDIUM", "LARGE", "EXTRA LARGE" }),
                Row(Item.SubtitleBackground, "Subtitle Background", 0, 1, 1, OffOn),
                Row(Item.CameraWobble, "Camera Shake", 0, 10, 10),
                Row(Item.EventCameraWobble, "Event Camera Shake", 0, 1, 1, OffOn),
                Row(Item.CenterDot, "Center Dot", 0, 1, 0, OffOn),
            }),
            ("CONTROLS", new[]
            {
                Row(Item.RunType, "Run", 0, 1, 1, new[] { "TOGGLE", "HOLD" }),
                Row(Item.CrouchType, "Crouch", 0, 1, 1, new[] { "TOGGLE", "HOLD" }),
                Row(Item.InvertCamera, "Invert Camera", 0, 3, 0, new[] { "NONE", "VERTICAL", "HORIZONTAL", "BOTH" }),
                Row(Item.CameraSensitivityMouse, "Mouse Sensitivity", 1, 40, 5),
                Row(Item.CameraSensitivityPad, "Controller Sensitivity", 1, 40, 5),
                Row(Item.ControllerVibration, "Vibration", 0, 1, 1, OffOn),
                new OptionRow { type = Item.OpenKeyBinding, label = "Key Bindings (Keyboard / Mouse)", keyBindPad = false },
                new OptionRow { type = Item.OpenKeyBinding, label = "Key Bindings (Controller)", keyBindPad = true },
            }),
            ("AUDIO", new[]
            {
                Row(Item.MasterVolume, "Master Volume", 0, 10, 8),
                Row(Item.VoiceVolume, "Voice Volume", 0, 10, 8),
                Row(Item.BgmVolume, "Music Volume", 0, 10, 8),
                Row(Item.SeVolume, "Sound Effects Volume", 0, 10, 8),
                Row(Item.SystemSeVolume, "System Sound Volume", 0, 10, 8),
                Row(Item.MuteLisencedMusic, "Mute Licensed Music", 0, 1, 0, OffOn),
            }),
            ("GRAPHICS", new[]
            {
                Row(Item.Resolution, "Resolution", 0, 2, -1, new[] { "1280 x 720", "1600 x 900", "1920 x 1080" }),
                Row(Item.FullScreen, "Full Screen", 0, 1, -1, OffOn),
                Row(Item.FieldOfView, "Field of View", 0, 4, 2, new[] { "70", "75", "80", "85", "90" }),
                Row(Item.Brightness, "Brightness", 0, 20, 10),
                Row(Item.VSync, "V-Sync", 0, 1, 0, OffOn),
                Row(Item.FpsLimit, "Frame Rate Limit", 0, 3, 1, new[] { "30", "60", "120", "UNLIMITED" }),
                Row(Item.DynamicResolution, "Dynamic Resolution", 0, 1, 1, OffOn),
                Row(Item.RenderingQuality, "Rendering Quality", 0, 5, 5),
                Row(Item.TextureQuality, "Texture Quality", 0, 2, 2, new[] { "LOW", "MEDIUM", "HIGH" }),
                Row(Item.TextureFiltering, "Texture Filtering", 0, 2, 1, new[] { "OFF", "LOW", "HIGH" }),
                Row(Item.AntiAliasing, "Anti-Aliasing", 0, 3, 2, new[] { "OFF", "FXAA", "TAA", "SMAA" }),
                Row(Item.ShadowQuality, "Shadow Quality", 0, 3, 2, new[] { "LOW", "MEDIUM", "HIGH", "ULTRA" }),
                Row(Item.ContactShadowQuality, "Contact Shadows", 0, 3, 2, Levels4),
                Row(Item.AmbientOcclusionQuality, "Ambient Occlusion", 0, 3, 2, Levels4),
                Row(Item.BloomQuality, "Bloom", 0, 3, 2, Levels4),
                Row(Item.VolumeLight, "Volumetric Light", 0, 1, 1, OffOn),
                Row(Item.MotionBlur, "Motion Blur", 0, 1, 1, OffOn),
            }),
        };

        // The actions on the key-binding pages: label, Rewired action, axis range.
        static readonly (string label, string action, Rewired.AxisRange range)[] KeyBindKeyboard =
        {
            ("Move Forward", "MoveVertical", Rewired.AxisRange.Positive), ("Move Back", "MoveVertical", Rewired.AxisRange.Negative),
            ("Move Left", "MoveHorizontal", Rewired.AxisRange.Negative), ("Move Right", "MoveHorizontal", Rewired.AxisRange.Positive),
            ("Action", "Action", Rewired.AxisRange.Full), ("Run", "Run", Rewired.AxisRange.Full), ("Crouch", "Crouch", Rewired.AxisRange.Full),
            ("Flashlight", "FlashLight", Rewired.AxisRange.Full), ("Recovery", "Recovery", Rewired.AxisRange.Full),
            ("Look Back", "LookBack", Rewired.AxisRange.Full), ("Lean Left", "LeanLeft", Rewired.AxisRange.Full),
            ("Lean Right", "LeanRight", Rewired.AxisRange.Full), ("Focus", "Focus", Rewired.AxisRange.Full),
            ("Menu", "Menu", Rewired.AxisRange.Full), ("Map", "Map", Rewired.AxisRange.Full), ("Files", "File", Rewired.AxisRange.Full),
        };
        /// <summary>
        /// The pad page is the keyboard list without its four movement entries: 12 actions, all
        /// with the full axis range.
        /// </summary>
        static readonly (string label, string action, Rewired.AxisRange range)[] KeyBindPad =
        {
            ("Action", "Action", Rewired.AxisRange.Full), ("Run", "Run", Rewired.AxisRange.Full), ("Crouch", "Crouch", Rewired.AxisRange.Full),
            ("Flashlight", "FlashLight", Rewired.AxisRange.Full), ("Recovery", "Recovery", Rewired.AxisRange.Full),
            ("Look Back", "LookBack", Rewired.AxisRange.Full), ("Lean Left", "LeanLeft", Rewired.AxisRange.Full),
            ("Lean Right", "LeanRight", Rewired.AxisRange.Full), ("Focus", "Focus", Rewired.AxisRange.Full),
            ("Menu", "Menu", Rewired.AxisRange.Full), ("Map", "Map", Rewired.AxisRange.Full), ("Files", "File", Rewired.AxisRange.Full),
        };

        /// <summary>UIOption as its prefab holds it: the tabs with their option rows, and the two key-binding pages.</summary>
        static UIOption BuildOption(Transform parent)
        {
            // Hierarchy: UIOption sits on the root, and a Canvas under it carries the fading
            // CanvasGroup. Base inside the Canvas holds the tabs, description, two guides, tab
            // pages and key-binding pages, and the raycast block sits beside Base.
            var root = Prefab.Object("UIOption", parent);
            var option = root.AddComponent<UIOption>();
            var canvas = Prefab.Object("Canvas", root.transform);
            var baseObj = Prefab.Object("Base", canvas.transform);
            var tabs = Prefab.Object("Tabs", baseObj.transform);
            var description = Prefab.Object("Description", baseObj.transform);
            var guide = Prefab.Object("Guide", baseObj.transform);
            // The guide texts are fixed strings set directly rather than labels. The normal guide
            // and the key-binding guide are kept as separate objects.
            Text(guide.transform, "text", "← → CHANGE    F APPLY    R DEFAULT    ESC BACK");
            var guideKeyBind = Prefab.Object("GuideKeyBind", baseObj.transform);
            Text(guideKeyBind.transform, "text", "ENTER BIND    R DEFAULT    ESC BACK");
            Prefab.Set(option, "m_canvas", canvas);
            Prefab.Set(option, "m_canvasGroup", canvas.AddComponent<CanvasGroup>());
            Prefab.Set(option, "m_fadeTime", 0.2f);
            Prefab.Set(option, "m_baseObj", (RectTransform)baseObj.transform);
            Prefab.Set(option, "m_tabObj", tabs);
            Prefab.Set(option, "m_descriptionObj", description);
            Prefab.Set(option, "m_descriptionText", Text(description.transform, "text", ""));
            Prefab.Set(option, "m_controlGuideNormal", guide);
            Prefab.Set(option, "m_controlGuideKeyBind", guideKeyBind);
            Prefab.Set(option, "m_keybindRaycastBlock", Prefab.Object("RaycastBlock", canvas.transform));

            // There is one CategoryParam per OptionTabs entry, so adding a tab there adds a tab
            // button and a page here.
            var categories = new UIOption.CategoryParam[OptionTabs.Length];
            for (int c = 0; c < OptionTabs.Length; c++)
            {
                var tab = Prefab.Object("Tab" + c, tabs.transform);
                // Tabs run left to right 160 units apart; the fourth tab, GRAPHICS, sits at x 480.
                tab.transform.localPosition = new Vector3(160f * c, 0f, 0f);
                var tabText = Text(tab.transform, "text", OptionTabs[c].tab);
                var param = new UIOption.CategoryParam
                {
                    m_categoryImage = tab.AddComponent<Image>(),
                    m_categoryText = tabText,
                    m_categoryButton = tab.AddComponent<NsButton>(),
                    m_categoryBar = (RectTransform)Prefab.Object("bar", tab.transform).transform,
                    m_categoryButtonCanvasGroup = tab.AddComponent<CanvasGroup>(),
                    m_categoryTextCanvasGroup = tabText.gameObject.AddComponent<CanvasGroup>(),
                };
                // Clicking a tab passes its index c to DecideCategory, in OptionTabs order.
                Call(param.m_categoryButton, "onClick", option, nameof(UIOption.DecideCategory), InspectorCall.Arg.Int, c);
                // Pages go under Base, not under Tabs, next to the key-binding pages built later.
                var page = Prefab.Object("Page" + c, baseObj.transform);
                param.m_categoryObj = page;
                param.m_scrollRect = Scroll(page, out Transform content);
                param.m_items = new UIPartsOptionItem[OptionTabs[c].rows.Length];
                for (int r = 0; r < param.m_items.Length; r++)
                {
                    // The row index within its tab sets the row's name and vertical position.
                    UIPartsOptionItem item = OptionItem(option, content, r, OptionTabs[c].rows[r]);
                    param.m_items[r] = item;
                    // These three items are also stored in their own fields, found by type. Each
                    // type appears once in OptionTabs, all in GRAPHICS, so each field is set
                    // exactly once. If a type appeared twice, the later row would overwrite the
                    // earlier one.
                    if (item.GetItemType() == Item.VSync) Prefab.Set(option, "m_vSyncItem", item);
                    if (item.GetItemType() == Item.FpsLimit) Prefab.Set(option, "m_fpsLimitItem", item);
                    if (item.GetItemType() == Item.DynamicResolution) Prefab.Set(option, "m_dynamicResolutionItem", item);
                }
                categories[c] = param;
            }
            Prefab.Set(option, "m_categoryParams", categories);

            // The pages are built in the order keyboard/mouse first and pad second. Their
            // isController flags are false and true.
            Prefab.Set(option, "m_keybindParams", new[]
            {
                KeyBindPage(option, baseObj.transform, "KeyBindKeyboard", KeyBindKeyboard, false),
                KeyBindPage(option, baseObj.transform, "KeyBindPad", KeyBindPad, true),
            });
            Prefab.Wire(option, root.transform, 0);   // the tab sprites
            // The whole canvas starts inactive, with the tab pages, guides and binding pages
            // inside it.
            canvas.SetActive(false);
            return option;
        }

        // A page with a scroll view; its rows go under the returned content.
        static ScrollRect Scroll(GameObject page, out Transform content)
        {
            // The ScrollRect goes on the page itself, with Viewport and Content as its children.
            // Horizontal scrolling is turned off, and vertical keeps the component's default.
            var scroll = page.AddComponent<ScrollRect>();
            var viewport = Prefab.Object("Viewport", page.transform);
            content = Prefab.Object("Content", viewport.transform).transform;
            scroll.viewport = (RectTransform)viewport.transform;
            scroll.content = (RectTransform)content;
            scroll.horizontal = false;
            return scroll;
        }

        /// <summary>
        /// Builds one option row: a button with explicit navigation and no targets yet, a trigger,
        /// a label text, and a UIPartsOptionItem given the row's type, button, select image and
        /// description label. A row with keyBindPad set becomes a Button item whose click opens key
        /// binding. Any other row becomes a Select item carrying its range, loop flag, default,
        /// value text and value texts.
        /// </summary>
        static UIPartsOptionItem OptionItem(UIOption option, Transform content, int index, OptionRow row)
        {
            var obj = Prefab.Object("Row" + index, content);
            // Rows stack down 40 units apart; for example, row 3 sits at y -120.
            obj.transform.localPosition = new Vector3(0f, -40f * index, 0f);
            var button = obj.AddComponent<NsButton>();
            button.navigation = new Navigation { mode = Navigation.Mode.Explicit };
            var trigger = obj.AddComponent<NsEventTrigger>();
            Text(obj.transform, "label", row.label);
            var item = obj.AddComponent<UIPartsOptionItem>();
            Prefab.Set(item, "m_type", row.type);
            Prefab.Set(item, "m_button", button);
            Prefab.Set(item, "m_selectImage", Prefab.Object("select", obj.transform).AddComponent<Image>());
            // The label is built from the enum name. For example, Item.CenterDot gives "OPTION_" +
            // "CenterDot", which becomes "OPTION_CENTERDOT".
            Prefab.Set(item, "m_descriptionLabel", ("OPTION_" + row.type).ToUpperInvariant());
            if (row.keyBindPad.HasValue)
            {
                Prefab.Set(item, "m_kind", UIPartsOptionItem.OptionItemKind.Button);
                // OpenKeyBinding receives the row's flag: false from the keyboard/mouse row and
                // true from the controller row.
                Call(button, "onClick", option, nameof(UIOption.OpenKeyBinding), InspectorCall.Arg.Bool, b: row.keyBindPad.Value);
            }
            else
            {
                Prefab.Set(item, "m_kind", UIPartsOptionItem.OptionItemKind.Select);
                Prefab.Set(item, "m_minValue", row.min);
                Prefab.Set(item, "m_maxValue", row.max);
                Prefab.Set(item, "m_loop", row.loop);
                // The Language, Resolution and Full Screen rows pass -1 here.
                Prefab.Set(item, "m_defaultValue", row.def);
                Prefab.Set(item, "m_valueText", Text(obj.transform, "value", ""));
                // A row without texts gets an empty array. For example, Camera Shake's values 0 to
                // 10 have no value labels.
                Prefab.Set(item, "m_texts", Array.ConvertAll(row.texts ?? new string[0], t => new UIPartsOptionItem.OptionItemText { m_text = t }));
            }
            // Only the Frame Rate Limit and Dynamic Resolution rows get a CanvasGroup. With
            // V-Sync, these are the rows BuildOption also stores in their own fields.
            if (row.type == Item.FpsLimit || row.type == Item.DynamicResolution) Prefab.Set(item, "m_canvasGroup", obj.AddComponent<CanvasGroup>());
            // Selecting a row triggers two listeners: the item's own Select, and
            // SetCursorMoveObjCategory with the row's object. A move event goes to CursorMove.
            Call(trigger, "m_onSelect", item, nameof(UIPartsOptionItem.Select));
            Call(trigger, "m_onSelect", option, nameof(UIOption.SetCursorMoveObjCategory), InspectorCall.Arg.Object, o: obj);
            Call(trigger, "m_onMove", option, nameof(UIOption.CursorMove));
            return item;
        }

        /// <summary>
        /// Builds one key-binding page: a scrolled list with one UIPartsKeyBindButton per action.
        /// Each holds its button, key text, icon, slider, action name, axis range and device flag.
        /// Selecting a row hands its object to the pad or the mouse setter, chosen by isController,
        /// and move events go to CursorMove.
        /// </summary>
        static UIOption.KeyBindParam KeyBindPage(UIOption option, Transform parent, string name,
            (string label, string action, Rewired.AxisRange range)[] actions, bool isController)
        {
            var page = Prefab.Object(name, parent);
            var param = new UIOption.KeyBindParam { m_keybindObj = page, m_keybindScrollRect = Scroll(page, out Transform content) };
            param.m_keybindButtons = new UIPartsKeyBindButton[actions.Length];
            for (int i = 0; i < actions.Length; i++)
            {
                var obj = Prefab.Object("Bind" + i, content);
                // Binding rows use the same 40-unit downward spacing as option rows.
                obj.transform.localPosition = new Vector3(0f, -40f * i, 0f);
                var button = obj.AddComponent<NsButton>();
                var trigger = obj.AddComponent<NsEventTrigger>();
                Text(obj.transform, "label", actions[i].label);
                var bind = obj.AddComponent<UIPartsKeyBindButton>();
                Prefab.Set(bind, "m_button", button);
                Prefab.Set(bind, "m_text", Text(obj.transform, "key", ""));
                Prefab.Set(bind, "m_icon", Prefab.Object("icon", obj.transform).AddComponent<Image>());
                Prefab.Set(bind, "m_slider", Prefab.Object("slider", obj.transform).AddComponent<Slider>());
                Prefab.Set(bind, "m_actionName", actions[i].action);
                // Move Forward and Move Back share the MoveVertical action and differ only by
                // their positive and negative ranges. Move Right and Move Left do the same on
                // MoveHorizontal.
                Prefab.Set(bind, "m_axisRange", actions[i].range);
                Prefab.Set(bind, "m_isController", isController);
                Call(trigger, "m_onSelect", option, isController ? nameof(UIOption.SetCursorMoveObjPad) : nameof(UIOption.SetCursorMoveObjMouse), InspectorCall.Arg.Object, o: obj);
                Call(trigger, "m_onMove", option, nameof(UIOption.CursorMove));
                param.m_keybindButtons[i] = bind;
            }
            // up and down through the list, wrapping round
            for (int i = 0; i < actions.Length; i++)
                param.m_keybindButtons[i].GetButton().navigation = new Navigation
                {
                    mode = Navigation.Mode.Explicit,
                    selectOnUp = param.m_keybindButtons[(i + actions.Length - 1) % actions.Length].GetButton(),
                    selectOnDown = param.m_keybindButtons[(i + 1) % actions.Length].GetButton(),
                };
            // Navigation above wraps around the list. On the 16-row keyboard page, row 0 goes up
            // to (0 + 15) % 16 = 15 and row 15 goes down to 16 % 16 = 0. The page itself starts
            // hidden.
            page.SetActive(false);
            return param;
        }
    }
}
