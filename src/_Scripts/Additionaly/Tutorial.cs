/*
 * Runs a staged tutorial driven by the set Account.TutorialStep. Advance finds the first step from
 * 0 to 4 that is not yet recorded. It then sets HUD button visibility and subscribes a handler to
 * GameController spawn or hatch events, Account coin changes, or the mission window's start event.
 * When its condition is met, each handler unsubscribes itself, adds its step to
 * Account.TutorialStep, reports it to AnalyticsController and calls Advance again, so the steps
 * run strictly in order. Spawning is paused by setting CurrentSpawnDelay to int.MaxValue and
 * resumed by setting it to 0. The handClick and handDrag objects act as on-screen pointers.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tutorial : MonoBehaviour 
{
	public GameObject handClick;
	public GameObject handDrag;
	
	// Use this for initialization
	void Start ()
	{
		// Steps already present in Account.TutorialStep are skipped, so the tutorial resumes at
		// the first missing one.
		Advance();
	}

	/// <summary>
	/// Makes sure the temporary hand copy on the map button is created at most once for this
	/// component.
	/// </summary>
	bool hasMapMissionHand = false;
	void Advance()
	{
		// Only the first missing step is set up. Once steps 0 through 4 are all recorded, Advance
		// does nothing.
		if (!Account.TutorialStep.Contains(0))
		{
			SetAllButtonsVisible(false);
			GameController.Instance().OnSpawnedEvent += Tutorial_OnSpawnedEvent0;
			GameController.Instance().OnHatchedEvent += Tutorial_OnHatchedEvent0;
			// After 0.3 s spawning is paused, which limits the opening to the spawns that happen
			// before then.
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = int.MaxValue; }, 0.3f));
		}
		else if (!Account.TutorialStep.Contains(1))
		{
			SetAllButtonsVisible(false);
			GameController.Instance().OnHatchedEvent += Tutorial_OnHatchedEvent1;
			GameController.Instance().OnSpawnedEvent += Tutorial_OnSpawnedEvent1;
			// Clearing the delay at 0.1 s and 0.2 s and then pausing at 0.3 s allows a short burst
			// of spawns, giving step 1 the two or more objects its hatch handler needs.
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = 0.0f; }, 0.1f));
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = 0.0f; }, 0.2f));
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = int.MaxValue; }, 0.3f));
		}
		else if (!Account.TutorialStep.Contains(2))
		{
			SetAllButtonsVisible(false);
			// If a character above level 3 already exists, step 2 starts at once. Otherwise it
			// waits for a level-4 spawn.
			if (GameController.Instance().GetMaxCharLvl(0) > 3)
				PrepareStep2();
			else
				GameController.Instance().OnSpawnedEvent += Tutorial_OnSpawnedEvent2;
		}
		else if (!Account.TutorialStep.Contains(3))
		{
			// Step 3 hides the tree and map buttons, shows the boosters button with its mark, and
			// waits for a level-5 spawn.
			HUD.Instance().characterTreeButton.SetActive(false);
			HUD.Instance().mapButton.SetActive(false);
            HUD.Instance().boostersButton.SetActive(true);
            HUD.Instance().boostersButtonExclMark.SetActive(true);
            GameController.Instance().OnSpawnedEvent += Tutorial_OnSpawnedEvent3;
		}
		else if (!Account.TutorialStep.Contains(4))
		{
			HUD.Instance().characterTreeButton.SetActive(true);
			HUD.Instance().mapButton.SetActive(true);
			HUD.Instance().mapButtonExclMark.SetActive(true);
			HUD.Instance().missionsButtonExclMark.SetActive(true);
			
			// Step 4 is finished by starting any mission from the missions window.
			HUD.Instance().missionWindow.GetComponent<MissionsWindow>().OnMissionStarted += Tutorial_OnMissionStarted4;
			handClick.SetActive(true);

			if (!hasMapMissionHand)
			{
				hasMapMissionHand = true;
				// The copy sits on the map button and is destroyed after 5 seconds, while the
				// original hand is moved into the map window's ButtonMissions child.
				GameObject handClickCopy = Instantiate(handClick, HUD.Instance().mapButton.transform);
				handClickCopy.transform.localPosition = new Vector3(50.0f, 50.0f, 0.0f);
				Destroy(handClickCopy, 5.0f);
			}

			handClick.transform.parent = HUD.Instance().mapWindow.transform.Find("ButtonMissions");
			handClick.transform.localPosition = new Vector3(100.0f, -20.0f, 0.0f);
			
		}
	}

	private void Tutorial_OnMissionStarted4()
	{
		HUD.Instance().missionWindow.GetComponent<MissionsWindow>().OnMissionStarted -= Tutorial_OnMissionStarted4;
		// With step 4 recorded, Advance finds every step done and changes nothing, and the hand is
		// then hidden.
		Account.TutorialStep.Add(4);
		AnalyticsController.TutorialStep(4);
		Advance();
		handClick.SetActive(false);
	}
	
	//shows or hides most of the buttons
	private static void SetAllButtonsVisible(bool value)
	{
		// Exclamation-mark objects are not touched here, so each step sets its own.
		HUD.Instance().mapButton.SetActive(value);
		HUD.Instance().premiumShopButton.SetActive(value);
		HUD.Instance().characterTreeButton.SetActive(value);
		HUD.Instance().buyCharacterButton.SetActive(value);
		HUD.Instance().boostersButton.SetActive(value);
	}

	//step 0. First spawn
	private void Tutorial_OnSpawnedEvent0(GameObject obj)
	{
		GameController.Instance().OnSpawnedEvent -= Tutorial_OnSpawnedEvent0;
		// Spawning is paused so the tutorial waits for the player to act on this first object. The
		// hand is placed at a fixed offset from it.
		GameController.Instance().CurrentSpawnDelay = int.MaxValue;

		handClick.SetActive(true);
		handClick.transform.localPosition = obj.transform.localPosition + new Vector3(150.0f, 250.0f, 0.0f);
	}

	//step 0. First hatch
	private void Tutorial_OnHatchedEvent0(GameObject obj)
	{
		GameController.Instance().OnHatchedEvent -= Tutorial_OnHatchedEvent0;
		// Step 0 ends on the first hatch of any object.
		Account.TutorialStep.Add(0);
		AnalyticsController.TutorialStep(0);
		handClick.SetActive(false);
		Advance();
	}
	
	//step 1. Upgrade first and second characters
	private void Tutorial_OnSpawnedEvent1(GameObject obj)
	{
		// Step 1 ends when a level-2 character spawns. The four delayed resets from 0.1 s to 0.4 s
		// then keep spawning unpaused.
		if (obj.GetComponent<Character>().level == 2)
		{
			GameController.Instance().OnSpawnedEvent -= Tutorial_OnSpawnedEvent1;
			GameController.Instance().CurrentSpawnDelay = 0.0f;
			Account.TutorialStep.Add(1);
			AnalyticsController.TutorialStep(1);
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = 0.0f; }, 0.1f));
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = 0.0f; }, 0.2f));
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = 0.0f; }, 0.3f));
			StartCoroutine(Actions.DelayCall(() => { GameController.Instance().CurrentSpawnDelay = 0.0f; }, 0.4f));
			handDrag.SetActive(false);
			Advance();
		}
	}
	
	//step 1. Show drag
	private void Tutorial_OnHatchedEvent1(GameObject obj)
	{
		// The handler waits until location holds at least two objects and the hatched one's level
		// is not -1.
		if (GameController.Instance().location.Count >= 2 && obj.GetComponent<Character>().level != -1)
		{
			GameController.Instance().OnHatchedEvent -= Tutorial_OnHatchedEvent1;
			handDrag.SetActive(true);
			var isSet = false;
			// The drag hint runs from the first level-1 character to the second. With fewer than
			// two, 'to' keeps its previous value.
			foreach (var element in GameController.Instance().location)
			{
				if (element.GetComponent<Character>().level == 1)
				{
					if (!isSet)
					{
						handDrag.GetComponent<TweenTransform>().from = element.transform;
						isSet = true;
					}
					else
					{
						handDrag.GetComponent<TweenTransform>().to = element.transform;
						break;
					}
				}
			}
		}
	}

	//the money step
	private void Tutorial_OnSpawnedEvent2(GameObject obj)
	{
		// This handler is removed inside PrepareStep2, so it fires once after a level-4 spawn.
		if (obj.GetComponent<Character>().level == 4)
			PrepareStep2 ();
	}

	bool hasShopBtnHand = false;
	void PrepareStep2()
	{
		GameController.Instance().CurrentSpawnDelay = int.MaxValue;
		GameController.Instance().OnSpawnedEvent -= Tutorial_OnSpawnedEvent2;

		//set some money to have enough to buy something in shop
		Account.Coins = Account.Coins < 500 ? 500 : Account.Coins;
		// The coin balance is raised to at least 500 and used as the baseline. For example, 120
		// becomes 500, while 800 stays 800.
		lastCoins = Account.Coins;

		Account.OnCoinsChanged += Account_OnCoinsChanged2;
		HUD.Instance ().buyCharacterButton.SetActive (true);
		HUD.Instance().buyCharacterButtonExclMark.SetActive(true);
		handClick.SetActive(true);

		if (!hasShopBtnHand)
		{
			hasShopBtnHand = true;
			GameObject handClickCopy = Instantiate(handClick, HUD.Instance().buyCharacterButton.transform);
			handClickCopy.transform.localPosition = new Vector3(150.0f, 50.0f, 0.0f);
			Destroy(handClickCopy, 5.0f);
		}
		// The hand is moved onto the first item's buy button in the buy-character window.
		handClick.transform.parent = HUD.Instance().buyCharacterWindow.transform.Find("Background/PanelItems/Item-0/ButtonBuy-0");
		handClick.transform.localPosition = new Vector3(100.0f, -20.0f, 0.0f);
	}

	private void Account_OnCoinsChanged2(long obj)
	{
		// Any drop below the last known balance counts as the purchase. For example, with a
		// baseline of 500, a change to 300 ends step 2, while a change to 650 only moves the
		// baseline to 650.
		if (obj < lastCoins)
		{
			GameController.Instance ().CurrentSpawnDelay = 0.0f;
			handClick.SetActive(false);
			Account.TutorialStep.Add(2);
			AnalyticsController.TutorialStep(2);
			Account.OnCoinsChanged -= Account_OnCoinsChanged2;
			HUD.Instance().premiumShopButton.SetActive(true);
			Advance();
		}
		else
		{
			lastCoins = obj;
		}
	}

	//step 3. show character tree button for the first time
	private void Tutorial_OnSpawnedEvent3(GameObject obj)
	{
		if (obj.GetComponent<Character>().level == 5)
		{
			GameController.Instance().OnSpawnedEvent -= Tutorial_OnSpawnedEvent3;
			Account.TutorialStep.Add(3);
			AnalyticsController.TutorialStep(3);
			Advance();
		}
	}

	/// <summary>
	/// Holds the coin balance as a double for the comparisons in Account_OnCoinsChanged2.
	/// </summary>
	double lastCoins = 0;
}
