/*
 * Plays the game through Host.Run commands (tap, drag, wait, click) and checks the field, the
 * Account and the printed output. Each test first calls Fresh.Isolate, then sets up Account's
 * static data, then starts the game, so the setup lands in the fresh load the test runs in.
 * Play.Start skips the tutorial and seeds location 0, while the tutorial and analytics tests call
 * Host.Start on a new game. Assertions on output see only what was printed after Fresh.Output was
 * called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class FieldTests
{
    [Fact]
    public void BoxesComeOnTheirDelayAndHatch()
    {
        // The outer call returns here after the test has run inside the fresh load; everything
        // below runs only there.
        if (Fresh.Isolate(this)) return;
        Account.BoxSpawnTimeLevel = 5;
        // The first frame finds the spawn countdown at 0, which is why a -1 box is already on the
        // field.
        Play.Start(-3);
        Assert.Equal(new[] { -3, -1 }, Levels);
        Host.Run("wait 2.5");
        // Half of the delay has passed here, so the assertions imply a delay of about 5 s at spawn
        // level 5.
        Assert.InRange(HUD.Instance().boxTimer.fillAmount, 0.45f, 0.55f);
        Host.Run("wait 2.6");
        Assert.Equal(new[] { -3, -1, -1 }, Levels);
        var at = Field[0].transform.localPosition;
        var output = Fresh.Output();
        // Hatching removes the -3 box and appends a 3 at its place.
        Host.Run("tap 0");
        Assert.Equal(new[] { -1, -1, 3 }, Levels);
        Assert.Equal(at, Field[2].transform.localPosition);
        Assert.Contains("[sound] click_box", output.ToString());
    }

    [Fact]
    public void SameLevelsMergeAndANewLevelIsUnlocked()
    {
        if (Fresh.Isolate(this)) return;
        Account.UnlockedCharacters.Add(7);
        Play.Start(6, 6, 7, 7);
        var output = Fresh.Output();
        // 6 and 6 merge into 7, appended after the box spawned on the first frame: 7, 7, -1, 7.
        // Level 7 was unlocked beforehand, so no window opens.
        Host.Run("drag 0 1");
        Assert.Equal(new[] { 7, 7, -1, 7 }, Levels);
        Assert.Equal(43, Account.IncomePerSecond);
        var window = HUD.Instance().unlockedCharWindow.transform;
        Assert.False(window.gameObject.activeSelf);
        Field[1].transform.localPosition = Field[0].transform.localPosition + new Vector3(150, 0, 0);
        Field[3].transform.localPosition = Field[0].transform.localPosition - new Vector3(150, 0, 0);
        Host.Run("tap 0");
        Assert.Equal(4, Field.Count);
        var at = Field[1].transform.localPosition;
        // The merged 8 takes Field[1]'s place, not the dragged one's.
        Host.Run("drag 0 1");
        Assert.Equal(new[] { -1, 7, 8 }, Levels);
        Assert.Equal(at, Field[2].transform.localPosition);
        Assert.Equal(45, Account.IncomePerSecond);
        Assert.Equal(new List<int> { 7, 8 }, Account.UnlockedCharacters);
        // Only level 8 was new, so the unlock reward was paid once.
        Assert.Equal(1, Account.Nekos);
        Assert.True(window.gameObject.activeSelf);
        Assert.Equal("Otter", Text(window.gameObject, "Background/TitleLabel"));
        Assert.Contains("[sound] char_evolution", output.ToString());
        Assert.Contains("[Analytics] unlockedNewChar level=8", output.ToString());
        Host.Run("drag 1 2");
        // A 7 dropped on an 8 does not merge, so the count stays 3.
        Assert.Equal(3, Field.Count);
    }

    [Fact]
    public void TopPairOfTheShoreGoesOnAsABoxInTheChosenLocation()
    {
        if (Fresh.Isolate(this)) return;
        Account.Coins = 75000000;
        Play.Start(12, 12);
        Host.Run("drag 0 1");
        var dialog = HUD.Instance().nextLocationDialog.GetComponent<AskNextLocationWindow>();
        Assert.Equal("75M", dialog.buttonLabels[0].text);
        // The first choice opens the map with the buy window over it, since location 1 is not
        // bought yet.
        Host.Run("click NextLocationDialog OnNextLocationSelected_1");
        var map = HUD.Instance().mapWindow.GetComponent<MapWindow>();
        bool buyWindowShown = map.buyLocationWindow.activeInHierarchy;
        map.OnBuyLocation();
        Assert.Equal("Select", dialog.buttonLabels[0].text);
        Host.Run("click NextLocationDialog OnNextLocationSelected_1");
        Assert.False(dialog.gameObject.activeSelf);
        // The pair left the shore for a -13 box in location 1's stored list; only the first-frame
        // box remains, and it pays nothing.
        Assert.Equal(new[] { -1 }, Levels);
        Assert.Equal(new List<int> { -13 }, Account.MapLocationData[1].charactersList);
        Assert.Equal(0, Account.IncomePerSecond);
        Assert.True(buyWindowShown, "the buy window shows over the closed map");
    }

    [Fact]
    public void CharactersPayWhenTappedAndEverySixSeconds()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start(5);
        Assert.Equal("4/s", HUD.Instance().coinsIncomeLabel.text);
        Host.Run("tap 0");
        // A tap pays one of two amounts; with the boost running, both double.
        Assert.Contains(Account.Coins, new long[] { 19, 38 });
        Assert.False(HUD.Instance().doubleCoinsIcon.gameObject.activeSelf);
        Account.DoubleCoinsStartDate = DateTime.Now;
        Account.Coins = 0;
        Host.Run("tap 0");
        Assert.Contains(Account.Coins, new long[] { 38, 76 });
        Assert.True(HUD.Instance().doubleCoinsIcon.gameObject.activeSelf);
        Account.Coins = 0;
        Host.Run("wait 12");
        // 12 s is two six-second payouts of 19 to 76 each.
        Assert.InRange(Account.Coins, 38, 152);
    }

    [Fact]
    public void TutorialHatchesThenMerges()
    {
        if (Fresh.Isolate(this)) return;
        var output = Fresh.Output();
        Host.Start();
        var hud = HUD.Instance();
        var tutorial = GameObject.Find("Tutorial").GetComponent<Tutorial>();
        Assert.False(hud.buyCharacterButton.activeSelf);
        Assert.True(tutorial.handClick.activeSelf);
        Host.Run("tap 0");
        Assert.Equal(new List<int> { 0 }, Account.TutorialStep);
        Assert.False(tutorial.handClick.activeSelf);
        Host.Run("wait 1");
        // The tapped box became a 1; the -1 entries are boxes that arrived since.
        Assert.Equal(new[] { 1, -1, -1 }, Levels);
        Host.Run("tap 1");
        Host.Run("tap 1");
        Assert.True(tutorial.handDrag.activeSelf);
        Host.Run("drag 0 1");
        Assert.Equal(new List<int> { 0, 1 }, Account.TutorialStep);
        Assert.False(tutorial.handDrag.activeSelf);
        Host.Run("wait 1");
        Assert.Equal(new[] { 1, 2, -1, -1, -1, -1, -1 }, Levels);
        Assert.Contains("[Analytics] TutorialStep step=1", output.ToString());
    }

    [Fact]
    public void TutorialShowsShopThenTreeAndMapThenMissions()
    {
        if (Fresh.Isolate(this)) return;
        Account.TutorialStep.AddRange(new[] { 0, 1 });
        Account.MapLocationData[0].charactersList.AddRange(new[] { 3, 3, 3, 3 });
        Host.Start();
        var hud = HUD.Instance();
        Host.Run("drag 0 1");
        Assert.Equal(500, Account.Coins);
        Assert.True(hud.buyCharacterButton.activeSelf);
        Host.Run("click HUD OnBuyCharacterButton");
        Host.Run("click HUD OnBuyCharacter ButtonBuy-0");
        Assert.Equal(new List<int> { 0, 1, 2 }, Account.TutorialStep);
        Assert.True(hud.premiumShopButton.activeSelf);
        Assert.True(hud.boostersButton.activeSelf);
        Assert.False(hud.mapButton.activeSelf);
        Host.Run("drag 0 1");
        // Indexes shift after each merge, so the two 4s are looked up by level.
        Host.Run("drag " + Field.FindIndex(c => c.level == 4) + " " + Field.FindLastIndex(c => c.level == 4));
        Assert.Equal(new List<int> { 0, 1, 2, 3 }, Account.TutorialStep);
        Assert.True(hud.mapButton.activeSelf);
        Host.Run("click HUD OnMissionsWindow");
        Host.Run("click MissionsWindow StartMission1");
        Assert.Equal(new List<int> { 0, 1, 2, 3, 4 }, Account.TutorialStep);
    }

    [Fact]
    public void AnalyticsLogLoginUnlocksAndTutorialSteps()
    {
        if (Fresh.Isolate(this)) return;
        var output = Fresh.Output();
        Host.Start();
        Host.Run("tap 0");
        // Only analytics lines count, in the order printed: each event goes to both stubs, with
        // login first.
        var events = output.ToString().Split('\n').Where(l => l.StartsWith("[Analytics]") || l.StartsWith("[Firebase]"));
        Assert.Equal(new[] {
            "[Firebase] login",
            "[Analytics] unlockedNewChar level=1", "[Firebase] unlockedNewChar level=1",
            "[Analytics] TutorialStep step=0", "[Firebase] TutorialStep step=0" }, events);
    }
}

static class Play
{
    public static List<Character> Field { get { return GameController.Instance().location; } }

    /// <summary>
    /// A copy of the levels at the time of reading, unlike Field, which is the live list.
    /// </summary>
    public static int[] Levels { get { return Field.Select(c => c.level).ToArray(); } }

    public static string Text(GameObject window, string path)
    {
        return window.transform.Find(path).GetComponent<UILabel>().text;
    }

    // A game past the tutorial, with these levels on the shore.
    public static void Start(params int[] levels)
    {
        // Marks tutorial steps 0 to 4 done and seeds location 0's stored list before Host.Start
        // loads it.
        Account.TutorialStep.AddRange(new[] { 0, 1, 2, 3, 4 });
        Account.MapLocationData[0].charactersList.AddRange(levels);
        Host.Start();
    }
}
