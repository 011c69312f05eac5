/*
 * Checks the HUD windows: the character tree and preview, the map and location purchase,
 * sublocation switching, missions, the piggy bank, settings, texts in another language and closing
 * with the back key. Tests that must see saved state quit the host and call Fresh.Restart with a
 * method that has no [Fact]. That method starts the host again and asserts what was kept. Game is
 * a shortcut to GameController.Instance().
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class WindowTests
{
    static GameController Game { get { return GameController.Instance(); } }

    [Fact]
    public void TreeShowsFoundCharactersAndPreviewsOne()
    {
        if (Fresh.Isolate(this)) return;
        // Item-n shows character n+1. Item-1 is character 2, which is found, and Item-2 is
        // character 3, which is not, so its icon and collider are off.
        Account.UnlockedCharacters.AddRange(new[] { 1, 2, 13 });
        Play.Start();
        Host.Run("wait 0.1");
        Host.Run("click HUD OnCharacterTreeButton");
        var tree = HUD.Instance().characterTreeWindow.GetComponent<CharacterTreeWindow>();
        var items = tree.container.transform;
        Assert.True(items.Find("Item-1/CharIcon").GetComponent<UISprite>().enabled);
        Assert.False(items.Find("Item-1/QuestionMark").GetComponent<UISprite>().enabled);
        Assert.False(items.Find("Item-2/CharIcon").GetComponent<UISprite>().enabled);
        Assert.False(items.Find("Item-2").GetComponent<BoxCollider>().enabled);
        // Each title counts found characters out of 12 per location: 1 and 2 in Shore, 13 in
        // Houseyard.
        Assert.Equal(new[] { "Shore 2/12", "Houseyard 1/12", "Akihabara 0/12" }, tree.titleLabels.Select(l => l.text));
        // Item-12 previews character 13, whose sprite comes from charAtlases[1].
        Host.Run("click HUD OnPreviewCharacter Item-12");
        var preview = HUD.Instance().characterPreviewWindow;
        Assert.True(preview.activeSelf);
        var icon = preview.transform.Find("Background/CharIcon").GetComponent<UISprite>();
        Assert.Equal("char-13", icon.spriteName);
        Assert.Same(HUD.Instance().charAtlases[1], icon.atlas);
        Assert.Equal("Sprout", Text(preview, "Background/TitleLabel"));
        Assert.Equal("Just poked out of the ground.", Text(preview, "Background/DescriptionLabel"));
    }

    [Fact]
    public void MapBuysALocationAndGoesThere()
    {
        if (Fresh.Isolate(this)) return;
        // Five coins above the 75M price, so exactly 5 remain after buying Houseyard.
        Account.Coins = 75000005;
        Play.Start(5);
        Host.Run("click HUD OnMapButton");
        Host.Run("click MapWindow OnMapLocation Location-1");
        var map = HUD.Instance().mapWindow.GetComponent<MapWindow>();
        Assert.Equal("Unlock Houseyard?", map.buyLocationWindowDescLabel.text);
        Assert.Equal("75M", map.buyLocationWindowPriceLabel.text);
        Host.Run("click MapWindow OnBuyLocation");
        Assert.Equal(5, Account.Coins);
        Assert.Equal(new List<int> { 0, 1 }, Account.UnlockedLocations);
        Assert.Equal("openmap", map.buttonIcons[1].spriteName);
        Account.MapLocationData[1].charactersList.Add(14);
        // A bought location with a character in it can be entered: the map closes and the field
        // holds only its level-14 character.
        Host.Run("click MapWindow OnMapLocation Location-1");
        Assert.False(map.gameObject.activeSelf);
        Assert.Equal(1, Game.CurrentLocation);
        Assert.Equal(14, Field.Single().level);
        // Location 0 is kept as a list, and while the player is away, with the box timer hidden,
        // ten seconds still add another -1 to it.
        Assert.Equal(new List<int> { 5, -1 }, Account.MapLocationData[0].charactersList);
        Assert.False(HUD.Instance().boxTimer.gameObject.activeSelf);
        Host.Run("wait 10");
        Assert.Equal(new List<int> { 5, -1, -1 }, Account.MapLocationData[0].charactersList);
        Host.Run("quit");
        Fresh.Restart(this, nameof(GameComesBackInTheLastLocation));
    }

    /// <summary>
    /// Runs after the restart and expects the game to reopen in location 1.
    /// </summary>
    public void GameComesBackInTheLastLocation()
    {
        Host.Start();
        Assert.Equal(1, Game.CurrentLocation);
        Assert.Equal(14, Field[0].level);
    }

    [Fact]
    public void SublocationsLieSideBySideAndTheFieldSlides()
    {
        if (Fresh.Isolate(this)) return;
        Account.UnlockedCharacters.Add(7);
        // Level 6 sits in the first sublocation, x -540 to 540, and level 12 in the second, one
        // 1080-wide step to the right.
        Play.Start(6, 12);
        Assert.True(HUD.Instance().sublocationButtons[1].activeSelf);
        Assert.InRange(Field[0].transform.localPosition.x, -540, 540);
        Assert.InRange(Field[1].transform.localPosition.x, 540, 1620);
        // Switching slides the field to -1080 over about a second, with IsInLocationTransition
        // true meanwhile, and stores sublocation 2.
        Host.Run("click HUD OnSetSublocation Sublocation-2");
        Assert.True(Game.IsInLocationTransition);
        Host.Run("wait 1");
        Assert.False(Game.IsInLocationTransition);
        Assert.Equal(-1080, Game.playField.transform.localPosition.x);
        Assert.Equal("main_batton_active", HUD.Instance().sublocationButtons[1].GetComponent<UIButton>().normalSprite);
        Assert.Equal(2, Account.LastSubLocation);
        Host.Run("quit");
        Fresh.Restart(this, nameof(GameComesBackInTheLastSublocation));
    }

    /// <summary>
    /// Runs after the restart and expects the field at the offset of sublocation 2.
    /// </summary>
    public void GameComesBackInTheLastSublocation()
    {
        Host.Start();
        Assert.Equal(-1080, Game.playField.transform.localPosition.x);
    }

    [Fact]
    public void MissionRunsAnAdShortensItAndItPaysCoinsNekosAndABox()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start(3);
        Host.Run("wait 1");
        var output = Fresh.Output();
        Host.Run("click HUD OnMissionsWindow");
        var w = HUD.Instance().missionWindow.GetComponent<MissionsWindow>();
        // Mission 3 pays 21.6K here and lasts 12 hours, and its ad takes one hour off.
        Assert.Equal("21.6K", w.gold3.text);
        Host.Run("click MissionsWindow StartMission3");
        Assert.True(w.missionInProgress.activeSelf);
        Assert.StartsWith("Time left: 11:59:", w.timeLabel.text);
        Host.Run("click MissionsWindow MissionTimeAds");
        Host.Run("wait 1");
        Assert.StartsWith("Time left: 10:59:", w.timeLabel.text);
        Assert.False(w.missionCollectButton.activeSelf);
        // With the start 13 hours back, the 11 remaining hours have passed, so the collect button
        // appears.
        Account.MissionStartDate = DateTime.Now.AddHours(-13);
        Host.Run("wait 0.1");
        Assert.True(w.missionCollectButton.activeSelf);
        Host.Run("click MissionsWindow CompleteMission");
        Assert.Equal(new[] { "21.6K", "10", "x1" }, new[] { w.rewardGold.text, w.rewardNeko.text, w.rewardBox.text });
        var coins = Account.Coins;
        Host.Run("click MissionsWindow ClaimReward");
        Assert.Equal(coins + 21600, Account.Coins);
        Assert.Equal(10, Account.Nekos);
        // The reward box enters the field as -3 after the existing -1.
        Assert.Equal(new[] { 3, -1, -3 }, Levels);
        Assert.Equal(AccountStorableData.MissionsInProgress.noMission, Account.MissionsInProgress);
        Assert.False(w.gameObject.activeSelf);
        Assert.Contains("[sound] start_mission", output.ToString());
        Assert.Contains("[Analytics] CompletedMission type=3", output.ToString());
    }

    [Fact]
    public void PiggyBankShowsWhatWasEarnedAwayAndPaysItOrDoubleByAnAd()
    {
        if (Fresh.Isolate(this)) return;
        // The last login, five hours back, is replaced by the current time when the game quits.
        Account.LastLoginDate = DateTime.Now.AddHours(-5);
        Play.Start(1);
        Host.Run("quit");
        Fresh.Restart(this, nameof(PiggyBankAtTheNextStart));
    }

    /// <summary>
    /// Runs after the restart. It checks the saved login time, then moves it two hours back before
    /// starting the host, so the piggy bank opens with stored time.
    /// </summary>
    public void PiggyBankAtTheNextStart()
    {
        Assert.InRange(Account.LastLoginDate, DateTime.Now.AddMinutes(-1), DateTime.Now);
        Account.LastLoginDate = DateTime.Now.AddHours(-2);
        Host.Start();
        var piggy = HUD.Instance().piggiBank.GetComponent<PiggiBankWindow>();
        Assert.True(piggy.gameObject.activeSelf);
        // Level 0 holds one hour, so two hours away show as full, 01:00:00 of 01:00:00, worth 3600
        // coins at 1 coin a second.
        Assert.Equal("01:00:00/\n01:00:00", piggy.timeLabel.text);
        Assert.Equal("3.6K", piggy.goldLabel.text);
        var coins = Account.Coins;
        Host.Run("click PiggiBank ClameReward");
        Assert.Equal(coins + 3600, Account.Coins);
        Assert.False(piggy.gameObject.activeSelf);
        // After claiming, the piggy bank reads 0.
        Host.Run("click HUD OnPiggiBank");
        Assert.Equal("0", piggy.goldLabel.text);
        Host.Run("click HUD OnPiggiBank");
        // Thirty minutes away earn 1800 coins and the ad doubles them to 3600, so the total gain
        // is 3600 + 3600 = 7200.
        Account.LastLoginDate = DateTime.Now.AddMinutes(-30);
        Host.Run("click HUD OnPiggiBank");
        Host.Run("wait 1");
        Host.Run("click PiggiBank DoubleRewardAds");
        Host.Run("wait 1");
        Assert.Equal(coins + 7200, Account.Coins);
        Assert.False(piggy.gameObject.activeSelf);
    }

    [Fact]
    public void SettingsSwitchMusicSoundNotificationsAndOpenLinks()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start(1);
        Host.Run("click HUD OnSettingsButton");
        var s = HUD.Instance().settingsWindow.GetComponent<SettingsWindow>();
        var labels = new[] { s.musicButtonLabel, s.soundButtonLabel, s.notificationsButtonLabel };
        Assert.All(labels, l => Assert.Equal("ON", l.text));
        var audio = GameObject.Find("GameController").GetComponents<AudioSource>();
        // Music plays before the switches and stops once it is turned off.
        Assert.Contains(audio, a => a.isPlaying);
        var output = Fresh.Output();
        Host.Run("click SettingsWindow OnMusic");
        Host.Run("click SettingsWindow OnSound");
        Host.Run("click SettingsWindow OnNotifications");
        Assert.All(labels, l => Assert.Equal("OFF", l.text));
        Assert.DoesNotContain(audio, a => a.isPlaying);
        // With sound off the tap writes no sound line, so the output holds only the two link
        // lines.
        Host.Run("tap 0");
        Host.Run("click SettingsWindow SocialDiscord");
        Host.Run("click SettingsWindow PrivacyPolicy");
        Assert.Equal("[open] https://discord.gg/examplestudio\n[open] https://studio.example/privacy-policy/\n", output.ToString());
        Host.Run("quit");
        Fresh.Restart(this, nameof(SettingsAreKept));
    }

    /// <summary>
    /// Runs after the restart: all three switches are stored as 0 and no audio source plays.
    /// </summary>
    public void SettingsAreKept()
    {
        Host.Start();
        Assert.Equal(new[] { 0, 0, 0 }, new[] { Account.Music, Account.Sound, Account.Notifications });
        Assert.DoesNotContain(GameObject.Find("GameController").GetComponents<AudioSource>(), a => a.isPlaying);
    }

    [Fact]
    public void TextsAreEnglishForEveryKeyAndLanguage()
    {
        if (Fresh.Isolate(this)) return;
        // With German selected the texts are still English. Every key checked, including those of
        // the 36 characters and of each LabelI18n in the HUD, must resolve to a string other than
        // the key itself.
        Account.Language = SystemLanguage.German;
        Host.Start();
        Assert.Equal("Please read and accept our privacy policy to play.", Text(HUD.Instance().privacyPolicyWindow, "TextLabel"));
        var keys = new[] { "ui.char_shop_coinspersec", "ui.game_passed", "ui.char_tree_title_3" }
            .Concat(Enumerable.Range(1, 36).SelectMany(i => new[] { "ui.char_title_" + i, "ui.char_desc_" + i }))
            .Concat(HUD.Instance().GetComponentsInChildren<LabelI18n>(true).Select(l => l.key));
        Assert.All(keys, key => Assert.NotEqual(key, I18n.GetString(key)));
    }

    [Fact]
    public void BackKeyClosesTheTopWindowFirst()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start();
        Host.Run("wait 0.1");
        Host.Run("click HUD OnSettingsButton");
        Host.Run("click HUD OnMapButton");
        Host.Run("click HUD OnMissionsWindow");
        var hud = HUD.Instance();
        var windows = new[] { hud.settingsWindow, hud.mapWindow, hud.missionWindow };
        // The windows were opened as settings, map, missions, and each Escape closes the most
        // recent one. So before each key only the windows up to index open are active.
        for (int open = 2; open >= 0; open--)
        {
            Assert.All(windows, w => Assert.Equal(Array.IndexOf(windows, w) <= open, w.activeSelf));
            Host.Run("key Escape");
        }
        Assert.All(windows, w => Assert.False(w.activeSelf));
    }
}
