/*
 * Filters a fixed list of strings, given at construction, to those that begin with the typed text,
 * ignoring case.
 */
namespace Components.UI.VideoControls
{
    using System.Collections.Generic;

    public class SimpleStaticDataProvider : IAutoCompleteDataProvider
    {
        public SimpleStaticDataProvider(IEnumerable<string> source)
        {
            _source = source;
        }

        public IEnumerable<string> GetItems(string textPattern, int cursorPos)
        {
            // Runs lazily, so the source is enumerated again on each iteration; an empty pattern
            // matches every entry.
            foreach (string str in _source)
            {
                if (str.StartsWith(textPattern, System.StringComparison.OrdinalIgnoreCase))
                {
                    yield return str;
                }
            }
        }

        private IEnumerable<string> _source;
    }
}
