using System;
using System.Collections.Generic;
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EventBuilder;

// J25: tutorials, control guides, button icons per device.
public class TutorialTests
{
    static Sprite s_key, s_pad, s_padA;

    // What the prefabs hold: the input manager's icon tables, the hints with their icon prefabs, the detail pages, the guides.
    static void Rig()
    {
        s_key = Prefab.Sprite(); s_pad = Prefab.Sprite(); s_padA = Prefab.Sprite();
        var input = GameScenes.SystemPrefab.GetComponent<NsInputManager>();
        Prefab.Set(input, "m_buttonIcons", new[] { new NsInputManager.ButtonIconParam { iconName = "Submit", mouseKeyBoardIcon = s_key, xboxIcon = s_pad, playstationIcon = s_pad } });
        var maps = new NsInputManager.ButtonIconMaps[5];
        for (int i = 0; i < maps.Length; i++) maps[i] = new NsInputManager.ButtonIconMaps { maps = new NsInputManager.ButtonIconMapOne[0] };
        maps[(int)NsInputManager.ControllerKind.XBOX].maps = new[] { new NsInputManager.ButtonIconMapOne { identifierName = "A", sprite = s_padA } };
        Prefab.Set(input, "m_buttonIconMaps", maps);

        Transform ui = GameScenes.UiPrefab.transform;
        var simple = ui.Find("UITutorialSimple").GetComponent<UITutorialSimple>();
        GameObject keyIcon = Icon("KeyIcon"), padIcon = Icon("PadIcon");
        var hints = new UITutorialSimple.TutorialSimpleData[Enum.GetValues(typeof(UITutorialSimple.TutorialSimpleType)).Length];
        for (int i = 0; i < hints.Length; i++)
            hints[i] = new UITutorialSimple.TutorialSimpleData
            {
                m_headerLabel = "HINT_" + (UITutorialSimple.TutorialSimpleType)i,
                m_mouseKeyboardIcons = new List<GameObject> { keyIcon }, m_gamePadIcons = new List<GameObject> { padIcon },
            };
        Prefab.Set(simple, "m_tutorials", hints);
        Prefab.Set(simple, "m_fadeTime", 0.25f);

        var detail = ui.Find("UITutorialDetail").GetComponent<UITutorialDetail>();
        var details = new UITutorialDetail.TutorialDetailData[Enum.GetValues(typeof(UITutorialDetail.TutorialDetailType)).Length];
        for (int i = 0; i < details.Length; i++)
            details[i] = new UITutorialDetail.TutorialDetailData { m_headerLabels = new[] { "DETAIL_1", "DETAIL_2" }, m_pageObjects = new List<GameObject> { Page("PAGE ONE"), Page("PAGE TWO") } };
        Prefab.Set(detail, "m_tutorials", details);
        Prefab.Set(detail, "m_fadeTime", 0.25f);

        var guide = ui.Find("UIControlGuide").GetComponent<UIControlGuide>();
        Transform group = Prefab.Get<CanvasGroup>(guide, "m_canvasGroup").transform;
        var helps = new GameObject[Enum.GetValues(typeof(UIControlGuide.ControlGuideType)).Length];
        for (int i = 0; i < helps.Length; i++) helps[i] = GameScenes.Text(group, "help" + i, "GUIDE " + (UIControlGuide.ControlGuideType)i).gameObject;
        Prefab.Set(guide, "m_helpObjects", helps);
        Prefab.Set(guide, "m_fadeTime", 0.25f);
    }

    // A hint's icon prefab: the button bound to "Action" on the current device.
    static GameObject Icon(string name)
    {
        var go = Prefab.Object(name).MakeAsset();
        Prefab.Set(Prefab.Add<UIPartsTutorialButtonIcon>(go), "m_actionName", "Action");
        go.transform.Find("m_icon").gameObject.SetActive(false);
        go.transform.Find("m_text").gameObject.SetActive(false);
        return go;
    }

    static GameObject Page(string text)
    {
        var go = Prefab.Object("Page").MakeAsset();
        GameScenes.Text(go.transform, "text", text);
        return go;
    }

    [Fact]
    public void EventShowsDetailPagesThenHintAndControlGuide()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            Rig();
            ev = Event("Tutorial", Vector3.zero, EventTrigger.Action,
                Command<EventCommand_ControlUI>(c => { c.tutorialDetail = true; c.tutorialDetailType = UITutorialDetail.TutorialDetailType.Save; }),
                Command<EventCommand_ControlUI>(c =>
                {
                    c.tutorialSimple = c.tutorialSimpleShowFlag = true; c.tutorialSimpleType = UITutorialSimple.TutorialSimpleType.Interact;
                    c.controlGuide = c.controlGuideShowFlag = true; c.controlGuideType = UIControlGuide.ControlGuideType.DialLock;
                }));
        });

        ev.ExecuteEventFromDirect(0);
        TestGame.Wait(0.5f);
        Assert.Equal(0f, Time.timeScale);                       // the event's detail page stops time
        Assert.Contains("PAGE ONE", Program.Screen());
        TestGame.Press("UICancel");                              // cannot close before the last page
        Assert.True(UITutorialDetail.Instance.IsShowing);
        TestGame.Press("UIHorizontal");
        Assert.Contains("PAGE TWO", Program.Screen());
        Assert.DoesNotContain("PAGE ONE", Program.Screen());
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);

        Assert.False(UITutorialDetail.Instance.IsShowing);
        Assert.Equal(1f, Time.timeScale);
        string screen = Program.Screen();
        Assert.Contains("HINT_Interact", screen);
        Assert.Contains("/m_text: E", screen);                  // "Action" on the keyboard (no sprite for it: its name)
        Assert.Contains("GUIDE DialLock", screen);
        Assert.DoesNotContain("GUIDE Phone", screen);
        Assert.False(TemporaryData.Instance.IsCanPauseMenu());  // no pause menu over a guide
        Assert.False(ev.IsEventing());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void IconsFollowTheLastActiveDevice()
    {
        TestGame.Boot(Rig);
        var go = Prefab.Object("Icons");
        go.SetActive(false);
        Image button = go.AddComponent<Image>();
        Prefab.Set(go.AddComponent<UIPartsButtonIcon>(), "m_iconName", "Submit");
        Image action = Prefab.Object("Action", go.transform).AddComponent<Image>();
        var actionIcon = action.gameObject.AddComponent<UIPartsActionButtonIcon>();
        Prefab.Set(actionIcon, "m_actionName", "Action");
        Prefab.Set(actionIcon, "m_buttonIconName", "Submit");
        go.SetActive(true);
        Assert.Same(s_key, button.sprite);
        Assert.Same(s_key, action.sprite);                      // no keyboard sprite for "E": the fallback icon

        StandInDevices.ConnectJoystick(StandInDevices.XboxOneGuid);
        StandInDevices.PressJoystickElement("A");
        FrameDriver.Run(3);
        Assert.Equal(NsInputManager.ControllerKind.XBOX, NsInputManager.Instance.GetControllerKind());
        Assert.Same(s_pad, button.sprite);
        Assert.Same(s_padA, action.sprite);                     // "Action" is bound to the pad's A
        UITutorialSimple.Instance.Show(UITutorialSimple.TutorialSimpleType.Interact, 0f, true);
        FrameDriver.Run(2);
        Transform hintIcon = Prefab.Get<Transform>(UITutorialSimple.Instance, "m_iconParent").GetChild(0);
        Assert.StartsWith("PadIcon", hintIcon.name);
        Assert.Same(s_padA, hintIcon.Find("m_icon").GetComponent<Image>().sprite);

        InputFeed.PressKey(KeyCode.Space);
        FrameDriver.Run(3);
        Assert.Equal(NsInputManager.ControllerKind.MOUSE_KEYBOARD, NsInputManager.Instance.GetControllerKind());
        Assert.Same(s_key, button.sprite);
        Assert.Same(s_key, action.sprite);
    }

    [Fact]
    public void TimedHintWaitsForGameTimeUnlessRealTime()
    {
        TestGame.Boot(Rig);
        TimeController.Instance.ChangeTimeScale(0f, 0f);
        UITutorialSimple.Instance.Show(UITutorialSimple.TutorialSimpleType.Run, 1f, false);
        TestGame.Wait(3f);
        Assert.True(UITutorialSimple.Instance.IsShowing);       // time is stopped: the hint stays

        UITutorialSimple.Instance.Show(UITutorialSimple.TutorialSimpleType.Run, 1f, true);
        TestGame.Wait(3f);
        Assert.False(UITutorialSimple.Instance.IsShowing);
        Assert.DoesNotContain("HINT_Run", Program.Screen());
    }
}
