// Stand-in for TextMeshPro (namespace TMPro): TMP_Text / TextMeshProUGUI keep the text and its look (size, colour,
// alignment); SetText formats its {0}/{0:N} placeholders as TMP does; nothing is rendered.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032,
        MidlineLeft = 4097, Midline = 4098, MidlineRight = 4100
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField] protected string m_text = "";
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value ?? ""; }
        }

        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }

        public virtual TextAlignmentOptions alignment { get { return m_textAlignment; } set { m_textAlignment = value; } }

        public float alpha
        {
            get { return color.a; }
            set { Color c = color; c.a = value; color = c; }
        }

        public void SetText(string sourceText) { text = sourceText; }
        public void SetText(string sourceText, bool syncTextInputBox) { text = sourceText; }
        public void SetText(string sourceText, float arg0) { text = Format(sourceText, arg0, 0f, 0f); }

        // The text without rich-text tags (<br> becomes a line break), as TMP's GetParsedText gives it.
        public string GetParsedText()
        {
            string s = Regex.Replace(m_text ?? "", @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
            return Regex.Replace(s, @"<[^<>]*>", "");
        }

        private static readonly Regex s_Placeholder = new Regex(@"\{([0-7])(?::(\d+))?\}");

        // TMP's placeholders: {i} is the i-th argument with no decimals, {i:N} with N decimals.
        private static string Format(string source, float a0, float a1, float a2)
        {
            if (source == null) return "";
            float[] args = { a0, a1, a2 };
            return s_Placeholder.Replace(source, m =>
            {
                int i = m.Groups[1].Value[0] - '0';
                float v = i < args.Length ? args[i] : 0f;
                int decimals = m.Groups[2].Success ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
                return decimals == 0
                    ? System.Math.Round((double)v, System.MidpointRounding.AwayFromZero).ToString("0", CultureInfo.InvariantCulture)
                    : ((double)v).ToString("F" + decimals, CultureInfo.InvariantCulture);
            });
        }
    }

    public class TextMeshProUGUI : TMP_Text { }
}
