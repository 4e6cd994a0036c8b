/*
 * Drives the debug tools on the system prefab with simulated keys and label clicks. The first test
 * opens the F12 menu and uses it to set a switch, grant all items, speed up time, save to the
 * auto-save slot and hide the UI. It then closes the menu and checks that clicks no longer reach
 * it. The second test opens and closes the F9 feedback form and checks that GIF recording pauses,
 * attaches its clip and resumes.
 */
using System.IO;
using AeLa.EasyFeedback;
using TRS.CaptureTool;
using UnityEngine;
using Xunit;

// J41: debug menu (F9 to F12) on the system prefab's _DEBUG_TOOLS_.
public class DebugMenuTests
{
    /// <summary>
    /// Each key press or click is followed by two frames so the menu can react before the next
    /// step.
    /// </summary>
    static void Key(KeyCode key) { InputFeed.PressKey(key); FrameDriver.Run(2); }
    static void Click(string label) { InputFeed.ClickLabel(label); FrameDriver.Run(2); }

    [Fact]
    public void F12MenuEditsSwitchesItemsTimeScaleSavesAndHidesTheUi()
    {
        TestGame.Boot();
        GameObject background = GameObject.FindWithTag("GameManager").transform.Find("_SYSTEM_CANVAS_/SYS_Debug").gameObject;

        Click("スイッチ");                                       // closed: nothing to click
        Assert.False(background.activeSelf);
        Key(KeyCode.F12);
        // Opening the menu shows the cursor and takes camera control away. Closing it gives camera
        // control back.
        Assert.True(TemporaryData.Instance.m_isShowMouseCursor);
        Assert.False(TemporaryData.Instance.IsCameraControllable());
        Click("スイッチ");
        Assert.True(background.activeSelf);
        Click(" 0005:SW_005");
        Assert.True(PlayerData.Instance.m_switches[5]);
        Click("アイテム");
        Click("アイテム全入手");
        // Items 0 and 149 stand for the two ends of the range that "get all items" must cover.
        Assert.True(PlayerData.Instance.HaveItem(0) && PlayerData.Instance.HaveItem(149));
        // The > button is expected to double the time scale, from 1 to 2.
        Click(">");
        Assert.Equal(2f, Time.timeScale);
        Click("セーブ&ロード");
        Click("セーブ");                                          // the first row: the auto-save slot
        // Save slot -1 is the auto-save slot, so its file must exist after the first row is
        // clicked.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, PlayerData.Instance.GetSaveDataName(-1))));
        Click("UI表示切り替え");
        Assert.False(GameObject.FindWithTag("UIManager").GetComponent<Canvas>().enabled);
        // F11 runs with no player or enemy in the scene. Its only check is the empty error list at
        // the end.
        Key(KeyCode.F11);                                        // information without a player or an enemy

        Key(KeyCode.F12);
        Assert.False(background.activeSelf);
        Assert.True(TemporaryData.Instance.IsCameraControllable());
        // With the menu closed the click must not reach the switch list, so switch 5 stays on
        // instead of being toggled back.
        Click(" 0005:SW_005");
        Assert.True(PlayerData.Instance.m_switches[5]);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void F9FeedbackPausesRecordingAttachesTheGifAndResumes()
    {
        TestGame.Boot();
        var tools = GameObject.FindWithTag("GameManager").transform.Find("_DEBUG_TOOLS_").GetComponent<DebugMenu>();
        FeedbackForm form = tools.feedbackForm;
        GifScript gif = tools.m_gifRecorder;
        Assert.Equal(GifScript.RecorderState.Recording, gif.recorderState);

        Key(KeyCode.F9);
        // Status 1 means the form is open and 0 means it is closed. While the form is open, player
        // control is also removed.
        Assert.Equal(1, form.GetStatus());
        Assert.False(TemporaryData.Instance.IsPlayerControllable());
        Assert.Equal(GifScript.RecorderState.Paused, gif.recorderState);
        // Two extra frames let the paused recorder hand over its clip as the single "movie.gif"
        // attachment, with saving already finished.
        FrameDriver.Run(2);
        Assert.Single(form.StandInAttachments);
        Assert.Equal("movie.gif", form.StandInAttachments[0].Key);
        Assert.False(form.IsSavingMovie());

        Key(KeyCode.F9);
        Assert.Equal(0, form.GetStatus());
        Assert.True(TemporaryData.Instance.IsPlayerControllable());
        Assert.Equal(GifScript.RecorderState.Recording, gif.recorderState);
    }
}
