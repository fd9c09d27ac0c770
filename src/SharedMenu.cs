using Skill.Framework.UI;
using UnityEngine;

/// <summary>
/// Pages and dialogs every scene shares (store, coin purchase, settings, ask/cost/transaction
/// dialogs). Kept across scenes; each page is shown by the scene's menu (ActiveMenu).
/// </summary>
public class SharedMenu : MonoBehaviour
{
    public static SharedMenu Instance { get; private set; }

    /// <summary>
    /// Icon of a coin, for dialogs about coins
    /// </summary>
    public Sprite CoinIcon;

    [SerializeField] private Dialog _AskDialog;
    [SerializeField] private Dialog _CostDialog;
    [SerializeField] private Dialog _TransactionDialog;
    [SerializeField] private StorePage _Store;
    [SerializeField] private MenuPage _BuyCoin;
    [SerializeField] private MenuPage _Settings;

    private MenuManager _ActiveMenu;

    /// <summary>
    /// Yes/No question
    /// </summary>
    public Dialog AskDialog { get { return Bind(_AskDialog); } set { _AskDialog = value; } }
    /// <summary>
    /// Asks to pay coins (Yes/No)
    /// </summary>
    public Dialog CostDialog { get { return Bind(_CostDialog); } set { _CostDialog = value; } }
    /// <summary>
    /// Tells of a done transaction
    /// </summary>
    public Dialog TransactionDialog { get { return Bind(_TransactionDialog); } set { _TransactionDialog = value; } }
    public StorePage Store { get { return Bind(_Store); } set { _Store = value; } }
    public MenuPage BuyCoin { get { return Bind(_BuyCoin); } set { _BuyCoin = value; } }
    public MenuPage Settings { get { return Bind(_Settings); } set { _Settings = value; } }

    /// <summary>
    /// The menu of the current scene (found again after a scene change)
    /// </summary>
    public MenuManager ActiveMenu
    {
        get
        {
            if (_ActiveMenu == null)
            {
                _ActiveMenu = FindObjectOfType<MenuManager>();
            }
            return _ActiveMenu;
        }
    }

    /// <summary>
    /// A shared page whose menu is gone belongs to the current scene's menu.
    /// </summary>
    private T Bind<T>(T page) where T : MenuPage
    {
        if (page != null && page.Menu == null)
        {
            page.Menu = ActiveMenu;
        }
        return page;
    }

    void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }
}
