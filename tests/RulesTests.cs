/*
 * Checks the game's economy and its limits by setting Account fields directly, starting a field
 * with Play.Start and driving the HUD through Host.Run commands such as click, drag, tap, wait and
 * key. Every test first calls Fresh.Isolate and goes on only when it returns false. The assertions
 * pin coin income per level, character prices, short coin text, room in sublocations, failed
 * purchases that open the premium shop, mission rewards, piggy bank time and the last level of
 * each upgrade.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class RulesTests
{
    [Fact]
    public void CoinsAndPricesGrowWithTheLevelAndTheLocationsOrder()
    {
        if (Fresh.Isolate(this)) return;
        // Levels at or below zero earn nothing, and level 3 earns 4 coins.
        Assert.Equal(new long[] { 0, 1, 2, 4, 3502 }, new[] { -3, 1, 2, 3, 12 }.Select(l => Character.CoinsOnLevel(l)));
        // Unlocking further locations changes what a level earns, so each call below depends on
        // what UnlockedLocations holds at that moment.
        Account.UnlockedLocations.Add(2);
        Assert.Equal(7355, Character.CoinsOnLevel(25));
        Account.UnlockedLocations.Add(1);
        Assert.Equal(54108139, Character.CoinsOnLevel(13));
        // The second argument is a count of purchases, and each purchase multiplies the price by
        // 2.7: tier 1 goes 500, 1350, then 3645 (500 × 2.7 × 2.7).
        Assert.Equal(new long[] { 500, 3645, 1000, 122000 }, new[] { Character.Price(1, 0), Character.Price(1, 2), Character.Price(2, 0), Character.Price(7, 0) });
        // Price with one argument reads the bought count from Account, so one recorded purchase of
        // tier 1 gives the 1350 step.
        Account.IncrementBoughtCharacters(1);
        Assert.Equal(1350, Character.Price(1));
    }

    [Fact]
    public void CoinsReadShortWithTheirUnit()
    {
        if (Fresh.Isolate(this)) return;
        var coins = new[] { 999, 1000, 1500, 1234567, 75000000, 540000000000, 2500000000000, 1000000000000000, long.MaxValue };
        // Each unit is a factor of 1000 (K, M, B, Tr, Qd, Qt). At most two decimals are kept and
        // trailing zeros are dropped, so 1500 reads 1.5K and long.MaxValue, about 9.22 × 10^18,
        // reads 9.22Qt.
        Assert.Equal(new[] { "999", "1K", "1.5K", "1.23M", "75M", "540B", "2.5Tr", "1Qd", "9.22Qt" }, coins.Select(Account.FormatCoins));
        Assert.Equal("0", Account.FormatCoins(0));
    }

    [Fact]
    public void NothingComesIntoAFullSublocation()
    {
        if (Fresh.Isolate(this)) return;
        Account.Coins = 1000000;
        Account.UnlockedLocations.Add(1);
        // Location 1 gets twelve level-19 characters so that later it has no room for a mission
        // reward box.
        Account.MapLocationData[1].charactersList.AddRange(Enumerable.Repeat(19, 12));
        // Twelve level-1 characters fill the first sublocation and four level-12 characters go to
        // the second, 16 in all.
        Play.Start(Enumerable.Repeat(1, 12).Concat(Enumerable.Repeat(12, 4)).ToArray());
        Assert.Equal(16, Field.Count);
        var tooMany = HUD.Instance().tooManyCharsWindow;
        var output = Fresh.Output();
        Host.Run("wait 0.1");
        Host.Run("click HUD OnBuyCharacterButton");
        // Item 0 is a level-1 character with no free place, so the purchase fails without taking
        // coins and the too-many window opens.
        Host.Run("click HUD OnBuyCharacter ButtonBuy-0");
        Assert.Equal(1000000, Account.Coins);
        Assert.True(tooMany.activeSelf);
        Assert.Equal("Not enough space!", Text(tooMany, "Background/TitleLabel"));
        Assert.Contains("[sound] buy_fail", output.ToString());
        Host.Run("key Escape");
        // Item 6 is a level-7 character. It lands in the second sublocation, which still has room,
        // and enters the field as a box stored as -7.
        Host.Run("click HUD OnBuyCharacter ButtonBuy-6");
        Assert.Equal(-7, Field.Last().level);
        // A mission2 started seven hours ago is ready to claim. Choosing location 1 must fail and
        // leave the mission in progress.
        Account.MissionsInProgress = AccountStorableData.MissionsInProgress.mission2;
        Account.MissionStartDate = DateTime.Now.AddHours(-7);
        Host.Run("click HUD OnMissionsWindow");
        Host.Run("click MissionsWindow ClaimReward");
        Host.Run("click NextLocationDialog OnNextLocationSelected_1");
        Assert.True(tooMany.activeSelf);
        Assert.Equal(12, Account.MapLocationData[1].charactersList.Count);
        Assert.Equal(AccountStorableData.MissionsInProgress.mission2, Account.MissionsInProgress);
        Host.Run("key Escape");
        // Location 1 is filled to 24. Dragging the level-12 character at slot 12 onto the one at
        // slot 13 then offers to send the result there, and the move is refused: the field keeps
        // 17 and location 1 keeps 24.
        Account.MapLocationData[1].charactersList.AddRange(Enumerable.Repeat(13, 12));
        Host.Run("drag 12 13");
        Host.Run("click NextLocationDialog OnNextLocationSelected_1");
        Assert.True(tooMany.activeSelf);
        Assert.Equal(17, Field.Count);
        Assert.Equal(24, Account.MapLocationData[1].charactersList.Count);
    }

    [Fact]
    public void WithoutCoinsOrNekosNothingIsBoughtAndThePremiumShopOpens()
    {
        if (Fresh.Isolate(this)) return;
        // With zero coins and zero nekos, the premium clicks below must leave BoxSpawnTimeLevel at
        // 4, PiggiBankLevel at 0 and coins at 0.
        Account.BoxSpawnTimeLevel = 4;
        Play.Start(4);
        Host.Run("wait 0.1");
        var output = Fresh.Output();
        var premium = HUD.Instance().premiumShop;
        Host.Run("click HUD OnBuyCharacterButton");
        Host.Run("click HUD OnBuyCharacter ButtonBuy-0");
        // The failed buy adds nothing, so Field.Count stays at 2, and the premium shop opens
        // instead.
        Assert.Equal(2, Field.Count);
        Assert.True(premium.activeSelf);
        Assert.Contains("[sound] buy_fail", output.ToString());
        Host.Run("click PremiumShop FasterBox");
        Host.Run("click PremiumShop PiggiBankTime");
        Host.Run("click PremiumShop BuyGold1");
        Assert.Equal(new[] { 4, 0, 0 }, new[] { Account.BoxSpawnTimeLevel, Account.PiggiBankLevel, (int)Account.Coins });
        Host.Run("key Escape");
        Assert.False(premium.activeSelf);
        Host.Run("click HUD OnMapButton");
        // Buying location 2 without coins fails as well: UnlockedLocations keeps only 0, the buy
        // dialog closes and the premium shop opens in its place.
        Host.Run("click MapWindow OnMapLocation Location-2");
        Host.Run("click MapWindow OnBuyLocation");
        Assert.Equal(new List<int> { 0 }, Account.UnlockedLocations);
        Assert.False(HUD.Instance().mapWindow.GetComponent<MapWindow>().buyLocationWindow.activeSelf);
        Assert.True(premium.activeSelf);
    }

    [Fact]
    public void AnEmptyLocationCannotBeVisitedNorTakeAMissionBox()
    {
        if (Fresh.Isolate(this)) return;
        // Location 2 is unlocked but empty, while location 1 holds a single level-13 character.
        Account.UnlockedLocations.AddRange(new[] { 1, 2 });
        Account.MapLocationData[1].charactersList.Add(13);
        Account.MissionsInProgress = AccountStorableData.MissionsInProgress.mission2;
        Account.MissionStartDate = DateTime.Now.AddHours(-7);
        Play.Start(5);
        Host.Run("click HUD OnMapButton");
        // Opening an empty location only shows a popup and leaves the game in location 0.
        Host.Run("click MapWindow OnMapLocation Location-2");
        var popup = HUD.Instance().continueEvolutionWindow;
        Assert.True(popup.activeSelf);
        Assert.Equal("No characters there yet!", Text(popup, "Background/TitleLabel"));
        Assert.Equal(0, GameController.Instance().CurrentLocation);
        Host.Run("key Escape");
        Host.Run("click HUD OnMissionsWindow");
        Host.Run("click MissionsWindow ClaimReward");
        // Sending the mission reward to empty location 2 is refused with the same popup, and the
        // mission stays in progress.
        Host.Run("click NextLocationDialog OnNextLocationSelected_2");
        Assert.True(popup.activeSelf);
        Assert.Empty(Account.MapLocationData[2].charactersList);
        Assert.Equal(AccountStorableData.MissionsInProgress.mission2, Account.MissionsInProgress);
        Host.Run("key Escape");
        Host.Run("click MissionsWindow ClaimReward");
        // Location 1 accepts it. The reward box is stored as -13 after the 13, 43200 coins are
        // paid and the mission is cleared.
        Host.Run("click NextLocationDialog OnNextLocationSelected_1");
        Assert.Equal(new List<int> { 13, -13 }, Account.MapLocationData[1].charactersList);
        Assert.Equal(4 * 10800, Account.Coins);
        Assert.Equal(AccountStorableData.MissionsInProgress.noMission, Account.MissionsInProgress);
    }

    [Fact]
    public void TopCharactersOutsideTheShoreStayAndEarnABonusEach()
    {
        if (Fresh.Isolate(this)) return;
        Account.UnlockedLocations.Add(1);
        Account.LastLocation = 1;
        // Level 24 is the last level of location 1, so the three cannot merge or move on: the drag
        // leaves them as they are and no next-location dialog opens.
        Account.MapLocationData[1].charactersList.AddRange(new[] { 24, 24, 24 });
        Play.Start();
        Host.Run("drag 0 1");
        Assert.Equal(new[] { 24, 24, 24 }, Levels);
        Assert.False(HUD.Instance().nextLocationDialog.activeSelf);
        Account.Coins = 0;
        // One tap pays each of the three level-24 characters its level's coins, or double that,
        // and the assertion accepts either total.
        Host.Run("tap 2");
        var coins = Character.CoinsOnLevel(24);
        Assert.Contains(Account.Coins, new[] { 3 * coins, 6 * coins });
    }

    [Fact]
    public void PiggyBankHoldsItsLevelsTimeAndCountsDoubleCoinsTimeTwice()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start(1);
        // Level 1 holds 90 minutes (the shop shows 90m->120m at level 1), so two hours away at 1
        // coin a second give 5400 coins. Double coins that ended hours earlier add nothing.
        Assert.Equal("5.4K", Piggy(1, 2, 10));
        // Level 0 holds 60 minutes, and with double coins running the whole hour that hour counts
        // twice: 3600 × 2 = 7200.
        Assert.Equal("7.2K", Piggy(0, 1, 1.5));
        Assert.Equal("7.2K", Piggy(0, 5, 5));
        // Double coins started 30 minutes ago cover half of the hour, so the total is 3600 + 1800
        // = 5400.
        Assert.Equal("5.4K", Piggy(0, 1, 0.5));
        var coins = Account.Coins;
        // A last login one minute in the future yields 0, and opening the window pays nothing.
        Assert.Equal("0", Piggy(0, -1 / 60.0, 5));
        Assert.Equal(coins, Account.Coins);
    }

    /// <summary>
    /// Sets the piggy bank level, the hours since the last login and the start of double coins,
    /// then opens the piggy bank window, reads its gold label and closes the window again with
    /// Escape.
    /// </summary>
    static string Piggy(int level, double awayHours, double doubleCoinsHoursAgo)
    {
        Account.PiggiBankLevel = level;
        Account.LastLoginDate = DateTime.Now.AddHours(-awayHours);
        Account.DoubleCoinsStartDate = DateTime.Now.AddHours(-doubleCoinsHoursAgo);
        Host.Run("click HUD OnPiggiBank");
        var gold = HUD.Instance().piggiBank.GetComponent<PiggiBankWindow>().goldLabel.text;
        Host.Run("key Escape");
        return gold;
    }

    [Fact]
    public void UpgradesCostNekosLateAndStopAtTheirLastLevel()
    {
        if (Fresh.Isolate(this)) return;
        // Box time is 10 seconds less one second per level (10s->9s at level 0, 4s->3s at level
        // 6). At level 6 the step costs 25 nekos, and level 7 is the last level.
        Account.Nekos = 50;
        Account.BoxSpawnTimeLevel = 6;
        Account.PiggiBankLevel = 6;
        Play.Start();
        Host.Run("wait 0.1");
        Host.Run("click HUD OnPremiumShopButton");
        var shop = HUD.Instance().premiumShop.GetComponent<PremiumShop>();
        Assert.Equal(new[] { "4s->3s", "25", "neko" }, new[] { shop.fasterBoxDesc.text, shop.fasterBoxPrice.text, shop.fasterBoxPriceIcon.spriteName });
        Host.Run("click PremiumShop FasterBox");
        Assert.Equal(7, Account.BoxSpawnTimeLevel);
        Assert.Equal(25, Account.Nekos);
        Assert.Equal(new[] { "3s", "MAX" }, new[] { shop.fasterBoxDesc.text, shop.fasterBoxPrice.text });
        // At the last level the price reads MAX and the button's collider is disabled, so it can
        // no longer be clicked.
        Assert.False(shop.fasterBoxPrice.transform.parent.GetComponent<BoxCollider>().enabled);
        // The piggy bank limit grows by 30 minutes a level (90m at level 1, 240m at 6, 270m at 7),
        // and level 7 is its last level too.
        Assert.Equal(new[] { "240m->270m", "25" }, new[] { shop.piggiBankDesc.text, shop.piggiBankPrice.text });
        Host.Run("click PremiumShop PiggiBankTime");
        Assert.Equal(new[] { "270m", "MAX" }, new[] { shop.piggiBankDesc.text, shop.piggiBankPrice.text });
    }
}
