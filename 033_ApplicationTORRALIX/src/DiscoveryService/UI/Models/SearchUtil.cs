namespace Application.TORRALIX.DiscoveryService.UI.Models
{
    public static class SearchUtil
    {
        /// <summary>
        /// Checks if the search term matches any substring within the target string using Levenshtein distance.
        /// </summary>
        public static bool IsSubstringMatch(this string searchTerm, string targetString, int maxDistance = int.MaxValue)
        {
            if (string.IsNullOrEmpty(searchTerm))
                return targetString != null;

            if (string.IsNullOrEmpty(targetString))
                return false;

            // For auto-calculation based on search term length
            if (maxDistance == int.MaxValue)
            {
                if (searchTerm.Length <= 3)
                    maxDistance = 0;        // Exact match only for very short terms
                else if (searchTerm.Length <= 8)
                    maxDistance = 1;        // Allow 1 difference for short terms
                else
                    maxDistance = 0;        // Exact match only for longer terms (at least for name in the discovery) (2 differences was causing bad other results, 1 difference was not finding some results).
            }

            // Convert to lowercase for case-insensitive comparison
            string search = searchTerm.Replace(" ", "").ToLowerInvariant();
            string target = targetString.Replace(" ", "").ToLowerInvariant();

            int targetLength = target.Length;
            int searchLength = search.Length;

            // Only check substrings that could potentially match
            int minSubstringLength = Math.Max(1, searchLength - maxDistance);
            int maxSubstringLength = searchLength + maxDistance;

            // Check all possible substrings
            for (int start = 0; start < targetLength; start++)
            {
                for (int length = minSubstringLength; length <= maxSubstringLength && start + length <= targetLength; length++)
                {
                    string substring = target.Substring(start, length);

                    // Calculate the distance
                    int distance = CalculateLevenshteinDistance(search, substring, maxDistance);

                    // If distance is within threshold, we have a match
                    if (distance != int.MaxValue) // We return MaxValue if exceeding threshold
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Calculates Levenshtein distance between two strings with early termination if the max distance is exceeded.
        /// </summary>
        private static int CalculateLevenshteinDistance(string s, string t, int maxDistance)
        {
            if (s == null || t == null) return int.MaxValue;

            int n = s.Length;
            int m = t.Length;

            // Early termination checks
            if (n == 0)
            {
                // Return actual distance if within threshold, otherwise indicate distance exceeded
                return m <= maxDistance ? m : int.MaxValue;
            }

            if (m == 0)
            {
                // Return actual distance if within threshold, otherwise indicate distance exceeded
                return n <= maxDistance ? n : int.MaxValue;
            }

            // If strings' lengths differ by more than maxDistance, return early
            if (Math.Abs(n - m) > maxDistance)
                return int.MaxValue;

            // Ensure s is the shorter string to optimize memory usage
            if (n > m)
            {
                // Swap strings
                string temp = s;
                s = t;
                t = temp;

                // Swap lengths
                int tempLen = n;
                n = m;
                m = tempLen;
            }

            // Find common prefix length to discard
            int prefixLength = 0;
            // Trimming a shared prefix and suffix leaves the distance the same and shrinks the
            // matrix; the suffix loop stops before overlapping the prefix.
            while (prefixLength < n && s[prefixLength] == t[prefixLength])
                prefixLength++;

            // Find common suffix length to discard
            int suffixLength = 0;
            while (suffixLength < n - prefixLength && s[n - 1 - suffixLength] == t[m - 1 - suffixLength])
                suffixLength++;

            // Adjust strings to exclude common parts
            s = s.Substring(prefixLength, n - prefixLength - suffixLength);
            t = t.Substring(prefixLength, m - prefixLength - suffixLength);

            // Update lengths
            n = s.Length;
            m = t.Length;

            // Handle edge cases after trimming
            if (n == 0)
            {
                // Return actual distance if within threshold, otherwise indicate distance exceeded
                return m <= maxDistance ? m + prefixLength + suffixLength : int.MaxValue;
            }

            if (m == 0)
            {
                // Return actual distance if within threshold, otherwise indicate distance exceeded
                return n <= maxDistance ? n + prefixLength + suffixLength : int.MaxValue;
            }

            // Check length difference again after trimming
            if (Math.Abs(n - m) > maxDistance)
                return int.MaxValue;

            // Initialize matrices
            int[] v0 = new int[m + 1];
            int[] v1 = new int[m + 1];

            // Initialize v0 (the previous row of distances)
            for (int i = 0; i <= m; i++)
                v0[i] = i;

            // Calculate distance
            for (int i = 0; i < n; i++)
            {
                // Initialize v1 with the new row's first element
                v1[0] = i + 1;
                // Tracks the smallest value in the row; since the next rows can never be smaller
                // than this, passing maxDistance means no match is possible.
                int minV1 = v1[0];

                // Calculate the rest of the new row
                for (int j = 0; j < m; j++)
                {
                    int cost = (s[i] == t[j]) ? 0 : 1;

                    v1[j + 1] = Math.Min(
                        Math.Min(
                            v1[j] + 1,            // Insertion
                            v0[j + 1] + 1),       // Deletion
                        v0[j] + cost);            // Substitution

                    minV1 = Math.Min(minV1, v1[j + 1]);
                }

                // Early termination check: if minimum in current row exceeds max, we can stop
                if (minV1 > maxDistance)
                    return int.MaxValue;


                // Swap rows
                var tempV = v0;
                v0 = v1;
                v1 = tempV;
            }

            // Get final distance
            int result = v0[m];

            return result <= maxDistance ? result : int.MaxValue; // We return MaxValue if exceeding threshold
        }
    }
}
