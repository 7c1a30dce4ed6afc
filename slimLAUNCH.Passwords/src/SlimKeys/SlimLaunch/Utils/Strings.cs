/*
 * Replaces every match of a substring, found with the given comparison, scanning left to right.
 */
namespace AlneNex.SlimKeys.SlimLaunch.Utils
{
    using System;

    public static class Strings
    {
        public static string Replace(string value, string oldPart, string newPart, StringComparison comparisonType)
        {
            // An empty pattern would match at every index and never advance, so the input is
            // returned unchanged.
            if (String.IsNullOrEmpty(oldPart))
            {
                return value;
            }

            int index = 0;
            do
            {
                index = value.IndexOf(oldPart, index, comparisonType);
                if (index != -1)
                {
                    value = value.Substring(0, index) + newPart + value.Substring(index + oldPart.Length);
                    // Resuming after the inserted text keeps it from being matched again:
                    // replacing "a" with "aa" in "a" gives "aa", then the search starts at 2 and
                    // stops.
                    index += (newPart ?? String.Empty).Length;
                }

            } while (index != -1);

            return value;
        }
    }
}
