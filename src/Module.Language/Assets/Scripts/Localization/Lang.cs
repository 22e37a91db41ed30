/*
 * Provides localized strings through a lazily created singleton. On first access, the constructor
 * picks a language from the lang/lang resource config, then saved preferences, then the system
 * language. It normalizes the choice against a replacement table and the known list, and loads
 * that language's vocabulary through the Language setter. Lookups, format helpers and ContainsKey
 * delegate to the current Vocabulary and return empty strings or caller defaults for missing keys.
 * Later language changes reload the vocabulary, save the choice to PlayerPrefs and raise
 * LanguageChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Localization;
using Common.Nexus;
using Common.Nexus.MiniJSON;
using Unity.Utils;
using UnityEngine;

// ReSharper disable once CheckNamespace
namespace Unity.Localization
{
    public class Lang
    {
        /// <summary>
        /// Language ids from the config's known list; null when the config resource is missing,
        /// which disables the known-language check.
        /// </summary>
        readonly string[] _knownLang;

        /// <summary>
        /// Used when the chosen id is not in the known list.
        /// </summary>
        readonly string _defaultLang;
        private static Lang _inst;

        /// <summary>
        /// Maps detected codes to the language used instead, applied after lowercasing: Ukrainian's
        /// UK and Belarusian's BY both become ru.
        /// </summary>
        readonly Dictionary<string, string> _replaceLang = new Dictionary<string, string>
        {
            {"uk", "ru"},
            {"by", "ru"}
        };

        /// <summary>
        /// Replaced wholesale by each LoadLanguage call; every lookup reads through it.
        /// </summary>
        Vocabulary _vocabulary;

        /// <summary>
        /// Lowercased id of the loaded language. It is null until the constructor's first load,
        /// which lets LoadLanguage tell a first load from a change.
        /// </summary>
        string _language;

        internal Lang()
        {
            var force = string.Empty; 
            // The config needs a default string and a known list of strings: a missing key throws
            // from the dictionary indexer, and a non-string list entry throws from Cast. The force
            // entry is optional.
            var un = Resources.Load<TextAsset>("lang/lang");
            if (un == null)
            {
                Debug.LogError("Undefined lang config in Resources");
            }
            else
            {
                var json = (Dictionary<string, object>) Json.Deserialize(un.text);
                _defaultLang = json["default"] as string;
                _knownLang = ((List<object>) json["known"]).Cast<string>().ToArray();
                object forceObj;
                // A missing or non-string force value leaves force null, so detection falls
                // through to the next source.
                json.TryGetValue("force", out forceObj);
                force = forceObj as string;
                Debug.LogFormat("Force language: {0}", force);
            }

            // The saved choice is read only in play mode, so construction outside play mode goes
            // straight to the system language.
            if (string.IsNullOrEmpty(force) && Application.isPlaying)
                force = PlayerPrefs.GetString("Language");

            if (string.IsNullOrEmpty(force))
                force = Get2LetterIsoCodeFromSystemLanguage();

            // Lowercasing matches the system code to the lowercase keys of the replacement table.
            force = force.ToLowerInvariant();
                
            if (_replaceLang != null && _replaceLang.ContainsKey(force))
                force = _replaceLang[force];     
            // An unknown id falls back to the default. For example, system Ukrainian gives UK,
            // then uk, then ru, and if ru is not in the known list the default language is loaded
            // instead.
            if (_knownLang != null && !string.IsNullOrEmpty(_defaultLang) && Array.IndexOf(_knownLang, force) < 0)
                force = _defaultLang;
            // _language is still null here, so the setter always loads; as a first load, it
            // neither saves preferences nor raises LanguageChanged.
            Language = force;
        }


        /// <summary>
        /// Raised after a vocabulary reload that replaced a language already loaded.
        /// </summary>
        public event Action LanguageChanged;

        public static Lang Instance
        {
            get
            {
                // Created on first access, so the first lookup anywhere pays for reading the
                // config and loading the vocabulary.
                return _inst ?? (_inst = new Lang());
            }
        }

        /// <summary>
        /// Non-silent lookup that returns string.Empty for a missing key; the silent flag is passed
        /// on to Vocabulary.
        /// </summary>
        public string this[string key]
        {
            get
            {
                string result;
                if (GetKey(key, out result, false))
                    return result;
                return string.Empty;
            }
        }

        /// <summary>
        /// Two-part key given as prefix and key, resolved by the vocabulary; returns string.Empty
        /// when missing.
        /// </summary>
        public string this[string prefix, string key]
        {
            get
            {
                string result;
                if (GetKey(prefix, key, out result, false))
                    return result;
                return string.Empty;
            }
        }

        public bool ContainsKey(string key)
        {
            return _vocabulary.Contains(key);
        }

        public bool ContainsKey(string prefix, string key)
        {
            return _vocabulary.Contains(prefix, key);
        }

        /// <summary>
        /// Same as the indexer, but with the silent flag set.
        /// </summary>
        public string TryGetText(string key)
        {
            string result;
            if (GetKey(key, out result, true))
                return result;
            return string.Empty;
        }

        public string TryGetText(string prefix, string key)
        {
            string result;
            if (GetKey(prefix, key, out result, true))
                return result;
            return string.Empty;
        }

        /// <summary>
        /// The primary key is looked up silently; if it is missing, defKey goes through the
        /// non-silent indexer and yields string.Empty if it is missing too.
        /// </summary>
        public string GetOrDefaultKey(string prefix, string key, string defKey)
        {
            string result;
            if (GetKey(prefix, key, out result, true))
                return result;
            return this[prefix, defKey];
        }

        /// <summary>
        /// Returns the caller's def unchanged, null included, when the key is missing.
        /// </summary>
        public string GetOrDefault(string prefix, string key, string def)
        {
            string result;
            if (GetKey(prefix, key, out result, true))
                return result;

            return def;
        }

        public string GetOrDefault(string key, string def)
        {
            string result;
            // A null key returns def without reaching the vocabulary; this overload calls
            // Vocabulary directly rather than through GetKey.
            if (key != null && _vocabulary.GetKey(key, out result, true))
                return result;

            return def;
        }

        /// <summary>
        /// The found text is used as a composite format string. A missing key returns string.Empty
        /// without formatting, and a template with more placeholders than args throws
        /// FormatException.
        /// </summary>
        public string Format(string key, params object[] args)
        {
            string result;
            if (GetKey(key, out result, false))
                return string.Format(result, args);
            return string.Empty;
        }

        /// <summary>
        /// Prefixed counterpart of Format, with the same missing-key and formatting rules.
        /// </summary>
        public string FormatP(string prefix, string key, params object[] args)
        {
            string result;
            if (GetKey(prefix, key, out result, false))
                return string.Format(result, args);
            return string.Empty;
        }

        /// <summary>
        /// C# picks these generic one- to three-argument overloads over the params overload for
        /// those argument counts.
        /// </summary>
        public string Format<TArg0>(string key, TArg0 arg0)
        {
            string result;
            if (GetKey(key, out result, false))
                return string.Format(result, arg0);
            return string.Empty;
        }

        public string FormatP<TArg0>(string prefix, string key, TArg0 arg0)
        {
            string result;
            if (GetKey(prefix, key, out result, false))
                return string.Format(result, arg0);
            return string.Empty;
        }

        public string Format<TArg0, TArg1>(string key, TArg0 arg0, TArg1 arg1)
        {
            string result;
            if (GetKey(key, out result, false))
                return string.Format(result, arg0, arg1);
            return string.Empty;
        }

        public string FormatP<TArg0, TArg1>(string prefix, string key, TArg0 arg0, TArg1 arg1)
        {
            string result;
            if (GetKey(prefix, key, out result, false))
                return string.Format(result, arg0, arg1);
            return string.Empty;
        }

        public string Format<TArg0, TArg1, TArg2>(string key, TArg0 arg0, TArg1 arg1, TArg2 arg2)
        {
            string result;
            if (GetKey(key, out result, false))
                return string.Format(result, arg0, arg1, arg2);
            return string.Empty;
        }

        public string FormatP(string prefix, string key, object arg0, object arg1, object arg2)
        {
            string result;
            if (GetKey(prefix, key, out result, false))
                return string.Format(result, arg0, arg1, arg2);
            return string.Empty;
        }

        public string Language
        {
            get { return _language; }
            set
            {
                // The comparison is case-sensitive while LoadLanguage lowercases, so setting RU
                // when ru is loaded still reloads and raises LanguageChanged.
                if (value != _language)
                    LoadLanguage(value);
            }
        }

        public string[] AllWithPrefix(string prefix)
        {
            return _vocabulary.AllWithPrefix(prefix);
        }

        /// <summary>
        /// Maps the system language to a fixed integer; the Chinese variants share Chinese's value,
        /// and unlisted languages, Unknown included, return 13.
        /// </summary>
        public static int CountryCode()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans:
                    return 0;
                case SystemLanguage.Arabic:
                    return 1;
                case SystemLanguage.Basque:
                    return 2;
                case SystemLanguage.Belarusian:
                    return 3;
                case SystemLanguage.Bulgarian:
                    return 4;
                case SystemLanguage.Catalan:
                    return 5;
                case SystemLanguage.Chinese:
                    return 6;
                case SystemLanguage.Czech:
                    return 7;
                case SystemLanguage.Danish:
                    return 8;
                case SystemLanguage.Dutch:
                    return 9;
                case SystemLanguage.English:
                    return 10;
                case SystemLanguage.Estonian:
                    return 11;
                case SystemLanguage.Faroese:
                    return 12;
                case SystemLanguage.Finnish:
                    return 13;
                case SystemLanguage.French:
                    return 14;
                case SystemLanguage.German:
                    return 15;
                case SystemLanguage.Greek:
                    return 16;
                case SystemLanguage.Hebrew:
                    return 17;
                case SystemLanguage.Hungarian:
                    return 18;
                case SystemLanguage.Icelandic:
                    return 19;
                case SystemLanguage.Indonesian:
                    return 20;
                case SystemLanguage.Italian:
                    return 21;
                case SystemLanguage.Japanese:
                    return 22;
                case SystemLanguage.Korean:
                    return 23;
                case SystemLanguage.Latvian:
                    return 24;
                case SystemLanguage.Lithuanian:
                    return 25;
                case SystemLanguage.Norwegian:
                    return 26;
                case SystemLanguage.Polish:
                    return 27;
                case SystemLanguage.Portuguese:
                    return 28;
                case SystemLanguage.Romanian:
                    return 29;
                case SystemLanguage.Russian:
                    return 30;
                case SystemLanguage.SerboCroatian:
                    return 31;
                case SystemLanguage.Slovak:
                    return 32;
                case SystemLanguage.Slovenian:
                    return 33;
                case SystemLanguage.Spanish:
                    return 34;
                case SystemLanguage.Swedish:
                    return 35;
                case SystemLanguage.Thai:
                    return 36;
                case SystemLanguage.Turkish:
                    return 37;
                case SystemLanguage.Ukrainian:
                    return 38;
                case SystemLanguage.Vietnamese:
                    return 39;
                case SystemLanguage.ChineseSimplified:
                    return 6;
                case SystemLanguage.ChineseTraditional:
                    return 6;
                case SystemLanguage.Unknown:
                    return 13;
                default:
                    return 13;
            }
        }

        /// <summary>
        /// Returns an uppercase two-letter code, falling back to English for unlisted languages;
        /// the constructor lowercases it and may remap it, so BY and UK become ru.
        /// </summary>
        public static string Get2LetterIsoCodeFromSystemLanguage()
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Afrikaans:
                    return "AF";
                case SystemLanguage.Arabic:
                    return "AR";
                case SystemLanguage.Basque:
                    return "EU";
                case SystemLanguage.Belarusian:
                    return "BY";
                case SystemLanguage.Bulgarian:
                    return "BG";
                case SystemLanguage.Catalan:
                    return "CA";
                case SystemLanguage.Chinese:
                    return "ZH";
                case SystemLanguage.Czech:
                    return "CS";
                case SystemLanguage.Danish:
                    return "DA";
                case SystemLanguage.Dutch:
                    return "NL";
                case SystemLanguage.English:
                    return "EN";
                case SystemLanguage.Estonian:
                    return "ET";
                case SystemLanguage.Faroese:
                    return "FO";
                case SystemLanguage.Finnish:
                    return "FI";
                case SystemLanguage.French:
                    return "FR";
                case SystemLanguage.German:
                    return "DE";
                case SystemLanguage.Greek:
                    return "EL";
                case SystemLanguage.Hebrew:
                    return "IW";
                case SystemLanguage.Hungarian:
                    return "HU";
                case SystemLanguage.Icelandic:
                    return "IS";
                case SystemLanguage.Indonesian:
                    return "IN";
                case SystemLanguage.Italian:
                    return "IT";
                case SystemLanguage.Japanese:
                    return "JA";
                case SystemLanguage.Korean:
                    return "KO";
                case SystemLanguage.Latvian:
                    return "LV";
                case SystemLanguage.Lithuanian:
                    return "LT";
                case SystemLanguage.Norwegian:
                    return "NO";
                case SystemLanguage.Polish:
                    return "PL";
                case SystemLanguage.Portuguese:
                    return "PT";
                case SystemLanguage.Romanian:
                    return "RO";
                case SystemLanguage.Russian:
                    return "RU";
                case SystemLanguage.SerboCroatian:
                    return "SH";
                case SystemLanguage.Slovak:
                    return "SK";
                case SystemLanguage.Slovenian:
                    return "SL";
                case SystemLanguage.Spanish:
                    return "ES";
                case SystemLanguage.Swedish:
                    return "SV";
                case SystemLanguage.Thai:
                    return "TH";
                case SystemLanguage.Turkish:
                    return "TR";
                case SystemLanguage.Ukrainian:
                    return "UK";
                case SystemLanguage.Vietnamese:
                    return "VI";
                default:
                    return "EN";
            }
        }

        private void LoadLanguage(string langId)
        {
            // Lowercased again, so resource names and _language are lowercase whatever the caller
            // passes.
            langId = langId.ToLower();
            var file = "lang/lang_" + langId;
            // True only when a language was already loaded, so the constructor's initial load is
            // neither saved nor announced.
            var changed = !string.IsNullOrEmpty(_language);
            var loggerFactory = UnityLog.Factory(LogLevel.Info);
            // A TextAsset named lang/lang_ plus the lowercase id must exist in Resources;
            // otherwise Load returns null and reading its text throws.
            _vocabulary = new Vocabulary(loggerFactory, new LangReader(loggerFactory, Resources.Load<TextAsset>(file).text), langId);
            // Set after the vocabulary is built, so a throwing load leaves the previous language
            // and vocabulary in place.
            _language = langId;
            if (changed)
            {
                // Saves the choice under the key that the constructor reads back in play mode.
                PlayerPrefs.SetString("Language", langId);
                Debug.Log("Save current language=" + langId);
                if (LanguageChanged != null)
                    LanguageChanged();
            }
        }

        /// <summary>
        /// Thin wrappers over the current vocabulary; silent defaults to false.
        /// </summary>
        bool GetKey(string key, out string result, bool silent = false)
        {
            return _vocabulary.GetKey(key, out result, silent);
        }

        bool GetKey(string prefix, string key, out string result, bool silent = false)
        {
            return _vocabulary.GetKey(prefix, key, out result, silent);
        }

    }
}
