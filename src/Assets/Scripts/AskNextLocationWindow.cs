/*
 * Popup offering the locations with ids 1 and 2. An unlocked location's button shows a select
 * label; a locked one shows a coin price and hands the purchase to MapWindow. Choosing an unlocked
 * location first checks for space. With space it calls selectNextLocation and hides the window;
 * without space it closes, which fires onFail, and opens the too-many-characters window. Labels
 * refresh on enable and whenever Account raises OnUnlockedLocation, so buying a location updates
 * the open window.
 */
using System;
using UnityEngine;

public class AskNextLocationWindow : MonoBehaviour
{
    public UILabel[] buttonLabels;
    public UISprite[] buttonIcons;

    public Action<int> selectNextLocation;
    public Action onFail;

    public MapWindow map;

    void Start()
    {
        // Subscribed in Start and removed in OnDestroy, so the static event does not keep calling
        // a destroyed window.
        Account.OnUnlockedLocation += UpdateContent;
    }

    void OnDestroy()
    {
        Account.OnUnlockedLocation -= UpdateContent;
    }

    void OnEnable()
    {
        UpdateContent();
    }

    void UpdateContent()
    {
        // Button index i maps to location id i + 1.
        for (int i = 0; i < 2; i++)
        {
            if (Account.UnlockedLocations.Contains(i + 1))
            {
                buttonLabels[i].text = I18n.GetString("ui.asknextlocation.select");
                buttonIcons[i].enabled = false;
            }
            else
            {
                // Every locked button shows the same price, read from LOCATION_PRICES at the index
                // of the unlocked count minus one. For example, with two locations unlocked the
                // index is 1.
                buttonLabels[i].text = Account.FormatCoins(Account.LOCATION_PRICES[Account.UnlockedLocations.Count - 1]);
            }
        }
    }

    public void OnNextLocationSelected_1()
    {
        int locationId = 1;
        if (Account.UnlockedLocations.Contains(1))
        {
            // The level checked is MAX_LEVEL of the location minus 11. If that MAX_LEVEL were 24,
            // the check would ask for room for a level-13 unit.
            if (GameController.Instance().IsEnoughSpaceInLocation(Account.MAX_LEVEL[locationId] - 12 + 1, locationId))
            {
                selectNextLocation(locationId);
                gameObject.SetActive(false);
            }
            else
            {
                Close();
                HUD.Instance().OnTooManyCharsWindow();
            }
        }
        else
        {
            map.OnBuyLocationInt(locationId);
        }
    }

    public void OnNextLocationSelected_2()
    {
        int locationId = 2;
        if (Account.UnlockedLocations.Contains(locationId))
        {
            if (GameController.Instance().IsEnoughSpaceInLocation(Account.MAX_LEVEL[locationId] - 12 + 1, locationId))
            {
                selectNextLocation(locationId);
                gameObject.SetActive(false);
            }
            else
            {
                Close();
                HUD.Instance().OnTooManyCharsWindow();
            }
        }
        else
        {
            map.OnBuyLocationInt(locationId);
        }
    }

    public void Close()
    {
        if (onFail != null)
            onFail();

        // Both callbacks are cleared after onFail runs, so a second Close does not fire onFail
        // again.
        onFail = null;
        selectNextLocation = null;
        gameObject.SetActive(false);
    }
}
