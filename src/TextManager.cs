/*
 * Returns localized text through I2 Localization. Init creates the shared builder and sets the
 * active language from OptionData, and it must run before GetText. GetText joins a category prefix
 * and the key into a term such as "Item/key", translates it, then replaces [v=NNNN] and [sv=NNNN]
 * tags with values from PlayerData and SystemData variables.
 */
using UnityEngine;
using System.Text;

public class TextManager : SingletonMonoBehaviour<TextManager>
{
    //! テキストカテゴリ.
    public enum TextCategory
    {
        Game = 0,
        File,
        Item,
        System
    }


    /// <summary>
    /// Reused by every GetText call to build the term, which avoids allocating a new builder each
    /// time.
    /// </summary>
    private StringBuilder           m_strBuilder;

    /*
     * 初期化.
     */
    public void Init()
    {
        m_strBuilder = new StringBuilder();
        UpdateLocale();
    }

    /*
     * テキストの言語をグローバル設定に合わせる.
     */
    public void UpdateLocale()
    {
        // A language without a case here leaves the current I2 language unchanged. Call this again
        // after the option changes.
        switch(SingletonMonoBehaviour<OptionData>.Instance.m_textLanguage)
        {
            case OptionData.Languages.JAPANESE:
                I2.Loc.LocalizationManager.CurrentLanguage = "Japanese";
                break;
            case OptionData.Languages.ENGLISH:
                I2.Loc.LocalizationManager.CurrentLanguage = "English";
                break;
            case OptionData.Languages.CHINESE_SIMPLIFIED:
                I2.Loc.LocalizationManager.CurrentLanguage = "Chinese (Simplified)";
                break;
            case OptionData.Languages.KOREAN:
                I2.Loc.LocalizationManager.CurrentLanguage = "Korean";
                break;
            case OptionData.Languages.GERMAN:
                I2.Loc.LocalizationManager.CurrentLanguage = "German";
                break;
            case OptionData.Languages.ITALIAN:
                I2.Loc.LocalizationManager.CurrentLanguage = "Italian";
                break;
            case OptionData.Languages.RUSSIAN:
                I2.Loc.LocalizationManager.CurrentLanguage = "Russian";
                break;
            case OptionData.Languages.INDONESIAN:
                I2.Loc.LocalizationManager.CurrentLanguage = "Indonesian";
                break;
            case OptionData.Languages.BRAZILIAN:
                I2.Loc.LocalizationManager.CurrentLanguage = "Portuguese (Brazil)";
                break;
        }
    }

    /*
     * 指定したカテゴリ、キーのテキストを取得する.
     * 変数テキストは非対応.
     */
    public string GetText(TextCategory category, string key)
    {
        // An empty key returns an empty string without a lookup.
        if(key == "")
        {
            return "";
        }

        m_strBuilder.Clear();

        switch(category)
        {
            case TextCategory.Game:
                m_strBuilder.Append("Game/");
                break;
            case TextCategory.File:
                m_strBuilder.Append("File/");
                break;
            case TextCategory.Item:
                m_strBuilder.Append("Item/");
                break;
            case TextCategory.System:
                m_strBuilder.Append("System/");
                break;
        }

        m_strBuilder.Append(key);

        string text = I2.Loc.LocalizationManager.GetTranslation(m_strBuilder.ToString());
        _ApplyTagText(ref text);

        return text;
    }

    /*
     * 指定したテキストにタグテキストの反映を行う.
     */
    private void _ApplyTagText(ref string text)
    {
        // v (記録XX)
        int startId = 0;
        while (true)
        {
            // Each pass finds the first tag left and replaces every identical copy at once. The
            // four characters after "[v=" are taken as the index: "[v=0012]" reads "0012" and
            // inserts variable 12. Tags must hold exactly four digits followed by "]".
            startId = text.IndexOf("[v=");
            if (startId >= 0)
            {
                string subText = text.Substring(startId + 3, 4);
                text = text.Replace("[v="+subText+"]", SingletonMonoBehaviour<PlayerData>.Instance.m_variables_int[int.Parse(subText)].ToString());
            }
            else
            {
                break;
            }
        }
        // sv (システム記録XX)
        startId = 0;
        while (true)
        {
            startId = text.IndexOf("[sv=");
            if (startId >= 0)
            {
                // Same format as above, but values come from SystemData's variables. "[sv=" never
                // matches the "[v=" search, so the first loop does not consume these tags.
                string subText = text.Substring(startId + 4, 4);
                text = text.Replace("[sv=" + subText + "]", SingletonMonoBehaviour<SystemData>.Instance.m_variables[int.Parse(subText)].ToString());
            }
            else
            {
                break;
            }
        }
    }
}
