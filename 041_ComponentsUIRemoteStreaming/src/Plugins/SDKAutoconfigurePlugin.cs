/*
 * Browser-based autoconfiguration for plugins built on SDKPlugin, so they report IsSDKPlugin as
 * true. They share the sign-up text, labels and multi-channel selection of the non-SDK variant.
 * Autoconfigure records the callback and, if one was supplied and the current dispatcher isn't
 * shutting down, starts a background STA thread that opens the subclass's AutoConfigURL and
 * returns at once. The post-start and post-stop hooks just return true.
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
    public abstract class SDKAutoconfigurePlugin : SDKPlugin
    {
        /// <summary>
        /// The localized sign-up message is formatted with Name as its only argument.
        /// </summary>
        public override string InfoText => String.Format(LocalizedString.GetStringResource("SP_Msg_Sign_Up"), Name);

        public override bool AllowMultiChannelSelections => true;

        public override string UsernameLabel => "Stream Username";

        public override string PasswordLabel => "Stream Password";

        public abstract string AutoConfigURL { get; }

        public override ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

        public AuthenticationResultEvent AutoconfigCallback { get; set; }

        public SDKAutoconfigurePlugin()
        {
            SelectableItemCollection = new ObservableCollection<SelectableItem>();
        }

        public override void Autoconfigure(StreamConnectionPreset preset, AuthenticationResultEvent callback)
        {
            AutoconfigCallback = callback;

            // The callback is stored even when this check fails and no browser opens.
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
                // The browser runs on its own STA thread, as WPF windows need, and IsBackground
                // lets the application exit while it is still open.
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
