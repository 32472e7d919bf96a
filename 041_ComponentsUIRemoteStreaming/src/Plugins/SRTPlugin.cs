/*
 * Two stream plugins for the connection editor. SRTPlugin keeps an SRT address preview in step
 * with a preset. InitializeConnection fills defaults and subscribes to the preset's item change;
 * that event, OptionCommand and the preset panel's key-up handlers then refresh CurrentUrl,
 * CurrentPort, _isRemoteStream and _listen_opt, and UpdateUserString turns those into UserMessage.
 * GenerateBroadcastUrl applies the same rules to the preset alone, where IsCtrlVisible true means
 * connecting to the address in Description, and Title holds the port. BrivavanEngine is a fixed
 * multi-channel plugin with no selectable items.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Net.NetworkInformation;
using Framework.UI;
using Framework.UI.Commands;
using Framework.UI.Localization;



#region SRT Plugin
namespace Components.UI.RemoteStreaming.Plugins
{
    public sealed class SRTPlugin : Components.UI.RemoteStreaming.ViewModels.Plugin
    {
        /// <summary>
        /// Local IPv4 addresses from the latest lookup, refilled by each method that needs the
        /// listener address; only the first entry is read.
        /// </summary>
        string[] iplist;
        /// <summary>
        /// Last preview built by UpdateUserString, which also returns it.
        /// </summary>
        string _description;

        public override string Name
        {
            get { return "SRT Stream"; }
        }

        public override bool AllowMultiChannelSelections
        {
            get { return false; }
        }

        public override Guid Identifier
        {
            get { return new Guid("C707EBE1-71A5-4918-BA53-1D4F4B4F414F"); }
        }

        public override ObservableCollection<Components.UI.RemoteStreaming.Items.SelectableItem> SelectableItemCollection { get; protected set; }

        public override string InfoText
        {
            get { return LocalizedString.GetStringResource("SRT_ServerNameDescription"); }
        }

        public override string InfoText2
        {
            get { return LocalizedString.GetStringResource("InSRTListenerModeCommaTheStreamWillWaitUntilTheOtherSideConnectsComaaThenBeginsSendingPeriod"); }
        }

        public override Components.UI.RemoteStreaming.ViewModels.EncoderMode EncodingMode
        {
            get { return Components.UI.RemoteStreaming.ViewModels.EncoderMode.CBR; }
        }

        public override string OptionName { get { return "Listener Mode"; } }

        /// <summary>
        /// Address and port the preview is built from, copied from preset.Description and
        /// preset.Title; UpdateUserString turns null into an empty string and may strip the scheme
        /// from CurrentUrl.
        /// </summary>
        public string CurrentUrl { get; set; }
        public string CurrentPort { get; set; }

        /// <summary>
        /// _isRemoteStream mirrors preset.IsCtrlVisible. _listen_opt is "?mode=listener" when
        /// listening locally or when the preset's Option is set, and empty otherwise. The
        /// initialize and item-change handlers set both before rebuilding the preview, because
        /// UpdateUserString reads them.
        /// </summary>
        bool _isRemoteStream;
        string _listen_opt = string.Empty;

        /// <summary>
        /// Offers two choices, hosting locally (HOSTLOCAL) or connecting to a remote side
        /// (CONNECTREMOTE); if building the list throws, the exception is swallowed and
        /// SelectableItemCollection stays null.
        /// </summary>
        public SRTPlugin()
        {
            try
            {
                SelectableItemCollection = new ObservableCollection<Components.UI.RemoteStreaming.Items.SelectableItem>
                {
                    new Components.UI.RemoteStreaming.Items.SRTSelectableItem{ Name = LocalizedString.GetStringResource("HostSRTStream"), Value = "HOSTLOCAL" },
                    new Components.UI.RemoteStreaming.Items.SRTSelectableItem{ Name = LocalizedString.GetStringResource("ConnectRemoteSRT"), Value = "CONNECTREMOTE" }
                };
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ignores null. Defaults the port (Title) to 10000 and, when Description is empty, fills
        /// it with the first local Ethernet IPv4 address if one exists. It then derives the mode
        /// fields and refreshes UserMessage.
        /// </summary>
        public override void InitializeConnection(Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset preset)
        {
            if (preset == null)
                return;

            _isRemoteStream = preset.IsCtrlVisible;
            // Removing before adding keeps a single subscription when the same preset is
            // initialized more than once.
            preset.IsSelectableItemChanged -= OnSelectableItemChanged;
            preset.IsSelectableItemChanged += OnSelectableItemChanged;

            if (string.IsNullOrEmpty(preset.Title))
                preset.Title = "10000";

            if (string.IsNullOrEmpty(preset.Description))
            {
                iplist = GetAllLocalIPv4_v2(NetworkInterfaceType.Ethernet);
                if (iplist.Length > 0)
                    preset.Description = iplist[0];
            }

            if (!preset.IsCtrlVisible || preset.Option)
                _listen_opt = "?mode=listener";
            else
                _listen_opt = "";

            CurrentPort = preset.Title;
            CurrentUrl = preset.Description;
            // Runs the rebuild through the current thread's dispatcher at Background priority;
            // Invoke waits until it has run.
            Dispatcher.CurrentDispatcher.Invoke(new Action(()=> { UserMessage = UpdateUserString(); }), DispatcherPriority.Background);
        }

        /// <summary>
        /// The preset counts as remote only when the new item is an SRTSelectableItem with value
        /// CONNECTREMOTE; any other item, or none, switches it to listening. The result goes into
        /// preset.IsCtrlVisible, and the mode fields and preview are rebuilt as in
        /// InitializeConnection, without its defaults.
        /// </summary>
        void OnSelectableItemChanged(object sender, Components.UI.RemoteStreaming.ViewModels.SelectableItemChangedEventArgs e)
        {
            var preset = sender as Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset;
            preset.IsCtrlVisible = (e.NewValue as Components.UI.RemoteStreaming.Items.SRTSelectableItem) != null
                && (e.NewValue as Components.UI.RemoteStreaming.Items.SRTSelectableItem).Value == "CONNECTREMOTE";

            _isRemoteStream = preset.IsCtrlVisible;

            if (!preset.IsCtrlVisible || preset.Option)
                _listen_opt = "?mode=listener";
            else
                _listen_opt = "";

            CurrentPort = preset.Title;
            CurrentUrl = preset.Description;
            Dispatcher.CurrentDispatcher.Invoke(new Action(() => { UserMessage = UpdateUserString(); }), DispatcherPriority.Background);
        }

        public override void OpenInitialize(Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset preset)
        {
            InitializeConnection(preset);
        }

        /// <summary>
        /// Ignores null, clears the preset's broadcast URL and restores the default port 10000 when
        /// Title is empty.
        /// </summary>
        public override void PostInitializeChanges(Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset preset)
        {
            if (preset == null)
                return;

            preset.BroadcastURL = string.Empty;

            if (string.IsNullOrEmpty(preset.Title))
                preset.Title = "10000";
        }

        public override string GenerateBroadcastUrl(Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset preset)
        {
            if (preset == null)
                return string.Empty;

            string broadcastUrl = string.Empty;

            // port receives the address (Description) and host receives the port (Title).
            string port = preset.Description;
            string host = preset.Title;

            string listen_opt = string.Empty;
            if (!preset.IsCtrlVisible || preset.Option)
                listen_opt = "?mode=listener";

            if (preset.IsCtrlVisible)
            {
                // connect mode from remote
                if (string.IsNullOrEmpty(preset.Description))
                    return string.Empty;

                if (port.ToLower().Contains("srt://"))
                    port = port.Replace("srt://", "");

                // The text after the first '?' is the user's query. Any mode=listener in it is
                // dropped so the flag comes only from listen_opt, and the query starts with '&'
                // when listen_opt already opened one, or with '?' when it did not.
                string[] param = port.Split('?');
                string param_str = param.Length > 1 ? param[1] : "";
                if (!string.IsNullOrEmpty(param_str))
                {
                    if (param_str.ToLower().Contains("mode=listener"))
                        param_str = param_str.Replace("mode=listener", "");

                    if (param_str.ToLower().Contains("&mode=listener"))
                        param_str = param_str.Replace("&mode=listener", "");

                    if (!preset.IsCtrlVisible || preset.Option)
                    {
                        if (!param_str.StartsWith("&"))
                            param_str = "&" + param_str;
                    }
                    else
                    {
                        if (param_str.StartsWith("&") && param_str.Length > 1)
                            param_str = param_str.Substring(1);

                        if (!param_str.StartsWith("?"))
                            param_str = "?" + param_str;
                    }

                    if (param_str.EndsWith("&"))
                        param_str = param_str.Remove(param_str.Length - 1);
                }

                // A port typed after the address is cut off, because the port always comes from
                // Title.
                int sep = param[0].IndexOf(":");
                if (sep != -1)
                {
                    param[0] = param[0].Remove(sep);
                }

                broadcastUrl = string.Format("srt://{0}:{1}{2}{3}", param[0], host, listen_opt, param_str);
            }
            else
            {
                // listener mode
                iplist = GetAllLocalIPv4_v2(NetworkInterfaceType.Ethernet);
                // A local listener uses the first Ethernet IPv4 address found; with none, no URL
                // is produced.
                if (iplist.Length <= 0)
                    return string.Empty;

                broadcastUrl = string.Format("srt://{0}:{1}{2}", iplist[0], host, listen_opt);
            }

            return broadcastUrl;
        }

        /// <summary>
        /// Each read returns a new command that passes its parameter to OptionChanged.
        /// </summary>
        public ICommand OptionCommand
        {
            get
            {
                return new DelegateCommandWithParameter(OptionChanged);
            }
        }

        /// <summary>
        /// Follows the same address and query rules as GenerateBroadcastUrl, but reads the shared
        /// fields instead of a preset. It stores the result in _description and returns it; a local
        /// listener with no IPv4 address gets an error text instead.
        /// </summary>
        public string UpdateUserString()
        {
            // Check address
            if (CurrentPort == null)
                CurrentPort = string.Empty;

            if (CurrentUrl == null)
                CurrentUrl = string.Empty;

            if (_isRemoteStream)
            {
                // This rewrites CurrentUrl itself, so the stored address loses its scheme after
                // the first preview.
                if (CurrentUrl.ToLower().Contains("srt://"))
                    CurrentUrl = CurrentUrl.Replace("srt://", "");

                string[] param = CurrentUrl.Split('?');
                string param_str = param.Length > 1 ? param[1] : "";
                if (!string.IsNullOrEmpty(param_str))
                {
                    if (param_str.ToLower().Contains("mode=listener"))
                        param_str = param_str.Replace("mode=listener", "");

                    if (param_str.ToLower().Contains("&mode=listener"))
                        param_str = param_str.Replace("&mode=listener", "");

                    if (!string.IsNullOrEmpty(_listen_opt))
                    {
                        if (!param_str.StartsWith("&"))
                            param_str = "&" + param_str;
                    }
                    else
                    {
                        if (param_str.StartsWith("&") && param_str.Length > 1)
                            param_str = param_str.Substring(1);

                        if (!param_str.StartsWith("?"))
                            param_str = "?" + param_str;
                    }

                    if (param_str.EndsWith("&"))
                        param_str = param_str.Remove(param_str.Length - 1);
                }

                int sep = param[0].IndexOf(":");
                if (sep != -1)
                {
                    param[0] = param[0].Remove(sep);
                }

                _description = string.Format("srt://{0}:{1}{2}{3}", param[0], CurrentPort, _listen_opt, param_str);
            }
            else
            {
                iplist = GetAllLocalIPv4_v2(NetworkInterfaceType.Ethernet);
                if (iplist.Length <= 0)
                    _description = "Unable to find the local machine's IP address!";
                else
                    _description = string.Format("srt://{0}:{1}{2}", iplist[0], CurrentPort, _listen_opt);
            }

            return _description;
        }

        /// <summary>
        /// Used by OptionChanged to push a new preview into UserMessage.
        /// </summary>
        void RefreshUserMessage()
        {
            UserMessage = UpdateUserString();
        }

        /// <summary>
        /// The listener option of the preset (the command parameter) was toggled: the mode field is
        /// taken again from the preset and the address preview rebuilt.
        /// </summary>
        void OptionChanged(object parameter)
        {
            // A parameter that is not a preset leaves _listen_opt unchanged; the preview is
            // rebuilt either way.
            if (parameter is Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset preset)
            {
                if (!preset.IsCtrlVisible || preset.Option)
                    _listen_opt = "?mode=listener";
                else
                    _listen_opt = "";
            }

            RefreshUserMessage();
        }
    }
}

#endregion

#region Brivavan Plugin
namespace Components.UI.RemoteStreaming.Plugins
{
    /// <summary>
    /// Plugin reporting MDSOnly and multi-channel selection as true, with an empty selectable-item
    /// list.
    /// </summary>
    public sealed class BrivavanEngine : Components.UI.RemoteStreaming.ViewModels.Plugin
    {
        public override string Name
        {
            get { return "Brivavan Streaming Engine"; }
        }

        public override bool MDSOnly
        {
            get { return true; }
        }

        public override bool AllowMultiChannelSelections
        {
            get { return true; }
        }

        public override Guid Identifier
        {
            get { return new Guid("FA050F98-7284-48F6-89EE-B1E169AB33B9"); }
        }

        public override ObservableCollection<Components.UI.RemoteStreaming.Items.SelectableItem> SelectableItemCollection { get; protected set; }


        public BrivavanEngine()
        {
            try
            {
                SelectableItemCollection = new ObservableCollection<Components.UI.RemoteStreaming.Items.SelectableItem>();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Points the preset at a fixed RTMP address on the local host; nothing else is set.
        /// </summary>
        public override void InitializeConnection(Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset preset)
        {
            preset.BroadcastURL = "rtmp://localhost/live";
        }

        /// <summary>
        /// Does nothing and returns false for every preset, whatever bOpenBrowser is.
        /// </summary>
        public override bool DeleteAuthentication(Components.UI.RemoteStreaming.ViewModels.StreamConnectionPreset preset, bool bOpenBrowser)
        {
            return false;
        }
    }
}
#endregion
