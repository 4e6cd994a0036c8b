// J5: save to a slot, auto-save, load a slot back, delete a slot, retry from checkpoint.
// J6: progress shared by all saves (system data), including the demo carry-over.
using System.IO;
using DG.Tweening;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static EventBuilder;

/// <summary>
/// Each test works in a saves folder returned by Boot or Prepare and checks the files in it by
/// name: auto.sav, save0.sav, save1.sav and system.sav.
/// </summary>
public class SaveTests
{
    [Fact]
    public void AutoSaveSaveToASlotLoadItBackAndDeleteIt()
    {
        string saves = TestGame.Boot();
        SystemData.Instance.m_switches[21] = true;              // セーブのチュートリアルは表示済み
        PlayerData.Instance.m_variables_int[20] = 5;
        PlayerData.Instance.GetItem(3, 2);

        // セーブ場所のイベント：スイッチ → オートセーブ → セーブ画面
        var saveBook = Event("SaveBook", Switch(100), Command<EventCommand_RunAutoSave>(), Command<EventCommand_LoadSaveWindow>(c => c.isSave = true));
        FrameDriver.Step();
        saveBook.ExecuteEventFromDirect(0);
        TestGame.Wait(0.5f);
        Assert.True(File.Exists(Path.Combine(saves, "auto.sav")));
        Assert.Equal(1f, Prefab.Get<CanvasGroup>(UISaveIcon.Instance, "m_canvasGroupIcon").alpha);   // セーブ中アイコン
        Assert.Equal(0f, Time.timeScale);                       // イベントから開くと時間が止まる
        // Program.Screen lists the visible UI text, with '>' on the selected line. When saving,
        // the auto slot is not offered and slot 1 is selected.
        string screen = Program.Screen();
        Assert.DoesNotContain("AUTO SAVE", screen);
        Assert.Contains("> UIManager(Clone)/UILoadSave/Canvas/Base/Slot1/label: SLOT 1", screen);

        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
        Assert.DoesNotContain("ENTER SAVE", Program.Screen());  // 確認中は操作説明を隠す
        // The first answer confirms the save into slot 1, and the second closes the notice.
        TestGame.Answer(UIConfirm.ConfirmType.YesOrNo, yes: true);
        TestGame.Answer(UIConfirm.ConfirmType.OK);               // 「セーブしました」
        Assert.True(File.Exists(Path.Combine(saves, "save0.sav")));
        Assert.Contains("Slot1/Exist/difficulty: Normal", Program.Screen());
        Assert.Contains("ENTER SAVE", Program.Screen());
        // Closing the window brings time back to normal speed.
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        Assert.Equal(1f, Time.timeScale);

        // The in-memory data is reset, so the values checked after loading can only come from
        // save0.sav.
        PlayerData.Instance.ResetPlayerData();
        UILoadSave.Instance.Show(false);                        // ロード画面：最後に使ったスロットが選ばれている
        TestGame.Wait(0.5f);
        Assert.Contains("> UIManager(Clone)/UILoadSave/Canvas/Base/Slot1/label: SLOT 1", Program.Screen());
        TestGame.Press("UISubmit");
        TestGame.Answer(UIConfirm.ConfirmType.YesOrNo, yes: true);
        // RunUntil gives the load's scene change up to 1200 frames to finish.
        Assert.True(FrameDriver.RunUntil(() => !TemporaryData.Instance.m_isChangeScene, 1200));
        Assert.True(PlayerData.Instance.m_switches[100]);
        Assert.Equal(5, PlayerData.Instance.m_variables_int[20]);
        Assert.True(PlayerData.Instance.HaveItem(3));

        UILoadSave.Instance.Show(false);
        TestGame.Wait(0.5f);
        // Deleting needs the hold-to-confirm dialog. After it, the slot shows NO DATA and
        // m_retrySaveId changes as well.
        TestGame.Press("UIDelete");                             // 長押しで削除
        TestGame.Answer(UIConfirm.ConfirmType.HoldYesOrNo, yes: true);
        TestGame.Answer(UIConfirm.ConfirmType.OK);
        Assert.False(File.Exists(Path.Combine(saves, "save0.sav")));
        Assert.Contains("Slot1/Empty: NO DATA", Program.Screen());
        Assert.Equal(-100, TemporaryData.Instance.m_retrySaveId);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ATamperedOrForeignSaveIsRefusedAndTheLoadReturnsToTheTitle()
    {
        string saves = TestGame.Boot();
        // Two valid slots are written. A copy of slot 0 placed as auto.sav is refused when loaded
        // as -1, so a file only loads under the slot it was written for.
        PlayerData.Instance.SavePlayerData(0);
        PlayerData.Instance.SavePlayerData(1);
        File.Copy(Path.Combine(saves, "save0.sav"), Path.Combine(saves, "auto.sav"));   // スロットのデータをオートセーブに
        Assert.False(PlayerData.Instance.LoadPlayerData(-1));
        // Without its version key save1.sav is refused, and slot 2, which was never written, fails
        // too.
        ES3.DeleteKey("version", "save1.sav");
        Assert.False(PlayerData.Instance.LoadPlayerData(1));
        Assert.False(PlayerData.Instance.LoadPlayerData(2));    // 無いスロット
        Assert.True(PlayerData.Instance.LoadPlayerData(0));
        // Slot 0 loaded a moment ago, but removing this key from it makes the next load fail.
        ES3.DeleteKey("master_player_nasus", "save0.sav");
        Assert.False(PlayerData.Instance.LoadPlayerData(0));

        // Loading the damaged slot shows a corruption message, and after OK the game goes back to
        // the title scene.
        SceneChanger.Instance.LoadGame(0, Ease.Linear, 0.5f, Color.black, true, false);
        Assert.True(FrameDriver.RunUntil(() => UIConfirm.Instance.IsShowing, 300));
        Assert.Contains("The save data may be corrupted.", Program.Screen());
        TestGame.Answer(UIConfirm.ConfirmType.OK);
        Assert.True(FrameDriver.RunUntil(() => !TemporaryData.Instance.m_isChangeScene, 1200));
        Assert.Equal(GameScenes.TitleScene, SceneManager.GetActiveScene().name);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ARetryWithAReservedChangeLowersTheSavedDifficultyUntilTheNextSave()
    {
        TestGame.Boot();
        PlayerData player = PlayerData.Instance;
        player.m_difficulty = PlayerData.Difficulty.HARD;
        player.m_variables_int[9] = 2;
        player.SavePlayerData(-1);                              // チェックポイント

        // With the reserve flag set, a retry comes back one level lower: HARD becomes NORMAL,
        // variable 9 drops from 2 to 1, and variables 25-33 (the range 25..34 excludes 34) all
        // read 1.
        TemporaryData.Instance.m_reserveChangeDifficulty = true;   // ゲームオーバーで「難易度を下げる」
        Retry(checkPoint: false);
        Assert.Equal(PlayerData.Difficulty.NORMAL, player.m_difficulty);
        Assert.Equal(1, player.m_variables_int[9]);
        Assert.All(player.m_variables_int[25..34], v => Assert.Equal(1, v));
        Retry(checkPoint: false);                               // もう一度：保存された難易度から一段だけ
        Assert.Equal(PlayerData.Difficulty.NORMAL, player.m_difficulty);

        // Switch 10 is saved on. The checkpoint retry gives no item 2, while the plain retry after
        // it does, and the difficulty stays at the saved NORMAL.
        player.m_switches[10] = true;                           // 回復アイテムのボーナスあり
        player.SavePlayerData(-1);                              // 保存で予約は解除
        Assert.False(TemporaryData.Instance.m_reserveChangeDifficulty);
        Retry(checkPoint: true);
        Assert.False(player.HaveItem(2));                       // チェックポイントからは貰えない
        Retry(checkPoint: false);
        Assert.Equal(PlayerData.Difficulty.NORMAL, player.m_difficulty);
        Assert.True(player.HaveItem(2));

        TemporaryData.Instance.m_reserveChangeDifficulty = true;
        SceneChanger.Instance.LoadGame(-1, Ease.Linear, 0.5f, Color.black, true, false);   // 普通のロードは予約を解除
        Assert.True(FrameDriver.RunUntil(() => !TemporaryData.Instance.m_isChangeScene, 1200));
        Assert.False(TemporaryData.Instance.m_reserveChangeDifficulty);
        Assert.Equal(PlayerData.Difficulty.NORMAL, player.m_difficulty);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void SystemProgressIsWrittenWithAnySaveAndKeptAcrossARestart()
    {
        string saves = TestGame.Boot();
        // An event sets system switch 30 and then auto-saves. Two frames later
        // m_isUpdateSystemData is already clear.
        var cleared = Switch(30);                               // イベントがシステムスイッチを変える
        cleared.isSystemSwitch = true;
        var ev = Event("Ending", cleared, Command<EventCommand_RunAutoSave>());
        SystemData.Instance.m_alreadyGetFiles.Add(5);
        FrameDriver.Step();
        ev.ExecuteEventFromDirect(0);
        FrameDriver.Run(2);
        Assert.False(TemporaryData.Instance.m_isUpdateSystemData);

        // Player and temporary data are reset before the restart, so switch 30 and file 5
        // surviving it can only come from system.sav.
        PlayerData.Instance.ResetPlayerData();                  // 新しいゲーム
        TemporaryData.Instance.ResetTemporaryData();
        TestGame.Restart(saves);
        Assert.True(SystemData.Instance.m_switches[30]);
        Assert.True(SystemData.Instance.IsAlreadyGetFile(5));

        // Once this key is removed from system.sav, the next start drops the stored progress
        // (switch 30 is off again) and writes the key back.
        ES3.DeleteKey("master_system_dorrilix", "system.sav");  // 改ざん・破損は作り直す
        TestGame.Restart(saves);
        Assert.False(SystemData.Instance.m_switches[30]);
        Assert.True(ES3.KeyExists("master_system_dorrilix", "system.sav"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void TheDemoProgressIsCarriedOverOnceAndOnlyFromADemoSave()
    {
        // Prepare returns a root that holds both the game folder and the demo folder beside it.
        // The demo's system.sav is written by hand with a marker key and the variables array.
        string root = TestGame.Prepare();
        string game = Path.Combine(root, "Hollow Cocoon");      // 体験版のフォルダは隣 ("../Hollow Cocoon Demo")
        string demo = Path.Combine(root, "Hollow Cocoon Demo", "system.sav");
        var variables = new int[100];
        variables[7] = 1; variables[8] = 2; variables[9] = 4;   // 体験版のアーケードのクリア回数
        ES3.Save("master_system_dorrilix_demo", "dummy", demo);
        ES3.Save("variables", variables, demo);

        TestGame.Restart(game);
        int[] v = SystemData.Instance.m_variables;
        // Demo variables 7-9 (1, 2 and 4) are copied. The range 7..10 covers indices 7, 8 and 9.
        Assert.Equal(new[] { 1, 2, 4 }, v[7..10]);
        Assert.Equal(7, v[16]);

        variables[7] = 9;
        ES3.Save("variables", variables, demo);
        TestGame.Restart(game);                                 // 2回目の起動では引き継がない
        Assert.Equal(1, SystemData.Instance.m_variables[7]);

        // The demo's marker key is swapped for the non-demo key, and the game's system.sav is
        // deleted so that the next start is a first start again. Nothing is copied, and variables
        // 7 and 16 stay 0.
        ES3.DeleteKey("master_system_dorrilix_demo", demo);     // 体験版のデータでなければ引き継がない
        ES3.Save("master_system_dorrilix", "dummy", demo);
        File.Delete(Path.Combine(game, "system.sav"));
        TestGame.Restart(game);
        Assert.Equal(0, SystemData.Instance.m_variables[7]);
        Assert.Equal(0, SystemData.Instance.m_variables[16]);
        Assert.Empty(TestGame.Errors);
    }

    // ---- helpers ----

    // Retry as the game-over screen does: from the retry slot, with the retry flag.
    static void Retry(bool checkPoint)
    {
        // Loads from m_retrySaveId with checkPoint passed through, waits up to 1200 frames for the
        // scene change, then runs two more frames before the caller checks the data.
        SceneChanger.Instance.LoadGame(TemporaryData.Instance.m_retrySaveId, Ease.Linear, 0.5f, Color.black, true, true, checkPoint);
        Assert.True(FrameDriver.RunUntil(() => !TemporaryData.Instance.m_isChangeScene, 1200));
        FrameDriver.Run(2);
    }
}
