/*
 * Base for streaming plugins that set up channels and credentials by opening a browser on a page
 * each subclass supplies. Autoconfigure stores the caller's callback on the plugin. Only when a
 * callback was given and the current thread's dispatcher is not shutting down does it open the
 * browser, on a separate background STA thread, so the calling thread returns at once. The
 * post-start and post-stop hooks report success without doing anything else.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Windows.Threading;

using Components.UI.Config;
using Components.UI.OAuthBrowser;
using Components.UI.RemoteStreaming.Items;
using Components.UI.RemoteStreaming.ViewModels;

using Framework.UI.Localization;

namespace Components.UI.RemoteStreaming.Plugins
{
    /// <summary>
    /// Plugin that launches a browser window to configure stream channels and credentials automagically.
    /// </summary>
    public abstract class AutoconfigurePlugin : Plugin
    {
        /// <summary>
        /// Formats the localized sign-up message with the plugin Name as its single argument.
        /// </summary>
        public override string InfoText => String.Format(LocalizedString.GetStringResource("SP_Msg_Sign_Up"), Name);

        public override bool AllowMultiChannelSelections => true;

        public override string UsernameLabel => "Stream Username";

        public override string PasswordLabel => "Stream Password";

        /// <summary>
        /// Read on the worker thread each time the browser is launched, so a subclass may compute
        /// it per call.
        /// </summary>
        public abstract string AutoConfigURL { get; }

        public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

        public AuthenticationResultEvent AutoconfigCallback { get; set; }

        public AutoconfigurePlugin()
        {
            SelectableItemCollection = new ObservableCollection<SelectableItem>();
        }

        public override void Autoconfigure(StreamConnectionPreset preset, AuthenticationResultEvent callback)
        {
            AutoconfigCallback = callback;

            // With a null callback, or a dispatcher already shutting down, nothing is launched,
            // but AutoconfigCallback has still been overwritten above.
            if (Dispatcher.CurrentDispatcher != null &&
                !Dispatcher.CurrentDispatcher.HasShutdownStarted && callback != null)
            {
                void LaunchBrowser()
                {
                    Browser.LaunchOrShowBrowser(url: AutoConfigURL,
                                                  isModal: false,
                        useThis: OAuthBrowser.OAuthBrowser.eBrowser.DEFAULT,
                            ghostMode: false,
                          allowCookies: false);
                }

                var thread = new Thread(LaunchBrowser)
                {
                    IsBackground = true,
                    Name = "Autoconfig"
                };
                // WPF windows need a single-threaded apartment, and the apartment must be set
                // before Start. As a background thread it does not keep the process alive on exit.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }
        }

        public override bool PostStartAPIExec(StreamConnectionPreset preset)
        {
            return true;
        }

        public override bool PostStopAPIExec(StreamConnectionPreset preset, bool StopResult)
        {
            return true;
        }
    }
}
