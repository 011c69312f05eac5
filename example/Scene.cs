// The host's part of the scene: builds in code, inactive, every object that the game's scripts look up, wires
// them as the Unity scene would, then switches them on. The art is missing: sprites use the blank atlas.
using System;
using UnityEngine;

public static class Scene
{
    /// <summary>
    /// Makes a named object under parent with the given components. A root object is switched off
    /// before its components go on, so nothing under it gets Awake or OnEnable while Build is still
    /// setting fields. A child stays on itself and is off only through its root.
    /// </summary>
    static GameObject Node(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name);
        if (parent == null)
            go.SetActive(false);
        else
            go.transform.parent = parent;
        foreach (var type in components)
            go.AddComponent(type);
        return go;
    }

    static GameObject Window(string name, Transform parent, params Type[] components)
    {
        var go = Node(name, parent, components);
        // Its scale tween starts disabled, so it plays only when the game starts it.
        go.AddComponent<TweenScale>().enabled = false;
        // Switched off itself, so the window stays hidden after its root is switched on.
        go.SetActive(false);
        return go;
    }

    static UILabel Label(string name, Transform parent, string key = null)
    {
        var label = Node(name, parent, typeof(UILabel)).GetComponent<UILabel>();
        // The key is set while the root is still off, so it is in place before the LabelI18n
        // script gets Awake.
        if (key != null)
            label.gameObject.AddComponent<LabelI18n>().key = key;
        return label;
    }

    static UISprite Sprite(string name, Transform parent, string spriteName = null)
    {
        var sprite = Node(name, parent, typeof(UISprite)).GetComponent<UISprite>();
        // Null when no sprite name is given.
        sprite.spriteName = spriteName;
        return sprite;
    }

    static GameObject Inactive(GameObject go)
    {
        // Only this object is switched off; it stays hidden when its root is switched on.
        go.SetActive(false);
        return go;
    }

    // Builds the scene and switches it on; the game then runs by Engine.Step.
    public static void Build()
    {
        // A template root that Build never switches on, so scripts on the Character and coin
        // templates do not run on the templates themselves.
        var prefabs = Node("Prefabs", null).transform;
        var coins = Label("CoinsAboveUnit", prefabs);
        // When no Resources file of that path exists, Resources.Load returns the object registered
        // here, so loading "UI/CoinsAboveUnit" gives this label's object.
        Resources.Register("UI/CoinsAboveUnit", coins.gameObject);

        var character = Node("Character", prefabs, typeof(UISprite), typeof(TweenScale), typeof(TweenPosition), typeof(UIDragObject));
        // The Character script's sprite, amount label and two tweens are wired from the components
        // added just above.
        var c = character.AddComponent<Character>();
        c.sprite = character.GetComponent<UISprite>();
        // 200 by 200; SetDimensions also makes the aspect ratio 1.
        c.sprite.SetDimensions(200, 200);
        c.amountLabel = Label("AmountLabel", character.transform);
        c.tweenScale = character.GetComponent<TweenScale>();
        // Scales up by a tenth over 0.1 seconds; disabled so it waits to be started.
        c.tweenScale.to = new Vector3(1.1f, 1.1f, 1f);
        c.tweenScale.duration = 0.1f;
        c.tweenScale.enabled = false;
        c.tweenPosition = character.GetComponent<TweenPosition>();
        c.tweenPosition.enabled = false;

        // The second root. The whole UI hangs under it and comes on at once at the end of Build.
        var uiRoot = Node("UIRoot", null, typeof(UIRoot));
        var field = Node("Field", uiRoot.transform, typeof(TweenPosition)).GetComponent<TweenPosition>();
        // The field's position tween starts disabled; GameController gets it as playField below.
        field.enabled = false;

        // The HUD object is also h.rootHUD, and every window below is a descendant of it.
        var hudObject = Node("HUD", uiRoot.transform, typeof(UIWidget));
        var h = hudObject.AddComponent<HUD>();
        var hud = hudObject.transform;
        h.rootHUD = hudObject;
        h.coinsLabel = Label("CoinsLabel", hud);
        h.coinsIncomeLabel = Label("IncomeLabel", hud);
        h.nekosLabel = Label("NekosLabel", hud);
        h.boxTimer = Sprite("BoxTimer", hud, "box_timer");
        h.doubleCoinsIcon = Sprite("DoubleCoinsIcon", hud, "double_coins");
        h.fpsLabel = Label("FpsLabel", hud);
        // Three blank atlases fill charAtlases.
        h.charAtlases = new UnityEngine.Object[] { new UIPlaceholderAtlas(), new UIPlaceholderAtlas(), new UIPlaceholderAtlas() };

        h.mapButton = Sprite("MapButton", hud, "map_button").gameObject;
        h.premiumShopButton = Sprite("PremiumShopButton", hud, "premium_button").gameObject;
        h.boostersButton = Sprite("BoostersButton", hud, "boosters_button").gameObject;
        h.characterTreeButton = Sprite("CharacterTreeButton", hud, "tree_button").gameObject;
        h.buyCharacterButton = Sprite("BuyCharacterButton", hud, "shop_button").gameObject;
        // The exclamation marks start switched off, each under its own button.
        h.buyCharacterButtonExclMark = Inactive(Sprite("ExclMark", h.buyCharacterButton.transform, "excl_mark").gameObject);
        h.mapButtonExclMark = Inactive(Sprite("ExclMark", h.mapButton.transform, "excl_mark").gameObject);
        h.boostersButtonExclMark = Inactive(Sprite("ExclMark", h.boostersButton.transform, "excl_mark").gameObject);
        // The missions button is kept in no field; only its ExclMark is.
        var missionsButton = Sprite("MissionsButton", hud, "missions_button").gameObject;
        h.missionsButtonExclMark = Inactive(Sprite("ExclMark", missionsButton.transform, "excl_mark").gameObject);

        h.sublocationButtons = new GameObject[2];
        // Two sublocation buttons, Sublocation-1 and Sublocation-2, each with a child Sprite that
        // has no sprite name.
        for (int i = 0; i < 2; i++)
        {
            h.sublocationButtons[i] = Node("Sublocation-" + (i + 1), hud, typeof(UIButton));
            Sprite("Sprite", h.sublocationButtons[i].transform);
        }

        // character shop: the first item, the window clones the others
        h.buyCharacterWindow = Window("CharacterShopWindow", hud, typeof(CharacterShopWindow));
        var shop = Node("Background", h.buyCharacterWindow.transform).transform;
        Label("TitleLabel", shop, "ui.char_shop_title");
        // One shop item, Item-0, sits inside PanelItems. Its children carry the -0 suffix where
        // the name has one, and the ads buy button starts off.
        var item = Node("Item-0", Node("PanelItems", shop, typeof(UIScrollView)).transform, typeof(UIWidget)).transform;
        Label("PriceLabel", Node("ButtonBuy-0", item).transform);
        Inactive(Node("ButtonBuy-ads-0", item));
        Label("NameLabel", item);
        Label("IncomLabel", item);
        Sprite("CharIcon", Node("PortraitBg", item).transform);
        Label("BoughtAmountLabel", item);

        h.characterTreeWindow = Window("CharacterTreeWindow", hud);
        var tree = Node("Background", h.characterTreeWindow.transform).transform;
        var container = Node("Container", tree, typeof(UIScrollView));
        // 36 tree items, Item-0 to Item-35. Item i shows sprite char-(i+1), so Item-0 shows
        // char-1, and each item has a collider and a QuestionMark sprite.
        for (int i = 0; i < 36; i++)
        {
            var treeItem = Node("Item-" + i, container.transform, typeof(BoxCollider)).transform;
            Sprite("CharIcon", treeItem, "char-" + (i + 1));
            Sprite("QuestionMark", treeItem, "question_mark");
        }
        // The script is added after its items exist, and its container and three title labels are
        // set before the root comes on.
        var treeWindow = h.characterTreeWindow.AddComponent<CharacterTreeWindow>();
        treeWindow.container = container;
        treeWindow.titleLabels = new[] { Label("TitleLabel-1", tree), Label("TitleLabel-2", tree), Label("TitleLabel-3", tree) };

        h.characterPreviewWindow = Window("CharacterPreviewWindow", hud);
        var preview = Node("Background", h.characterPreviewWindow.transform).transform;
        Sprite("CharIcon", preview);
        Label("TitleLabel", preview);
        Label("DescriptionLabel", preview);

        h.mapWindow = Window("MapWindow", hud);
        var m = h.mapWindow.AddComponent<MapWindow>();
        Label("TitleLabel", h.mapWindow.transform, "ui.map_title");
        m.buttonIcons = new UISprite[3];
        // The three location icons, Location-0 to Location-2, all start as closedmap.
        for (int i = 0; i < 3; i++)
            m.buttonIcons[i] = Sprite("Location-" + i, h.mapWindow.transform, "closedmap");
        Label("Label", Node("ButtonMissions", h.mapWindow.transform).transform, "ui.missions_title");
        // BuyLocationWindow hangs under the HUD, not under MapWindow, so showing it does not need
        // the map window on; MapWindow reaches it through buyLocationWindow.
        m.buyLocationWindow = Window("BuyLocationWindow", hud);
        m.buyLocationWindowDescLabel = Label("DescLabel", m.buyLocationWindow.transform);
        m.buyLocationWindowPriceLabel = Label("PriceLabel", m.buyLocationWindow.transform);
        m.locationIconSprite = Sprite("LocationIcon", m.buyLocationWindow.transform);
        Label("ButtonBuy", m.buyLocationWindow.transform, "ui.buy_location_button");

        h.premiumShop = Window("PremiumShop", hud);
        var p = h.premiumShop.AddComponent<PremiumShop>();
        // The premium shop contents sit in Background/Panel, a scroll view.
        var premium = Node("Panel", Node("Background", h.premiumShop.transform).transform, typeof(UIScrollView)).transform;
        Label("TitleLabel", premium, "ui.premiumstore_title");
        p.gold1 = Label("Gold1", premium);
        p.gold2 = Label("Gold2", premium);
        p.gold3 = Label("Gold3", premium);
        p.gold1Price = Label("Gold1Price", premium);
        p.gold2Price = Label("Gold2Price", premium);
        p.gold3Price = Label("Gold3Price", premium);
        p.turnOffAdsPrice = Label("TurnOffAdsPrice", premium);
        // FasterBoxButton and PiggiBankButton each get a collider, a UIButton, and a price label,
        // price icon and description.
        var fasterBox = Node("FasterBoxButton", premium, typeof(BoxCollider), typeof(UIButton)).transform;
        p.fasterBoxPrice = Label("PriceLabel", fasterBox);
        p.fasterBoxPriceIcon = Sprite("PriceIcon", fasterBox);
        p.fasterBoxDesc = Label("DescLabel", fasterBox);
        var piggiBankButton = Node("PiggiBankButton", premium, typeof(BoxCollider), typeof(UIButton)).transform;
        p.piggiBankPrice = Label("PriceLabel", piggiBankButton);
        p.piggiBankPriceIcon = Sprite("PriceIcon", piggiBankButton);
        p.piggiBankDesc = Label("DescLabel", piggiBankButton);

        h.nextLocationDialog = Window("NextLocationDialog", hud);
        var ask = h.nextLocationDialog.AddComponent<AskNextLocationWindow>();
        Label("TitleLabel", h.nextLocationDialog.transform, "ui.asknextlocation_title");
        ask.buttonLabels = new UILabel[2];
        ask.buttonIcons = new UISprite[2];
        // Two buttons, Button-1 and Button-2, each with a Label and an Icon that starts as coin.
        for (int i = 0; i < 2; i++)
        {
            var button = Node("Button-" + (i + 1), h.nextLocationDialog.transform).transform;
            ask.buttonLabels[i] = Label("Label", button);
            ask.buttonIcons[i] = Sprite("Icon", button, "coin");
        }
        // The dialog gets the MapWindow script made above.
        ask.map = m;

        h.unlockedCharWindow = Window("UnlockedCharWindow", hud);
        var unlocked = Node("Background", h.unlockedCharWindow.transform).transform;
        Label("Header", unlocked, "ui.unlocked_char_title");
        Sprite("CharIcon", unlocked);
        Label("TitleLabel", unlocked);
        var progress = Node("ProgressBar", unlocked).transform;
        // Point1 to Point6 and Char1 to Char6 are interleaved in that order under ProgressBar.
        for (int i = 1; i <= 6; i++)
        {
            Sprite("Point" + i, progress);
            Sprite("Char" + i, progress);
        }
        // LocIconBg and its LocIcon come last under ProgressBar.
        Sprite("LocIcon", Node("LocIconBg", progress).transform);

        h.missionWindow = Window("MissionsWindow", hud);
        var w = h.missionWindow.AddComponent<MissionsWindow>();
        var missions = h.missionWindow.transform;
        Label("TitleLabel", missions, "ui.missions_title");
        w.missionsList = Node("MissionsList", missions);
        // Labels Mission1 to Mission3, keyed ui.mission_1 to ui.mission_3.
        for (int i = 1; i <= 3; i++)
            Label("Mission" + i, w.missionsList.transform, "ui.mission_" + i);
        w.gold1 = Label("Gold1", w.missionsList.transform);
        w.gold2 = Label("Gold2", w.missionsList.transform);
        w.gold3 = Label("Gold3", w.missionsList.transform);
        // MissionInProgress starts off, which hides its road, cars, time label and ads and collect
        // buttons while it stays off.
        w.missionInProgress = Inactive(Node("MissionInProgress", missions));
        var panel = Node("MissionInProgressPanel", w.missionInProgress.transform).transform;
        var road = Node("Road", panel, typeof(UITexture), typeof(ScrollUVcs));
        // The road's UV scroll and the Car's position tween start disabled.
        road.GetComponent<ScrollUVcs>().enabled = false;
        Node("Car", panel, typeof(UITexture), typeof(TweenPosition)).GetComponent<TweenPosition>().enabled = false;
        Node("Car2", panel, typeof(UITexture));
        w.timeLabel = Label("TimeLabel", w.missionInProgress.transform);
        w.missionAdsButton = Label("AdsButton", w.missionInProgress.transform, "ui.missions_ads").gameObject;
        w.missionCollectButton = Label("CollectButton", w.missionInProgress.transform, "ui.missions_collect").gameObject;
        // The reward screen is a window inside MissionsWindow, with gold, neko and box reward
        // labels.
        w.rewardScreen = Window("RewardScreen", missions);
        w.rewardGold = Label("RewardGold", w.rewardScreen.transform);
        w.rewardNeko = Label("RewardNeko", w.rewardScreen.transform);
        w.rewardBox = Label("RewardBox", w.rewardScreen.transform);

        // These two windows hold only a title label with no key.
        h.tooManyCharsWindow = Window("TooManyCharsWindow", hud);
        Label("TitleLabel", Node("Background", h.tooManyCharsWindow.transform).transform);
        h.continueEvolutionWindow = Window("ContinueEvolutionWindow", hud);
        Label("TitleLabel", Node("Background", h.continueEvolutionWindow.transform).transform);

        h.piggiBank = Window("PiggiBank", hud);
        var piggi = h.piggiBank.AddComponent<PiggiBankWindow>();
        Label("TitleLabel", h.piggiBank.transform, "ui.piggibank_title");
        piggi.timeLabel = Label("TimeLabel", h.piggiBank.transform);
        piggi.goldLabel = Label("GoldLabel", h.piggiBank.transform);
        // The collect and double buttons are plain labels that no field keeps.
        Label("CollectButton", h.piggiBank.transform, "ui.piggibank_collect");
        Label("DoubleButton", h.piggiBank.transform, "ui.piggibank_double");

        h.settingsWindow = Window("SettingsWindow", hud);
        var s = h.settingsWindow.AddComponent<SettingsWindow>();
        var settings = h.settingsWindow.transform;
        Label("TitleLabel", settings, "ui.settings_title");
        Label("MusicTitle", settings, "ui.settings_music");
        s.musicButtonLabel = Label("MusicLabel", settings);
        Label("SoundTitle", settings, "ui.settings_sound");
        s.soundButtonLabel = Label("SoundLabel", settings);
        Label("NotificationsTitle", settings, "ui.settings_notifications");
        s.notificationsButtonLabel = Label("NotificationsLabel", settings);
        // Only the restore button is kept as an object; the other settings rows are title and
        // value labels.
        s.restoreButton = Label("RestoreButton", settings, "ui.settings_restore").gameObject;

        h.privacyPolicyWindow = Window("PrivacyPolicyWindow", hud);
        Label("TextLabel", h.privacyPolicyWindow.transform, "ui.privacy_policy_text");
        Label("AcceptButton", h.privacyPolicyWindow.transform, "ui.accept");

        // Tutorial hangs under UIRoot and comes on with it; both hands start off.
        var tutorial = Node("Tutorial", uiRoot.transform).AddComponent<Tutorial>();
        tutorial.handClick = Inactive(Sprite("HandClick", tutorial.transform, "hand").gameObject);
        tutorial.handDrag = Inactive(Node("HandDrag", tutorial.transform, typeof(UISprite), typeof(TweenTransform)));

        // The third root, switched off like the others. AdsController and IAPManager go on in
        // Node, before Sounds and GameController.
        var gameController = Node("GameController", null, typeof(AdsController), typeof(IAPManager));
        var sounds = gameController.AddComponent<Sounds>();
        // Each clip is made only from a name.
        sounds.music = new AudioClip("music");
        sounds.clickBox = new AudioClip("click_box");
        sounds.clickButton = new AudioClip("click_button");
        sounds.charEvolution = new AudioClip("char_evolution");
        sounds.buySuccess = new AudioClip("buy_success");
        sounds.buyFail = new AudioClip("buy_fail");
        sounds.startMission = new AudioClip("start_mission");
        // Two clips for clicking a character.
        sounds.clickCharacter = new[] { new AudioClip("click_char_1"), new AudioClip("click_char_2") };
        // GameController goes on last, and its IAP manager, character template and play field are
        // set before it comes on.
        var g = gameController.AddComponent<GameController>();
        g.iapManager = gameController.GetComponent<IAPManager>();
        g.characterPrefab = character;
        g.playField = field;

        // UIRoot comes on before GameController, so every UI script gets Awake and OnEnable first.
        // Start waits for the first Engine.Step, which Host.Start runs next.
        uiRoot.SetActive(true);
        gameController.SetActive(true);
    }
}
