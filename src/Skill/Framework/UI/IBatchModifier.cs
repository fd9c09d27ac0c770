namespace Skill.Framework.UI
{
    /// <summary>
    /// A component that copies one setting onto many targets when validated.
    /// </summary>
    public interface IBatchModifier
    {
        void Validate();
    }
}
