namespace Skill.Framework.GUI
{
    /// <summary>
    /// Answer of a dialog. None means no answer yet.
    /// </summary>
    public enum DialogResult
    {
        None,
        Ok,
        Cancel,
        Yes,
        No
    }
}
