// J40: text by key with [v=NNNN]/[sv=NNNN] variable tags, language switch.
using Xunit;

/// <summary>
/// Checks TextManager lookups by category and key, tag filling from PlayerData and SystemData, and
/// the language option switching live through UIOption.
/// </summary>
public class TextTests
{
    [Fact]
    public void TextByKeyFillsVariableTagsAndFollowsTheLanguageOption()
    {
        TestGame.Boot();
        TextManager text = TextManager.Instance;
        // Player variable 12 and system variable 16 feed the [v=0012] and [sv=0016] tags below.
        PlayerData.Instance.m_variables_int[12] = 5;
        SystemData.Instance.m_variables[16] = 7;
        Assert.Equal("Quit the game?", text.GetText(TextManager.TextCategory.System, "SYS_CONFIRM_QUIT"));
        // An empty key gives an empty string.
        Assert.Equal("", text.GetText(TextManager.TextCategory.Game, ""));
        // 辞書に無いキーはそのまま返り、タグは変数の値になる
        Assert.Equal("Game/Found [v=0012] of 9, cleared [sv=0016] times ([v=0012])".Replace("[v=0012]", "5").Replace("[sv=0016]", "7"),
            text.GetText(TextManager.TextCategory.Game, "Found [v=0012] of 9, cleared [sv=0016] times ([v=0012])"));

        UIOption.Instance.Show();                               // 言語の項目で切り替えると即時反映
        TestGame.Wait(0.5f);
        // One press left from the default selects Japanese. The second press wraps past the first
        // entry to the last, Portuguese (Brazil).
        TestGame.Press("UIHorizontal", -1);
        Assert.Equal(OptionData.Languages.JAPANESE, OptionData.Instance.m_textLanguage);
        Assert.Equal("Japanese", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Contains("Row0/value: 日本語", TestGame.Selected());
        Assert.Contains("Description/text: テキストの表示言語を変更します。", Host.Program.Screen());   // 画面の説明も日本語に
        TestGame.Press("UIHorizontal", -1);                     // 端でループ
        Assert.Equal("Portuguese (Brazil)", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal("Quit the game?", text.GetText(TextManager.TextCategory.System, "SYS_CONFIRM_QUIT"));   // 訳が無ければ英語
        Assert.Empty(TestGame.Errors);
    }
}
