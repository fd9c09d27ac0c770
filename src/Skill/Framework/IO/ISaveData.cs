namespace Skill.Framework.IO
{
    /// <summary>
    /// The whole content of a save file: the profiles and which one is active.
    /// </summary>
    public interface ISaveData : ISavable
    {
        IProfile[] GetProfiles();
        void AddProfile(IProfile profile);
        void ReplaceProfile(int index, IProfile newProfile);
        int ActiveProfileIndex { get; set; }
    }
}
