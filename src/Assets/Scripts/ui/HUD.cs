/*
 * Drives the on-screen interface. It keeps the coin, income and neko labels and the box and
 * double-coin timers in step with Account and GameController events, and it opens and closes the
 * game's windows. Awake fits the NGUI root to tall screens and safe areas, Start subscribes to
 * events and shows the current values, and Update lets Escape close one window per press in a
 * fixed order. Most button handlers toggle a window, restart its scale tween in the same way
 * TweenWindow does, play a click and sometimes show an ad. Several handlers read an index from the
 * sender's name after the last '-'.
 */
using System;
using System.Collections;
using UnityEngine;

public class HUD : MonoBehaviour
{
    /// <summary>
    /// Checked only in Start, so changing this later neither starts nor stops the FPS display.
    /// </summary>
    public bool showFPS;
    public GameObject rootHUD;
    public UILabel coinsLabel;
    public UILabel coinsIncomeLabel;
    public UILabel nekosLabel;
    public UISprite boxTimer;
    public GameObject buyCharacterWindow;
    public GameObject characterTreeWindow;
    public GameObject characterPreviewWindow;
    public GameObject mapWindow;
    public GameObject mapButton;
    public GameObject premiumShop;
    public GameObject nextLocationDialog;
    public GameObject unlockedCharWindow;
    public GameObject missionWindow;
    public GameObject tooManyCharsWindow;
    public GameObject continueEvolutionWindow;
    /// <summary>
    /// Only the first two entries are used.
    /// </summary>
    public GameObject[] sublocationButtons;
    public GameObject piggiBank;
    public UISprite doubleCoinsIcon;
    /// <summary>
    /// Indexed by location id in OnUnlockedCharWindow and by index/12 in OnPreviewCharacter.
    /// </summary>
    public UnityEngine.Object[] charAtlases;
    public UILabel fpsLabel;

    public GameObject premiumShopButton;
    public GameObject boostersButton;
    public GameObject characterTreeButton;
    public GameObject buyCharacterButton;

    public GameObject buyCharacterButtonExclMark;
    public GameObject mapButtonExclMark;
    public GameObject boostersButtonExclMark;
    public GameObject missionsButtonExclMark;

    public GameObject settingsWindow;
    public GameObject privacyPolicyWindow;

    /// <summary>
    /// Each of these scroll views is reset only on the first open of its window, so later opens
    /// keep the player's scroll position.
    /// </summary>
    private bool isFirstCharShopOpen = true;
    private bool isFirstCharTreeOpen = true;


    private void Awake()
    {
        // Screens taller than 2.1:1, for example 2400×1080 at about 2.22, get a larger minimum
        // height so NGUI scales the UI down to fit; UpdateScale applies the new value at once.
        if (Screen.height / (float)Screen.width > (2.1f)) {
            gameObject.GetComponentInParent<UIRoot>().minimumHeight = 2400;
            gameObject.GetComponentInParent<UIRoot>().UpdateScale();
        }

        // When the safe area is shorter than the screen, the difference is split evenly: a 2400 px
        // screen with a 2300 px safe area moves the HUD's top anchor down 50 px and its bottom
        // anchor up 50 px.
        if (Screen.safeArea.height != Screen.height) {
            float topBottomOffset = Screen.height - Screen.safeArea.height;
            rootHUD.GetComponent<UIWidget>().topAnchor.Set(rootHUD.transform.parent, 1f, -topBottomOffset * 0.5f);
            rootHUD.GetComponent<UIWidget>().bottomAnchor.Set(rootHUD.transform.parent, 0f, topBottomOffset * 0.5f);
        }

    }


    // Use this for initialization
    private void Start()
    {
        Account.OnCoinsChanged += OnCoinsChanged;
        Account.OnIncomeChanged += OnIncomeChanged;
        Account.OnNekosChanged += OnNekosChanged;
        GameController.Instance().OnBoxSpawnTimer += OnBoxSpawnTimer;
        GameController.Instance().OnDoubleCoinsTimer += OnDoubleCoinsTimer;

        // These events fire only on later changes, so the labels are filled once here with the
        // current values.
        OnCoinsChanged(Account.Coins);
        OnIncomeChanged(Account.IncomePerSecond);
        OnNekosChanged(Account.Nekos);

        RepositionStorePanels();
        if (showFPS)
        {
            StartCoroutine(FPS());
        }
        StartCoroutine(UpdateMissionsState());
        // The privacy policy window is shown only for a new game; ConfirmPrivacyPolicyWindow hides
        // it.
        if (Account.IsNewGame) {
            privacyPolicyWindow.SetActive(true);
        }
    }

    private void Update() {
        // Each Escape press closes only the first open window in this order, so stacked windows
        // close one per press. The piggy bank claims its reward instead of simply hiding, and the
        // mission reward screen is checked before the mission window itself.
        if (Input.GetKeyUp(KeyCode.Escape)) {
            if (piggiBank.activeSelf) {
                piggiBank.GetComponent<PiggiBankWindow>().ClameReward();
                return;
            } else if (tooManyCharsWindow.activeSelf) {
                tooManyCharsWindow.SetActive(false);
                return;
            } else if (continueEvolutionWindow.activeSelf) {
                continueEvolutionWindow.SetActive(false);
                return;
            } else if (nextLocationDialog.activeSelf) {
                nextLocationDialog.GetComponent<AskNextLocationWindow>().Close();
                return;
            } else if (missionWindow.GetComponent<MissionsWindow>().rewardScreen.activeSelf) {
                missionWindow.GetComponent<MissionsWindow>().CloseMissionsCollectRewardWindow();
                return;
            } else if (missionWindow.activeSelf) {
                missionWindow.SetActive(false);
                return;
            } else if (characterPreviewWindow.activeSelf) {
                characterPreviewWindow.SetActive(false);
                return;
            } else if (mapWindow.activeSelf) {
                mapWindow.SetActive(false);
                return;
            } else if (characterTreeWindow.activeSelf) {
                characterTreeWindow.SetActive(false);
                return;
            } else if (premiumShop.activeSelf) {
                premiumShop.SetActive(false);
                return;
            } else if (unlockedCharWindow.activeSelf) {
                unlockedCharWindow.SetActive(false);
                return;
            } else if (buyCharacterWindow.activeSelf) {
                buyCharacterWindow.SetActive(false);
                return;
            } else if (settingsWindow.activeSelf) {
                settingsWindow.SetActive(false);
                return;
            }
        }
    }

    private IEnumerator UpdateMissionsState() {
        while (true) {
            // Called here every 10 seconds, so mission state is updated even while the mission
            // window is inactive and Unity calls no Update on it.
            missionWindow.GetComponent<MissionsWindow>().Update();
            yield return new WaitForSeconds(10.0f);
        }
    }


    private IEnumerator FPS()
    {
        while (true)
        {
            // Shows the rate of the single frame sampled, not an average; for example, a deltaTime
            // of 0.016 gives "62.5".
            fpsLabel.text = (1.0f/UnityEngine.Time.deltaTime).ToString("##.##");
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// The three store windows are turned on so their scroll views can reset, then turned off again
    /// through Actions.DelayCall with a delay of 0, rather than within this same call.
    /// </summary>
    private void RepositionStorePanels()
    {
        premiumShop.SetActive(true);
        buyCharacterWindow.SetActive(true);
        characterTreeWindow.SetActive(true);
        premiumShop.GetComponentInChildren<UIScrollView>().ResetPosition();
        buyCharacterWindow.GetComponentInChildren<UIScrollView>().ResetPosition();
        characterTreeWindow.GetComponentInChildren<UIScrollView>().ResetPosition();
        StartCoroutine(Actions.DelayCall(delegate
                {
                    premiumShop.SetActive(false);
                    buyCharacterWindow.SetActive(false);
                    characterTreeWindow.SetActive(false);
                }, 0));
        
        
    }

    

    private void OnIncomeChanged(long value)
    {
        // The localized per-second suffix is appended to the formatted amount.
        coinsIncomeLabel.text = Account.FormatCoins(value) + I18n.GetString("ui.coinspersec");
    }

    /// <summary>
    /// Removes the Account handlers so the static events no longer call into this destroyed HUD.
    /// </summary>
    void OnDestroy()
    {
        Account.OnCoinsChanged -= OnCoinsChanged;
        Account.OnIncomeChanged -= OnIncomeChanged;
        Account.OnNekosChanged -= OnNekosChanged;
    }

    /// <summary>
    /// Searches the scene for an object named "HUD" on every call, with no caching; if none exists,
    /// GetComponent is called on null and throws.
    /// </summary>
    public static HUD Instance()
    {
        return GameObject.Find("HUD").GetComponent<HUD>();
    }

    /// <summary>
    /// The argument is ignored and the label always shows Account.Coins; OnNekosChanged works the
    /// same way with Account.Nekos.
    /// </summary>
    private void OnCoinsChanged(long obj)
    {
        coinsLabel.text = Account.FormatCoins(Account.Coins);
    }

    private void OnNekosChanged(int obj)
    {
        nekosLabel.text = Account.Nekos.ToString();
    }

    public void OnBuyCharacterButton()
    {
        buyCharacterButtonExclMark.SetActive(false);
        // Toggles the window; the exclamation mark is cleared and an ad is requested whether the
        // window opens or closes.
        buyCharacterWindow.SetActive(!buyCharacterWindow.activeSelf);
        if (isFirstCharShopOpen) {
            isFirstCharShopOpen = false;
            buyCharacterWindow.GetComponentInChildren<UIScrollView>().ResetPosition();
        }
        // The scale is set to 0.8 before the tween restarts from its beginning, which are the same
        // steps TweenWindow performs.
        buyCharacterWindow.transform.localScale = new Vector3(0.8f, 0.8f, 0);
        Sounds.Instance().ClickButton();
        if (buyCharacterWindow.activeSelf)
        {
            var tween = buyCharacterWindow.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        AdsController.Instance().ShowAds();
    }

    public void OnBuyBoostersButton()
    {
        boostersButtonExclMark.SetActive(false);
        premiumShop.SetActive(!premiumShop.activeSelf);
        // GetComponentInChildren(true) also finds an inactive scroll view, which is needed when
        // this press has just closed the shop. This view is reset to the bottom, whereas
        // OnPremiumShopButton calls ResetPosition.
        premiumShop.GetComponentInChildren<UIScrollView>(true).ResetPositionBottom();
        premiumShop.transform.localScale = new Vector3(0.8f, 0.8f, 0);
        if (premiumShop.activeSelf)
        {
            var tween = premiumShop.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        Sounds.Instance().ClickButton();
    }

    public void OnCharacterTreeButton()
    {
        characterTreeWindow.SetActive(!characterTreeWindow.activeSelf);
        if (isFirstCharTreeOpen) {
            isFirstCharTreeOpen = false;
            characterTreeWindow.GetComponentInChildren<UIScrollView>().ResetPosition();
        }
        TweenWindow(characterTreeWindow);
        Sounds.Instance().ClickButton();
        AdsController.Instance().ShowAds();
    }

    public void OnCharacterPreviewButton()
    {
        characterPreviewWindow.SetActive(!characterPreviewWindow.activeSelf);
        TweenWindow(characterPreviewWindow);
        Sounds.Instance().ClickButton();
    }

    /// <summary>
    /// The callbacks are stored on the dialog before it is shown; AskNextLocationWindow decides
    /// when each one runs.
    /// </summary>
    public void AskNextLocation(Action<int> actionOk, Action actionFail) {
        nextLocationDialog.GetComponent<AskNextLocationWindow>().selectNextLocation = actionOk;
        nextLocationDialog.GetComponent<AskNextLocationWindow>().onFail = actionFail;
        nextLocationDialog.SetActive(true);
        TweenWindow(nextLocationDialog);
    }

    /// <summary>
    /// Leaves the scale at 0.8 when the window is inactive, so only a window that has just opened
    /// plays its tween.
    /// </summary>
    public static void TweenWindow(GameObject g)
    {
        g.transform.localScale = new Vector3(0.8f, 0.8f, 0);
        if (g.activeSelf)
        {
            var tween = g.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    public void OnMapButton()
    {
        mapButtonExclMark.SetActive(false);
        mapWindow.SetActive(!mapWindow.activeSelf);
        Sounds.Instance().ClickButton();
        AdsController.Instance().ShowAds();
    }

    public void OnBuyCharacter(GameObject sender)
    {
        // A sender named "Item-7" gives 7. A name without '-' is parsed whole and throws
        // FormatException unless the whole name is a number.
        var index = int.Parse(sender.name.Substring(sender.name.LastIndexOf("-") + 1));
        buyCharacterWindow.GetComponent<CharacterShopWindow>().OnBuyCharacter(index);
    }

    public void OnBuyCharacterByAds(GameObject sender)
    {
        var index = int.Parse(sender.name.Substring(sender.name.LastIndexOf("-") + 1));
        buyCharacterWindow.GetComponent<CharacterShopWindow>().OnBuyCharacterByAds(index);
    }

    public void OnSetSublocation(GameObject sender) {
        // Presses during a location transition are ignored entirely, with no click sound and no
        // ad.
        if (!GameController.Instance().IsInLocationTransition) {
            var index = int.Parse(sender.name.Substring(sender.name.LastIndexOf("-") + 1));
            GameController.Instance().SetSublocation(index, false);
            UpdateSublocationButtonsState(index);
            Sounds.Instance().ClickButton();
            AdsController.Instance().ShowAds();
        }
    }

    private void UpdateSublocationButtonsState(int i) {
        // Sublocation 1 highlights the first button and 2 highlights the second; any other value
        // leaves both buttons plain.
        sublocationButtons[0].GetComponent<UIButton>().normalSprite = i == 1 ? "main_batton_active" : "main_batton";
        sublocationButtons[1].GetComponent<UIButton>().normalSprite = i == 2 ? "main_batton_active" : "main_batton";
    }

    public void UpdateSublocationButtons(int locationId, int subLocation) {
        // The box timer is shown only in location 0.
        boxTimer.gameObject.SetActive(locationId == 0);

        // Both buttons appear only once the character numbered MAX_LEVEL[locationId] − 5 has been
        // unlocked.
        sublocationButtons[0].SetActive(Account.UnlockedCharacters.Contains(Account.MAX_LEVEL[locationId] - 5));
        sublocationButtons[1].SetActive(Account.UnlockedCharacters.Contains(Account.MAX_LEVEL[locationId] - 5));

        // Location ids outside 0–2 keep the icons set by the previous call.
        switch (locationId) {
            case 0:
            sublocationButtons[0].transform.Find("Sprite").GetComponent<UISprite>().spriteName = "school_batton";
            sublocationButtons[1].transform.Find("Sprite").GetComponent<UISprite>().spriteName = "class_icon";
            break;
            case 1:
            sublocationButtons[0].transform.Find("Sprite").GetComponent<UISprite>().spriteName = "sofa_icon";
            sublocationButtons[1].transform.Find("Sprite").GetComponent<UISprite>().spriteName = "house_icon";
            break;
            case 2:
            sublocationButtons[0].transform.Find("Sprite").GetComponent<UISprite>().spriteName = "cafe_icon";
            sublocationButtons[1].transform.Find("Sprite").GetComponent<UISprite>().spriteName = "sky_buildings_icon";
            break;
        }
        UpdateSublocationButtonsState(subLocation);
    }

    public void OnPreviewCharacter(GameObject sender) {
        if (characterPreviewWindow.activeSelf) {
            characterPreviewWindow.SetActive(false);
        } else {
            characterPreviewWindow.SetActive(true);
            var index = int.Parse(sender.name.Substring(sender.name.LastIndexOf("-") + 1));
            var icon = characterPreviewWindow.transform.Find("Background/CharIcon").gameObject.GetComponent<UISprite>();
            // Here index is zero-based: index 13 uses atlas 13/12 = 1, sprite "char-14" and text
            // keys ending in 14.
            icon.atlas = charAtlases[Mathf.FloorToInt((float)index / 12)] as INGUIAtlas;
            icon.spriteName = "char-" + (index + 1);
            // The icon is drawn at 1.4 times its atlas size, and its aspect ratio is set to match
            // the atlas sprite.
            icon.SetDimensions((int)(icon.GetAtlasSprite().width * 1.4f), (int)(icon.GetAtlasSprite().height * 1.4f));
            icon.aspectRatio = (float)icon.GetAtlasSprite().width / icon.GetAtlasSprite().height;
            characterPreviewWindow.transform.Find("Background/TitleLabel").gameObject.GetComponent<UILabel>().text = I18n.GetString(string.Format("ui.char_title_{0}", index + 1));
            characterPreviewWindow.transform.Find("Background/DescriptionLabel").gameObject.GetComponent<UILabel>().text = I18n.GetString(string.Format("ui.char_desc_{0}", index + 1));
            TweenWindow(characterPreviewWindow);
        }
        Sounds.Instance().ClickButton();
    }

    public void OnUnlockedCharWindow(int level, int locationId) {
        // Closing the window also checks whether the game is finished: when the unlocked count
        // equals MAX_LEVEL[2], the game-passed message follows.
        if (unlockedCharWindow.activeSelf) {
            unlockedCharWindow.SetActive(false);
            Sounds.Instance().ClickButton();

            var maxLevel = Account.MAX_LEVEL[2];
            if (Account.UnlockedCharacters.Count == maxLevel) {
                ShowGamePassedWindow();
            }
        } else {
            unlockedCharWindow.SetActive(true);

            var icon = unlockedCharWindow.transform.Find("Background/CharIcon").gameObject.GetComponent<UISprite>();
            icon.atlas = charAtlases[locationId] as INGUIAtlas;
            // Here level is one-based, unlike the index in OnPreviewCharacter.
            icon.spriteName = "char-" + level;
            icon.SetDimensions(icon.GetAtlasSprite().width, icon.GetAtlasSprite().height);
            icon.aspectRatio = (float)icon.GetAtlasSprite().width / icon.GetAtlasSprite().height;

            unlockedCharWindow.transform.Find("Background/TitleLabel").gameObject.GetComponent<UILabel>().text = I18n.GetString(string.Format("ui.char_title_{0}", level));
            TweenWindow(unlockedCharWindow);

            // The bar shows the six-character group that contains level. Level 9 gives
            // currentSprite 2, so points 1–3 are lit and the icons are char-7 to char-12, with
            // char-10 to char-12 drawn as dark translucent silhouettes.
            var currentSprite = (level - 1) % 6;
            for (var i = 0; i < 6; i++) {
                unlockedCharWindow.transform.Find(string.Format("Background/ProgressBar/Point{0}", i + 1)).GetComponent<UISprite>().spriteName = i <= currentSprite ?  "active_circle_bar" : "circle_bar";

                var charIcon = unlockedCharWindow.transform.Find(string.Format("Background/ProgressBar/Char{0}", i + 1)).GetComponent<UISprite>();
                charIcon.atlas = Instance().charAtlases[locationId] as INGUIAtlas;
                charIcon.spriteName = "char-" + (Mathf.FloorToInt((level - 1) / (float)6) * 6 + i + 1);
                charIcon.aspectRatio = (float)charIcon.GetAtlasSprite().width / charIcon.GetAtlasSprite().height;
                charIcon.MakePixelPerfect();
                // Wide sprites get height 100 and all others get 150, applied after
                // MakePixelPerfect sets the native size.
                charIcon.height = charIcon.aspectRatio > 1 ? 100 : 150;

                charIcon.color = i <= currentSprite ? new Color(1.0f, 1.0f, 1.0f, 1.0f) : new Color(0, 0, 0, 0.42745098f);
            }

            string spriteName = string.Empty;
            switch (locationId) {
                case 0:
                // Levels up to 12 are used as they are, and higher levels are reduced mod 12; a
                // result of 6 or less picks the first sublocation icon. For example, level 9 gives
                // the second icon, and level 15 reduces to 3 and gives the first.
                spriteName = ((level <= 12 ? level % 13 : level % 12 % 13) <= 6) ?
                    "school_batton" : "class_icon";
                break;
                case 1:
                spriteName = ((level <= 12 ? level % 13 : level % 12 % 13) <= 6) ?
                    "sofa_icon" : "house_icon";
                break;
                case 2:
                spriteName = ((level <= 12 ? level % 13 : level % 12 % 13) <= 6) ?
                    "cafe_icon" : "sky_buildings_icon";
                break;
            }
            unlockedCharWindow.transform.Find("Background/ProgressBar/LocIconBg/LocIcon").GetComponent<UISprite>().spriteName = spriteName;
        }
    }

    public void OnPremiumShopButton()
    {
        premiumShop.SetActive(!premiumShop.activeSelf);
        premiumShop.GetComponentInChildren<UIScrollView>(true).ResetPosition();
        premiumShop.transform.localScale = new Vector3(0.8f, 0.8f, 0);
        if (premiumShop.activeSelf)
        {
            var tween = premiumShop.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        Sounds.Instance().ClickButton();
    }

    public void OnSettingsButton()
    {
        settingsWindow.SetActive(!settingsWindow.activeSelf);
        settingsWindow.transform.localScale = new Vector3(0.8f, 0.8f, 0);
        if (settingsWindow.activeSelf)
        {
            var tween = settingsWindow.GetComponent<TweenScale>();
            tween.ResetToBeginning();
            tween.PlayForward();
        }
        Sounds.Instance().ClickButton();
    }

    public void OnMissionsWindow() {
        AdsController.Instance().ShowAds();
        missionsButtonExclMark.SetActive(false);
        missionWindow.SetActive(!missionWindow.activeSelf);
        Sounds.Instance().ClickButton();
        TweenWindow(missionWindow);
    }

    public void OnTooManyCharsWindow() {
        // tooManyCharsWindow is shared by this method, OnPurchaseSuccess and ShowGamePassedWindow,
        // each setting its own title. All three toggle the window, so calling one while it is open
        // closes it.
        tooManyCharsWindow.transform.Find("Background/TitleLabel").GetComponent<UILabel>().text = I18n.GetString("ui.not_enough_space");
        tooManyCharsWindow.SetActive(!tooManyCharsWindow.activeSelf);
        Sounds.Instance().ClickButton();
        TweenWindow(tooManyCharsWindow);
    }

    public void OnPopupNoCharsInLoc() {
        // Uses continueEvolutionWindow with its own message; like the handlers above, it toggles.
        continueEvolutionWindow.transform.Find("Background/TitleLabel").GetComponent<UILabel>().text = I18n.GetString("ui.no_chars_in_location");
        continueEvolutionWindow.SetActive(!continueEvolutionWindow.activeSelf);
        Sounds.Instance().ClickButton();
        TweenWindow(continueEvolutionWindow);
    }

    public void OnPurchaseSuccess() {
        tooManyCharsWindow.transform.Find("Background/TitleLabel").GetComponent<UILabel>().text = I18n.GetString("ui.donation_thanks");
        tooManyCharsWindow.SetActive(!tooManyCharsWindow.activeSelf);
        Sounds.Instance().ClickButton();
        TweenWindow(tooManyCharsWindow);
    }

    public void OnPiggiBank() {
        // Toggles with no tween or click sound; pressing Escape closes it by claiming the reward.
        piggiBank.SetActive(!piggiBank.activeSelf);
    }

    public void NotEnoughCoins()
    {
        // OnPremiumShopButton toggles, so it is called only when the shop is closed; the scroll
        // view is reset in either case.
        if (!premiumShop.activeSelf) {
            OnPremiumShopButton();
        }
        premiumShop.GetComponentInChildren<UIScrollView>().ResetPosition();
    }
        
    private void OnBoxSpawnTimer(float current, float total) {
        // The fill falls as current grows; for example, current 30 of total 120 gives 0.75.
        boxTimer.fillAmount = 1.0f - current/total;
    }

    private void OnDoubleCoinsTimer(float current, float total) {
        // At zero or below the icon is hidden; otherwise it shows the remaining share, so 45 of 60
        // gives 0.75.
        if (current <= 0) {
            doubleCoinsIcon.gameObject.SetActive(false);
        } else {
            doubleCoinsIcon.gameObject.SetActive(true);
            doubleCoinsIcon.fillAmount = current/total;
        }
    }

    public void ConfirmPrivacyPolicyWindow() {
        privacyPolicyWindow.SetActive(false);
    }

    public void ShowGamePassedWindow() {
        tooManyCharsWindow.transform.Find("Background/TitleLabel").GetComponent<UILabel>().text = I18n.GetString("ui.game_passed");
        tooManyCharsWindow.SetActive(!tooManyCharsWindow.activeSelf);
        Sounds.Instance().ClickButton();
        TweenWindow(tooManyCharsWindow);
    }
}
