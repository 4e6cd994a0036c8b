using System;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class GameScenes
    {
        // The actions whose buttons a hint shows, by UITutorialSimple.TutorialSimpleType.
        static readonly string[][] HintActions =
        {
            new[] { "CameraHorizontal" }, new[] { "MoveVertical" }, new[] { "Run" }, new[] { "Action" }, new[] { "Crouch" },
            new[] { "Focus" }, new[] { "FlashLight" }, new[] { "Recovery" }, new[] { "Menu" }, new[] { "Map" }, new[] { "File" },
            new[] { "LookBack" }, new[] { "Action" }, new[] { "Action" }, new[] { "Pause" }, new[] { "LeanLeft", "LeanRight" }, new[] { "FlashLight" },
        };

        // The rows of each control guide, by UIControlGuide.ControlGuideType: the game action shown ("": none),
        // the UI action's button image (the fallback for a game action), the label.
        static readonly (string action, string icon, string label)[][] Guides =
        {
            new[] { ("", "UIHorizontal", "SELECT"), ("", "UIVertical", "TURN"), ("", "UISubmit", "OPEN"), ("", "UICancel", "BACK") },
            new[] { ("", "UIHorizontal", "SELECT"), ("Action", "UISubmit", "DIAL"), ("", "UICancel", "BACK") },
            new[] { ("", "UICancel", "BACK") },
            new[] { ("", "UIHorizontal", "SELECT"), ("", "UIPrevTab", "ROTATE LEFT"), ("", "UINextTab", "ROTATE RIGHT"), ("", "UICancel", "BACK") },
            new[] { ("", "UIHorizontal", "ROLL"), ("", "UIApply", "LOOK"), ("", "UIDefault", "RESET"), ("", "UICancel", "BACK") },
            new[] { ("", "UIHorizontal", "TURN"), ("", "UIDefault", "RESET"), ("", "UICancel", "BACK") },
        };

        /// <summary>UITutorialSimple, UITutorialDetail and UIControlGuide as their prefabs hold them: a hint per type with its
        /// button icons, two blank pages per detail type with the page and close guides, the rows of each control guide.</summary>
        static void BuildTutorials(Transform parent)
        {
            var simple = Prefab.Add<UITutorialSimple>(Prefab.Object("UITutorialSimple", parent));
            var sub = AllInCanvas(simple).Find("m_subCanvasGroup");
            Prefab.Get<TMPro.TextMeshProUGUI>(simple, "m_headerText").transform.SetParent(sub, false);
            Prefab.Get<Transform>(simple, "m_iconParent").SetParent(sub, false);
            var hints = new UITutorialSimple.TutorialSimpleData[HintActions.Length];
            for (int i = 0; i < hints.Length; i++)
            {
                var icons = new List<GameObject>(Array.ConvertAll(HintActions[i], a => HintIcon(a, AxisRange.Full)));
                hints[i] = new UITutorialSimple.TutorialSimpleData
                {
                    m_headerLabel = "SYS_TUTORIAL_" + ((UITutorialSimple.TutorialSimpleType)i).ToString().ToUpper(),
                    m_mouseKeyboardIcons = icons, m_gamePadIcons = icons,
                };
            }
            hints[(int)UITutorialSimple.TutorialSimpleType.Walk].m_mouseKeyboardIcons = new List<GameObject>
            {
                HintIcon("MoveVertical", AxisRange.Positive), HintIcon("MoveHorizontal", AxisRange.Negative),
                HintIcon("MoveVertical", AxisRange.Negative), HintIcon("MoveHorizontal", AxisRange.Positive),
            };
            Prefab.Set(simple, "m_tutorials", hints);
            Prefab.Set(simple, "m_fadeTime", 0.25f);

            var detail = Prefab.Add<UITutorialDetail>(Prefab.Object("UITutorialDetail", parent));
            Prefab.Array<Image>(detail, "m_prevPage", 1);
            Prefab.Array<Image>(detail, "m_nextPage", 1);
            Prefab.Set(detail, "m_pageGuide", new[] { GuideRow(detail.transform, "PageGuide", ("", "UIHorizontal", "PAGE")) });
            Prefab.Set(detail, "m_nextGuide", new[] { GuideRow(detail.transform, "NextGuide", ("", "UISubmit", "NEXT")) });
            Prefab.Set(detail, "m_closeGuide", new[] { GuideRow(detail.transform, "CloseGuide", ("", "UICancel", "CLOSE")) });
            AllInCanvas(detail);
            var page = Prefab.Object("Page").MakeAsset();
            page.AddComponent<Image>();
            var details = new UITutorialDetail.TutorialDetailData[Enum.GetValues(typeof(UITutorialDetail.TutorialDetailType)).Length];
            for (int i = 0; i < details.Length; i++)
            {
                string key = "SYS_TUTORIAL_DETAIL_" + ((UITutorialDetail.TutorialDetailType)i).ToString().ToUpper();
                details[i] = new UITutorialDetail.TutorialDetailData { m_headerLabels = new[] { key, key }, m_pageObjects = new List<GameObject> { page, page } };
            }
            Prefab.Set(detail, "m_tutorials", details);
            Prefab.Set(detail, "m_fadeTime", 0.25f);

            var guide = Prefab.Add<UIControlGuide>(Prefab.Object("UIControlGuide", parent));
            var group = AllInCanvas(guide);
            var helps = new GameObject[Guides.Length];
            for (int i = 0; i < helps.Length; i++)
            {
                helps[i] = Prefab.Object(((UIControlGuide.ControlGuideType)i).ToString(), group);
                foreach (var row in Guides[i]) GuideRow(helps[i].transform, row.label, row);
            }
            Prefab.Set(guide, "m_helpObjects", helps);
            Prefab.Set(guide, "m_fadeTime", 0.25f);
        }

        // Puts a screen's canvas group into its (inactive) canvas and its other parts into the group: all of it hides with the canvas.
        static Transform AllInCanvas(Component screen)
        {
            var group = InCanvas(screen);
            var canvas = Prefab.Get<GameObject>(screen, "m_canvas");
            var parts = new List<Transform>();
            foreach (Transform child in screen.transform) if (child != canvas.transform) parts.Add(child);
            foreach (var part in parts) part.SetParent(group, false);
            canvas.SetActive(false);
            return group;
        }

        // A hint's icon prefab: the button bound to the action on the current device, or its name.
        static GameObject HintIcon(string action, AxisRange range)
        {
            var go = Prefab.Object("Icon" + action).MakeAsset();
            var icon = Prefab.Add<UIPartsTutorialButtonIcon>(go);
            Prefab.Set(icon, "m_actionName", action);
            Prefab.Set(icon, "m_axisRange", range);
            Prefab.Get<Image>(icon, "m_icon").gameObject.SetActive(false);
            Prefab.Get<TMPro.TextMeshProUGUI>(icon, "m_text").gameObject.SetActive(false);
            return go;
        }

        // A guide row: the button image of a UI action (or of a game action, that one as fallback) and a label.
        static GameObject GuideRow(Transform parent, string name, (string action, string icon, string label) row)
        {
            var obj = Prefab.Object(name, parent);
            var image = Prefab.Object("icon", obj.transform);
            image.AddComponent<Image>();
            if (row.action == "")
            {
                Prefab.Set(image.AddComponent<UIPartsButtonIcon>(), "m_iconName", row.icon);
            }
            else
            {
                var part = image.AddComponent<UIPartsActionButtonIcon>();
                Prefab.Set(part, "m_actionName", row.action);
                Prefab.Set(part, "m_buttonIconName", row.icon);
            }
            Text(obj.transform, "text", row.label);
            return obj;
        }

        // A help prompt that a screen shows by its own rules: a guide row in the screen's canvas group, saved hidden.
        static void Help(Component screen, string field, string icon, string label, string group = "m_canvasGroup")
        {
            var prompt = GuideRow(Prefab.Get<CanvasGroup>(screen, group).transform, label, ("", icon, label));
            prompt.SetActive(false);
            Prefab.Set(screen, field, new[] { prompt });
        }
    }
}
