namespace Skill.ServerControl
{
    /// <summary>
    /// What a server-supplied link opens. Stored as its int value in server data; a value with no
    /// member opens the link as a plain URL.
    /// </summary>
    public enum LinkType
    {
        /// <summary>
        /// The app's page in the current market.
        /// </summary>
        App = 0,
        /// <summary>
        /// The developer's page in the current market.
        /// </summary>
        Developer = 1,
        /// <summary>
        /// The app's page in the global store.
        /// </summary>
        GlobalApp = 2,
    }
}
