namespace Skill.Plugins
{
    /// <summary>
    /// Named values that plugin settings are stored in.
    /// </summary>
    public interface ISettingsStream
    {
        bool GetBool(string name, bool defaultValue = false);
        string GetString(string name, string defaultValue);
        int GetInt(string name, int defaultValue = 0);
        void Set(string name, bool value);
        void Set(string name, string value);
        void Set(string name, int value);
    }
}
