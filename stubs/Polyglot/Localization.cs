// Stand-in for the Polyglot localisation plug-in (not on this machine): Localization reads its texts from the localisation TSV under data/ (or what the game adds at run time).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.StandIn;

namespace Polyglot
{
    public enum Language
    {
        English, French, Spanish, German, Italian, Portuguese_Brazil, Portuguese, Russian, Greek, Turkish, Danish, Norwegian,
        Swedish, Dutch, Polish, Finnish, Japanese, Simplified_Chinese, Traditional_Chinese, Korean, Czech, Hungarian, Romanian,
        Thai, Bulgarian, Hebrew, Malay, Indonesian, Arabic
    }

    public enum LanguageDirection { LeftToRight, RightToLeft }

    public enum LocalizationAssetFormat { CSV, TSV, PolyglotV3 }

    public interface ILocalize
    {
        void OnLocalize();
    }

    [Serializable]
    public class LocalizationAsset
    {
        [SerializeField] TextAsset textAsset;
        [SerializeField] LocalizationAssetFormat format = LocalizationAssetFormat.CSV;

        public TextAsset TextAsset { get => textAsset; set => textAsset = value; }
        public LocalizationAssetFormat Format { get => format; set => format = value; }
    }

    public class Localization : ScriptableObject
    {
        const string KeyNotFound = "[{0}]";
        static Localization instance;

        [SerializeField] List<LocalizationAsset> inputFiles = new List<LocalizationAsset>();
        [SerializeField] Language selectedLanguage = Language.English;
        [SerializeField] Language fallbackLanguage = Language.English;
        [NonSerialized] readonly List<ILocalize> listeners = new List<ILocalize>();

        static Localization() => Engine.OnReset(() => { instance = null; LocalizationImporter.Clear(true); });

        // Made on first use, its input file being the localisation table under data/ (address "Localization/Localization"), if there is one.
        public static Localization Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = CreateInstance<Localization>();
                    instance.name = "Localization";
                    if (Assets.Resolve("Localization/Localization", typeof(TextAsset)) is TextAsset table)
                        instance.inputFiles.Add(new LocalizationAsset { TextAsset = table, Format = LocalizationAssetFormat.TSV });
                    LocalizationImporter.Clear();
                }
                return instance;
            }
            set
            {
                instance = value;
                LocalizationImporter.Clear();
            }
        }

        public List<LocalizationAsset> InputFiles => inputFiles;

        public Language SelectedLanguage
        {
            get => selectedLanguage;
            set
            {
                if (value == selectedLanguage) return;
                selectedLanguage = value;
                InvokeOnLocalize();
            }
        }

        public LanguageDirection SelectedLanguageDirection =>
            selectedLanguage == Language.Hebrew || selectedLanguage == Language.Arabic ? LanguageDirection.RightToLeft : LanguageDirection.LeftToRight;

        // Registers the listener once and localises it at once, as the plug-in does.
        public void AddOnLocalizeEvent(ILocalize localize)
        {
            listeners.Remove(localize);
            listeners.Add(localize);
            localize.OnLocalize();
        }

        public void RemoveOnLocalizeEvent(ILocalize localize) => listeners.Remove(localize);

        // Listeners that are destroyed components are dropped rather than called.
        internal void InvokeOnLocalize()
        {
            listeners.RemoveAll(l => l is UnityEngine.Object o && o == null);
            foreach (ILocalize l in listeners.ToArray()) l.OnLocalize();
        }

        public static string Get(string key) => Get(key, Instance.selectedLanguage);

        // The text for the language, else for the fallback language; "[key]" when the key is not in the table.
        public static string Get(string key, Language language)
        {
            string[] texts = LocalizationImporter.Find(key);
            if (texts == null) return string.Format(KeyNotFound, key);
            string text = texts[(int)language];
            if (string.IsNullOrEmpty(text)) text = texts[(int)Instance.fallbackLanguage];
            return text ?? "";
        }

        public static bool KeyExist(string key) => LocalizationImporter.Find(key) != null;
    }
}
