/*
 * Checks the character shop, the premium shop, store purchases and interstitial ads by driving the
 * HUD through Host.Run and reading labels, Account fields and captured output. Output taken from
 * Fresh.Output, or from the AdProbe writer set as console output, is searched for sound, analytics
 * and ad lines. StorePurchasesStayUnpaidAndAPaidOneIsKept passes its saved state to
 * PurchasesAreSaved through Fresh.Restart. That method has no [Fact], so xUnit does not run it as
 * a test on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;
using static Play;

public class ShopTests
{
    [Fact]
    public void CharacterShopSellsForCoinsAndForAnAd()
    {
        if (Fresh.Isolate(this)) return;
        Account.Coins = 2000;
        Play.Start(7, 7);
        Host.Run("wait 1");
        var output = Fresh.Output();
        Host.Run("click HUD OnBuyCharacterButton");
        var shop = HUD.Instance().buyCharacterWindow;
        // Tier 1 starts at 500 coins. One purchase takes 500 and raises the next price 2.7 times,
        // to 1350, which is shown as 1.35K.
        Assert.Equal("500", Text(shop, "Background/PanelItems/Item-0/ButtonBuy-0/PriceLabel"));
        Host.Run("click HUD OnBuyCharacter ButtonBuy-0");
        Assert.Equal(1500, Account.Coins);
        Assert.Equal(new[] { 7, 7, -1, -1 }, Levels);
        Assert.Equal("1.35K", Text(shop, "Background/PanelItems/Item-0/ButtonBuy-0/PriceLabel"));
        Assert.Equal("Bought: 1", Text(shop, "Background/PanelItems/Item-0/BoughtAmountLabel"));
        // Item-2 has its ad button hidden, while Item-3 offers one. Buying by ad costs no coins,
        // adds a level-4 box stored as -4, and counts in BoughtCharactersAmount just as the coin
        // purchase of level 1 does.
        Assert.False(shop.transform.Find("Background/PanelItems/Item-2/ButtonBuy-ads-2").gameObject.activeSelf);
        Host.Run("click HUD OnBuyCharacterByAds ButtonBuy-ads-3");
        Host.Run("wait 1");
        Assert.Equal(1500, Account.Coins);
        Assert.Equal(-4, Field.Last().level);
        Assert.Equal(new Dictionary<int, int> { { 1, 1 }, { 4, 1 } }, Account.BoughtCharactersAmount);
        Assert.Contains("[Analytics] CallRewardedAd type=NewChar charLevel=4", output.ToString());
        // with a character on the next location, the store's last item is that location's: it keeps its ad button when the store is rebuilt
        Account.UnlockedLocations.Add(1);
        Account.MapLocationData[1].charactersList.Add(16);
        Host.Run("click HUD OnBuyCharacterButton");
        Host.Run("click HUD OnBuyCharacterButton");
        Host.Run("click HUD OnBuyCharacterButton");
        Host.Run("drag 0 1");
        Host.Run("click HUD OnBuyCharacterButton");
        Assert.True(shop.transform.Find("Background/PanelItems/Item-12/ButtonBuy-ads-12").gameObject.activeSelf);
    }

    [Fact]
    public void PremiumShopTradesNekosForCoinsAndBoostsAndGivesAdRewards()
    {
        if (Fresh.Isolate(this)) return;
        Account.Nekos = 60;
        Account.Coins = 1000;
        Play.Start(1);
        Host.Run("wait 1");
        Host.Run("click HUD OnPremiumShopButton");
        var shop = HUD.Instance().premiumShop.GetComponent<PremiumShop>();
        // BuyGold1 pays the 3600 coins its label shows, so 1000 coins become 4600.
        Assert.Equal("3.6K", shop.gold1.text);
        Host.Run("click PremiumShop BuyGold1");
        Assert.Equal(1, Account.Nekos);
        Assert.Equal(4600, Account.Coins);
        Assert.Equal("10s->9s", shop.fasterBoxDesc.text);
        Host.Run("click PremiumShop FasterBox");
        // The first faster-box level and the first piggy-bank level together take 1000 coins, and
        // the next faster box costs 10K.
        Assert.Equal(1, Account.BoxSpawnTimeLevel);
        Assert.Equal("9s->8s", shop.fasterBoxDesc.text);
        Assert.Equal("10K", shop.fasterBoxPrice.text);
        Host.Run("click PremiumShop PiggiBankTime");
        Assert.Equal(1, Account.PiggiBankLevel);
        Assert.Equal("90m->120m", shop.piggiBankDesc.text);
        Assert.Equal(3600, Account.Coins);
        // Watching the ad adds 5 nekos once the wait lets the ad finish.
        Host.Run("click PremiumShop FreeNekoForAds");
        Host.Run("wait 1");
        Assert.Equal(6, Account.Nekos);
        var output = Fresh.Output();
        // The double-coins ad starts a 7200-second timer, less the time already gone, and closes
        // the shop.
        Host.Run("click PremiumShop DoubleCoins");
        Host.Run("wait 1");
        Assert.InRange(GameController.Instance().DoubleCoinsTimer, 7190, 7200);
        Assert.False(shop.gameObject.activeSelf);
        Assert.Contains("[Analytics] CallRewardedAd type=DoubleCoins", output.ToString());
    }

    [Fact]
    public void StorePurchasesStayUnpaidAndAPaidOneIsKept()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start();
        Host.Run("wait 1");
        Host.Run("click HUD OnPremiumShopButton");
        // Store purchases fail here, so neither the nekos nor the ads flag change, and the failure
        // is written to Player.log.
        Host.Run("click PremiumShop BuyNeko1");
        Host.Run("click PremiumShop BuyNeko3");
        Host.Run("click PremiumShop TurnOffAds");
        Host.Run("click HUD OnSettingsButton");
        Host.Run("click SettingsWindow RestorePurchases");
        Assert.Equal(0, Account.Nekos);
        Assert.Equal(0, Account.TurnOffAdsBought);
        Assert.Contains("OnPurchaseFailed=turn_off_ads", File.ReadAllText(Application.persistentDataPath + "/Player.log"));
        var output = Fresh.Output();
        var iap = GameController.Instance().iapManager;
        // ProcessPurchase with a product id credits that product directly. The consumable adds 60
        // nekos, thanks the player and plays buy_success.
        iap.ProcessPurchase(new PurchaseEventArgs(new Product("60_gold_coins", ProductType.Consumable)));
        Assert.Equal(60, Account.Nekos);
        Assert.Equal("Thank you for your support!", Text(HUD.Instance().tooManyCharsWindow, "Background/TitleLabel"));
        Assert.Contains("[sound] buy_success", output.ToString());
        iap.ProcessPurchase(new PurchaseEventArgs(new Product("turn_off_ads", ProductType.NonConsumable)));
        Assert.Equal(Account.ADS_BOUGHT, Account.TurnOffAdsBought);
        Assert.Equal("Bought", HUD.Instance().premiumShop.GetComponent<PremiumShop>().turnOffAdsPrice.text);
        // Restarts into PurchasesAreSaved to check that both purchases survive.
        Fresh.Restart(this, nameof(PurchasesAreSaved));
    }

    /// <summary>
    /// Runs after the restart and checks that the 60 nekos and the ads flag were saved.
    /// </summary>
    public void PurchasesAreSaved()
    {
        Assert.Equal(60, Account.Nekos);
        Assert.Equal(Account.ADS_BOUGHT, Account.TurnOffAdsBought);
    }

    [Fact]
    public void InterstitialsWaitGrowingDelaysMuteAndStopOnceAdsAreBought()
    {
        if (Fresh.Isolate(this)) return;
        Play.Start();
        // AdProbe replaces console output, so each interstitial records the volume at the moment
        // it shows.
        var ads = new AdProbe();
        Console.SetOut(ads);
        Host.Run("wait 1");
        Host.Run("click HUD OnMapButton");
        // No interstitial shows within the first 119 seconds. One shows at 121 seconds, with sound
        // at 0 while it plays and back at 1 after it.
        Host.Run("wait 118");
        Host.Run("click HUD OnMapButton");
        Assert.Empty(ads.volumes);
        Host.Run("wait 2");
        Host.Run("click HUD OnMapButton");
        Assert.Equal(new[] { 0f }, ads.volumes);
        Assert.Equal(1f, AudioListener.volume);
        Assert.Contains("[Analytics] CallAd currentAdDisplayTime=1", ads.ToString());
        // The next one comes between 55 and 61 seconds after the first.
        Host.Run("wait 55");
        Host.Run("click HUD OnMapButton");
        Assert.Single(ads.volumes);
        Host.Run("wait 6");
        Host.Run("click HUD OnMapButton");
        Assert.Equal(2, ads.volumes.Count);
        // Once ads are bought, no interstitial shows even after 200 more seconds.
        Account.TurnOffAdsBought = Account.ADS_BOUGHT;
        Host.Run("wait 200");
        Host.Run("click HUD OnMapButton");
        Assert.Equal(2, ads.volumes.Count);
    }

    // Notes the sound volume at the moment an interstitial shows.
    class AdProbe : StringWriter
    {
        /// <summary>
        /// One entry per interstitial, in the order they show.
        /// </summary>
        public readonly List<float> volumes = new List<float>();

        /// <summary>
        /// Checks the line before passing it to the base writer, so the text stays available
        /// through ToString.
        /// </summary>
        public override void WriteLine(string value)
        {
            if (value.StartsWith("[Appodeal] interstitial"))
                volumes.Add(AudioListener.volume);
            base.WriteLine(value);
        }
    }
}
