/*
 * Loads a key-to-text table for the language stored in PlayerPrefs, falling back to English and
 * then to an empty table. It looks up strings in that table and loads it on first use.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

namespace ZenmeNia.Localization
{
    public static class TallenorLanguageSetting
    {
        private const string LanguageKey = "TallenorLanguage";
        private const string DefaultLanguage = "English";

        public static void LoadLanguage()
        {
            string language = PlayerPrefs.GetString(LanguageKey, DefaultLanguage);
            TextAsset table = Resources.Load<TextAsset>("Localization/" + language);
            if (table == null)
            {
                table = Resources.Load<TextAsset>("Localization/" + DefaultLanguage);
            }
            // If the English table is missing too, an empty table is set, so every lookup returns
            // its key.
            TallenorLocalization.SetTable(table != null ? JsonMapper.ToObject<Dictionary<string, string>>(table.text) : new Dictionary<string, string>());
        }
    }

    public static class TallenorLocalization
    {
        private static Dictionary<string, string> s_Table;

        internal static void SetTable(Dictionary<string, string> table)
        {
            s_Table = table;
        }

        public static string Get(string key)
        {
            if (s_Table == null)
            {
                TallenorLanguageSetting.LoadLanguage();
            }
            string text;
            // Unknown or null keys come back unchanged: Get("Play") with no entry returns "Play",
            // and null returns null.
            if (key != null && s_Table.TryGetValue(key, out text))
            {
                return text;
            }
            return key;
        }
    }
}
