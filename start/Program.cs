using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Server;
using Skill.Framework;

/// <summary>
/// The start: does the engine's part for the game's first scene. It builds the persistent objects
/// that scene holds, with the values the scene gives them, runs frames for a few seconds of game
/// time and prints what the game logged and the state it reached.
/// </summary>
public static class Program
{
    /// <summary>
    /// Game time run, in seconds
    /// </summary>
    private const float RunSeconds = 6f;
    /// <summary>
    /// Length of one frame, in seconds
    /// </summary>
    private const float FrameSeconds = 1f / 30f;
    /// <summary>
    /// Id of the game in the scene's components (log, market)
    /// </summary>
    private const string AppId = "platformer";
    /// <summary>
    /// The server stand-in the first scene is pointed at (none: the services fetch nothing)
    /// </summary>
    private static GameServer _Server;
    /// <summary>
    /// Address that stands for the game's servers in this build
    /// </summary>
    private static string LocalServer { get { return _Server != null ? _Server.BaseUrl : "http://127.0.0.1/"; } }

    public static int Main(string[] args)
    {
        List<string> logged = new List<string>();
        Application.logMessageReceived += (condition, stackTrace, type) => logged.Add(type + ": " + condition);

        bool hadSettings = PlayerPrefs.HasKey(Global.DefaultSettingsKey);
        bool hadSave = File.Exists(Skill.Framework.IO.SaveGame.FilePath);

        // The game's server stand-in on 127.0.0.1, its state kept beside the game's data; it logs each request.
        GameServer gameServer = new GameServer(null, Path.Combine(Application.persistentDataPath, "GameServer"));
        gameServer.Log = Console.Out;
        gameServer.Start();
        BuildFirstScene(gameServer);

        for (float time = 0; time < RunSeconds; time += FrameSeconds)
            EngineLoop.Step(FrameSeconds);

        Console.WriteLine();
        Console.WriteLine("== The game logged {0} message(s)", logged.Count);
        foreach (string line in logged)
            Console.WriteLine("  " + line);

        PrintState(hadSettings, hadSave);

        // What the engine does when the application quits: PlayerPrefs are written to disk.
        PlayerPrefs.Save();
        gameServer.Stop();
        return 0;
    }

    /// <summary>
    /// The game's first scene: its persistent objects with their components and the values the
    /// scene gives them. Each object is built inactive, filled, then activated, as a scene loads:
    /// Awake and OnEnable run with the values already set. Add the components of your area here.
    /// The game's server settings point at gameServer (none: their URLs stay empty, nothing is fetched).
    /// </summary>
    public static void BuildFirstScene(GameServer gameServer = null)
    {
        _Server = gameServer;
        if (gameServer != null)
            PointSettingsAtServer();

        // Global services: settings, log, clock and languages.
        GameObject global = new GameObject("Global");
        global.SetActive(false);

        // Settings first: Localization reads the language from them when it is enabled.
        global.AddComponent<GlobalSettings>();

        Skill.Framework.Logger logger = global.AddComponent<Skill.Framework.Logger>();
        logger.AppId = AppId;
        logger.AppVersion = "1";
        // Errors are posted to the server stand-in (none: posting stays off).
        logger.PostUrl = Url(Routes.Log);

        global.AddComponent<UniversalTime>();

        Localization localization = global.AddComponent<Localization>();
        localization.Languages = new Localization.LanguageData[]
        {
            new Localization.LanguageData()
            {
                Language = Localization.Language.English,
                Dictionaries = new string[] { "Localization/English" },
                RightToLeft = false
            },
            new Localization.LanguageData()
            {
                Language = Localization.Language.Persian,
                Dictionaries = new string[] { "Localization/Persian" },
                RightToLeft = true
            },
        };

        global.SetActive(true);

        // The game's economy data, as the scene's components hold it (src/Resources/*.json).
        GameObject database = new GameObject("GameDatabase");
        database.SetActive(false);
        GameDatabase db = database.AddComponent<GameDatabase>();
        db.Values = database.AddComponent<EntityValues>();
        db.Market = database.AddComponent<MarketData>();
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("GameDatabase").text, db);
        JsonUtility.FromJsonOverwrite(Resources.Load<TextAsset>("MarketData").text, db.Market);
        database.SetActive(true);

        // In-app purchases with their verification. The market servers are replaced by this
        // machine (127.0.0.1): the fixed hosts of the component's defaults are never called.
        GameObject iap = new GameObject("IAP");
        iap.SetActive(false);
        iap.AddComponent<IAP>();
        DefaultServerSideVerification verification = iap.AddComponent<DefaultServerSideVerification>();
        verification.BazaarAddress1 = LocalServer + "bazaar/token/";
        verification.BazaarAddress2 = LocalServer + "bazaar/validate/{0}/inapp/{1}/purchases/{2}/?access_token={3}";
        verification.MyketAddress = LocalServer + "myket/{0}/purchases/products/{1}/tokens/{2}";
        verification.IranAppsAddress1 = LocalServer + "iranapps/token";
        verification.IranAppsAddress2 = LocalServer + "iranapps/{0}/purchases/products/{1}/tokens/{2}?access_token={3}";
        iap.SetActive(true);

        // Server-driven services: prices, version check, inbox, cross-promotion, cheat-app list and
        // analytics (an empty Url downloads nothing); the server gift and the release of an old user id.
        GameObject server = new GameObject("ServerControl");
        server.SetActive(false);
        server.AddComponent<Skill.ServerControl.AppSetting>().AppId = AppId;
        server.AddComponent<Skill.ServerControl.PriceManager>().Url = Url(Routes.Lists + "prices.xml");
        Skill.ServerControl.AppVersionManager version = server.AddComponent<Skill.ServerControl.AppVersionManager>();
        version.Url = Url(Routes.Lists + "version.xml");
        version.AppVersion = GlobalSettings.MyInstance.GameVersion;
        server.AddComponent<Skill.ServerControl.NotificationManager>().Url = Url(Routes.Lists + "NotificationList.xml");
        Skill.ServerControl.AdvertisementManager promotion = server.AddComponent<Skill.ServerControl.AdvertisementManager>();
        promotion.Url = Url(Routes.Lists + "GameList.xml");
        promotion.PostViewUrl = Url(Routes.AdViews);
        promotion.HashSecurity = gameServer != null ? gameServer.Secrets.Advertisement : string.Empty;
        server.AddComponent<Skill.Plugins.CheatApps>().Url = Url(Routes.Lists + "cheatapps.xml");
        Skill.Piwik.PiwikTracker tracker = server.AddComponent<Skill.Piwik.PiwikTracker>();
        tracker.GameId = 1;
        tracker.PiwikBaseUrl = Url(Routes.PiwikBase);
        server.SetActive(true);
        new GameObject("GiftChecker").AddComponent<Skill.Plugins.GiftChecker>();
        new GameObject("DeviceIdVerifier").AddComponent<DeviceIdVerifier>();

        // Video ads: the ad manager with its panels and zones (off until the server's zone config
        // turns them on), and the game's own videos with their banner view.
        GameObject ads = Inactive("Ads", null);
        InterstitialUI interstitial = ads.AddComponent<InterstitialUI>();
        interstitial.Url = Url(Routes.Lists + "interstitial.xml");
        interstitial.Loading = Inactive("Loading", ads);
        interstitial.Showing = Inactive("Showing", ads);
        interstitial.NotAvailable = Inactive("NotAvailable", ads);
        interstitial.NotComplete = Inactive("NotComplete", ads);
        interstitial.ZoneNotAvailable = Inactive("ZoneNotAvailable", ads);
        interstitial.Zones = Array.ConvertAll(new string[] { "Rewarded", "DoubleScore", "GameOver", "BuyTime", "DailyGift", "SaveMe" },
            name => new Skill.ServerControl.InterstitialManager.AdZone() { Name = name, IsEnable = false });
        GameCustomInterstitialManager videos = ads.AddComponent<GameCustomInterstitialManager>();
        videos.GetUrl = Url(Routes.Lists + "custominterstitial.xml");
        videos.PostUrl = Url(Routes.VideoSuccess);
        videos.BannerView = Inactive("BannerView", ads).AddComponent<Skill.ServerControl.CustomInterstitialBannerView>();
        videos.BannerView.Banner = videos.BannerView.gameObject.AddComponent<UnityEngine.UI.Image>();
        ads.SetActive(true);

        BuildMainMenu();
    }

    /// <summary>
    /// The main menu and its persistent services: scene loader with its fade screen, input, menu
    /// sounds, banner, the shared pages and dialogs, then the menu with its hole fade, start page,
    /// top bar counters and the initializer.
    /// </summary>
    public static void BuildMainMenu()
    {
        if (Skill.Framework.IO.SaveGame.Instance == null)
            new GameObject("SaveGame").AddComponent<SaveGame>();

        GameObject services = Inactive("MenuServices", null);
        LevelLoader loader = services.AddComponent<LevelLoader>();
        loader.FadeScreen = Child("FadeScreen", services).AddComponent<Fading>();
        loader.FadeScreen.UIElement = loader.FadeScreen.gameObject.AddComponent<UnityEngine.UI.Image>();
        loader.FadeScreen.Alpha = 0;
        services.AddComponent<Skill.Framework.IO.InputManager>();
        services.AddComponent<UISounds>();
        services.AddComponent<Skill.ServerControl.BannerAdManager>().Banner = Skill.ServerControl.BannerAdManager.BannerType.Adad;
        services.SetActive(true);

        GameObject sharedObject = Inactive("SharedMenu", null);
        SharedMenu shared = sharedObject.AddComponent<SharedMenu>();
        shared.AskDialog = Popup<PopupDialog>("AskDialog", sharedObject);
        shared.CostDialog = Popup<PopupDialog>("CostDialog", sharedObject);
        shared.CostDialog.Title = Label("Title", shared.CostDialog.gameObject);
        shared.CostDialog.Message = Label("Message", shared.CostDialog.gameObject);
        shared.TransactionDialog = Popup<PopupDialog>("TransactionDialog", sharedObject);
        shared.TransactionDialog.Title = Label("Title", shared.TransactionDialog.gameObject);
        shared.TransactionDialog.Message = Label("Message", shared.TransactionDialog.gameObject);
        shared.Store = Popup<StorePage>("Store", sharedObject);
        shared.Store.LifeHighLight = Inactive("LifeHighLight", shared.Store.gameObject).AddComponent<HighLight>();
        shared.Store.MushroomHighLight = Inactive("MushroomHighLight", shared.Store.gameObject).AddComponent<HighLight>();
        BuildStoreRows(shared.Store.gameObject);
        shared.BuyCoin = BuildCoinStore(sharedObject);
        shared.Settings = Popup<PopupPage>("Settings", sharedObject);
        sharedObject.SetActive(true);

        GameObject menuObject = Inactive("MainMenu", null);
        GameMainMenu menu = menuObject.AddComponent<GameMainMenu>();
        // The hole is closed when the menu's scene opens; the menu opens it.
        Child("HoleFadeScreen", menuObject).AddComponent<HoleFadeScreen>().GetComponent<Fading>().Alpha = 1;
        menu.StartPage = Inactive("StartPage", menuObject).AddComponent<Skill.Framework.UI.MenuPage>();
        menu.QuitOverlay = Inactive("QuitOverlay", menuObject);
        GameObject topBar = Child("TopBar", menuObject);
        topBar.AddComponent<MenuTopBar>().Menu = menu;
        new GameObject("Coins", typeof(UnityEngine.UI.Text), typeof(CoinText)).transform.SetParent(topBar.transform);
        new GameObject("Lifes", typeof(UnityEngine.UI.Text), typeof(LifeText)).transform.SetParent(topBar.transform);
        new GameObject("Mushrooms", typeof(UnityEngine.UI.Text), typeof(MushroomText)).transform.SetParent(topBar.transform);
        InitGameContinue resume = menu.StartPage.gameObject.AddComponent<InitGameContinue>();
        resume.Loading = Inactive("ContinueLoading", menu.StartPage.gameObject);
        resume.Button = Inactive("ContinueButton", menu.StartPage.gameObject);
        BuildCharacterPageAndGift(menu);
        menuObject.SetActive(true);

        // The cloud account (kept across scenes): lets the start page continue once tried.
        GameObject init = Inactive("InitializeGame", null);
        init.AddComponent<InitializeGame>().Continue = resume;
        init.SetActive(true);
    }

    /// <summary>
    /// Rows of the store page: the life and mushroom packs, the characters after Mario and the
    /// accounts of the database, each with its labels and buy button.
    /// </summary>
    private static void BuildStoreRows(GameObject store)
    {
        GameDatabase db = GameDatabase.Instance;
        for (int i = 0; i < db.Lifes.Length + db.Mushrooms.Length; i++)
        {
            BuyPackageItem pack = Child(i < db.Lifes.Length ? "Life" + i : "Mushroom" + (i - db.Lifes.Length), store).AddComponent<BuyPackageItem>();
            pack.Mushroom = i >= db.Lifes.Length;
            pack.Index = pack.Mushroom ? i - db.Lifes.Length : i;
            pack.BuyButton = Child("Buy", pack.gameObject).AddComponent<UnityEngine.UI.Button>();
            pack.Price = Label("Price", pack.gameObject);
            pack.Count = Label("Count", pack.gameObject);
        }
        for (Characters c = Characters.Luigi; c <= Characters.Princess; c++)
        {
            BuyCharacterItem character = Child("Buy" + c, store).AddComponent<BuyCharacterItem>();
            character.Character = c;
            character.CheckMark = Child("CheckMark", character.gameObject);
            character.Lock = Child("Lock", character.gameObject);
            character.BuyButton = Child("Buy", character.gameObject);
            character.Info = Label("Info", character.gameObject).gameObject;
        }
        for (int i = 0; i < db.Accounts.Length; i++)
        {
            BuyAccountItem account = Child("Account" + i, store).AddComponent<BuyAccountItem>();
            account.Index = i;
            account.BuyButton = Child("Buy", account.gameObject).AddComponent<UnityEngine.UI.Button>();
            account.Title = Label("Title", account.gameObject);
            account.Price = Label("Price", account.gameObject);
            account.Remain = Label("Remain", account.gameObject);
            account.CoinIcon = Child("CoinIcon", account.gameObject);
            DisableImage active = account.gameObject.AddComponent<DisableImage>();
            active.Images = new UnityEngine.UI.Image[] { Child("Back", account.gameObject).AddComponent<UnityEngine.UI.Image>() };
            active.EnableColor = Color.green;
            active.DisableColor = Color.white;
        }
    }

    /// <summary>
    /// The coin store: one row (a CoinsPackage prefab) per market package of the database.
    /// </summary>
    private static BuyCoinPage BuildCoinStore(GameObject sharedObject)
    {
        BuyCoinPage page = Popup<BuyCoinPage>("BuyCoin", sharedObject);
        page.Content = Child("Content", page.gameObject).AddComponent<RectTransform>();
        page.OffTitle = Label("OffTitle", page.gameObject);
        GameObject prefab = new GameObject("CoinsPackage");
        EngineLoop.SetResource("Store/CoinsPackage", prefab);
        CoinsPackage package = prefab.AddComponent<CoinsPackage>();
        package.Icon = Child("Icon", prefab).AddComponent<UnityEngine.UI.Image>();
        package.CoinsCount = Label("CoinsCount", prefab);
        package.Price = Label("Price", prefab);
        package.PrePrice = Label("PrePrice", prefab);
        package.Off = Child("Off", prefab);
        package.OffPercent = Label("OffPercent", package.Off);
        package.Plus = Child("Plus", prefab);
        package.PlusText = Label("PlusText", package.Plus);
        page.PackagePrefab = prefab;
        return page;
    }

    /// <summary>
    /// The main menu's character page (one item per character) and the start page's daily gift
    /// button with its dialog; the message dialog of InfoDialog (not-genuine message and others).
    /// </summary>
    private static void BuildCharacterPageAndGift(GameMainMenu menu)
    {
        GameObject menuObject = menu.gameObject;
        CharacterSelectPage page = Popup<CharacterSelectPage>("CharacterSelect", menuObject);
        page.SelectInput = Inactive("SelectInput", page.gameObject);
        page.CharSounds = new AudioClip[4];
        page.ItemColor = Color.gray;
        page.SelectedItemColor = Color.yellow;
        for (Characters c = Characters.Mario; c <= Characters.Princess; c++)
        {
            SelectCharacterItem item = Child(c.ToString(), page.gameObject).AddComponent<SelectCharacterItem>();
            item.Character = c;
            item.Back = item.gameObject.AddComponent<UnityEngine.UI.Image>();
            item.Image = Child("Image", item.gameObject).AddComponent<UnityEngine.UI.Image>();
        }

        GetGiftDialog gift = Popup<GetGiftDialog>("GetGiftDialog", menuObject);
        gift.BackResult = Skill.Framework.GUI.DialogResult.Ok;
        gift.Coins = Child("Coins", gift.gameObject);
        gift.CoinsCount = Label("CoinsCount", gift.Coins);
        gift.Lifes = Child("Lifes", gift.gameObject);
        gift.LifesCount = Label("LifesCount", gift.Lifes);
        gift.Mushrooms = Child("Mushrooms", gift.gameObject);
        gift.MushroomsCount = Label("MushroomsCount", gift.Mushrooms);
        DailyGift daily = Child("DailyGift", menu.StartPage.gameObject).AddComponent<DailyGift>();
        daily.GetGiftDialog = gift;
        daily.Timer = Label("DailyGiftTimer", daily.gameObject);
        daily.Button = Child("Button", daily.gameObject).AddComponent<UnityEngine.UI.Button>();
        daily.Button.gameObject.AddComponent<HeartPoundingTransform>().Scale = new AnimationCurve(new Keyframe(0, 1f), new Keyframe(0.5f, 1.1f), new Keyframe(1f, 1f));

        PopupDialog info = Popup<PopupDialog>("InfoDialog", menuObject);
        info.Title = Label("Title", info.gameObject);
        info.Message = Label("Message", info.gameObject);
        menuObject.AddComponent<Skill.Framework.UI.InfoDialog>().MediumDialog = info;
    }

    /// <summary>
    /// A text label, child of parent
    /// </summary>
    private static UnityEngine.UI.Text Label(string name, GameObject parent)
    {
        return Child(name, parent).AddComponent<UnityEngine.UI.Text>();
    }

    /// <summary>
    /// The game's settings asset pointed at the server stand-in: the secrets it checks signatures
    /// with and the URL of each account, cloud save and gift request.
    /// </summary>
    private static void PointSettingsAtServer()
    {
        GameSettings settings = GameSettings.Instance;
        settings.MD5 = _Server.Secrets.Md5;
        settings.CustomInterstitialHash = _Server.Secrets.CustomInterstitial;
        settings.BZClientId = _Server.Secrets.BazaarClientId;
        settings.BZClientSecret = _Server.Secrets.BazaarClientSecret;
        settings.BZRefreshToken = _Server.Secrets.BazaarRefreshToken;
        settings.RequestUserIdUrl = Url(Routes.RequestUserId);
        settings.LoadUrl = Url(Routes.LoadGame);
        settings.SaveUrl = Url(Routes.SaveGame);
        settings.RegisterEmailUrl = Url(Routes.RegisterEmail);
        settings.VerifyUrl = Url(Routes.VerifyEmail);
        settings.FreeUserIdUrl = Url(Routes.FreeUserId);
        settings.GiftCheckUrl = Url(Routes.GiftCheck);
    }

    /// <summary>
    /// URL of a request to the server stand-in; empty without one
    /// </summary>
    private static string Url(string route)
    {
        return _Server != null ? _Server.Url(route) : string.Empty;
    }

    /// <summary>
    /// An inactive object, child of parent when given
    /// </summary>
    internal static GameObject Inactive(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// A child of parent (active, so it follows the parent)
    /// </summary>
    internal static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// A popup page or dialog (pulse, alpha group), inactive until shown
    /// </summary>
    private static T Popup<T>(string name, GameObject parent) where T : Component
    {
        GameObject go = Inactive(name, parent);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<HeartPoundingTransform>().Scale = new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(0.15f, 1.1f), new Keyframe(0.3f, 1f));
        return go.AddComponent<T>();
    }

    private static void PrintState(bool hadSettings, bool hadSave)
    {
        Console.WriteLine();
        Console.WriteLine("== State after {0} s of game time", RunSeconds);
        Global g = Global.Instance;
        if (g == null || g.Settings == null)
        {
            Console.WriteLine("  no Global instance with settings");
            return;
        }
        Settings s = g.Settings;
        Console.WriteLine("  settings: {0}", hadSettings ? "read back from PlayerPrefs" : "defaults of the first run, saved in PlayerPrefs");
        Console.WriteLine("  language in settings: {0}", s.Language);
        Console.WriteLine("  volumes: master {0}, music {1}, fx {2}, voice {3}, cinematic {4}", s.MasterVolume, s.MusicVolume, s.FxVolume, s.VoiceVolume, s.CinematicVolume);
        Console.WriteLine("  vibration: {0}, controller: {1}", s.Vibration, GlobalSettings.MyInstance.Controller);
        for (int i = 0; s.GetKey(i).IsValid; i++)
        {
            Settings.KeyMap map = s.GetKey(i);
            Console.WriteLine("  key {0}: {1} (keyboard {2}, gamepad {3})", map.Index, map.Name, map.PrimaryKey, map.GamepadKey);
        }
        if (Localization.HasInstance)
            Console.WriteLine("  selected language: {0} (right to left: {1})", Localization.SelectedLanguage, Localization.IsRightToLeft);
        else
            Console.WriteLine("  no Localization instance");
        if (UniversalTime.Instance != null)
            Console.WriteLine("  universal time: {0:u} (synced: {1})", UniversalTime.Instance.Now, UniversalTime.Instance.IsSynced);
        Console.WriteLine("  game version: {0}, genuine: {1}", GlobalSettings.MyInstance.GameVersion, GlobalSettings.Gen);
        Console.WriteLine("  data path: {0}", Application.persistentDataPath);
        if (SaveGame.MyInstance != null)
            Console.WriteLine("  profile ({0}): coins {1}, lives {2}, mushrooms {3}, level {4} ({5})", hadSave ? "loaded from " + SaveGame.FileName : "default of the first run",
                SaveGame.Coins, SaveGame.Lifes, SaveGame.Mushrooms, SaveGame.ContinueLevel, SaveGame.MyInstance.Profile.World);
        else
            Console.WriteLine("  no SaveGame instance");

        GameMainMenu menu = GameMainMenu.Instance;
        if (menu != null && menu.TopPage != null)
        {
            Console.WriteLine("  main menu: page {0} shown ({1} in stack), game loaded: {2}", menu.TopPage.name, menu.PageStackCount, InitializeGame.GameLoaded);
            Console.WriteLine("  fade in: hole alpha {0}, fade screen alpha {1} (0 = open)", HoleFadeScreen.Instance.Fading.Alpha, LevelLoader.MyInstance.FadeScreen.Alpha);
            foreach (UnityEngine.UI.Text text in menu.GetComponentsInChildren<UnityEngine.UI.Text>())
                Console.WriteLine("  top bar {0}: {1}", text.name, text.text);
            foreach (Transform music in UnityEngine.Object.FindObjectsOfType<Transform>())
                if (music.name.StartsWith("MenuMusic"))
                    Console.WriteLine("  music: {0}", music.name);
            Console.WriteLine("  banner: {0}", AdadPlugin.Instance != null && AdadPlugin.Instance.IsBannerEnabled ? "enabled" : "disabled");
        }
        else
            Console.WriteLine("  no main menu shown");
    }
}
