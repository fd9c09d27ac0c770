namespace Skill.Framework.Managers
{
    /// <summary>
    /// Kinds of in-game currency. Stored as its int value (Database, Price, MarketPackage), so the
    /// numbering must stay stable.
    /// </summary>
    public enum CurrencyType
    {
        /// <summary>
        /// The game's coins.
        /// </summary>
        Coin = 0,
    }
}
