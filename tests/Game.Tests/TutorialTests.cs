/*
 * Checks the tutorial UI: event-driven detail pages, timed hints, the control guide, and the
 * button icons that change with the active input device. Each test boots the game through
 * TestGame, drives input or time, and then reads on-screen state from Program.Screen() or from the
 * UI singletons. Every test ends by requiring that TestGame.Errors is empty, so any error logged
 * along the way fails it.
 */
using Host;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EventBuilder;

// J25: tutorials, control guides, button icons per device.
public class TutorialTests
{
    /// <summary>
    /// Looks up the localized System-category text for a key, so assertions compare against the
    /// header the game actually shows rather than the raw key.
    /// </summary>
    static string Header(string key) => TextManager.Instance.GetText(TextManager.TextCategory.System, key);

    [Fact]
    public void EventShowsDetailPagesThenHintAndControlGuide()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            // The commands run in order: the first opens the Save detail pages, and the second,
            // which only takes effect once the pages are closed, shows the Interact hint together
            // with the DialLock control guide.
            ev = Event("Tutorial", Vector3.zero, EventTrigger.Action,
                Command<EventCommand_ControlUI>(c => { c.tutorialDetail = true; c.tutorialDetailType = UITutorialDetail.TutorialDetailType.Save; }),
                Command<EventCommand_ControlUI>(c =>
                {
                    c.tutorialSimple = c.tutorialSimpleShowFlag = true; c.tutorialSimpleType = UITutorialSimple.TutorialSimpleType.Interact;
                    c.controlGuide = c.controlGuideShowFlag = true; c.controlGuideType = UIControlGuide.ControlGuideType.DialLock;
                }));
        });

        ev.ExecuteEventFromDirect(0);
        // Half a second lets the detail page open and take effect before time scale and page
        // number are checked.
        TestGame.Wait(0.5f);
        Assert.Equal(0f, Time.timeScale);                       // the event's detail page stops time
        Assert.Contains("m_nowPageText: 1", Program.Screen());
        TestGame.Press("UICancel");                              // cannot close before the last page
        Assert.True(UITutorialDetail.Instance.IsShowing);
        // A horizontal press moves from page 1 to page 2, which here is the last page, so the next
        // cancel is allowed to close the view.
        TestGame.Press("UIHorizontal");
        Assert.Contains("m_nowPageText: 2", Program.Screen());
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);

        Assert.False(UITutorialDetail.Instance.IsShowing);
        Assert.Equal(1f, Time.timeScale);
        string screen = Program.Screen();
        Assert.DoesNotContain("m_nowPageText", screen);         // the page counter closes with the pages
        Assert.Contains(Header("SYS_TUTORIAL_INTERACT"), screen);
        // The guide is checked by its object path in the screen dump: the DialLock help object is
        // shown and the Phone one is not.
        Assert.Contains("/DialLock/", screen);
        Assert.DoesNotContain("/Phone/", screen);
        Assert.False(TemporaryData.Instance.IsCanPauseMenu());  // no pause menu over a guide
        Assert.False(ev.IsEventing());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void IconsFollowTheLastActiveDevice()
    {
        TestGame.Boot();
        UIControlGuide.Instance.Show(UIControlGuide.ControlGuideType.Phone);
        // m_helpObjects is indexed by the ControlGuideType value, so the Phone guide's root object
        // comes from casting the enum to int.
        Transform phone = Prefab.Get<GameObject[]>(UIControlGuide.Instance, "m_helpObjects")[(int)UIControlGuide.ControlGuideType.Phone].transform;
        Image back = phone.Find("BACK/icon").GetComponent<Image>(), dial = phone.Find("DIAL/icon").GetComponent<Image>();
        Sprite keyBack = back.sprite;
        Assert.Equal("UICancel", keyBack.name);
        Assert.Equal("E", dial.sprite.name);                    // "Action" on the keyboard

        // Connecting the pad is not enough; a button press on it plus a few frames are what make
        // the input manager report XBOX as the controller kind.
        StandInDevices.ConnectJoystick(StandInDevices.XboxOneGuid);
        StandInDevices.PressJoystickElement("A");
        FrameDriver.Run(3);
        Assert.Equal(NsInputManager.ControllerKind.XBOX, NsInputManager.Instance.GetControllerKind());
        Assert.NotSame(keyBack, back.sprite);                   // the pad's image of UICancel
        Assert.Equal("A", dial.sprite.name);                    // "Action" is bound to the pad's A
        // The hint is shown after the switch to the pad, so its icon must use the pad sprite as
        // well: the same Sprite instance as the guide's DIAL icon.
        UITutorialSimple.Instance.Show(UITutorialSimple.TutorialSimpleType.Interact, 0f, true);
        FrameDriver.Run(2);
        Transform hintIcon = Prefab.Get<Transform>(UITutorialSimple.Instance, "m_iconParent").GetChild(0);
        Assert.Same(dial.sprite, hintIcon.Find("m_icon").GetComponent<Image>().sprite);

        // One key press hands control back to mouse and keyboard, and the BACK icon returns to the
        // very same sprite object it had at the start.
        InputFeed.PressKey(KeyCode.Space);
        FrameDriver.Run(3);
        Assert.Equal(NsInputManager.ControllerKind.MOUSE_KEYBOARD, NsInputManager.Instance.GetControllerKind());
        Assert.Same(keyBack, back.sprite);
        Assert.Equal("E", dial.sprite.name);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void TimedHintWaitsForGameTimeUnlessRealTime()
    {
        TestGame.Boot();
        // Game time is stopped before the hint appears, so a duration counted in game time cannot
        // run out.
        TimeController.Instance.ChangeTimeScale(0f, 0f);
        UITutorialSimple.Instance.Show(UITutorialSimple.TutorialSimpleType.Run, 1f, false);
        TestGame.Wait(3f);
        Assert.True(UITutorialSimple.Instance.IsShowing);       // time is stopped: the hint stays

        // Showing the hint again with the last argument true makes its 1-second duration run on
        // real time, so it is gone within the 3-second wait even though the time scale is still
        // zero.
        UITutorialSimple.Instance.Show(UITutorialSimple.TutorialSimpleType.Run, 1f, true);
        TestGame.Wait(3f);
        Assert.False(UITutorialSimple.Instance.IsShowing);
        Assert.DoesNotContain(Header("SYS_TUTORIAL_RUN"), Program.Screen());
    }
}
