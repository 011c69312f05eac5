using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Static store for player progress and settings. The static constructor runs Load, so the first
/// touch of any member reads the save file.
/// </summary>
public static class Account
{
    /// <summary>
    /// Becomes false only when an existing save file deserializes; a missing or unreadable file
    /// leaves it true.
    /// </summary>
    public static bool IsNewGame { get; set; }

    // events
    public static event Action<long> OnIncomeChanged;
    public static event Action<long> OnCoinsChanged;
    public static event Action<int> OnNekosChanged;
    public static event Action<SystemLanguage> OnLanguageChanged;
    public static event Action OnUnlockedLocation;
    public static event Action<DateTime> OnDoubleCoinsStartTimeChanged;
    public static event Action OnTutorialStepChanged;

    public static event Action OnMusicChanged;
    public static event Action OnSoundChanged;
    public static event Action OnNotificationsChanged;

    // features
    public const int ADS_BOUGHT = 1;

    // bonus for neko, when user closed reward character page..
    public const int UNLOCK_NEW_CHAR_NEKO_REWARD = 1;

    public const float PRICE_MULT = 500f;
    public const float PROFIT_MULT = 2.1f;
    public const float COST_MULT = 2.7f;
    public const float EXPONENTIAL_COST_MULT = 2.5f;
    public const int LOCATIONS_TOTAL_NUMBER = 3;
    /// <summary>
    /// Seconds: 7200, two hours. It is also the third piggy bank level.
    /// </summary>
    public const int DOUBLE_COINS_TIME = 2 * 60 * 60;

    /// <summary>
    /// Indexed by PiggiBankLevel. Each price array below holds one entry fewer than its level
    /// array.
    /// </summary>
    public static readonly int[] PIGGIBANK_SECONDS_PER_LEVEL = new int[] { 3600, 5400, DOUBLE_COINS_TIME, 9000, 10800, 12600, 14400, 16200 };
    public static readonly int[] PIGGIBANK_SECONDS_PER_LEVEL_UPGRADE_PRICE = new int[] { 500, 10000, 100000, 1000000, -5, -10, -25 };
    public static readonly int[] BOX_SPAWN_DELAY = new int[] { 10, 9, 8, 7, 6, 5, 4, 3 };
    public static readonly int[] BOX_SPAWN_DELAY_UPGRADE_PRICE = new int[] { 500, 10000, 100000, 1000000, -5, -10, -25 };

    /// <summary>
    /// AskNextLocationWindow indexes this by UnlockedLocations.Count - 1, so with one unlocked
    /// location it shows 75,000,000.
    /// </summary>
    public static readonly long[] LOCATION_PRICES = new long[] { 75000000, 540000000000 };
    /// <summary>
    /// Highest character level per location. Character splits levels into blocks of MAX_LEVEL[0]
    /// (12): 1-12, 13-24, 25-36.
    /// </summary>
    public static readonly int[] MAX_LEVEL = new int[] { 12, 24, 36 };

    // storable datas
    static AccountStorableData storableData;
    static AccountStorablePrefs storablePrefs;

    static Account()
    {
        Load();
    }

    public static SystemLanguage Language
    {
        get { return storablePrefs.language; }
        // The only setter here that calls Save. Every other setter changes memory only until Save
        // runs.
        set
        {
            storablePrefs.language = value;
            if (OnLanguageChanged != null)
                OnLanguageChanged(value);
            Save();
        }
    }

    public static int LastLocation
    {
        get { return storablePrefs.lastLocation; }
        set { storablePrefs.lastLocation = value; }
    }

    public static int LastSubLocation
    {
        get { return storablePrefs.lastSublocation; }
        set { storablePrefs.lastSublocation = value; }
    }

    public static int Music
    {
        get { return storablePrefs.music; }
        set { storablePrefs.music = value; if (OnMusicChanged != null) OnMusicChanged(); }
    }

    public static int Sound
    {
        get { return storablePrefs.sound; }
        set { storablePrefs.sound = value; if (OnSoundChanged != null) OnSoundChanged(); }
    }

    public static int Notifications
    {
        get { return storablePrefs.notifications; }
        set { storablePrefs.notifications = value; if (OnNotificationsChanged != null) OnNotificationsChanged(); }
    }

    static long income_;

    /// <summary>
    /// Not persisted. The event fires only when the value actually changes.
    /// </summary>
    public static long IncomePerSecond
    {
        get { return income_; }
        set
        {
            if (income_ != value)
            {
                income_ = value;
                if (OnIncomeChanged != null) OnIncomeChanged(income_);
            }

        }
    }

    public static long Coins
    {
        get { return storableData.coins; }
        // Unlike IncomePerSecond, this raises the event on every set, even when the value is
        // unchanged.
        set { storableData.coins = value; if (OnCoinsChanged != null) OnCoinsChanged(value); }
    }

    public static int Nekos
    {
        get { return storableData.nekos; }
        set { storableData.nekos = value; if (OnNekosChanged != null) OnNekosChanged(value); }
    }

    public static List<MapLocationData> MapLocationData
    {
        get { return storableData.mapLocationData; }
        set { storableData.mapLocationData = value; }
    }

    public static List<int> UnlockedCharacters
    {
        get { return storableData.unlockedCharacters; }
        set { storableData.unlockedCharacters = value; }
    }

    public static List<int> TutorialStep
    {
        get { return storableData.tutorialStep; }
        set { storableData.tutorialStep = value; }
    }

    /// <summary>
    /// The tutorial list is changed in place, which raises no event, so callers announce changes
    /// here.
    /// </summary>
    public static void NotifyOnTutorialStepChanged()
    {
        if (OnTutorialStepChanged != null)
        {
            OnTutorialStepChanged();
        }
    }

    public static List<int> UnlockedLocations
    {
        get { return storableData.unlockedLocations; }
        set { storableData.unlockedLocations = value; }
    }

    /// <summary>
    /// Same for UnlockedLocations: adding to the list raises nothing until this is called.
    /// </summary>
    public static void NotifyUnlockedLocationsUpdated()
    {
        if (OnUnlockedLocation != null)
            OnUnlockedLocation();
    }

    public static Dictionary<int, int> BoughtCharactersAmount
    {
        get { return storableData.boughtCharactersAmount; }
        private set { storableData.boughtCharactersAmount = value; }
    }

    /// <summary>
    /// The first purchase of a level stores 1. Character.Price applies COST_MULT once per stored
    /// purchase.
    /// </summary>
    public static void IncrementBoughtCharacters(int level)
    {
        if (!storableData.boughtCharactersAmount.ContainsKey(level))
            storableData.boughtCharactersAmount.Add(level, 1);
        else
            ++storableData.boughtCharactersAmount[level];
    }

    public static System.DateTime MissionStartDate
    {
        get { return storableData.missionStartDate; }
        set { storableData.missionStartDate = value; }
    }

    public static System.DateTime DoubleCoinsStartDate
    {
        get { return storableData.doubleCoinsStartDate; }
        set { storableData.doubleCoinsStartDate = value; if (OnDoubleCoinsStartTimeChanged != null) OnDoubleCoinsStartTimeChanged(value); }
    }

    public static System.DateTime LastLoginDate
    {
        get { return storableData.lastLoginDate; }
        set { storableData.lastLoginDate = value; }
    }

    public static AccountStorableData.MissionsInProgress MissionsInProgress
    {
        get { return storableData.missionsInProgress; }
        set { storableData.missionsInProgress = value; }
    }

    public static int PiggiBankLevel
    {
        get { return storableData.PiggiBankLevel; }
        set { storableData.PiggiBankLevel = value; }
    }

    public static int BoxSpawnTimeLevel
    {
        get { return storableData.boxSpawnTimeLevel; }
        set { storableData.boxSpawnTimeLevel = value; }
    }


    public static int TurnOffAdsBought
    {
        get { return storableData.turnOffAdsBought; }
        set { storableData.turnOffAdsBought = value; }
    }

    /// <summary>
    /// Prefs are saved first. File.Create then replaces the whole data file.
    /// </summary>
    public static void Save()
    {
        storablePrefs.Save();

        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Create(Application.persistentDataPath + "/kawaii.clicker");

        bf.Serialize(file, storableData);
        file.Close();
    }

    /// <summary>
    /// Prefs load only after the data file deserializes. Any exception falls through to CreateNew,
    /// and the next Save overwrites the old file.
    /// </summary>
    static void Load()
    {
        IsNewGame = true;
        try
        {
            if (File.Exists(Application.persistentDataPath + "/kawaii.clicker"))
            {
                BinaryFormatter bf = new BinaryFormatter();
                using FileStream file = File.Open(Application.persistentDataPath + "/kawaii.clicker", FileMode.Open);
                storableData = (AccountStorableData)bf.Deserialize(file);
                file.Close();

                storablePrefs = AccountStorablePrefs.Load();
                IsNewGame = false;
            }
            else
            {
                Debug.Log("No save file, creating new Account");
                CreateNew();
            }
        }

        catch (Exception e)
        {
            Debug.Log("Could not load save file, creating new Account, exception=" + e);
            CreateNew();
        }
    }

    public static void CreateNew()
    {
        // Resets stored prefs before reading them back, so a new account also loses language and
        // sound settings.
        AccountStorablePrefs.Default();

        storablePrefs = AccountStorablePrefs.Load();
        storableData = new AccountStorableData();
    }

    #region Coins Formatting

    /// <summary>
    /// Divides by 1000 per "K". For example, 1500 gives "1.5K" and 999 gives "999". FormatCoins
    /// sends only values below one million here.
    /// </summary>
    public static string FormatCoinsK(long coins)
    {
        float value = coins;
        int numberOfK = 0;
        while (value >= 1000)
        {
            value /= 1000;
            numberOfK++;
        }

        string Ks = string.Empty;
        for (int i = 0; i < numberOfK; i++)
            Ks += "K";

        return value.ToString("0.##") + Ks;
    }

    const long Quintillion = 1000000000000000000;
    const long Quadrillion = 1000000000000000;
    const long Trillion = 1000000000000;
    const long Billion = 1000000000;
    const long Million = 1000000;

    /// <summary>
    /// Each tier divides as a double and formats with "##.##". For example, 2,500,000 gives "2.5M".
    /// </summary>
    public static string FormatCoins(long coins)
    {
        if (coins >= Quintillion) // 1E18, Quintillion, Qt
            return (coins / 1e18).ToString("##.##") + "Qt";

        if (coins >= Quadrillion) // 1E15, Quadrillion, Qd
            return (coins / 1e15).ToString("##.##") + "Qd";

        if (coins >= Trillion)  // 1E12, Trillion, Tr
            return (coins / 1e12).ToString("##.##") + "Tr";

        if (coins >= Billion) // 1E9, Billion, B
            return (coins / 1e9).ToString("##.##") + "B";

        if (coins >= Million)
            return (coins / 1e6).ToString("##.##") + "M";
        return FormatCoinsK(coins);
    }
    #endregion
}
