/*
 * Opens the file viewer through EventCommand_ViewFile and moves through it with UI input. The test
 * checks pausing, when the viewer may close, file ownership, and the read-all achievement, read
 * back through Steamworks.SteamUserStats. Every file in the menu list except 3 and 5 is marked
 * read first. So the achievement stays locked after file 3 and unlocks only after file 5.
 */
using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static EventBuilder;

// J20: file viewer (pages, image/text, read-all achievement).
public class FileTests
{
    /// <summary>
    /// Shows the file's name and gives the file to the player. With forceRead set, the viewer
    /// cannot close until the last page has been reached.
    /// </summary>
    static EventCommand View(int fileId, bool forceRead) =>
        Command<EventCommand_ViewFile>(c => { c.fileId = fileId; c.showName = true; c.forceReadComplete = forceRead; c.getFile = true; });

    static bool Achieved()
    {
        Steamworks.SteamUserStats.GetAchievement("ACH_G", out bool achieved);
        return achieved;
    }

    static bool TextShown() => Program.Screen().Contains("m_fileTextBody/m_fileText: Text of file 5.");

    static bool CloseShown() => Program.Screen().Contains("UIFile/m_canvasGroup/CLOSE/text: CLOSE");

    [Fact]
    public void FileViewerTurnsPagesTogglesImageAndTextAndUnlocksTheAchievementWhenAllAreRead()
    {
        TestGame.Boot();
        // Reads the private id list from UIMenu so the test follows whatever files the menu holds.
        var others = Prefab.Get<List<int>>(UIMenu.Instance, "m_fileIdList").FindAll(id => id != 3 && id != 5);
        SystemData.Instance.m_alreadyGetFiles.AddRange(others);   // ファイル3と5のほかは読んである
        Run(View(3, false));
        Assert.Contains("m_nameText: File 3", Program.Screen());
        Assert.True(CloseShown());
        // The viewer pauses the game while open; timeScale returns to 1 once file 5's viewer is
        // closed.
        Assert.Equal(0f, Time.timeScale);
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        Assert.False(UIFile.Instance.IsShowing);
        Assert.True(PlayerData.Instance.HaveFile(3));
        Assert.False(Achieved());                               // ファイル5はまだ読んでいない

        Run(View(5, true));
        var image = Prefab.Get<Image>(UIFile.Instance, "m_fileImage");
        Assert.True(image.gameObject.activeSelf);               // 1ページ目は画像から
        Assert.Equal(new Vector2(300f, 200f), image.rectTransform.sizeDelta);
        Assert.False(TextShown());
        // UISub switches page 1 from the image to the text.
        TestGame.Press("UISub");
        Assert.Contains("m_fileText: Text of file 5.\n", Program.Screen());
        TestGame.Press("UICancel");                             // 最後まで読むまで閉じられない
        TestGame.Wait(0.5f);
        Assert.True(UIFile.Instance.IsShowing);
        Assert.False(CloseShown());

        // Moving right reaches page 2, the last one. This allows closing and hides the image.
        TestGame.Press("UIHorizontal", 1f);
        TestGame.Wait(0.5f);
        Assert.Contains("m_fileText: Page 2 of file 5.", Program.Screen());
        Assert.Contains("m_nowPageText: 2", Program.Screen());
        Assert.True(CloseShown());                              // 最後のページで閉じられる
        Assert.False(image.gameObject.activeSelf);
        TestGame.Press("UIHorizontal", -1f);
        TestGame.Wait(0.5f);
        Assert.Contains("m_nowPageText: 1", Program.Screen());
        TestGame.Press("UISubmit");
        TestGame.Wait(0.5f);
        TestGame.Press("UICancel");
        TestGame.Wait(0.5f);
        Assert.False(UIFile.Instance.IsShowing);
        Assert.Equal(1f, Time.timeScale);
        Assert.True(PlayerData.Instance.HaveFile(5));
        Assert.Equal(5, PlayerData.Instance.m_latestFileId);
        Assert.Contains(5, SystemData.Instance.m_alreadyGetFiles);
        // Reading file 5 adds it to SystemData and sets the flag for updating system data.
        Assert.True(TemporaryData.Instance.m_isUpdateSystemData);
        Assert.True(Achieved());
        Assert.Empty(TestGame.Errors);
    }
}
