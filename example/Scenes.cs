// Builds the game's two scenes in code, as Unity's loader builds them from the scene files: the objects and
// components the scripts look up, with their serialized fields set by reflection.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using LocalNotifications;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The one level count for both scenes: the level buttons of the UI scene and the LevelN
    /// objects and level times of the level scene.
    /// </summary>
    public const int LevelCount = 10;
    /// <summary>
    /// Both stores get their own copy of this list through ToList.
    /// </summary>
    public static readonly string[] Skus = { "com.example.racing.noads", "com.example.racing.hero2" };

    public static void Register()
    {
        Engine.RegisterScene("UI_Scene", BuildUIScene);
        Engine.RegisterScene("Demo2_light", BuildLevelScene);
    }

    static void BuildUIScene()
    {
        // userHeroUnlockMeta has four entries, one per hero object made under UserHeroesRepo
        // below; the first is open and the others need 500 virtual currency, a purchase, or the
        // level-based value 3.
        Set(Make("UserHeroController").AddComponent<UserHeroController>(), new Dictionary<string, object> {
            { "userStats", new UserHeroStats[4] },
            { "userHeroUnlockMeta", new[] {
                new UserHeroMetadata { isLocked = false },
                new UserHeroMetadata { isLocked = true, unlockCriteria = HeroUnlockCriteria.VirtualCurrency, primaryUnlockValue = 500 },
                new UserHeroMetadata { isLocked = true, unlockCriteria = HeroUnlockCriteria.IAP, primaryUnlockValue = 1 },
                new UserHeroMetadata { isLocked = true, unlockCriteria = HeroUnlockCriteria.LevelBased, primaryUnlockValue = 3 } } } });

        GameObject audio = Make("AudioManager");
        // The two sources on one object are told apart only by the field each is assigned to, not
        // by their order.
        AudioSource music = audio.AddComponent<AudioSource>();
        AudioSource sfx = audio.AddComponent<AudioSource>();
        Set(audio.AddComponent<AudioManager>(), new Dictionary<string, object> {
            { "musicSource", music }, { "sfxSource", sfx }, { "buttonClip", Art<AudioClip>("button_click") },
            { "levelButtonClip", Art<AudioClip>("level_button") }, { "gameOverClip", Art<AudioClip>("game_over") },
            { "gameCompleteClip", Art<AudioClip>("game_complete") }, { "menuBGClip", Art<AudioClip>("menu_music") },
            { "gamePlayBGClip", Art<AudioClip>("gameplay_music") } });

        Set(Make("IAPController").AddComponent<IAPController>(), new Dictionary<string, object> {
            { "androidSecretKey", "example-base64-public-key" }, { "androidSKU", Skus.ToList() }, { "iosProductID", Skus.ToList() } });
        Set(Make("AdsManager").AddComponent<AdsManager>(), new Dictionary<string, object> {
            { "bannerID", "ca-app-pub-XXXXXXXXXXXXXXXX/banner" }, { "videoInterstitialID", "ca-app-pub-XXXXXXXXXXXXXXXX/video" },
            { "rewardedVideoID", "ca-app-pub-XXXXXXXXXXXXXXXX/rewarded" }, { "bannerPosition", AdsPosition.Bottom } });
        Set(Make("RateUs").AddComponent<RateUs>(), new Dictionary<string, object> { { "androidAppID", "com.example.racing" } });
        // The key "localNotifiactions" is spelled as the field is; Set looks fields up by exact
        // name.
        Set(Make("LocalNotificationManager").AddComponent<LocalNotificationManager>(), new Dictionary<string, object> {
            { "icon", Art<Texture2D>("notification_picture") },
            { "localNotifiactions", new List<LocalNotificationModel> {
                new LocalNotificationModel { title = "Your car is waiting", message = "Come back and race!", timeDelayInSeconds = 3600 },
                new LocalNotificationModel { title = "Free cash", message = "Watch a video for free cash", timeDelayInSeconds = 86400,
                    useCustomParams = true, customParams = new LocalNotificationSettings { isVibrationEnabled = true, soundName = "engine", iconName = "ic_car" } } } } });

        GameObject camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        GameObject heroes = Make("UserHeroesRepo");
        // The tag is how this repository object is found; its four children match the four unlock
        // entries above.
        heroes.tag = "UserHeroesRepo";
        for (int i = 1; i <= 4; i++)
        {
            Make("Hero" + i, heroes.transform);
        }

        // The persistent canvas: every panel starts active, and UIManager.Start hides all but the main menu.
        GameObject canvas = Make("Canvas");
        // UIManager and GenericPopup share the canvas, so popups, which GenericPopup.Create
        // instantiates under its own transform, appear under Canvas.
        canvas.AddComponent<Canvas>();
        UIManager ui = canvas.AddComponent<UIManager>();
        GenericPopup popups = canvas.AddComponent<GenericPopup>();
        // The cash label sits on the canvas itself, not in a panel, so hiding panels never hides
        // it; it starts empty and is handed to UIManager as cashText below.
        Text cash = Label("Cash", canvas.transform, "");

        GameObject mainMenu = Make("MainMenu", canvas.transform);
        // Listeners bind to the ui instance now; its fields are filled later, which matters only
        // once a button is clicked.
        MenuButton("Play", mainMenu, ui.OnMainMenuPlayNextClicked);
        MenuButton("MoreGames", mainMenu, ui.OnMainMenuMoreGamesClicked);
        MenuButton("EarnCash", mainMenu, ui.OnMainMenuEarnCashClicked);
        MenuButton("RateUs", mainMenu, ui.OnMainMenuRateUsClicked);
        MenuButton("LikeUs", mainMenu, ui.OnMainMenuLikeUsClicked);
        MenuButton("NoAds", mainMenu, ui.OnNoAdsClicked);
        // The Restore button is flagged for Apple only; whether it hides depends on
        // PlatformSpecificButton.
        Set(MenuButton("Restore", mainMenu, ui.OnRestoreClicked).gameObject.AddComponent<PlatformSpecificButton>(),
            new Dictionary<string, object> { { "enableAndroid", false }, { "enableApple", true } });

        GameObject heroMenu = Make("HeroMenu", canvas.transform);
        UserHeroSelection selection = heroMenu.AddComponent<UserHeroSelection>();
        MenuButton("PreviousHero", heroMenu, selection.OnPreviousHeroClicked);
        MenuButton("NextHero", heroMenu, selection.OnNextHeroClicked);
        Button select = MenuButton("Select", heroMenu, ui.OnUserHeroSelectionNextClicked);
        Button unlock = MenuButton("Unlock", heroMenu, selection.OnHeroUnlockClicked);
        MenuButton("Back", heroMenu, ui.OnUserHeroSelectionBackClicked);
        // unlockButton takes the GameObject and selectButton the Button component, matching the
        // types of those two fields.
        Set(selection, new Dictionary<string, object> { { "unlockButton", unlock.gameObject }, { "selectButton", select } });

        GameObject levelsMenu = Make("LevelsMenu", canvas.transform);
        // Empty container; InitLevels fills it with LevelCount copies of the level prefab through
        // levelsParent.
        GameObject levels = Make("Levels", levelsMenu.transform);
        MenuButton("Back", levelsMenu, ui.OnLevelsMenuBackClicked);

        GameObject paused = Make("PausedMenu", canvas.transform);
        MenuButton("Resume", paused, ui.OnPauseMenuResumeClicked);
        GameObject clear = Make("LevelClearMenu", canvas.transform);
        MenuButton("PlayNext", clear, ui.OnLevelClearPlayNextClicked);
        GameObject gameOver = Make("GameOverMenu", canvas.transform);
        MenuButton("ExtraTime", gameOver, ui.OnExtraTimeClicked);
        // Each of the three panels gets its own Restart and MainMenu; Program.Click tells these
        // same-named buttons apart only by which panel is active.
        foreach (GameObject panel in new[] { paused, clear, gameOver })
        {
            MenuButton("Restart", panel, ui.OnLevelRestartClicked);
            MenuButton("MainMenu", panel, ui.OnMainMenuClicked);
        }
        GameObject hud = Make("GamePlayMenu", canvas.transform);
        MenuButton("Pause", hud, ui.OnPauseGameClicked);
        GameObject loading = Make("LoadingPanel", canvas.transform);
        Label("Text", loading.transform, "Loading...");

        // Components added after MakePrefab still go on the prefab, since the same object is
        // returned.
        GameObject levelPrefab = Engine.MakePrefab(Make("Level"));
        levelPrefab.AddComponent<Image>();
        LevelView levelView = levelPrefab.AddComponent<LevelView>();
        levelPrefab.AddComponent<Button>().onClick.AddListener(levelView.OnLevelSelected);
        // The caption is the prefab's first child, where Program.Label reads a button's caption,
        // so level buttons can be clicked by their caption text.
        Set(levelView, new Dictionary<string, object> { { "levelNumberLabel", Label("Label", levelPrefab.transform, "") },
            { "lockSprite", Art<Sprite>("level_locked") }, { "unlockSprite", Art<Sprite>("level_open") } });

        GameObject popupPrefab = Engine.MakePrefab(Make("Popup"));
        Label("Title", popupPrefab.transform, "");
        Label("Message", popupPrefab.transform, "");
        // The child order Title, Message, Button1, Button2, each button with its label as child 0,
        // is the layout GenericPopup.Create reads by index; reordering these breaks every popup.
        for (int i = 1; i <= 2; i++)
        {
            Label("Label", Make("Button" + i, popupPrefab.transform).AddComponent<Button>().transform, "");
        }
        Set(popups, new Dictionary<string, object> { { "popupPrefab", popupPrefab } });

        // Set fills these by reflection, and they must be in place before InitLevels runs, because
        // it reads numberOfLevels, levelPrefab and levelsParent.
        Set(ui, new Dictionary<string, object> {
            { "mainMenu", mainMenu }, { "userHeroSelectionMenu", heroMenu }, { "levelsMenu", levelsMenu }, { "gamePausedMenu", paused },
            { "levelClearMenu", clear }, { "gameOverMenu", gameOver }, { "gamePlayMenu", hud }, { "loadingPanel", loading },
            { "numberOfLevels", LevelCount }, { "levelPrefab", levelPrefab }, { "levelsParent", levels.transform }, { "cashText", cash } });
        // The editor's "Init Levels" menu made the level buttons, and the scene file keeps them.
        typeof(UIManager).GetMethod("InitLevels", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(ui, null);
    }

    static void BuildLevelScene()
    {
        GameObject camera = Make("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.AddComponent<RCC_Camera>();

        GameObject hud = Make("HUD");
        Text timer = Label("TimerLabel", hud.transform, "");
        string[] controls = { "Brake", "Gas", "Reverse", "Left", "Right" };
        // The array order of controls is the index order wired below: Brake to brakeBtn, Gas to
        // raceBtn, Reverse to backBtn, Left to leftBtn and Right to rightBtn; changing it rewires
        // the controls.
        RCC_UIController[] buttons = controls.Select(c => Make(c, hud.transform).AddComponent<RCC_UIController>()).ToArray();

        GameObject finishLine = Engine.MakePrefab(Make("FinishLine"));
        finishLine.AddComponent<FinishLine>();
        finishLine.AddComponent<Collider>();
        GameObject arrow = Engine.MakePrefab(Make("Arrow"));
        arrow.AddComponent<ArrowDirection>();
        // The four car prefabs are tagged PlayerCollider and given a Collider, the pair
        // Program.Finish looks for.
        GameObject[] vehicles = Enumerable.Range(1, 4).Select(i =>
        {
            GameObject car = Engine.MakePrefab(Make("Car" + i));
            car.tag = "PlayerCollider";
            car.AddComponent<Collider>();
            return car;
        }).ToArray();

        GameObject controller = Make("GamePlayController");
        GameObject levels = Make("Levels", controller.transform);
        // Level i spawns at (100i, 0, 0) with its finish at (100i, 0, 300 + 50i): level 1 is 350
        // units long and level 10 is 800.
        for (int i = 1; i <= LevelCount; i++)
        {
            GameObject level = Make("Level" + i, levels.transform);
            Make("Spawn", level.transform).transform.position = new Vector3(i * 100, 0, 0);
            Make("Finish", level.transform).transform.position = new Vector3(i * 100, 0, 300 + i * 50);
        }
        // m_levelTime is 60, 70, ... 150 seconds, index 0 for Level1; it has LevelCount entries,
        // one per level.
        Set(controller.AddComponent<GamePlayController>(), new Dictionary<string, object> {
            { "m_timerLabel", timer }, { "m_finishLine", finishLine }, { "m_arrow", arrow }, { "m_vehicles", vehicles },
            { "brakeBtn", buttons[0] }, { "raceBtn", buttons[1] }, { "backBtn", buttons[2] }, { "leftBtn", buttons[3] }, { "rightBtn", buttons[4] },
            { "m_levelTime", Enumerable.Range(0, LevelCount).Select(i => 60 + 10 * i).ToArray() } });
    }

    static GameObject Make(string name, Transform parent = null)
    {
        GameObject go = new GameObject(name);
        // Without a parent the object stays at the root of the scene being built.
        if (parent != null)
        {
            go.transform.SetParent(parent);
        }
        return go;
    }

    static Text Label(string name, Transform parent, string text)
    {
        Text label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    static Button MenuButton(string name, GameObject panel, UnityEngine.Events.UnityAction onClick)
    {
        Button button = Make(name, panel.transform).AddComponent<Button>();
        button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// An asset with only its name set and no content, enough for code that passes it on or prints
    /// its name; new() requires a parameterless constructor.
    /// </summary>
    static T Art<T>(string name) where T : Object, new()
    {
        return new T { name = name };
    }

    static void Set(object target, Dictionary<string, object> fields)
    {
        foreach (KeyValuePair<string, object> field in fields)
        {
            // Public and private instance fields are both reached, as Unity's serializer fills
            // [SerializeField] ones; a key naming no field makes GetField return null and SetValue
            // throw, and a value of the wrong type throws too.
            target.GetType().GetField(field.Key, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, field.Value);
        }
    }
}
