// Stand-in for I2 Localization's I2.Loc.LocalizationManager: looks terms up in the plain CSV the game ships
// (Resources/I2Languages.csv next to the running assembly: header "Key,<language>,...", rows "Category/KEY,text,...").
// An empty cell falls back to the English text; a term the CSV lacks comes back as the term itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static List<string> s_languages;
        static Dictionary<string, string[]> s_terms;
        static string s_current;

        static void OnResetting() { s_current = null; }

        public static string CurrentLanguage
        {
            get
            {
                Load();
                return s_current ?? (s_languages.Count > 0 ? s_languages[0] : "English");
            }
            // Unlike I2 Localization, whose setter also switches the loaded language and
            // relocalizes what is shown, this setter only stores the name, which is cleared again
            // when FrameDriver raises Resetting.
            set
            {
                FrameDriver.Resetting -= OnResetting;
                FrameDriver.Resetting += OnResetting;
                s_current = value;
            }
        }

        public static string GetTranslation(string Term)
        {
            if (string.IsNullOrEmpty(Term)) return Term;
            Load();
            if (!s_terms.TryGetValue(Term, out string[] row)) return Term;
            string text = Cell(row, s_languages.IndexOf(CurrentLanguage));
            if (string.IsNullOrEmpty(text)) text = Cell(row, s_languages.IndexOf("English"));
            return string.IsNullOrEmpty(text) ? Term : text;
        }

        static string Cell(string[] row, int languageIndex)
        {
            int col = languageIndex + 1;
            return languageIndex >= 0 && col < row.Length ? row[col] : null;
        }

        static void Load()
        {
            // Terms come only from this CSV, read once per process, where I2 Localization reads
            // them from its language source assets.
            if (s_terms != null) return;
            s_languages = new List<string>();
            s_terms = new Dictionary<string, string[]>();
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.csv");
            if (!File.Exists(path)) return;
            List<string[]> rows = ParseCsv(File.ReadAllText(path, Encoding.UTF8));
            if (rows.Count == 0) return;
            for (int i = 1; i < rows[0].Length; i++) s_languages.Add(rows[0][i].Trim());
            for (int r = 1; r < rows.Count; r++)
                if (rows[r].Length > 0 && rows[r][0].Length > 0) s_terms[rows[r][0]] = rows[r];
        }

        // RFC 4180: commas, double quotes ("" inside quotes), line breaks inside quoted cells.
        static List<string[]> ParseCsv(string text)
        {
            var rows = new List<string[]>();
            var row = new List<string>();
            var cell = new StringBuilder();
            bool quoted = false;
            if (text.Length > 0 && text[0] == '\uFEFF') text = text.Substring(1);
            for (int i = 0; i < text.Length; i++)
            {
                char c = text[i];
                if (quoted)
                {
                    if (c == '"')
                    {
                        if (i + 1 < text.Length && text[i + 1] == '"') { cell.Append('"'); i++; }
                        else quoted = false;
                    }
                    else cell.Append(c);
                }
                else if (c == '"') quoted = true;
                else if (c == ',') { row.Add(cell.ToString()); cell.Clear(); }
                else if (c == '\r') { }
                else if (c == '\n')
                {
                    row.Add(cell.ToString()); cell.Clear();
                    rows.Add(row.ToArray()); row.Clear();
                }
                else cell.Append(c);
            }
            if (cell.Length > 0 || row.Count > 0) { row.Add(cell.ToString()); rows.Add(row.ToArray()); }
            return rows;
        }
    }
}
