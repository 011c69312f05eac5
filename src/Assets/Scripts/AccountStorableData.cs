/*
 * Serializable save state of one account: coins and nekos, per-location character lists, unlocks,
 * tutorial steps, purchase counts, three dates and three int counters. A new instance holds one
 * MapLocationData for each of Account.LOCATIONS_TOTAL_NUMBER locations, with location 0 unlocked,
 * empty lists and lastLoginDate set to now. The other dates stay DateTime.MinValue, and
 * missionsInProgress stays noMission.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AccountStorableData
{
    public enum MissionsInProgress
    {
        noMission,
        mission1,
        mission2,
        mission3
    }

    public long coins;
    public int nekos;
    public List<MapLocationData> mapLocationData;
    public List<int> unlockedCharacters;
    public List<int> tutorialStep;
    public List<int> unlockedLocations;
    public Dictionary<int, int> boughtCharactersAmount;
    public DateTime missionStartDate;
    public DateTime doubleCoinsStartDate;
    public DateTime lastLoginDate;
    public MissionsInProgress missionsInProgress;
    public int PiggiBankLevel;
    public int boxSpawnTimeLevel;
    public int turnOffAdsBought;

    public AccountStorableData()
    {
        mapLocationData = new List<MapLocationData>();
        for (int i = 0; i < Account.LOCATIONS_TOTAL_NUMBER; i++)
            mapLocationData.Add(new MapLocationData());

        unlockedCharacters = new List<int>();
        tutorialStep = new List<int>();
        unlockedLocations = new List<int> { 0 };
        boughtCharactersAmount = new Dictionary<int, int>();
        lastLoginDate = DateTime.Now;
    }
}
