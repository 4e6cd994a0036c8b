/*
 * Checks the start of the game. Loading the logo scene creates the tagged GameManager object, sets
 * up player and system data and writes system.sav, and that object survives into the title scene
 * as the only one. The second test follows the logos, the auto-save warning and PRESS ANY KEY
 * through to the title menu, reading the UI as text through Program.Screen. TestGame.Prepare is
 * used instead of Boot, so each test loads its first scene itself.
 */
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// J1: boot. J2: splash logos, "press any key", then the title screen.
public class BootTests
{
    [Fact]
    public void SystemObjectsAreMadeOnceKeptAcrossScenesAndInitialised()
    {
        TestGame.Prepare();
        SceneManager.LoadScene(GameScenes.LogoScene);
        // Two frames let the loader run its startup and initialise the data singletons before the
        // asserts.
        FrameDriver.Run(2);

        GameObject system = GameObject.FindWithTag("GameManager");
        Assert.NotNull(system);
        Assert.NotNull(PlayerData.Instance.m_switches);         // PlayerData.Init がスイッチを用意した
        Assert.NotNull(SystemData.Instance.m_switches);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(Application.persistentDataPath, "system.sav")));

        SceneManager.LoadScene(GameScenes.TitleScene);          // 次のシーンにも SystemLoader がある
        FrameDriver.Run(2);
        // Assert.Same proves the object was carried over and not rebuilt. The Single check proves
        // the second loader did not add a copy.
        Assert.Same(system, GameObject.FindWithTag("GameManager"));
        Assert.Single(Object.FindObjectsOfType<GameManager>());
    }

    [Fact]
    public void LogosThenPressAnyKeyThenTitleMenu()
    {
        TestGame.Prepare();
        SceneManager.LoadScene(GameScenes.LogoScene);
        FrameDriver.Run(2);
        TestGame.Wait(1f);
        Assert.Contains("NS STUDIO", Program.Screen());
        UIAutoSaveWarningIcon warning = null;                    // 最後はオートセーブの注意とアイコン
        // Both RunUntil calls stop after 600 frames, so a sequence that never advances fails the
        // test instead of hanging it.
        Assert.True(FrameDriver.RunUntil(() => (warning = Object.FindObjectOfType<UIAutoSaveWarningIcon>()) != null, 600));
        TestGame.Wait(0.5f);
        Assert.Equal(1f, Prefab.Get<CanvasGroup>(warning, "m_canvasGroupIcon").alpha);

        // ロゴが終わるとタイトルへ
        Assert.True(FrameDriver.RunUntil(() => SceneManager.GetActiveScene().name == GameScenes.TitleScene, 600));
        TestGame.Wait(4f);
        Assert.Contains("PRESS ANY KEY", Program.Screen());
        Assert.DoesNotContain("NEW GAME", Program.Screen());

        TestGame.Press("UISubmit");
        TestGame.Wait(3f);
        string screen = Program.Screen();
        Assert.Contains("> UI_Title/m_canvasGroup/Button1/text: NEW GAME", screen);
        Assert.DoesNotContain("CONTINUE", screen);               // セーブがないのでコンティニューはない
        Assert.DoesNotContain("PRESS ANY KEY", screen);
        Assert.Contains("UI_TitleSystemText", screen);

        // Pressing down twice moves the selection from NEW GAME to OPTIONS, and submitting opens
        // it.
        TestGame.Press("UIVertical", -1, 2);
        TestGame.Press("UISubmit");                              // OPTIONS の間は隠れる
        TestGame.Wait(0.5f);
        Assert.DoesNotContain("UI_TitleSystemText", Program.Screen());
    }
}
