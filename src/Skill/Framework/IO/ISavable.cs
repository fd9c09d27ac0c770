namespace Skill.Framework.IO
{
    /// <summary>
    /// Streamable data that knows whether it changed since it was loaded or last marked clean.
    /// </summary>
    public interface ISavable : IStreamable
    {
        /// <summary>
        /// True when the data has changes since the last SetAsClean.
        /// </summary>
        bool IsDirty { get; }

        /// <summary>
        /// Marks the data as unchanged.
        /// </summary>
        void SetAsClean();
    }
}
