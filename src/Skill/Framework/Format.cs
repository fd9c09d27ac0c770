/*
 * Builds display strings for integers, durations, prices, bonuses and discount labels. Each method
 * reads Localization.SelectedLanguage on every call and, when Persian is selected, runs its output
 * through Persian.Convert. The class is static and keeps no state, so the result depends only on
 * the argument and the language selected at the moment of the call.
 */
using System;
using Skill.Framework;
using Skill.Framework.Text;

namespace Skill.Framework
{
    public static class Format
    {
        public static string Convert(int value)
        {
            if (Localization.SelectedLanguage == Localization.Language.Persian)
                return Persian.Convert(value);

            else
                return string.Format("{0}", value);
        }
        public static string Convert(long value)
        {
            if (Localization.SelectedLanguage == Localization.Language.Persian)
                return Persian.Convert(value);

            else
                return string.Format("{0}", value);
        }
        public static string Convert(uint value)
        {
            if (Localization.SelectedLanguage == Localization.Language.Persian)
                return Persian.Convert(value);

            else
                return string.Format("{0}", value);
        }

        public static string TimeUnderHour(double duration)
        {
            // Only the Minutes and Seconds components are printed, so whole hours are dropped:
            // 3725 seconds becomes 1h 2m 5s and prints "02:05".
            System.TimeSpan t = System.TimeSpan.FromSeconds(duration);

            string format = "D2";

            string s = string.Format("{0}:{1}", t.Minutes.ToString(format), t.Seconds.ToString(format));

            if (Localization.SelectedLanguage == Localization.Language.Persian)
            {
                return Persian.Convert(s);
            }
            else
            {
                return s;
            }


        }
        public static string Time(double duration)
        {
            System.TimeSpan t = System.TimeSpan.FromSeconds(duration);

            string format = "D2";

            // Days are dropped in the same way: 90000 seconds is 1 day 1 hour and prints
            // "01:00:00".
            string s = string.Format("{0}:{1}:{2}", t.Hours.ToString(format), t.Minutes.ToString(format), t.Seconds.ToString(format));

            if (Localization.SelectedLanguage == Localization.Language.Persian)
            {
                return Persian.Convert(s);
            }
            else
            {
                return s;
            }

        }
        public static string TimeFull(float duration)
        {
            System.TimeSpan t = System.TimeSpan.FromSeconds(duration);

            string format = "D2";

            // Milliseconds are padded to three digits, so 1.5 seconds prints "00:00:01:500".
            string s = string.Format("{0}:{1}:{2}:{3}", t.Hours.ToString(format), t.Minutes.ToString(format), t.Seconds.ToString(format), t.Milliseconds.ToString("D3"));

            if (Localization.SelectedLanguage == Localization.Language.Persian)
            {
                return Persian.Convert(s);
            }
            else
            {
                return s;
            }

        }

        public static string ConvertPrice(int value)
        {

            // A comma between the digit placeholders turns on grouping in threes, so 1234567
            // becomes "1,234,567". With "#" placeholders, zero yields an empty string.
            string format = "##,##";
            string result;

            // A fresh NumberFormatInfo keeps the separators the same whatever the current thread
            // culture is.
            System.Globalization.NumberFormatInfo nfi = new System.Globalization.NumberFormatInfo();
            nfi.NumberGroupSeparator = ",";

            result = value.ToString(format, nfi);


            return string.Format("{0}", result);
        }
        public static string ConvertMoney(int value)
        {
            // The price itself is never passed to Persian.Convert. Only the prefix label changes
            // with the language.
            string price = ConvertPrice(value);
            if (Localization.SelectedLanguage == Localization.Language.Persian)
                return string.Format("{0}{1}", Persian.Convert("j,lhk"), price);
            else
                return string.Format("{0}$", price);
        }
        public static string GetExtra(int extra)
        {
            if (Localization.SelectedLanguage == Localization.Language.Persian)
                return string.Format("+{0}", Persian.Convert(extra));
            else
                return string.Format("+{0}", extra);
        }

        /// <summary>
        /// For example, 15 gives "15% off" when Persian is not selected.
        /// </summary>
        public static string GetOff(int off)
        {
            if (Localization.SelectedLanguage == Localization.Language.Persian)
                return string.Format("{0}% {1}", Persian.Convert(off), Persian.Convert("jotdt"));
            else
                return string.Format("{0}% {1}", off, "off");
        }
    }
}
