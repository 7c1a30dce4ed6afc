/*
 * Match is a tree node that records one matched character position in a name, with children that
 * are candidate matches for later characters. CalculateStrength scores the best path through the
 * tree. Each node earns one point, plus four if it follows the previous match directly, or three
 * if it follows a non-alphanumeric character. An uppercase character adds one more, and the node
 * then adds the highest score among its children.
 */
using System;
using System.Collections.Generic;

namespace AlneNex.SlimKeys.SlimLaunch
{
    class Match
    {
        int m_index;
        private List<Match> m_nextMatches = new List<Match>();

        public Match(int index)
        {
            if (index < 0)
            {
                throw new ArgumentOutOfRangeException("index", "The index cannot be less than zero.");
            }

            m_index = index;
        }

        public int Index
        {
            get
            {
                return m_index;
            }
        }

        public IList<Match> NextMatches
        {
            get
            {
                return m_nextMatches;
            }
        }

        /// <summary>
        /// Calculates the strength of match.
        /// </summary>
        public int CalculateStrength(string name)
        {
            // Only the root index is checked against the name, and child indexes are assumed to
            // lie inside it.
            if(name.Length <= m_index)
            {
                throw new ArgumentException("The name is smaller than the matching index.", "name");
            }
            // Passing -1 makes a match at index 0 count as consecutive, so for "ab" with matches
            // at 0 and 1 the root scores 1+4 and the child 1+4, giving 10.
            return CalculateStrength(name, -1);
        }

        private int CalculateStrength(string name, int previousIndex)
        {
            int strength = 1;
            // The consecutive bonus takes precedence, so a word-start character right after the
            // previous match gets four, not seven.
            if (m_index == previousIndex + 1)
            {
                strength += 4;
            }
            else if (m_index > 0 && !Char.IsLetterOrDigit(name[m_index - 1]))
            {
                strength += 3;
            }

            if (Char.IsUpper(name[m_index]))
            {
                strength++;
            }

            int extraStrength = 0;
            int testStrength;
            foreach (Match nextMatch in m_nextMatches)
            {
                testStrength = nextMatch.CalculateStrength(name, m_index);
                if (testStrength > extraStrength)
                {
                    extraStrength = testStrength;
                }
            }
            return strength + extraStrength;
        }
    }
}
