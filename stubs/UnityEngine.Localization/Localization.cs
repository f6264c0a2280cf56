// Stand-in for Unity's Localization package: the locales and strings come from the game's strings
// file (Localization.tsv beside the program: a row per entry, a column per locale).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Localization.Settings;

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject
    {
        internal int Column;

        public string LocaleName => name;
    }

    [Serializable]
    public class LocalizedString
    {
        [SerializeField] private string _table;
        [SerializeField] private string _entry;

        public LocalizedString(string table, string entry)
        {
            _table = table;
            _entry = entry;
        }

        /// <summary>
        /// Ignores the table; Unity looks the entry up in the named string table, not one shared
        /// file.
        /// </summary>
        public string GetLocalizedString() => LocalizationSettings.Lookup(_entry);
    }
}

namespace UnityEngine.Localization.Settings
{
    public class AvailableLocales
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public static class LocalizationSettings
    {
        public const string StringsFile = "Localization.tsv";
        private static Dictionary<string, string[]> _entries;

        public static AvailableLocales AvailableLocales { get; private set; } = new AvailableLocales();
        public static Locale SelectedLocale { get; set; }

        /// <summary>Reads the strings file once; yielded by a coroutine, it waits for the load.</summary>
        public static IEnumerator InitializationOperation
        {
            get
            {
                // Loads at once; Unity's InitializationOperation is an asynchronous operation
                // handle, not an enumerator.
                Load();
                yield break;
            }
        }

        private static void Load()
        {
            if (_entries != null) return;
            var rows = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, StringsFile))
                .Where(l => l.Trim().Length > 0).Select(l => l.Split('\t')).ToList();
            AvailableLocales = new AvailableLocales();
            for (int i = 1; i < rows[0].Length; i++)
            {
                var locale = ScriptableObject.CreateInstance<Locale>();
                locale.name = rows[0][i];
                locale.Column = i;
                AvailableLocales.Locales.Add(locale);
            }
            // Always the first column; Unity picks the startup locale through selectors.
            SelectedLocale = AvailableLocales.Locales[0];
            _entries = rows.Skip(1).ToDictionary(r => r[0], r => r);
        }

        internal static string Lookup(string entry)
        {
            Load();
            if (!_entries.TryGetValue(entry, out var row)) return "No translation found for '" + entry + "'";
            return row.Length > SelectedLocale.Column ? row[SelectedLocale.Column] : string.Empty;
        }

        internal static void Reset()
        {
            _entries = null;
            SelectedLocale = null;
        }
    }
}
