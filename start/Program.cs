using System;
using System.Collections.Generic;
using UnityEngine;
using Skill.Framework;

/// <summary>
/// The start: does the engine's part for the game's first scene. It builds the persistent objects
/// that scene holds, with the values the scene gives them, runs frames for a few seconds of game
/// time and prints what the game logged and the state it reached.
/// </summary>
public static class Program
{
    /// <summary> Game time run, in seconds </summary>
    private const float RunSeconds = 3f;
    /// <summary> Length of one frame, in seconds </summary>
    private const float FrameSeconds = 1f / 30f;
    /// <summary> Id of the game in the scene's components (log, market) </summary>
    private const string AppId = "platformer";
    /// <summary> Address that stands for the game's servers in this build </summary>
    private const string LocalServer = "http://127.0.0.1/";

    public static int Main(string[] args)
    {
        List<string> logged = new List<string>();
        Application.logMessageReceived += (condition, stackTrace, type) => logged.Add(type + ": " + condition);

        bool hadSettings = PlayerPrefs.HasKey(Global.DefaultSettingsKey);

        BuildFirstScene();

        for (float time = 0; time < RunSeconds; time += FrameSeconds)
            EngineLoop.Step(FrameSeconds);

        Console.WriteLine();
        Console.WriteLine("== The game logged {0} message(s)", logged.Count);
        foreach (string line in logged)
            Console.WriteLine("  " + line);

        PrintState(hadSettings);

        // What the engine does when the application quits: PlayerPrefs are written to disk.
        PlayerPrefs.Save();
        return 0;
    }

    /// <summary>
    /// The game's first scene: its persistent objects with their components and the values the
    /// scene gives them. Each object is built inactive, filled, then activated, as a scene loads:
    /// Awake and OnEnable run with the values already set. Add the components of your area here.
    /// </summary>
    public static void BuildFirstScene()
    {
        // Global services: settings, log, clock and languages.
        GameObject global = new GameObject("Global");
        global.SetActive(false);

        // Settings first: Localization reads the language from them when it is enabled.
        global.AddComponent<GlobalSettings>();

        Skill.Framework.Logger logger = global.AddComponent<Skill.Framework.Logger>();
        logger.AppId = AppId;
        logger.AppVersion = "1";
        // No report server in this build: posting stays off.
        logger.PostUrl = string.Empty;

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

        // Server prices: an empty Url downloads nothing (runs point it at the server stand-in).
        GameObject server = new GameObject("ServerControl");
        server.SetActive(false);
        server.AddComponent<Skill.ServerControl.AppSetting>().AppId = AppId;
        server.AddComponent<Skill.ServerControl.PriceManager>().Url = string.Empty;
        server.SetActive(true);

        BuildMainMenu();
    }

    /// <summary>
    /// The main menu and its persistent services: scene loader with its fade screen, hole fade,
    /// input, menu sounds, banner, the shared pages and dialogs, then the menu with its start page,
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
        // The hole is closed when the game opens; the menu opens it.
        Child("HoleFadeScreen", services).AddComponent<HoleFadeScreen>().GetComponent<Fading>().Alpha = 1;
        services.SetActive(true);

        GameObject sharedObject = Inactive("SharedMenu", null);
        SharedMenu shared = sharedObject.AddComponent<SharedMenu>();
        shared.AskDialog = Popup<PopupDialog>("AskDialog", sharedObject);
        shared.CostDialog = Popup<PopupDialog>("CostDialog", sharedObject);
        shared.TransactionDialog = Popup<PopupDialog>("TransactionDialog", sharedObject);
        shared.Store = Popup<StorePage>("Store", sharedObject);
        shared.Store.LifeHighLight = Inactive("LifeHighLight", shared.Store.gameObject).AddComponent<HighLight>();
        shared.Store.MushroomHighLight = Inactive("MushroomHighLight", shared.Store.gameObject).AddComponent<HighLight>();
        shared.BuyCoin = Popup<PopupPage>("BuyCoin", sharedObject);
        shared.Settings = Popup<PopupPage>("Settings", sharedObject);
        sharedObject.SetActive(true);

        GameObject menuObject = Inactive("MainMenu", null);
        GameMainMenu menu = menuObject.AddComponent<GameMainMenu>();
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
        menuObject.SetActive(true);

        // The cloud account (kept across scenes): lets the start page continue once tried.
        GameObject init = Inactive("InitializeGame", null);
        init.AddComponent<InitializeGame>().Continue = resume;
        init.SetActive(true);
    }

    /// <summary> An inactive object, child of parent when given </summary>
    private static GameObject Inactive(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent != null)
            go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary> A child of parent (active, so it follows the parent) </summary>
    private static GameObject Child(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary> A popup page or dialog (pulse, alpha group), inactive until shown </summary>
    private static T Popup<T>(string name, GameObject parent) where T : Component
    {
        GameObject go = Inactive(name, parent);
        go.AddComponent<CanvasGroup>();
        go.AddComponent<HeartPoundingTransform>().Scale = new AnimationCurve(new Keyframe(0, 0.8f), new Keyframe(0.15f, 1.1f), new Keyframe(0.3f, 1f));
        return go.AddComponent<T>();
    }

    private static void PrintState(bool hadSettings)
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

        GameMainMenu menu = GameMainMenu.Instance;
        if (menu != null && menu.TopPage != null)
        {
            Console.WriteLine("  main menu: page {0} shown ({1} in stack), game loaded: {2}", menu.TopPage.name, menu.PageStackCount, InitializeGame.GameLoaded);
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
