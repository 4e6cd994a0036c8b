// Stand-in for TMProRubyUtil from TextMeshProRuby (ina-amagami, MIT), an outside script the game uses: expands the
// ruby markup <r=reading>base</r> (also <ruby=reading>base</ruby>, reading optionally quoted) into TMP rich text
// (the reading raised and halved after the base) and sets the text. Line-height/margin fitting is not done.
using System.Text.RegularExpressions;

namespace TMPro
{
    public static class TMProRubyUtil
    {
        private static readonly Regex s_Ruby = new Regex(
            @"<r(?:uby)?=(?:""(?<ruby>[^""]*)""|'(?<ruby>[^']*)'|(?<ruby>[^>]*))>(?<val>[\s\S]*?)</r(?:uby)?>");

        /// <summary>
        /// fixedLineHeight and autoMarginTop are ignored in this stub.
        /// </summary>
        public static void SetTextAndExpandRuby(this TMP_Text tmpText, string str, bool fixedLineHeight = false, bool autoMarginTop = true)
        {
            if (tmpText == null) return;
            tmpText.text = GetExpandText(str);
        }

        public static string GetExpandText(string str)
        {
            if (string.IsNullOrEmpty(str)) return str ?? "";
            return s_Ruby.Replace(str, m =>
                "<nobr>" + m.Groups["val"].Value + "<voffset=1em><size=50%>" + m.Groups["ruby"].Value + "</size></voffset></nobr>");
        }
    }
}
