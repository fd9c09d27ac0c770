namespace Skill.Framework.IO
{
    /// <summary>
    /// One player's saved progress, as SaveGame and the cloud save see it.
    /// </summary>
    public interface IProfile : ISavable
    {
        /// <summary>
        /// Id of the player's cloud save (null or empty while none is assigned).
        /// </summary>
        string UserId { get; set; }

        /// <summary>
        /// Account (e-mail) the cloud save is linked to.
        /// </summary>
        string GoogleId { get; set; }

        /// <summary>
        /// Seconds played with this profile, counted by SaveGame at each save.
        /// </summary>
        float TotalPlayTime { get; set; }

        /// <summary>
        /// Universal time of the last save.
        /// </summary>
        DateTime LastSaveDateTime { get; set; }
    }
}
