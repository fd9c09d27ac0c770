namespace Skill.ServerControl
{
    /// <summary>
    /// The market an app page is opened in. Stored as its int value in server data, so the
    /// numbering must stay stable.
    /// </summary>
    public enum MarketType
    {
        /// <summary>
        /// The global store of the device.
        /// </summary>
        Global = 0,
        /// <summary>
        /// Cafe Bazaar.
        /// </summary>
        Bazaar = 1,
    }
}
