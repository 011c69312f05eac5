/*
 * Loads UI text from JSON TextAssets under Resources/i18n into two string maps and answers lookups
 * by key. LoadText fills the English map and then calls LoadSecondLanguage, which picks a file
 * from Account.Language and fills the second map. GetString looks in the second map first, then in
 * English, and otherwise returns the key itself. A missing translation therefore shows English,
 * and a missing English entry shows the raw key.
 */
using System.IO;
using UnityEngine;
using System.Collections.Generic;
using OnePF;

public static class I18n
{
    /// <summary>
    /// English strings from i18n/en, used as the fallback for every key that the selected language
    /// lacks.
    /// </summary>
    private static Dictionary<string, string> defaultTextDict;
    /// <summary>
    /// Strings for the account's language; this map stays empty for English or for any language
    /// that LoadSecondLanguage does not map to a file.
    /// </summary>
    private static Dictionary<string, string> textDict;

    /// <summary>
    /// English plus the eleven languages that LoadSecondLanguage maps to a resource path.
    /// </summary>
    public static List<SystemLanguage> allowedLanguages;

    static I18n() {
        allowedLanguages = new List<SystemLanguage>();
        allowedLanguages.Add(SystemLanguage.English);
        allowedLanguages.Add(SystemLanguage.Russian);
        allowedLanguages.Add(SystemLanguage.Ukrainian);
        allowedLanguages.Add(SystemLanguage.Belarusian);
        allowedLanguages.Add(SystemLanguage.Japanese);
        allowedLanguages.Add(SystemLanguage.Korean);
        allowedLanguages.Add(SystemLanguage.Spanish);
        allowedLanguages.Add(SystemLanguage.French);
        allowedLanguages.Add(SystemLanguage.Portuguese);
        allowedLanguages.Add(SystemLanguage.German);
        allowedLanguages.Add(SystemLanguage.Italian);
        allowedLanguages.Add(SystemLanguage.Polish);
    }

    private static bool isLoaded;

    public static void LoadText()
    {
        // The map is rebuilt on each call; Dictionary.Add throws if the same key is added twice.
        defaultTextDict = new Dictionary<string, string>();

        var txtAsset = Resources.Load("i18n/en", typeof(TextAsset)) as TextAsset;
        if (txtAsset != null)
        {
            var stream = new StringReader(txtAsset.text);
            if (stream != null)
            {
                string str = stream.ReadToEnd();
                JSON json = new JSON();
                json.serialized = str;
                foreach (var field in json.fields)
                {
                    defaultTextDict.Add(field.Key, field.Value.ToString());
                }
            }
        }

        // Runs after the English map is built, so both maps exist before GetString reads them.
        LoadSecondLanguage();

    }

    /// <summary>
    /// Can be called on its own to replace only the second map, for example after Account.Language
    /// changes; the English map is left as loaded.
    /// </summary>
    public static void LoadSecondLanguage() {
        string language_alias = string.Empty;
        textDict = new Dictionary<string, string>();
        if (Account.Language == SystemLanguage.Russian) {
            language_alias = "i18n/rus";
        } else if (Account.Language == SystemLanguage.Ukrainian || Account.Language == SystemLanguage.Belarusian) {
            language_alias = "i18n/ukr";
        } else if (Account.Language == SystemLanguage.Spanish) {
            language_alias = "i18n/es";
        } else if (Account.Language == SystemLanguage.French) {
            language_alias = "i18n/fr";
        } else if (Account.Language == SystemLanguage.Portuguese) {
            language_alias = "i18n/ptbr";
        } else if (Account.Language == SystemLanguage.German) {
            language_alias = "i18n/de";
        } else if (Account.Language == SystemLanguage.Italian) {
            language_alias = "i18n/it";
        } else if (Account.Language == SystemLanguage.Polish) {
            language_alias = "i18n/pl";
        } else if (Account.Language == SystemLanguage.Japanese) {
            language_alias = "i18n/jpn";
        } else if (Account.Language == SystemLanguage.Korean) {
            language_alias = "i18n/kor";
        }
        // An empty alias means no file, which leaves textDict empty so every lookup falls back to
        // English.
        if (language_alias != string.Empty) {
            // Resources.Load takes a path relative to a Resources folder, without the extension;
            // if no asset is found the result is null and nothing is added.
            var txtAsset = Resources.Load(language_alias, typeof(TextAsset)) as TextAsset;
            if (txtAsset != null)
            {
                var stream = new StringReader(txtAsset.text);
                if (stream != null)
                {
                    string str = stream.ReadToEnd();
                    JSON json = new JSON();
                    json.serialized = str;
                    foreach (var field in json.fields)
                    {
                        textDict.Add(field.Key, field.Value.ToString());
                    }
                }
            }
        }
    }

	/// <summary>
	/// Example: with Russian selected, a key absent from i18n/rus but present in i18n/en returns
	/// the English text, and a key found in neither file returns the key string itself, such as
	/// "ui.coinspersec".
	/// </summary>
	public static string GetString(string key)
    {
        if (!isLoaded) LoadText();
        string s = string.Empty;
        // TryGetValue sets s to null when the key is absent, and the null checks below rely on
        // that.
        textDict.TryGetValue(key, out s);
        if (s == null)
        {
            defaultTextDict.TryGetValue(key, out s);
        }
        if (s == null)
        {
            s = key;
        }
        return s;
    }
}
