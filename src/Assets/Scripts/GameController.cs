/*
 * Runs the merge field of the shown location: boxes arrive on a timer, a box hatches into the
 * level it holds, and a character released near another of its level merges with it into the next
 * level. Every location's levels are kept in Account.MapLocationData. The shown location lives as
 * Character objects in location and is written back by SaveCharacters when the location changes or
 * the game pauses or quits. Hatching and merging go through RemoveCharacter and CreateCharacter
 * and then recompute the income. The field is two screens wide, one per sublocation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Per sublocation: IsEnoughSpaceInLocation counts only levels that fall in the same
    /// sublocation.
    /// </summary>
    private const int CHARS_IN_SUBLOCATION = 12;
    private const float SUBLOCATION_TRANSITION_TIME = 0.5f;

    public IAPManager iapManager;
    public GameObject characterPrefab;
    // the play field: sublocation 1 at x = 0, sublocation 2 one screen width to the right
    public TweenPosition playField;

    /// <summary>
    /// Live characters of the current location; a merged or hatched one is appended at the end, so
    /// indexes shift after each change.
    /// </summary>
    public List<Character> location = new List<Character>();

    public event Action<GameObject> OnSpawnedEvent;
    public event Action<GameObject> OnHatchedEvent;
    public event Action<float, float> OnBoxSpawnTimer;
    public event Action<float, float> OnDoubleCoinsTimer;

    public float CurrentSpawnDelay { get; set; }

    int currentLocation = -1;

    public static GameController Instance()
    {
        return GameObject.Find("GameController").GetComponent<GameController>();
    }

    void Awake()
    {
        CurrentLocation = Account.LastLocation;
    }

    void Start()
    {
        AnalyticsController.Login();
        if (!Account.IsNewGame)
            HUD.Instance().OnPiggiBank();
    }

    void Update()
    {
        // The countdown starts at 0 unless set elsewhere, so the first frame spawns a box and then
        // waits a full delay.
        CurrentSpawnDelay -= Time.deltaTime;
        int spawnDelay = Account.BOX_SPAWN_DELAY[Account.BoxSpawnTimeLevel];
        if (CurrentSpawnDelay <= 0)
        {
            CurrentSpawnDelay = spawnDelay;
            // Boxes always go to location 0 and count against sublocation 1; while location 0 is
            // not shown, only its stored list grows. A full sublocation skips this box until the
            // next delay runs out.
            if (IsEnoughSpaceInLocation(1, 0))
                SpawnCharacter(-1, 0);
        }

        if (OnBoxSpawnTimer != null)
            OnBoxSpawnTimer(CurrentSpawnDelay, spawnDelay);
        if (OnDoubleCoinsTimer != null)
            OnDoubleCoinsTimer(DoubleCoinsTimer, Account.DOUBLE_COINS_TIME);
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
            SaveGame();
    }

    void OnApplicationQuit()
    {
        SaveGame();
    }

    void SaveGame()
    {
        SaveCharacters();
        Account.LastLoginDate = DateTime.Now;
        Account.Save();
    }

    public float DoubleCoinsTimer
    {
        // Seconds left of the double coins boost, counted from its start date so it runs on while
        // the game is closed: a 300 s boost begun 400 s ago gives 0.
        get { return (float)Math.Max(0, Account.DOUBLE_COINS_TIME - (DateTime.Now - Account.DoubleCoinsStartDate).TotalSeconds); }
    }

    public int CurrentLocation
    {
        get { return currentLocation; }
        set
        {
            // Skipped on the first call, from Awake, when no location is loaded yet.
            if (currentLocation >= 0)
                SaveCharacters();
            foreach (var c in location)
                Destroy(c.gameObject);
            location.Clear();

            currentLocation = value;
            Account.LastLocation = value;
            foreach (var level in Account.MapLocationData[value].charactersList)
                CreateCharacter(level, Vector3.zero, true);
            UpdateIncome();
            // sublocation 2 only where its buttons show
            int subLocation = Account.UnlockedCharacters.Contains(Account.MAX_LEVEL[value] - 5) ? Account.LastSubLocation : 1;
            SetSublocation(subLocation, true);
            HUD.Instance().UpdateSublocationButtons(value, subLocation);
        }
    }

    public bool IsInLocationTransition
    {
        get { return playField.enabled; }
    }

    public void SetSublocation(int subLocation, bool immediately)
    {
        Account.LastSubLocation = subLocation;
        // Sublocation 2 lies one screen width to the right, so showing it moves the field to x =
        // -Screen.width.
        var target = new Vector3(-(subLocation - 1) * Screen.width, 0, 0);
        if (immediately)
        {
            // A running slide would otherwise overwrite this position on its next update.
            playField.enabled = false;
            playField.transform.localPosition = target;
            return;
        }
        playField.from = playField.transform.localPosition;
        playField.to = target;
        playField.duration = SUBLOCATION_TRANSITION_TIME;
        playField.ResetToBeginning();
        playField.PlayForward();
    }

    static int SublocationOf(int level)
    {
        // Boxes count where they will hatch. Levels repeat in blocks of 12, six per sublocation: 7
        // gives 6 % 12 = 6, sublocation 2; 13 gives 0, sublocation 1.
        return (Mathf.Abs(level) - 1) % 12 < 6 ? 1 : 2;
    }

    public Vector3 RandomPositionInPlayScreen(Character c)
    {
        float x = UnityEngine.Random.Range(-Screen.width * 0.4f, Screen.width * 0.4f) + (SublocationOf(c.level) - 1) * Screen.width;
        return new Vector3(x, UnityEngine.Random.Range(-Screen.height * 0.3f, Screen.height * 0.15f), 0);
    }

    IEnumerable<int> LevelsInLocation(int loc)
    {
        // The stored list of the current location is stale until SaveCharacters runs, so the live
        // objects are read instead.
        return loc == currentLocation ? location.Select(c => c.level) : Account.MapLocationData[loc].charactersList;
    }

    public bool IsEnoughSpaceInLocation(int level, int loc)
    {
        return LevelsInLocation(loc).Count(l => SublocationOf(l) == SublocationOf(level)) < CHARS_IN_SUBLOCATION;
    }

    public int GetMaxCharLvl(int loc)
    {
        return LevelsInLocation(loc).Where(l => l > 0).DefaultIfEmpty(0).Max();
    }

    public int AmountOfLastCharsInLoc(int level)
    {
        return location.Count(c => c.level == level);
    }

    public void SaveCharacters()
    {
        Account.MapLocationData[currentLocation].charactersList = location.Select(c => c.level).ToList();
    }

    public void SpawnCharacter(int level, int loc)
    {
        if (loc != currentLocation)
        {
            Account.MapLocationData[loc].charactersList.Add(level);
            return;
        }
        var c = CreateCharacter(level, Vector3.zero, true);
        UpdateIncome();
        if (OnSpawnedEvent != null)
            OnSpawnedEvent(c.gameObject);
    }

    Character CreateCharacter(int level, Vector3 position, bool randomPosition)
    {
        var go = Instantiate(characterPrefab, playField.transform);
        var c = go.GetComponent<Character>();
        c.level = level;
        c.locationId = currentLocation;
        c.sprite.atlas = HUD.Instance().charAtlases[currentLocation] as INGUIAtlas;
        c.sprite.spriteName = level > 0 ? "char-" + level : "box";
        go.transform.localPosition = randomPosition ? RandomPositionInPlayScreen(c) : position;
        c.OnReleased += OnCharacterReleased;
        c.OnHatched += OnCharacterHatched;
        location.Add(c);
        return c;
    }

    void RemoveCharacter(Character c)
    {
        c.IsCharActive = false;
        location.Remove(c);
        // Unity destroys the object only at the end of the frame, so callers still read its
        // transform after this call.
        Destroy(c.gameObject);
    }

    void OnCharacterHatched(Character box)
    {
        if (!location.Contains(box))
            return;
        // A box holds its future level negated: -3 hatches into 3, at the box's place.
        int level = -box.level;
        RemoveCharacter(box);
        var c = CreateCharacter(level, box.transform.localPosition, false);
        UpdateIncome();
        Sounds.Instance().ClickBox();
        Unlock(level);
        if (OnHatchedEvent != null)
            OnHatchedEvent(c.gameObject);
    }

    void OnCharacterReleased(Character c)
    {
        if (c.level <= 0 || !location.Contains(c))
            return;
        // The first other character of the same level closer than half the released sprite's
        // width, e.g. under 128 for a 256-wide sprite.
        var other = location.FirstOrDefault(o => o != c && o.level == c.level
            && (o.transform.localPosition - c.transform.localPosition).magnitude < c.sprite.localSize.x / 2);
        if (other == null)
            return;

        if (c.level == Account.MAX_LEVEL[c.locationId])
        {
            // the top of a location: location 0 continues in another one, elsewhere top characters stay
            if (c.locationId == 0)
            {
                HUD.Instance().AskNextLocation((selectedLoc) =>
                {
                    RemoveCharacter(c);
                    RemoveCharacter(other);
                    UpdateIncome();
                    // A top level of 24 gives a box of -13, the chosen location's first level;
                    // nothing is removed until a location is chosen.
                    SpawnCharacter(-(Account.MAX_LEVEL[selectedLoc] - 11), selectedLoc);
                }, null);
            }
            return;
        }

        int level = c.level + 1;
        RemoveCharacter(c);
        RemoveCharacter(other);
        var merged = CreateCharacter(level, other.transform.localPosition, false);
        UpdateIncome();
        Sounds.Instance().CharEvolution();
        Unlock(level);
        if (OnSpawnedEvent != null)
            OnSpawnedEvent(merged.gameObject);
    }

    void Unlock(int level)
    {
        if (Account.UnlockedCharacters.Contains(level))
            return;
        Account.UnlockedCharacters.Add(level);
        Account.Nekos += Account.UNLOCK_NEW_CHAR_NEKO_REWARD;
        AnalyticsController.UnlockedNewChar(level);
        HUD.Instance().OnUnlockedCharWindow(level, currentLocation);
        HUD.Instance().UpdateSublocationButtons(currentLocation, Account.LastSubLocation);
    }

    void UpdateIncome()
    {
        // Sum of every character's Coins over 6, rounded up: a sum of 19 gives 4 per second.
        Account.IncomePerSecond = (long)Math.Ceiling(location.Sum(c => c.Coins) / 6.0);
    }
}
