namespace Skill.Framework.GUI
{
    /// <summary>
    /// How a grid row or column size is read: pixels, or a share of the space left (star).
    /// </summary>
    public enum GridUnitType
    {
        Pixel,
        Star
    }
}
