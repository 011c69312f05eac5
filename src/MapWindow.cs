/*
 * Drives the map window, where unlocked locations with characters can be entered and locked ones
 * open a purchase window priced by the unlock count.
 */
using UnityEngine;

public class MapWindow : MonoBehaviour {

	int locationToBuy;

	public GameObject buyLocationWindow;
	public UILabel buyLocationWindowDescLabel;
	public UILabel buyLocationWindowPriceLabel;

	public UISprite locationIconSprite;

	public UISprite[] buttonIcons;

	/// <summary>
	/// Only the first three icons are checked, and the method reruns after a purchase to refresh
	/// them.
	/// </summary>
	void OnEnable() {
		for (int i = 0; i < 3; i++) {
			if (Account.UnlockedLocations.Contains (i)) {
				buttonIcons [i].spriteName = "openmap";
				buttonIcons [i].MakePixelPerfect ();
			}
		}
	}

	public void OnMapLocation(GameObject sender) {
		// Takes the index from the button name after its last hyphen, e.g. "location-2" gives 2.
		int i = int.Parse (sender.name.Substring (sender.name.LastIndexOf ("-") + 1));

		if (Account.UnlockedLocations.Contains (i)) {
			// Entering needs at least one character there; then the map hides.
			if (Account.MapLocationData[i].charactersList.Count > 0) {
				GameController.Instance ().CurrentLocation = i;
				gameObject.SetActive (false);
			} else {
				HUD.Instance().OnPopupNoCharsInLoc();
			}
		} else {
			ShowBuyLocationWindow (i);
		}
	}

	void ShowBuyLocationWindow(int i) {
		locationToBuy = i;

		buyLocationWindowDescLabel.text = string.Format (I18n.GetString ("ui.map.buy_location_desc"), I18n.GetString (string.Format ("ui.char_tree_title_{0}", (i + 1))));
		// The price depends on how many locations are unlocked, not which: with one,
		// LOCATION_PRICES[0] applies; with two, LOCATION_PRICES[1].
		buyLocationWindowPriceLabel.text = Account.FormatCoins (Account.LOCATION_PRICES [Account.UnlockedLocations.Count - 1]);

		switch (i) {
			case 1:
				locationIconSprite.spriteName = "circle_houseyard";
				break;
			case 2:
				locationIconSprite.spriteName = "circle_akihabara";
				break;
		}

		buyLocationWindow.SetActive (true);
		HUD.TweenWindow (buyLocationWindow);
	}

	public void OnBuyLocation() {
		// Buys the location stored by ShowBuyLocationWindow, which must run first, at the same
		// price the window showed.
		if (Account.Coins >= Account.LOCATION_PRICES [Account.UnlockedLocations.Count - 1]) {
			Account.Coins -= Account.LOCATION_PRICES [Account.UnlockedLocations.Count - 1];
			Account.UnlockedLocations.Add (locationToBuy);
			Account.NotifyUnlockedLocationsUpdated();
			CloseBuyLocationWindow();
			OnEnable();
		} else {
			CloseBuyLocationWindow();
			HUD.Instance().NotEnoughCoins();
		}
	}

	public void OnBuyLocationInt(int i) {
		ShowBuyLocationWindow (i);
	}

	public void CloseBuyLocationWindow() {
		buyLocationWindow.SetActive (false);
		Sounds.Instance ().ClickButton ();
	}

}
