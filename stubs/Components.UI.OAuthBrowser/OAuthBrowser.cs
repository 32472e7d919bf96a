// Stand-in for Components.UI.OAuthBrowser's sign-in browser: the streaming services' sign-in pages are remote and not here.
using System;

namespace Components.UI.OAuthBrowser
{
    /// <summary>
    /// The browser window in which a user signs in to a streaming service. No service can be
    /// reached here, so no window opens and no sign-in ever completes.
    /// </summary>
    public class OAuthBrowser
    {
        public enum eBrowser
        {
            Default,
            DEFAULT = Default
        }

        public sealed class BoolSelectionChangedEventArgs : EventArgs
        {
            public bool NewValue { get; }

            public BoolSelectionChangedEventArgs(bool newValue)
            {
                NewValue = newValue;
            }
        }

        /// <summary>Refuses: opens nothing, so the page at <paramref name="url"/> is never shown.</summary>
        public void LaunchOrShowBrowser(string url, bool isModal, eBrowser useThis, bool ghostMode, bool allowCookies)
        {
        }
    }
}
