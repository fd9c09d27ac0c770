namespace Skill.Framework.Numerical
{
    /// <summary>
    /// Number formatting for the selected language.
    /// </summary>
    public static class NumberExtensions
    {
        /// <summary>
        /// The number as text, with Persian digits when Persian is selected (Format.Convert).
        /// </summary>
        public static string Convert(this int value)
        {
            return Format.Convert(value);
        }
    }
}
