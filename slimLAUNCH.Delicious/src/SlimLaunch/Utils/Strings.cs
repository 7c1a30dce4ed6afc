/*
 * Replaces every occurrence of a substring under the given string comparison. A null or empty
 * oldPart returns value unchanged.
 */
using System;

namespace AlneNex.SlimKeys.SlimLaunch.Utils
{
    public static class Strings
    {
        public static string Replace(string value, string oldPart, string newPart, StringComparison comparisonType)
        {
            int index = 0;

            if (String.IsNullOrEmpty(oldPart))
                return value;

            // Searching resumes after the inserted text. For "aXbx", "x" to "yy" ignoring case,
            // the steps are "ayybx", then "ayybyy", then stop.
            do
            {
                index = value.IndexOf(oldPart, index, comparisonType);
                if (index != -1)
                {
                    value = value.Substring(0, index) + newPart + value.Substring(index + oldPart.Length);
                    index += (newPart == null) ? 0 : newPart.Length;
                }
            } while (index != -1);

            return value;
        }
    }
}
