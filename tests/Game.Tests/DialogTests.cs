/*
 * These tests drive the game's confirm dialog and its caption-and-choices UI with simulated input.
 * They then check the text screen dump, the confirm answer stored in TemporaryData, the PlayerData
 * switches set by event branches, and that no errors were logged. Each test boots the game first.
 * The Show and Choices helpers build a dialog or a choice event, so the cases share one setup. In
 * the dump, the line marked "> " is the element the tests expect to be focused, and the input
 * presses that follow are planned from that position.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using Xunit;
using static EventBuilder;

// J23: confirm dialog (yes/no, hold yes/no, OK). J24: captions, object captions and choices, centre dot.
public class DialogTests
{
    /// <summary>
    /// Status is a getter, so every read reflects the latest answer in the shared TemporaryData,
    /// not a value captured earlier.
    /// </summary>
    static TemporaryData.ConfirmStatus Status => TemporaryData.Instance.m_confirmStatus;

    /// <summary>
    /// Every dialog uses the same two keys; the half-second wait gives the dialog time to open
    /// before any input arrives.
    /// </summary>
    static void Show(UIConfirm.ConfirmType type, bool enableCancel = true)
    {
        UIConfirm.Instance.ShowConfirm("SYS_PAUSE_QUIT", "SYS_CONFIRM_QUIT", new UIConfirm.ConfirmParam { m_type = type }, enableCancel);
        TestGame.Wait(0.5f);
    }

    [Fact]
    public void ConfirmAnswersYesNoHoldAndOk()
    {
        TestGame.Boot();
        Show(UIConfirm.ConfirmType.YesOrNo);
        string screen = Program.Screen();
        Assert.Contains("> UIManager(Clone)/UIConfirm/m_canvas/m_canvasGroup/Button0/text: NO", screen);
        Assert.Contains("Button1/text: YES", screen);
        // A yes/no dialog must not show the OK button anywhere on screen.
        Assert.DoesNotContain("OK", screen);
        // Focus starts on NO (Button0), so one press left moves it to YES before submitting.
        TestGame.Press("UIHorizontal", -1);
        TestGame.Press("UISubmit");
        Assert.Equal(TemporaryData.ConfirmStatus.YES, Status);
        // The answer is stored at once, but the dialog needs the wait before it stops showing.
        TestGame.Wait(0.5f);
        Assert.False(UIConfirm.Instance.IsShowing);
        Assert.DoesNotContain("YES", Program.Screen());

        Show(UIConfirm.ConfirmType.HoldYesOrNo);
        // The hold variant draws its NO on Button2, so its buttons are separate objects from the
        // plain yes/no pair.
        Assert.Contains("> UIManager(Clone)/UIConfirm/m_canvas/m_canvasGroup/Button2/text: NO", Program.Screen());
        TestGame.Press("UIHorizontal", -1);
        TestGame.Press("UISubmit");
        Assert.Equal(TemporaryData.ConfirmStatus.YES, Status);

        // The earlier dialog has to finish closing before the next Show, or the two would overlap.
        TestGame.Wait(0.5f);
        Show(UIConfirm.ConfirmType.OK);
        // The OK-only dialog uses yet another button, Button4, which starts focused.
        Assert.Contains("> UIManager(Clone)/UIConfirm/m_canvas/m_canvasGroup/Button4/text: OK", Program.Screen());
        TestGame.Press("UISubmit");
        Assert.Equal(TemporaryData.ConfirmStatus.OK, Status);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ConfirmCancelAnswersNoOrOkAndIsIgnoredWhenNotAllowed()
    {
        TestGame.Boot();
        Show(UIConfirm.ConfirmType.YesOrNo);
        TestGame.Press("UICancel");
        Assert.Equal(TemporaryData.ConfirmStatus.NO, Status);

        TestGame.Wait(0.5f);
        Show(UIConfirm.ConfirmType.OK);                         // OK だけのダイアログではキャンセルも OK
        TestGame.Press("UICancel");
        Assert.Equal(TemporaryData.ConfirmStatus.OK, Status);

        TestGame.Wait(0.5f);
        Show(UIConfirm.ConfirmType.YesOrNo, enableCancel: false);
        TestGame.Press("UICancel");
        // With cancel disabled, the status stays SHOW and the dialog stays open, so cancel has no
        // effect.
        Assert.Equal(TemporaryData.ConfirmStatus.SHOW, Status);
        Assert.True(UIConfirm.Instance.IsShowing);
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// The child commands are the branches in choice order; the tests read switches 200 and 201 to
    /// tell which branch ran.
    /// </summary>
    static EventCommand_ShowChoices Choices(bool enableCancel) => Command<EventCommand_ShowChoices>(c =>
    {
        c.captionKey = "CAP_WHICH";
        c.choiceKeys = new List<string> { "CHOICE_LEAVE", "CHOICE_OPEN" };
        c.enableCancel = enableCancel;
        c.childCommands = new EventCommand[] { Switch(200), Switch(201) };
    });

    [Fact]
    public void CaptionsTimeOutObjectCaptionsWaitChoicesRunTheChosenBranchAndTheCentreDotFollowsTheOption()
    {
        TestGame.Boot();
        var ui = UICaptionAndChoices.Instance;
        // The EXTRA_LARGE subtitle option is expected to give a 40-point caption font.
        OptionData.Instance.m_subtitleTextSize = OptionData.SubtitleTextSize.EXTRA_LARGE;
        Run(Command<EventCommand_ShowCaption>(c => { c.key = "CAP_HELLO"; c.showTime = 1f; }));
        var text = Prefab.Get<TMPro.TextMeshProUGUI>(ui, "m_textObj");
        Assert.Contains("Game/CAP_HELLO", Program.Screen());
        Assert.Equal(40f, text.fontSize);
        // Waiting the caption's one-second showTime is enough for it to time out.
        TestGame.Wait(1f);
        Assert.DoesNotContain("CAP_HELLO", Program.Screen());

        var objectCaption = Command<EventCommand_ShowCaption>(c => { c.key = "CAP_DOOR"; c.showIcon = true; c.isObjectCaption = true; });
        Run(objectCaption);
        Assert.Contains("Game/CAP_DOOR", Program.Screen());
        // An object caption has no showTime, stays until dismissed and blocks the pause menu
        // meanwhile.
        Assert.False(TemporaryData.Instance.IsCanPauseMenu());
        TestGame.Press("Action");                              // 送りボタンで閉じる
        Assert.DoesNotContain("CAP_DOOR", Program.Screen());
        Assert.True(TemporaryData.Instance.IsCanPauseMenu());

        GameObject icon = Prefab.Get<GameObject>(ui, "m_textIcon");
        ui.ShowCaption("CAP_HELLO", true);                      // 両方の字幕に送りアイコン
        ui.ShowObjectCaption("CAP_DOOR", true);
        // Hiding the normal caption leaves the icon on while the object caption still shows;
        // hiding that one too turns it off.
        ui.HideCaption();
        Assert.True(icon.activeSelf);
        ui.HideObjectCaption();
        Assert.False(icon.activeSelf);

        Run(Choices(enableCancel: false));
        string screen = Program.Screen();
        Assert.Contains("Game/CAP_WHICH", screen);
        Assert.Contains("> UIManager(Clone)/UICaptionAndChoices/m_choiceParent/Choice(Clone)/m_textObj: Game/CHOICE_LEAVE", screen);
        TestGame.Press("UICancel");                             // キャンセル不可
        Assert.True(ui.IsShowingChoices);
        // One press down moves focus from the first choice to the second.
        TestGame.Press("UIVertical", -1);
        Assert.Contains("> UIManager(Clone)/UICaptionAndChoices/m_choiceParent/Choice(Clone)/m_textObj: Game/CHOICE_OPEN", Program.Screen());
        TestGame.Press("Action");
        // The wait lets the chosen branch run and the choices close.
        TestGame.Wait(0.5f);
        Assert.True(PlayerData.Instance.m_switches[201]);
        Assert.False(PlayerData.Instance.m_switches[200]);
        Assert.False(ui.IsShowingChoices);
        Assert.DoesNotContain("CHOICE", Program.Screen());
        Assert.True(TemporaryData.Instance.IsCanPauseMenu());

        GameObject dot = Prefab.Get<GameObject>(ui, "m_centerDotObj");
        OptionData.Instance.m_enableCenterDot = true;
        // The dot only appears once UpdateCenterDot applies the changed option.
        ui.UpdateCenterDot();
        Assert.True(dot.activeSelf);
        ui.SetDenyCenterDot(true);                              // カットシーン中は消す
        Assert.False(dot.activeSelf);
        ui.SetDenyCenterDot(false);
        Assert.True(dot.activeSelf);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void CancellingChoicesPicksTheFixedCancelIdZero()
    {
        TestGame.Boot();
        Run(Choices(enableCancel: true));
        // Focus is moved to the second choice, yet cancel still picks index 0, so cancel ignores
        // the focused option.
        TestGame.Press("UIVertical", -1);
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        Assert.Equal(0, TemporaryData.Instance.m_selectChoiceIndex);
        Assert.True(PlayerData.Instance.m_switches[200]);       // 先頭の分岐が実行される
        Assert.False(PlayerData.Instance.m_switches[201]);
        Assert.Empty(TestGame.Errors);
    }
}
