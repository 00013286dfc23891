// Plain stand-in of I2 Localization (I2.Loc) for running the game without Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace I2.Loc
{
    public interface ILocalizationParamsManager
    {
        string GetParameterValue(string Param);
    }

    /// <summary>Reads Resources/Localization.csv (first column the term, then one column per language) on first use.</summary>
    public static class LocalizationManager
    {
        public delegate void OnLocalizeCallback();

        public static event OnLocalizeCallback OnLocalizeEvent;
        public static List<ILocalizationParamsManager> ParamManagers = new List<ILocalizationParamsManager>();

        private static string _currentLanguage = "English";
        private static List<string> _languages;
        private static Dictionary<string, List<string>> _translations;
        private static List<string> _terms;

        static LocalizationManager() => EngineLoop.Resetting += () =>
        {
            OnLocalizeEvent = null;
            ParamManagers.Clear();
            _currentLanguage = "English";
            _translations = null;
        };

        /// <summary>Setting a language of the table re-localizes every Localize and raises OnLocalizeEvent.</summary>
        public static string CurrentLanguage
        {
            get => _currentLanguage;
            set
            {
                Load();
                if (value == _currentLanguage || _languages.IndexOf(value) < 1) return;
                _currentLanguage = value;
                foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>()) localize.OnLocalize();
                OnLocalizeEvent?.Invoke();
            }
        }

        /// <summary>The term's text in the current language or in the overrideLanguage column; null for an unknown term or column.</summary>
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthAtRTL = 0, bool ignoreRTLnumbers = true,
            bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null, bool allowLocalizedParameters = true)
        {
            // FixForRTL, maxLineLengthAtRTL, ignoreRTLnumbers and allowLocalizedParameters are
            // ignored in this stub, so right-to-left text comes back unfixed, unlike I2, which
            // fixes the text of right-to-left languages.
            Load();
            int column = _languages.IndexOf(overrideLanguage ?? _currentLanguage);
            if (Term == null || column < 1 || !_translations.TryGetValue(Term, out List<string> row)) return null;
            string translation = column < row.Count ? row[column] : "";
            return applyParameters ? ApplyLocalizationParams(translation, localParametersRoot) : translation;
        }

        /// <summary>Full terms ("Category/Name") whose category (the part before the last '/') is Category; all terms for null.</summary>
        public static List<string> GetTermsList(string Category = null)
        {
            Load();
            return _terms.FindAll(term => Category == null || term.LastIndexOf('/') == Category.Length && term.StartsWith(Category, StringComparison.Ordinal));
        }

        /// <summary>Replaces each {[NAME]} by the value from the root's own params managers, then from the global ParamManagers.</summary>
        internal static string ApplyLocalizationParams(string translation, GameObject root)
        {
            List<ILocalizationParamsManager> managers = new List<ILocalizationParamsManager>();
            if (root) managers.AddRange(root.GetComponentsInParent<LocalizationParamsManager>());
            managers.AddRange(ParamManagers);
            return Regex.Replace(translation, @"\{\[(.*?)\]\}", match =>
            {
                foreach (ILocalizationParamsManager manager in managers)
                {
                    string value = manager.GetParameterValue(match.Groups[1].Value);
                    if (value != null) return value;
                }

                return match.Value;
            });
        }

        private static void Load()
        {
            if (_translations != null) return;
            // Terms come only from this CSV file, read on first use, not from I2 language sources;
            // a missing file throws here, and the first row supplies the language names, so its
            // first cell is never a language.
            List<List<string>> rows = ParseCsv(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Localization.csv")));
            _languages = rows[0];
            _translations = new Dictionary<string, List<string>>();
            _terms = new List<string>();
            foreach (List<string> row in rows.GetRange(1, rows.Count - 1))
            {
                if (row[0].Length == 0 || !_translations.TryAdd(row[0], row)) continue;
                _terms.Add(row[0]);
            }
        }

        /// <summary>RFC 4180: quoted cells may hold commas, line breaks and doubled quotes.</summary>
        private static List<List<string>> ParseCsv(string csv)
        {
            List<List<string>> rows = new List<List<string>>();
            List<string> row = new List<string>();
            StringBuilder cell = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < csv.Length; i++)
            {
                char c = csv[i];
                if (quoted)
                {
                    if (c != '"') cell.Append(c);
                    else if (i + 1 < csv.Length && csv[i + 1] == '"') cell.Append(csv[++i]);
                    else quoted = false;
                }
                else if (c == '"') quoted = true;
                else if (c == ',')
                {
                    row.Add(cell.ToString());
                    cell.Clear();
                }
                else if (c == '\r' || c == '\n')
                {
                    if (c == '\r' && i + 1 < csv.Length && csv[i + 1] == '\n') i++;
                    row.Add(cell.ToString());
                    cell.Clear();
                    rows.Add(row);
                    row = new List<string>();
                }
                else cell.Append(c);
            }

            if (cell.Length > 0 || row.Count > 0)
            {
                row.Add(cell.ToString());
                rows.Add(row);
            }

            return rows;
        }
    }
}
