/*
 * Keeps the player's settings in PlayerPrefs as six ints under fixed keys: language, last location
 * and sublocation, and music, sound and notifications values. Load reads each key with a fallback:
 * the default language, location 0, sublocation 1, and 1 for the rest. Save writes all six and
 * flushes them, and Default saves those fallbacks over whatever is stored. Load writes nothing.
 */
using UnityEngine;

public class AccountStorablePrefs
{
    const string LANGUAGE_KEY = "language";
    const string LAST_LOCATION_KEY = "lastLocation";
    const string LAST_SUBLOCATION_KEY = "lastSublocation";
    const string MUSIC_KEY = "music";
    const string SOUND_KEY = "sound";
    const string NOTIFICATIONS_KEY = "notifications";

    public SystemLanguage language;
    public int lastLocation;
    public int lastSublocation;
    public int music;
    public int sound;
    public int notifications;

    public void Save()
    {
        // The language is stored as its enum number, so a stored value means the same language
        // only while SystemLanguage keeps its order.
        PlayerPrefs.SetInt(LANGUAGE_KEY, (int)language);
        PlayerPrefs.SetInt(LAST_LOCATION_KEY, lastLocation);
        PlayerPrefs.SetInt(LAST_SUBLOCATION_KEY, lastSublocation);
        PlayerPrefs.SetInt(MUSIC_KEY, music);
        PlayerPrefs.SetInt(SOUND_KEY, sound);
        PlayerPrefs.SetInt(NOTIFICATIONS_KEY, notifications);
        PlayerPrefs.Save();
    }

    public static AccountStorablePrefs Load()
    {
        var prefs = new AccountStorablePrefs();
        prefs.language = (SystemLanguage)PlayerPrefs.GetInt(LANGUAGE_KEY, (int)DefaultLanguage());
        prefs.lastLocation = PlayerPrefs.GetInt(LAST_LOCATION_KEY, 0);
        prefs.lastSublocation = PlayerPrefs.GetInt(LAST_SUBLOCATION_KEY, 1);
        prefs.music = PlayerPrefs.GetInt(MUSIC_KEY, 1);
        prefs.sound = PlayerPrefs.GetInt(SOUND_KEY, 1);
        prefs.notifications = PlayerPrefs.GetInt(NOTIFICATIONS_KEY, 1);
        return prefs;
    }

    public static void Default()
    {
        var prefs = new AccountStorablePrefs();
        prefs.language = DefaultLanguage();
        prefs.lastLocation = 0;
        prefs.lastSublocation = 1;
        prefs.music = 1;
        prefs.sound = 1;
        prefs.notifications = 1;
        prefs.Save();
    }

    static SystemLanguage DefaultLanguage()
    {
        // Uses the system language when I18n allows it, else English.
        if (I18n.allowedLanguages.Contains(Application.systemLanguage))
            return Application.systemLanguage;
        return SystemLanguage.English;
    }
}
