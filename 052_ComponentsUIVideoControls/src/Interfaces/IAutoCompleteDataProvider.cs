using System.Collections.Generic;

namespace Components.UI.VideoControls
{
    /// <summary>
    /// Gives the AutoCompleteTextBox its suggestions for the text typed so far.
    /// </summary>
    public interface IAutoCompleteDataProvider
    {
        /// <summary>
        /// The suggestions for the text, with the caret at cursorPos.
        /// </summary>
        IEnumerable<string> GetItems(string textPattern, int cursorPos);
    }

    /// <summary>
    /// A provider whose suggestion replaces only a part of the text (such as one DataLink tag):
    /// it builds the new text and moves the caret.
    /// </summary>
    public interface IAutoMultipartDataProvider
    {
        string GetText(string textPattern, string firstMatch, ref int cursorPos);
    }

    /// <summary>
    /// A provider that decides what is appended after the typed text for the first suggestion.
    /// </summary>
    public interface IAutoAppendDataProvider
    {
        string GetAppendText(string textPattern, string firstMatch);
    }
}
