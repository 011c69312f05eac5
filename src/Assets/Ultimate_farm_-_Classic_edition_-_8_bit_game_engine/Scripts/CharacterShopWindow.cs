/*
 * Builds the character store list from a template row, Item-0, cloning one row per purchasable
 * level across three locations of 12 levels each. OnEnable rebuilds the list only when a
 * location's highest character level has changed or the W key has been released since the last
 * build. The buy handlers turn the zero-based row index into a one-based level and find its
 * location. They check for space, then pay with coins or a rewarded ad. After that they refresh
 * the row's price, spawn the character and play a sound.
 */
using System;
using UnityEngine;

public class CharacterShopWindow : MonoBehaviour
{
    int positionInStore;
    int prevPositionInStore;
	/// <summary>
	/// Last seen highest character level per location; any change forces a rebuild.
	/// </summary>
	int[] maxLevels = new int[3];
	/// <summary>
	/// Starts true so the first enable always builds the list.
	/// </summary>
	bool needRebuild = true;
    int lastLevel;

	void Update()
	{
		if(Input.GetKeyUp(KeyCode.W))
		{
			// Releasing W marks the list stale, so the next OnEnable rebuilds even with unchanged
			// levels.
			needRebuild = true;
		}
	}
    public void OnEnable()
    {
        GameController.Instance().SaveCharacters();

        for(int loc = 0; loc < 3; loc++)
        {
			int levelInCurLocation = GameController.Instance().GetMaxCharLvl(loc);
            if (maxLevels[loc] != levelInCurLocation)
            {
				maxLevels[loc] = levelInCurLocation;
                needRebuild = true;
                // Row counting restarts from the top whenever a level changed.
                positionInStore = 0;
            }
        }

        if (needRebuild)
		{
            needRebuild = false;

#region Destroying old objects
            for (var i = 1; i <= 36; i++)
            {
				var item = gameObject.transform.Find("Background/PanelItems/Item-" + i);
				if (item != null)
				{
                    // Destroy is deferred to the end of the frame, so detaching first stops Find
                    // from returning old rows while same-named clones are made.
                    item.parent = null;
                    UnityEngine.Object.Destroy(item.gameObject);
				}
            }
            #endregion

            // The template itself serves as row 0 and is never destroyed.
            GameObject item0 = gameObject.transform.Find("Background/PanelItems/Item-0").gameObject;

            for (int loc = 0; loc < 3; loc++)
            {
                // Rows run from loc*12 up to, but not including, this bound; e.g. loc 1 with level
                // 20 gives rows 12–16.
                int maxLvl = maxLevels[loc] - 3;

				// calculate visible rows by applying: show more rows that starts from last purchased character in other location
                if (loc == 0)
				{
                    // Location 0 is extended by the largest amount another location's level
                    // exceeds locNext*12. E.g. levels {10,15,0}: temps 3 and -24, diff 3, bound
                    // 10, rows 0–9.
                    int diff = 0;
					for (int locNext = 1; locNext < maxLevels.Length; locNext++)
					{
                        int temp = maxLevels[locNext] - locNext * 12;
                        if (temp > diff) diff = temp;
					}
					maxLvl = Mathf.Clamp(maxLevels[loc] - 3 + diff, 0, Account.MAX_LEVEL[0]); // max level at cur time
				}

                if (maxLvl > 0)
                {
					FillStore(item0, loc * 12, maxLvl);
				}
            }

            // Uses the last row index written by FillStore, from the last location that produced
            // rows.
            AddAdsToLastCharacter(lastLevel);

            // show exclamation mark on the store button
            if(prevPositionInStore != 0 && prevPositionInStore < positionInStore)
            {
                HUD.Instance().buyCharacterButtonExclMark.SetActive(true);
            }
            prevPositionInStore = positionInStore;
        }
    }

    /**
      * Fills the store with new characters.
      */
    void FillStore(GameObject item, int startLvl, int maxLvl) 
    {
		for (int i = startLvl; i < maxLvl; i ++) 
		{
			GameObject clone = null;

            // Row 0 reuses the template; every other row is a clone placed 296 units per position
            // below it. E.g. position 2 gives bottom -905, top -609.
            if (i > 0)
			{
                positionInStore ++;
                clone = Instantiate(item, item.transform.parent, true) as GameObject;
				clone.name = "Item-" + i;

                clone.GetComponent<UIWidget>().leftAnchor.Set(item.transform, 0f, 10f);
                clone.GetComponent<UIWidget>().rightAnchor.Set(item.transform, 1f, -10f);

                clone.GetComponent<UIWidget>().bottomAnchor.Set(item.transform, 1f, -313 - 296*positionInStore);
                clone.GetComponent<UIWidget>().topAnchor.Set(item.transform, 1f, -17 - 296*positionInStore);
            } else 
			{
				clone = item;
			}

            // j is the one-based level used for the sprite, bought count and price, while i names
            // the row.
            int j = 1 + i;
			// Clones inherit children named ButtonBuy-0. Renaming them to the row index lets later
			// lookups find them by level.
			clone.transform.Find("ButtonBuy-0").name = "ButtonBuy-" + i;
			clone.transform.Find("ButtonBuy-ads-0").name = "ButtonBuy-ads-" + i;
            
            clone.transform.Find("NameLabel").GetComponent<UILabel>().text = I18n.GetString(string.Format("ui.char_title_{0}", i + 1));
			clone.transform.Find("IncomLabel").GetComponent<UILabel>().text = Account.FormatCoins(Character.CoinsOnLevel(i + 1, Account.PROFIT_MULT)) + I18n.GetString("ui.char_shop_coinspersec");
            
            var spriteName = String.Format("char-{0}", j);

            var sprite = clone.transform.Find("PortraitBg/CharIcon").GetComponent<UISprite>();
            sprite.spriteName = spriteName;

            // The aspect ratio comes from the atlas sprite's size, so the portrait keeps its
            // proportions.
            sprite.aspectRatio = (float) sprite.GetAtlasSprite().width / sprite.GetAtlasSprite().height;

            var amount = 0;
            if (Account.BoughtCharactersAmount.ContainsKey(j))
            {
                amount = Account.BoughtCharactersAmount[j];
            }

            clone.transform.Find("ButtonBuy-" + i + "/PriceLabel").GetComponent<UILabel>().text = Account.FormatCoins(Character.Price(j, amount));
			clone.transform.Find("BoughtAmountLabel").GetComponent<UILabel>().text = I18n.GetString("ui.char_shop_bought") + amount;

            lastLevel = i;
        }
    }

    void AddAdsToLastCharacter(int level)
    {
		// Only rows with index 3 or higher get the ad button, placed 70 units below the buy button
		// moved 70 above.
		if (level >= 3) 
		{
			var item = gameObject.transform.Find("Background/PanelItems/Item-" + level);
			item.transform.Find("ButtonBuy-" + level).localPosition = new Vector3(352f, 70f, 0);
			item.transform.Find("ButtonBuy-ads-" + level).localPosition = new Vector3(352f, -70f, 0);
			item.transform.Find("ButtonBuy-ads-" + level).gameObject.SetActive(true);
		}
    }
    
    /**
      * Updates the price of the character.
      */
    public void UpdatePriceButton(string buttonName, int level) 
    {
        var amount = 0;
        if (Account.BoughtCharactersAmount.ContainsKey(level))
        {
            amount = Account.BoughtCharactersAmount[level];
        }

		// level is one-based here, so its row is level - 1.
		var item = gameObject.transform.Find("Background/PanelItems/Item-" + (level - 1));
		item.Find(buttonName + "/PriceLabel").GetComponent<UILabel>().text = Account.FormatCoins(Character.Price(level, amount));
		item.Find("BoughtAmountLabel").GetComponent<UILabel>().text = I18n.GetString("ui.char_shop_bought") + amount;
    }

    /**
      * Action on buy character.
      */
    public void OnBuyCharacter(int level) 
    {
        // increment level because in store start level from 0
        level ++;
        // Levels 1–12 map to location 0, 13–24 to 1, 25–36 to 2; e.g. row 12 becomes level 13,
        // location 1.
        int loc = Mathf.FloorToInt((level - 1) / 12f);

        // check if there is enough spot in the location for a new character
        if (!GameController.Instance().IsEnoughSpaceInLocation(level, loc))
        {
            HUD.Instance().OnTooManyCharsWindow();
            Sounds.Instance().BuyFail();
            return;
        }

        var price = Character.Price(level);

        // buying
        if (Account.Coins >= price)
        {
            Account.Coins -= price;

            Account.IncrementBoughtCharacters(level);
            UpdatePriceButton("ButtonBuy-" + (level - 1), level);

            // SpawnCharacter receives the negated level.
            level = -level;

            GameController.Instance().SpawnCharacter(level, loc);
            Sounds.Instance().BuySuccess();
        } 
		else 
		{
			Sounds.Instance().BuyFail();
            HUD.Instance().NotEnoughCoins();
        }
    }

    /**
      * Same, as OnBuyCharacter, but on watching video.
      */
    public void OnBuyCharacterByAds(int level)
    {
        level++;

        int loc = Mathf.FloorToInt((level - 1) / 12f);

        // check if there is enough spot in the location for a new character
        if (!GameController.Instance().IsEnoughSpaceInLocation(level, loc))
        {
            HUD.Instance().OnTooManyCharsWindow();
            Sounds.Instance().BuyFail();
            return;
        }

        // The purchase steps run only in the reward callback, and no coins are deducted. level is
        // negated before the analytics call, which receives the negated value.
        AdsController.Instance().ShowRewardedAds(() =>
        {
            Account.IncrementBoughtCharacters(level);
            UpdatePriceButton("ButtonBuy-" + (level - 1), level);

            level = -level;

            GameController.Instance().SpawnCharacter(level, loc);
            Sounds.Instance().BuySuccess();
            
            AnalyticsController.CallRewardedAdChar(level);
        });
    }
}
