namespace Components.UI.VideoControls
{
    using Framework.UI.Video.DataLink;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An AutoComplete data provider that suggests DataLink tag keys wrapped in % symbols.
    /// </summary>
    public class DataLinkDataProvider : IAutoCompleteDataProvider, IAutoMultipartDataProvider
    {
        /// <summary>
        /// One shared DataLinkStateData serves every instance of this provider, because the field
        /// is static.
        /// </summary>
        private static DataLinkStateData m_dataLinkStateData = DataLinkStateData.GetDataLinkStateData();

        public string GetFinalString(string srcText)
        {
            return m_dataLinkStateData.GetFinalString(srcText);
        }

        /// <summary>
        /// Only the text before the cursor is examined, so suggestions depend on cursorPos rather
        /// than on the whole string.
        /// </summary>
        public IEnumerable<string> GetItems(string textPattern, int cursorPos)
        {
            List<string> filelist = new List<string>();

            // A cursor at position 0 has nothing before it, so there is nothing to complete.
            if (cursorPos < 1)
            {
                return filelist;
            }

            string textBeforeCursor = textPattern;

            if (cursorPos < textPattern.Length)
            {
                textBeforeCursor = textPattern.Remove(cursorPos);
            }

            // If we have an even number of % characters before the cursor,
            // then the cursor is not within a DataLink tag currently. Just return nothing.
            if ((textBeforeCursor.Split('%').Length - 1) % 2 == 0)
            {
                return filelist;
            }

            // Figure out what we want to look for with our matching tag keys
            int lastPercentPos = textBeforeCursor.LastIndexOf('%');

            // The odd-count check above already guarantees at least one %, so this check is only a
            // defensive guard.
            if (lastPercentPos == -1)
            {
                return filelist;
            }

            // The search pattern keeps its leading %, matching the % prefix added to each
            // suggestion; "x %sc" gives "%sc".
            string patternToSearchWith = textBeforeCursor.Remove(0, lastPercentPos);

            List<string> dataLinkKeys = m_dataLinkStateData.GetCurrentKeys();

            // Start by filling our list with matching tags at the beginning of the key names that match
            foreach (string key in dataLinkKeys)
            {
                if (!String.IsNullOrWhiteSpace(key))
                {
                    string sugg = '%' + key + '%';
                    if (sugg.StartsWith(patternToSearchWith, StringComparison.OrdinalIgnoreCase))
                    {
                        filelist.Add(sugg);

                        // The list stops at 101 entries, because the check runs after the add.
                        if (filelist.Count > 100)
                        {
                            return filelist;
                        }
                    }
                }
            }

            // Then use other matches, which are very slow to do
            if (filelist.Count < 25)
            {
                // With the pattern "%" alone this becomes empty and the substring pass is skipped,
                // leaving only the prefix results.
                string rightStripped = patternToSearchWith.Replace("%", "");

                if (rightStripped.Length > 0)
                {
                    foreach (string key in dataLinkKeys)
                    {
                        // Blank keys are not filtered in this pass, but an empty key contains no
                        // non-empty substring and so never matches.
                        string sugg = '%' + key + '%';

                        // Contains keeps keys already added by the prefix pass from appearing
                        // twice.
                        if (!filelist.Contains(sugg) && (key.IndexOf(rightStripped, StringComparison.OrdinalIgnoreCase) >= 0))
                        {
                            filelist.Add(sugg);

                            if (filelist.Count > 100)
                            {
                                return filelist;
                            }
                        }
                    }
                }
            }

            return filelist;
        }

        /// <summary>
        /// Replaces the partial tag that starts at the last % before the cursor with firstMatch,
        /// keeps the text after the cursor, and moves cursorPos to the end of the inserted match.
        /// </summary>
        public string GetText(string textPattern, string firstMatch, ref int cursorPos)
        {
            if (cursorPos < 1)
            {
                // With no text before the cursor, the whole text becomes the match.
                cursorPos = firstMatch.Length;
                return firstMatch;
            }

            string textBeforeCursor = textPattern;
            string textAfterCursor = String.Empty;

            if (cursorPos < textPattern.Length)
            {
                textBeforeCursor = textPattern.Remove(cursorPos);
                textAfterCursor = textPattern.Remove(0, cursorPos);
            }

            // If we have an even number of % characters before the cursor,
            // then the cursor is not within a DataLink tag currently. Just return the original string, unchanged.
            if ((textBeforeCursor.Split('%').Length - 1) % 2 == 0)
            {
                // Outside a tag the text is unchanged and the cursor moves to its end.
                cursorPos = textPattern.Length;
                return textPattern;
            }

            // Figure out what we want to look for with our matching tag keys
            int lastPercentPos = textBeforeCursor.LastIndexOf('%');

            if (lastPercentPos == -1)
            {
                cursorPos = textPattern.Length;
                return textPattern;
            }

            string newString = textBeforeCursor.Remove(lastPercentPos);

            // Example: "ab %sc" with the cursor at 6 and match "%Scene%" gives "ab %Scene%" and
            // cursorPos 10.
            cursorPos = newString.Length + firstMatch.Length;

            return newString + firstMatch + textAfterCursor;
        }
    }
}
