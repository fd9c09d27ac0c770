using System.Text;

namespace Skill.Framework.Text
{
    /// <summary>
    /// Persian text helpers: ASCII digits become Persian digits; every other character is left
    /// as it is.
    /// </summary>
    public static class Persian
    {
        private const char PersianZero = '\u06F0';

        public static string Convert(string text)
        {
            if (string.IsNullOrEmpty(text)) return text;
            StringBuilder result = new StringBuilder(text.Length);
            foreach (char c in text)
            {
                if (c >= '0' && c <= '9')
                    result.Append((char)(PersianZero + (c - '0')));
                else
                    result.Append(c);
            }
            return result.ToString();
        }

        public static string Convert(int value)
        {
            // The invariant culture gives ASCII digits and '-', so -12 becomes "-" plus the two
            // Persian digits.
            return Convert(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string Convert(long value)
        {
            return Convert(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static string Convert(uint value)
        {
            return Convert(value.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
