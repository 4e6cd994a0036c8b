/*
 * Drives the title menu and new-game screen with UI actions and raw keys, checking the screen
 * dump, the active scene, PlayerData, SystemData and system.sav. TestGame.Title lets a test set
 * switches or write saves before the title loads, which decides what the menu offers. Saves bring
 * CONTINUE, shop and bonus stay grey until cleared, the horror face needs a switch, and extras
 * need unlocks. Scene loads are awaited with frame limits, so a stuck transition fails the test
 * instead of hanging.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J3: title menu (continue the newest save, new game, load, options, shop, bonus, credits, quit; the horror face).
// J4: new game: difficulty and unlocked extras, then the first scene.
public class TitleTests
{
    /// <summary>
    /// Moves the UI cursor down one entry per press.
    /// </summary>
    static void Down(int times) => TestGame.Press("UIVertical", -1, times);

    [Fact]
    public void CreditsOpenAndCloseThenQuitSavesAndQuits()
    {
        TestGame.Title();
        // Three presses reach SHOP; the DownArrow and S keys each move one more entry to CREDITS,
        // and Return opens it.
        Down(3);
        InputFeed.PressKey(KeyCode.DownArrow);                   // キーも UI マップを通る
        FrameDriver.Run(2);
        InputFeed.PressKey(KeyCode.S);
        FrameDriver.Run(2);
        InputFeed.PressKey(KeyCode.Return);
        TestGame.Wait(0.5f);
        Assert.Contains("UI_Credits/m_canvas/m_canvasGroup/text: STAFF", Program.Screen());
        var scroll = Prefab.Get<UnityEngine.UI.Scrollbar>(Object.FindObjectOfType<UICredits>(), "m_scrollBar");
        InputFeed.HoldAction("UIVertical", -1f, 0.5f);
        TestGame.Wait(0.5f);
        Assert.True(scroll.value < 1f);                          // 下へスクロール

        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        Assert.DoesNotContain("STAFF", Program.Screen());
        Assert.Contains("> UI_Title/m_canvasGroup/Button6/text: CREDITS", Program.Screen());

        // Marks system data as changed and sets switch 5; the quit path is then expected to write
        // it to system.sav.
        TemporaryData.Instance.m_isUpdateSystemData = true;
        SystemData.Instance.m_switches[5] = true;
        Down(2);                                                 // 最後から先頭へ（隠れたコンティニューは飛ばす）
        Assert.Contains("> UI_Title/m_canvasGroup/Button1/text: NEW GAME", Program.Screen());
        // Up one from NEW GAME lands on QUIT GAME, the last entry.
        TestGame.Press("UIVertical", 1);
        TestGame.Press("UISubmit");                              // QUIT GAME
        // Waits for Application.HasQuit; by then the screen is covered and the save holds switch
        // 5.
        Assert.True(FrameDriver.RunUntil(() => Application.HasQuit, 120));
        Assert.True(FadeController.Instance.IsCovered());
        Assert.True(ES3.Load<bool[]>("switches", "system.sav")[5]);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ContinueLoadsTheNewestSave()
    {
        TestGame.Title(() =>
        {
            // Registers the scene the newest save points at, so CONTINUE has a scene to load.
            TestGame.Level("newest");
            // 年 > 月 > 日 > 時 > 分 > 秒 の順に比べる
            Save(-1, "auto", new DataTable.SaveDate { year = 2024, month = 5, day = 1, hour = 10, minute = 0, second = 0 });
            // The same time as the slot −1 save but 30 seconds later, so it is the newest even
            // though only the seconds differ.
            Save(0, "newest", new DataTable.SaveDate { year = 2024, month = 5, day = 1, hour = 10, minute = 0, second = 30 });
            // Loses despite its later month, day and time, because the year is compared first.
            Save(2, "older", new DataTable.SaveDate { year = 2023, month = 12, day = 31, hour = 23, minute = 59, second = 59 });
        });
        // With saves present the cursor starts on CONTINUE.
        Assert.Contains("> UI_Title/m_canvasGroup/Button0/text: CONTINUE", Program.Screen());
        TestGame.Press("UISubmit");
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == "newest" && !TemporaryData.Instance.m_isChangeScene, 600));
        Assert.Equal("newest", PlayerData.Instance.m_sceneName);
        Assert.True(FadeController.Instance.IsCleared());
        Assert.Empty(TestGame.Errors);
    }

    /// <summary>
    /// Writes a player save to the slot, then overwrites its scene name and date in the same file,
    /// since those are what CONTINUE compares and loads.
    /// </summary>
    static void Save(int slot, string scene, DataTable.SaveDate date)
    {
        PlayerData.Instance.SavePlayerData(slot);
        string file = PlayerData.Instance.GetSaveDataName(slot);
        ES3.Save("sceneName", scene, file);
        ES3.Save("saveDate", date, file);
    }

    [Fact]
    public void ShopAndBonusContentsAreLockedUntilTheGameIsCleared()
    {
        TestGame.Title();
        Down(3);
        Assert.Contains("> UI_Title/m_canvasGroup/Button4/text: SHOP", Program.Screen());
        // Before a clear the SHOP text is grey, and submitting it or BONUS CONTENTS opens neither
        // screen.
        Assert.Equal(Color.gray, GameObject.Find("Button4").transform.Find("text").GetComponent<TMPro.TextMeshProUGUI>().color);
        TestGame.Press("UISubmit");
        Down(1);
        TestGame.Press("UISubmit");
        TestGame.Wait(1f);
        Assert.False(Object.FindObjectOfType<UIShop>().IsShowing);
        Assert.False(UIBonusContents.Instance.IsShowing);
        Assert.Contains("> UI_Title/m_canvasGroup/Button5/text: BONUS CONTENTS", Program.Screen());
    }

    [Fact]
    public void HorrorFaceRunsOnceAfterTheTvFaceWasSeen()
    {
        TestGame.Title(() => SystemData.Instance.m_switches[37] = true);
        var face = Object.FindObjectOfType<UIHorrorFace>();
        var canvas = Prefab.Get<GameObject>(face, "m_canvas");
        // Up to 600 frames for the face canvas to appear, then five seconds into the effect before
        // input is tried.
        Assert.True(FrameDriver.RunUntil(() => canvas.activeSelf, 600));
        TestGame.Wait(5f);
        string selected = TestGame.Selected();
        Down(1);
        Assert.Equal(selected, TestGame.Selected());             // 演出中はカーソルも動かない
        InputFeed.HoldAction("UICancel", 1f, 0.1f);
        FrameDriver.Step();
        // NsInputManager reports no UICancel while the effect runs, even with the action held.
        Assert.False(NsInputManager.Instance.GetButton("UICancel"));   // 演出中は操作できない
        // The component disables itself when done; afterwards switch 38 and the update flag are
        // set and input works again.
        Assert.True(FrameDriver.RunUntil(() => !face.enabled, 1200));
        Assert.False(canvas.activeSelf);
        Assert.True(SystemData.Instance.m_switches[38]);
        Assert.True(TemporaryData.Instance.m_isUpdateSystemData);
        InputFeed.HoldAction("UICancel", 1f, 0.1f);
        FrameDriver.Step();
        Assert.True(NsInputManager.Instance.GetButton("UICancel"));
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void NewGameStartsTheFirstSceneWithTheChosenDifficulty()
    {
        TestGame.Title();
        TestGame.Press("UISubmit");                              // NEW GAME
        TestGame.Wait(0.5f);
        Assert.Contains("> UI_NewGame/m_canvas/m_canvasGroup/Difficulty/m_buttonText: NORMAL", Program.Screen());
        // Right from NORMAL gives HARD.
        TestGame.Press("UIHorizontal");
        Assert.Contains("Difficulty/m_buttonText: HARD", Program.Screen());
        Assert.False(GameObject.Find("ButterflyKey").GetComponent<NsButton>().IsInteractable());   // 未解放の特典は暗く押せない
        Down(1);                                                 // 未解放の特典は飛ばす
        Assert.Contains("> UI_NewGame/m_canvas/m_canvasGroup/GameStart/m_buttonText: START", Program.Screen());
        TestGame.Press("UISubmit");
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.FirstScene && !TemporaryData.Instance.m_isChangeScene, 600));
        Assert.Equal(PlayerData.Difficulty.HARD, PlayerData.Instance.m_difficulty);
        // The locked extra stays off in the new game.
        Assert.False(PlayerData.Instance.m_switches[GameScenes.ExtraPlayerSwitch]);
        Assert.True(FadeController.Instance.IsCleared());
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void UnlockedNightmareAndExtrasCanBeChosen()
    {
        TestGame.Title(() =>
        {
            SystemData.Instance.m_switches[31] = true;
            SystemData.Instance.m_switches[GameScenes.ExtraSwitch] = true;
        });
        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
        // Two presses left from NORMAL: the first gives EASY, the second NIGHTMARE.
        TestGame.Press("UIHorizontal", -1);
        TestGame.Press("UIHorizontal", -1);                      // EASY の前はナイトメア
        Assert.Contains("Difficulty/m_buttonText: NIGHTMARE", Program.Screen());
        Down(1);
        Assert.Contains("> UI_NewGame/m_canvas/m_canvasGroup/ButterflyKey/m_buttonText: OFF", Program.Screen());
        // Right turns the ButterflyKey extra on; down one more reaches START.
        TestGame.Press("UIHorizontal");
        Down(1);
        TestGame.Press("UISubmit");
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.FirstScene, 600));
        Assert.Equal(PlayerData.Difficulty.NIGHTMARE, PlayerData.Instance.m_difficulty);
        // The extra chosen on the new-game screen ends up as the player switch.
        Assert.True(PlayerData.Instance.m_switches[GameScenes.ExtraPlayerSwitch]);
    }
}
