/*
 * Drives the pause menu and the game-over screen through simulated presses, checking the selected
 * entry, screen text, pause state and scene changes. SaveRetry writes a retry save and then resets
 * player data, so a flag or difficulty read after a reload proves the state came from that save.
 * Choose steps the cursor until a label is selected and submits it. WaitSceneChange blocks until
 * the old main camera is destroyed and the scene change flag clears; tests that leave the scene
 * call it before checking the new state.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J21: pause menu (resume, checkpoint, load, options, bonus, main menu, quit, event skip).
// J22: game over (retry, load, change difficulty, title).
public class PauseTests
{
    // このシーンで中断セーブ(オートセーブ)を作る: リトライ先になる
    static void SaveRetry(PlayerData.Difficulty difficulty)
    {
        PlayerData.Instance.m_difficulty = difficulty;
        PlayerData.Instance.m_switches[150] = true;
        // Slot -1 is the retry save that Checkpoint and Retry read.
        PlayerData.Instance.SavePlayerData(-1);
        // Resetting clears the live data, so switch 150 being true after a reload can only come
        // from the save.
        PlayerData.Instance.ResetPlayerData();
    }

    static void Choose(string label, string action = "UIVertical", float dir = -1f)
    {
        // Presses at most 10 times, stopping once the selected element's text ends with ': label';
        // the assert after it fails if the label was never reached.
        for (int i = 0; i < 10 && !TestGame.Selected().EndsWith(": " + label); i++) TestGame.Press(action, dir);
        Assert.EndsWith(": " + label, TestGame.Selected());
        // Submits, then waits half a second for the UI to react.
        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
    }

    // シーンが読み直される(元のシーンのカメラが消えて新しく作られる)まで待つ
    static void WaitSceneChange()
    {
        // Captured before the change: Unity's == reports a destroyed camera as null, which marks
        // the old scene as unloaded.
        var camera = Camera.main;
        // Gives up after 1200 frames, which fails the assert.
        Assert.True(FrameDriver.RunUntil(() => camera == null && !TemporaryData.Instance.m_isChangeScene, 1200));
    }

    [Fact]
    public void PauseMenuResumesOpensTheLoadWindowAndReturnsToTheTitle()
    {
        TestGame.Boot();
        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        // Pausing sets the pause flag and stops time; resuming must undo both and give control
        // back.
        Assert.True(TemporaryData.Instance.m_isPause);
        Assert.Equal(0f, Time.timeScale);
        Assert.EndsWith("RESUME", TestGame.Selected());
        Assert.DoesNotContain("EVENT SKIP", Program.Screen());   // スキップ設定がない
        Choose("RESUME");
        Assert.False(UIPause.Instance.IsShowing);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(TemporaryData.Instance.IsPlayerControllable());

        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        // Cancel on the load window returns to the pause menu with LOAD GAME still selected.
        Choose("LOAD GAME");
        Assert.True(UILoadSave.Instance.IsShowing);
        TestGame.Press("UICancel");
        TestGame.Wait(1f);
        Assert.False(UILoadSave.Instance.IsShowing);
        Assert.EndsWith("LOAD GAME", TestGame.Selected());      // ロード画面から戻ると元の項目

        // MAIN MENU asks first; the default answer is no, so submitting returns to the same entry.
        Choose("MAIN MENU");
        Assert.True(UIConfirm.Instance.IsShowing);
        TestGame.Press("UISubmit");                             // いいえ
        TestGame.Wait(0.5f);
        Assert.EndsWith("MAIN MENU", TestGame.Selected());
        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
        TestGame.Press("UIHorizontal", -1);                     // はい
        TestGame.Press("UISubmit");
        // Yes loads the title scene and clears the pause flag.
        WaitSceneChange();
        Assert.Equal(GameScenes.TitleScene, SceneManager.GetActiveScene().name);
        Assert.False(TemporaryData.Instance.m_isPause);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void CheckpointIsOfferedOnlyWithAValidRetrySave()
    {
        TestGame.Boot();
        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        Choose("CHECKPOINT");                                   // 中断セーブがないので何も起きない
        Assert.False(UIConfirm.Instance.IsShowing);
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);

        // HARD is saved so that the reload can be told apart from the reset data.
        SaveRetry(PlayerData.Difficulty.HARD);
        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        Choose("CHECKPOINT");
        Assert.True(UIConfirm.Instance.IsShowing);
        // Moves to yes in the confirm dialog.
        TestGame.Press("UIHorizontal", -1);
        TestGame.Press("UISubmit");
        WaitSceneChange();
        Assert.True(PlayerData.Instance.m_switches[150]);       // 中断セーブから再開
        Assert.Equal(PlayerData.Difficulty.HARD, PlayerData.Instance.m_difficulty);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void EventSkipIsShownWhileItsSettingsAreActiveAndSkipsTheTimelineOrChangesTheScene()
    {
        EventSkipSettings skip = null;
        TestGame.Boot(() =>
        {
            // A settings object with a 30-second timeline makes EVENT SKIP appear in the pause
            // menu.
            skip = new GameObject("Skip").AddComponent<EventSkipSettings>();
            skip.m_eventSkipType = EventSkipSettings.EventSkipType.SkipTimeline;
            skip.m_playableDirector = new GameObject("Timeline").AddComponent<UnityEngine.Playables.PlayableDirector>();
            var timeline = ScriptableObject.CreateInstance<UnityEngine.Timeline.TimelineAsset>();
            timeline.fixedDuration = 30;
            skip.m_playableDirector.playableAsset = timeline;
        });
        var director = skip.m_playableDirector;
        bool stopped = false;
        // stopped fires when the director stops, which shows the skip ended the timeline.
        director.stopped += d => stopped = true;
        director.Play();
        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        Choose("EVENT SKIP", "UIVertical", 1f);                 // 先頭から上へ回り込む
        // Waits 1.5 seconds for the skip and its fade to finish.
        TestGame.Wait(1.5f);
        Assert.False(UIPause.Instance.IsShowing);
        Assert.True(stopped);                                   // 最後まで飛ばして止めた
        // An invalid graph shows the director was stopped, not just paused.
        Assert.False(director.playableGraph.IsValid());
        Assert.Equal(1f, Time.timeScale);
        Assert.True(FadeController.Instance.IsCleared());

        // Deactivating the settings object hides EVENT SKIP again.
        skip.gameObject.SetActive(false);
        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        Assert.DoesNotContain("EVENT SKIP", Program.Screen());
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);

        skip.m_eventSkipType = EventSkipSettings.EventSkipType.ChangeScene;   // シーンを切り替えて飛ばす
        skip.m_sceneName = "after_event";
        TestGame.Level("after_event");
        skip.gameObject.SetActive(true);
        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        Choose("EVENT SKIP", "UIVertical", 1f);
        // Passes once the new scene is active and the change flag is cleared, within 1200 frames.
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == "after_event" && !TemporaryData.Instance.m_isChangeScene, 1200));
        Assert.False(UIPause.Instance.IsShowing);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void QuitSavesChangedSystemDataThenQuits()
    {
        TestGame.Boot();
        // System data is marked as changed, so quitting must write it.
        SystemData.Instance.m_switches[30] = true;
        TemporaryData.Instance.m_isUpdateSystemData = true;
        TestGame.Press("Pause");
        TestGame.Wait(0.5f);
        Choose("QUIT GAME");
        TestGame.Press("UIHorizontal", -1);
        TestGame.Press("UISubmit");
        // Waits up to 120 frames for the quit.
        Assert.True(FrameDriver.RunUntil(() => Application.HasQuit, 120));
        // Reading the data back from storage shows switch 30 was saved, not just held in memory.
        SystemData.Instance.LoadSystemData();
        Assert.True(SystemData.Instance.m_switches[30]);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void GameOverRetriesFromTheRetrySaveAndOpensTheLoadWindow()
    {
        TestGame.Boot();
        SaveRetry(PlayerData.Difficulty.NORMAL);
        // Showing the game-over screen counts the death; with a retry save, RETRY is selected
        // first.
        UIGameOver.Instance.Show();
        TestGame.Wait(1f);
        Assert.EndsWith("RETRY", TestGame.Selected());
        Assert.Contains("Try again from your last save.", Program.Screen());
        Assert.Equal(1, SystemData.Instance.m_variables[1]);   // 命尽きた回数(ノーマル)

        Choose("LOAD GAME");
        Assert.True(UILoadSave.Instance.IsShowing);
        TestGame.Press("UICancel");
        TestGame.Wait(1f);
        Assert.EndsWith("LOAD GAME", TestGame.Selected());

        // RETRY sits above LOAD GAME, so the cursor moves up.
        Choose("RETRY", "UIVertical", 1f);
        WaitSceneChange();
        Assert.True(PlayerData.Instance.m_switches[150]);
        // The game-over component is disabled after the retry reload.
        Assert.False(UIGameOver.Instance.enabled);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void WithoutARetrySaveOnlyLoadAndTitleAreOffered()
    {
        TestGame.Boot();
        // Without a retry save, RETRY and CHANGE DIFFICULTY are left out and LOAD GAME is selected
        // first.
        UIGameOver.Instance.Show();
        TestGame.Wait(1f);
        string screen = Program.Screen();
        Assert.EndsWith("LOAD GAME", TestGame.Selected());
        Assert.DoesNotContain("RETRY", screen);
        Assert.DoesNotContain("CHANGE DIFFICULTY", screen);
        Choose("TITLE");
        WaitSceneChange();
        Assert.Equal(GameScenes.TitleScene, SceneManager.GetActiveScene().name);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ChangingTheDifficultyLowersItOnRetryAndIsOfferedAfterTheFifthDeath()
    {
        TestGame.Boot();
        SaveRetry(PlayerData.Difficulty.HARD);
        // SaveRetry ends by resetting player data, so HARD is set again for the game-over screen
        // to read.
        PlayerData.Instance.m_difficulty = PlayerData.Difficulty.HARD;
        SystemData.Instance.m_variables[2] = 4;                 // 5回目の死亡で自動的に提案される
        // This death brings the count from 4 to 5, which sets switch 11 and opens the
        // lower-difficulty prompt at once.
        UIGameOver.Instance.Show();
        TestGame.Wait(1f);
        Assert.True(SystemData.Instance.m_switches[11]);
        Assert.Contains("Lower the difficulty from Hard to Normal", Program.Screen());
        TestGame.Press("UISubmit");                             // いいえ
        TestGame.Wait(0.5f);
        Assert.EndsWith("RETRY", TestGame.Selected());

        Choose("CHANGE DIFFICULTY");                            // 自分で選ぶ
        TestGame.Press("UIHorizontal", -1);
        TestGame.Press("UISubmit");                             // 長押しのはい
        TestGame.Wait(0.5f);
        // After the hold-to-confirm yes, a message reports the change with OK selected; submitting
        // it starts the retry.
        Assert.EndsWith("OK", TestGame.Selected());
        Assert.Contains("The difficulty was changed from Hard to Normal.", Program.Screen());
        TestGame.Press("UISubmit");
        WaitSceneChange();
        // The retry loads the save written at HARD but keeps the new NORMAL difficulty.
        Assert.Equal(PlayerData.Difficulty.NORMAL, PlayerData.Instance.m_difficulty);
        Assert.True(PlayerData.Instance.m_switches[150]);
        Assert.Empty(TestGame.Errors);
    }
}
