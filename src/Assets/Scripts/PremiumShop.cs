/*
 * Runs the premium shop. It sells neko-priced gold packs sized by current income and real-money
 * neko packs, and offers ad rewards, ad removal and two upgrade tracks, for box spawn delay and
 * piggy bank capacity. OnEnable fixes the gold pack amounts in fields that the Buy methods pay
 * out, then refreshes the upgrade buttons and the ad-removal label. Upgrade prices come from
 * per-level tables, where a negative entry is a price in nekos and a positive one a price in
 * coins. A successful upgrade raises the level on Account and redraws the buttons.
 */
using UnityEngine;
using System;

public class PremiumShop : MonoBehaviour
{
    public UILabel gold1;
    public UILabel gold2;
    public UILabel gold3;
    public UILabel fasterBoxPrice;
    public UISprite fasterBoxPriceIcon;
    public UILabel fasterBoxDesc;
    public UILabel piggiBankPrice;
    public UISprite piggiBankPriceIcon;
    public UILabel piggiBankDesc;
    public UILabel gold1Price;
    public UILabel gold2Price;
    public UILabel gold3Price;

    public UILabel turnOffAdsPrice;

    private long gold1Income;
    private long gold2Income;
    private long gold3Income;

    void OnEnable() 
    {
        // Packs hold 1, 4 and 8 hours of income, fixed when the shop opens; a later change to
        // IncomePerSecond shows only after OnEnable runs again.
        gold1Income = Account.IncomePerSecond * 60 * 60 * 1;
        gold2Income = Account.IncomePerSecond * 60 * 60 * 4;
        gold3Income = Account.IncomePerSecond * 60 * 60 * 8;

        gold1.text = Account.FormatCoins(gold1Income);
        gold2.text = Account.FormatCoins(gold2Income);
        gold3.text = Account.FormatCoins(gold3Income);

        UpdateBoostersButtons();
        UpdateTurnOffAdsPriceLabel();
    }

    public void UpdateTurnOffAdsPriceLabel()
    {
        // Once ads are removed the label shows the bought text; otherwise it keeps the text it
        // already has.
        turnOffAdsPrice.text = Account.TurnOffAdsBought == 1 ? I18n.GetString("ui.premiumstore_bought") : turnOffAdsPrice.text;
    }

    private void UpdateBoostersButtons()
    {
        // A level past the end of the price table gives cost 0, shown as a coin price of 0. The
        // sign picks the icon: -50 shows 50 with the neko sprite, and 50 shows the coin sprite.
        int fasterBoxCost = Account.BoxSpawnTimeLevel < Account.BOX_SPAWN_DELAY_UPGRADE_PRICE.Length ? 
            Account.BOX_SPAWN_DELAY_UPGRADE_PRICE[Account.BoxSpawnTimeLevel] : 0;
        fasterBoxPrice.text = Account.FormatCoins(Mathf.Abs(fasterBoxCost));
        fasterBoxPriceIcon.spriteName = fasterBoxCost < 0 ? "neko" : "coin";
        // The aspect ratio is taken from the newly chosen atlas sprite before sizing to height 78,
        // so neko and coin icons keep their own proportions.
        fasterBoxPriceIcon.aspectRatio = (float)fasterBoxPriceIcon.GetAtlasSprite().width / fasterBoxPriceIcon.GetAtlasSprite().height;
        fasterBoxPriceIcon.SetDimensions(0, 78);

        // Levels up to the second-to-last delay entry show the current and next delay. The last
        // level shows only the current delay and turns the button off. With five delays, levels
        // 0–3 read like 5s->4s and level 4 is the maximum.
        if (Account.BoxSpawnTimeLevel <= Account.BOX_SPAWN_DELAY.Length - 2)
        {
            fasterBoxDesc.text = Account.BOX_SPAWN_DELAY[Account.BoxSpawnTimeLevel] +
            "s->" + Account.BOX_SPAWN_DELAY[Account.BoxSpawnTimeLevel + 1] + "s";
        }
        else
        {
            fasterBoxDesc.text = Account.BOX_SPAWN_DELAY[Account.BoxSpawnTimeLevel] + "s";
            fasterBoxPriceIcon.enabled = false;
            fasterBoxPrice.text = I18n.GetString("ui.shop_upgrade_max");
            fasterBoxPrice.transform.parent.GetComponent<BoxCollider>().enabled = false;
            fasterBoxPrice.transform.parent.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
        }


        int piggiBankCost = Account.PiggiBankLevel < Account.PIGGIBANK_SECONDS_PER_LEVEL_UPGRADE_PRICE.Length ?
            Account.PIGGIBANK_SECONDS_PER_LEVEL_UPGRADE_PRICE[Account.PiggiBankLevel] : 0;
        piggiBankPrice.text = Account.FormatCoins(Mathf.Abs(piggiBankCost));
        piggiBankPriceIcon.spriteName = piggiBankCost < 0 ? "neko" : "coin";
        piggiBankPriceIcon.aspectRatio = (float)piggiBankPriceIcon.GetAtlasSprite().width / piggiBankPriceIcon.GetAtlasSprite().height;
        piggiBankPriceIcon.SetDimensions(0, 78);

        if (Account.PiggiBankLevel <= Account.PIGGIBANK_SECONDS_PER_LEVEL.Length - 2)
        {
            // Capacity is shown in whole minutes by integer division, so 5400 seconds reads 90m.
            piggiBankDesc.text = Account.PIGGIBANK_SECONDS_PER_LEVEL[Account.PiggiBankLevel] / 60 +
            "m->" + Account.PIGGIBANK_SECONDS_PER_LEVEL[Account.PiggiBankLevel + 1] / 60 + "m";
        }
        else
        {
            piggiBankDesc.text = (Account.PIGGIBANK_SECONDS_PER_LEVEL[Account.PiggiBankLevel] / 60) + "m";
            piggiBankPriceIcon.enabled = false;
            piggiBankPrice.text = I18n.GetString("ui.shop_upgrade_max");
            piggiBankPrice.transform.parent.GetComponent<BoxCollider>().enabled = false;
            piggiBankPrice.transform.parent.GetComponent<UIButton>().SetState(UIButtonColor.State.Disabled, true);
        }
    }

    public void BuyGold1()
    {
        int price = 59;

        BuyGold(price, gold1Income);
    }

    public void BuyGold2()
    {
        int price = 199;
        
        BuyGold(price, gold2Income);
    }

    public void BuyGold3()
    {
        int price = 349;
        
        BuyGold(price, gold3Income);
    }

    /// <summary>
    /// Gold packs cost nekos. When the balance is short nothing changes and only the fail sound
    /// plays.
    /// </summary>
    void BuyGold(int price, long gold)
    {
        if (Account.Nekos >= price)
        {
            Account.Nekos -= price;
            Account.Coins += gold;
            Sounds.Instance().BuySuccess();
        }
        else
        {
            Sounds.Instance().BuyFail();
        }
    }

    /// <summary>
    /// The purchase goes through iapManager; no currency changes here.
    /// </summary>
    public void BuyNeko1()
    {
        Sounds.Instance().ClickButton();
        GameController.Instance().iapManager.BuyCoins60();
    }

    public void BuyNeko2()
    {
        Sounds.Instance().ClickButton();
        GameController.Instance().iapManager.BuyCoins500();
    }

    public void BuyNeko3()
    {
        Sounds.Instance().ClickButton();
        GameController.Instance().iapManager.BuyCoins3500();
    }

    public void FreeNekoForAds()
    {
        Sounds.Instance().ClickButton();
        AdsController.Instance().ShowRewardedAds(() => {
            Sounds.Instance().BuySuccess();
            Account.Nekos += 5;
            AnalyticsController.CallRewardedAdNeko();
            });
    }

    public void TurnOffAds()
    {
        if (Account.TurnOffAdsBought != 1)
        {
            GameController.Instance().iapManager.BuyTurnOffAds();
            Sounds.Instance().ClickButton();
        }
    }

    /// <summary>
    /// Records the boost start on Account. PiggiBankWindow reads it to double coins earned within
    /// the boost window.
    /// </summary>
    public void DoubleCoins()
    {
        AdsController.Instance().ShowRewardedAds(() => {
            Account.DoubleCoinsStartDate = DateTime.Now;
            HUD.Instance().OnPremiumShopButton();
            Sounds.Instance().ClickButton();
            AnalyticsController.CallRewardedAdDoubleCoins();
        });
    }


    public void FasterBox()
    {
        int cost = Account.BOX_SPAWN_DELAY_UPGRADE_PRICE[Account.BoxSpawnTimeLevel];
        // && binds tighter than ||, so this reads as coins for a positive cost or nekos for a
        // negative one. A cost of 0 fails both tests and takes the not-enough branch.
        if (cost > 0 && cost <= Account.Coins || cost < 0 && Account.Nekos >= Mathf.Abs(cost))
        {
            if (cost < 0)
                Account.Nekos -= Mathf.Abs(cost);
            else
                Account.Coins -= cost;
            // The level rises only after payment, and the buttons then redraw from the new level.
            Account.BoxSpawnTimeLevel++;
            UpdateBoostersButtons();
        }
        else
        {
            HUD.Instance().NotEnoughCoins();
        }
        Sounds.Instance().ClickButton();
    }

    public void PiggiBankTime()
    {
        int cost = Account.PIGGIBANK_SECONDS_PER_LEVEL_UPGRADE_PRICE[Account.PiggiBankLevel];
        if (cost > 0 && cost <= Account.Coins || cost < 0 && Account.Nekos >= Mathf.Abs(cost))
        {
            if (cost < 0)
                Account.Nekos -= Mathf.Abs(cost);
            else
                Account.Coins -= cost;
            Account.PiggiBankLevel++;
            UpdateBoostersButtons();
        }
        else
        {
            HUD.Instance().NotEnoughCoins();
        }
        Sounds.Instance().ClickButton();
    }
}
