/*
 * Runs scene changes and return-to-title through events and the SceneChanger singleton. Each test
 * steps frames with FrameDriver and reads the result from TemporaryData, FadeController, the audio
 * mixer, saved data and achievements. The first test starts a change by event, fires a second
 * ChangeScene while the first is running, and checks the fade, the loading indicator and the muted
 * effects before and after the load. The other two set the clear flags the staff roll would set,
 * return to title, and check the unlock notices, switches, the save file and achievements. Each
 * test boots a fresh game through TestGame.Boot.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static EventBuilder;

// J9: scene change with fade and loading indicator; return to title, with the unlocks and achievements after a clear.
public class SceneChangeTests
{
    [Fact]
    public void EventChangesSceneBehindAFadeWithTheLoadingIndicator()
    {
        // Assigned inside the scene-building callback, so it is only non-null once Boot has run
        // that callback while loading the test scene.
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            ev = Event("Event", Command<EventCommand_ChangeScene>(c =>
            {
                c.sceneName = "next"; c.fadeTime = 0.5f; c.fadeColor = Color.black; c.showIndicator = true; c.stopBgm = true;
            }));
        });
        // Registers "next" as a loadable scene holding a SystemLoader; without it the change
        // command has no scene to load.
        TestGame.Level("next");
        var changer = SceneChanger.Instance;
        var indicator = changer.GetComponent<CanvasGroup>();
        ev.ExecuteEventFromDirect(0);
        // One step lets the event's change start before the second ChangeScene call. The later
        // check that the active scene is "next" shows the overlapping request for "other" was
        // dropped.
        FrameDriver.Step();
        changer.ChangeScene("other", DG.Tweening.Ease.Linear, 0f, Color.black, null, 1f, 1f, null, 1f, 1f, false, false, Vector3.zero, 0f, Vector2.zero);
        // Both are read right after the two calls: a change in progress sets m_isChangeScene and
        // blocks the pause menu.
        Assert.True(TemporaryData.Instance.m_isChangeScene);
        Assert.False(TemporaryData.Instance.IsCanPauseMenu());

        // 暗転しきってから読み込み中の表示（黒いフェードには白いアイコン）
        Assert.True(FrameDriver.RunUntil(() => indicator.alpha == 1f, 120));
        Assert.True(FadeController.Instance.IsCovered());
        Assert.True(Prefab.Get<GameObject>(changer, "m_iconWhite").activeSelf);
        Assert.False(Prefab.Get<GameObject>(changer, "m_iconBlack").activeSelf);
        Assert.True(FrameDriver.RunUntil(() => Prefab.Get<GameObject[]>(changer, "m_dotIconsWhite")[0].activeSelf, 60));   // 点が順に灯る
        var mixer = AudioManager.Instance.GetAudioMixer();
        // GetFloat returns false when the parameter is not exposed, so the && fails the assert in
        // that case too.
        Assert.True(mixer.GetFloat("SeVolume", out float se) && se == -80f);   // 効果音も絞られている

        // Up to 600 frames for the fade out, the load and the fade back in.
        Assert.True(FrameDriver.RunUntil(() => !TemporaryData.Instance.m_isChangeScene, 600));
        Assert.Equal("next", SceneManager.GetActiveScene().name);   // 重なった切り替えは無視された
        Assert.True(FadeController.Instance.IsCleared());
        Assert.Equal(0f, indicator.alpha);
        Assert.False(Prefab.Get<GameObject>(changer, "m_iconWhite").activeSelf);
        // The progress bar is left full after loading, while the indicator and icons are hidden
        // again.
        Assert.Equal(1f, Prefab.Get<UnityEngine.UI.Image>(changer, "m_progressBarWhite").fillAmount);
        // Any value above -80 passes, so this only checks that the effect volume was brought back,
        // not to which level.
        Assert.True(mixer.GetFloat("SeVolume", out se) && se > -80f);
        Assert.False(TemporaryData.Instance.m_isChangeSceneBlackOut);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ReturnToTitleAfterAClearUnlocksShopBonusAndNightmareWithAchievements()
    {
        NS_Event ev = null;
        TestGame.Boot(() =>
        {
            // The command only carries fade values; what happens on the way to title depends on
            // the clear flags set after Boot.
            ev = Event("Event", Command<EventCommand_ReturnToTitle>(c => { c.fadeTime = 0.5f; c.fadeColor = Color.black; }));
        });
        // Set after Boot and before the event runs, since the return-to-title path reads them; the
        // test ends by checking that this flag was cleared.
        TemporaryData.Instance.m_isClearReturnToTitle = true;      // スタッフロールが立てる
        TemporaryData.Instance.m_isClearEndingId = 3;
        PlayerData.Instance.m_difficulty = PlayerData.Difficulty.NORMAL;
        ev.ExecuteEventFromDirect(0);

        // 解放のお知らせ三つ（ショップ、特典、ナイトメア）を OK で閉じる
        foreach (string text in new[] { "The shop has been unlocked.", "You received the tinfoil hat.", "Nightmare difficulty has been unlocked." })
        {
            // Each notice is awaited until the dialog shows and the fade has stopped, so the text
            // check does not race the transition. The half-second wait lets the dialog take input
            // before submit.
            Assert.True(FrameDriver.RunUntil(() => UIConfirm.Instance.IsShowing && !FadeController.Instance.IsFading, 300));
            Assert.Contains(text, Program.Screen());
            TestGame.Wait(0.5f);
            TestGame.Press("UISubmit");
        }
        Assert.True(FrameDriver.RunUntil(() => !TemporaryData.Instance.m_isChangeScene, 600));
        Assert.Equal(GameScenes.TitleScene, SceneManager.GetActiveScene().name);
        Assert.True(SystemData.Instance.m_switches[30]);
        Assert.True(SystemData.Instance.m_switches[78]);
        Assert.True(SystemData.Instance.m_switches[31]);
        // Read from the file rather than from memory, so this shows the title initialisation wrote
        // the switches to system.sav.
        Assert.True(ES3.Load<bool[]>("switches", "system.sav")[31]);   // タイトルの初期化で保存
        // With ending 3 on NORMAL, ACH_D is expected and ACH_K is not. The next test uses ending 0
        // on NIGHTMARE and expects both ACH_A and ACH_K.
        Steamworks.SteamUserStats.GetAchievement("ACH_D", out bool achieved);
        Assert.True(achieved);
        Steamworks.SteamUserStats.GetAchievement("ACH_K", out achieved);
        Assert.False(achieved);
        Assert.True(FadeController.Instance.IsCleared());
        Assert.False(TemporaryData.Instance.m_isClearReturnToTitle);
        Assert.Empty(TestGame.Errors);
    }

    [Fact]
    public void ReturnToTitleAfterANightmareClearUnlocksItsAchievementWithoutRepeatingUnlocks()
    {
        TestGame.Boot();
        // Switches 30 and 31 start set, and the test then expects no notice dialog during the
        // return.
        SystemData.Instance.m_switches[30] = true;
        SystemData.Instance.m_switches[31] = true;
        TemporaryData.Instance.m_isClearReturnToTitle = true;
        TemporaryData.Instance.m_isClearEndingId = 0;
        PlayerData.Instance.m_difficulty = PlayerData.Difficulty.NIGHTMARE;
        // Calls the SceneChanger directly instead of going through an event command.
        SceneChanger.Instance.ReturnToTitle(DG.Tweening.Ease.Linear, 0.5f, Color.black, true);
        Assert.True(FrameDriver.RunUntil(() => !TemporaryData.Instance.m_isChangeScene, 600));
        Assert.False(UIConfirm.Instance.IsShowing);              // 解放済みのお知らせは出ない
        Assert.False(SystemData.Instance.m_switches[78]);        // FINAL 以外では特典なし
        Steamworks.SteamUserStats.GetAchievement("ACH_A", out bool achieved);
        Assert.True(achieved);
        Steamworks.SteamUserStats.GetAchievement("ACH_K", out achieved);
        Assert.True(achieved);
        Assert.Equal(GameScenes.TitleScene, UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }
}
