using UnityEngine;

/// <summary>
/// The game's economy and score data, filled in through the Inspector: score values, coin packs of
/// the market, prices in coins of lives, mushrooms, characters and accounts, and the daily gifts.
/// Single persistent instance; any later copy destroys its own game object in Awake.
/// </summary>
public class GameDatabase : MonoBehaviour
{
    /// <summary>
    /// A timed account: infinite lives and/or mushrooms for Days days, bought with Coins.
    /// </summary>
    [System.Serializable()]
    public class AccountPackage
    {
        /// <summary>
        /// Above zero; the profile keeps it to know which account is active.
        /// </summary>
        public int Id;
        public int Coins;
        public int Days;
        public bool InfiniteLife;
        public bool InfiniteMushroom;
    }

    /// <summary>
    /// Count lives or mushrooms sold for Coins coins.
    /// </summary>
    [System.Serializable()]
    public class ItemPackage
    {
        public int Coins;
        public int Count;
    }

    /// <summary>
    /// One daily gift, in claim order.
    /// </summary>
    [System.Serializable()]
    public class Gift
    {
        public int Coins;
    }

    public static GameDatabase Instance { get; private set; }

    public EntityValues Values;
    public MarketData Market;
    public AccountPackage[] Accounts;
    /// <summary>
    /// Prices of the characters after the first, in Characters order.
    /// </summary>
    public int[] CharacterPrices;
    /// <summary>
    /// Life packs. GameOver and FreeLifeText start the free-life timer below the last one's price.
    /// </summary>
    public ItemPackage[] Lifes;
    public ItemPackage[] Mushrooms;
    public Gift[] Gifts;
    /// <summary>
    /// Price of 30 more seconds when the time is over.
    /// </summary>
    public int CoinsFor30Secons;
    /// <summary>
    /// A level's score gives one coin per ScorePerCoin points at its end.
    /// </summary>
    public int ScorePerCoin;

    protected virtual void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
        }
        else
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    protected virtual void OnDestroy()
    {
        // Only the live instance clears the static, so a destroyed duplicate does not unset it.
        if (Instance == this)
            Instance = null;
    }
}
