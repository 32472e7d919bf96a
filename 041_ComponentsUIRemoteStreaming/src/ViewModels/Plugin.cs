/*
 * Base class for streaming-service plugins: a bindable view model whose virtual members give
 * neutral defaults that concrete plugins override, such as empty strings, false flags, a 2-second
 * keyframe rate and VBR. The default Autoconfigure, AuthenticatePreset and Refresh report an
 * immediate success through a callback run on the caller's dispatcher; Refresh does this from a
 * separate STA thread. Each plugin owns one OAuthBrowser for opening web pages. The file also
 * holds a WebClient that keeps cookies, and two multi-binding converters that fold several bool
 * values into one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Net;
using System.Windows.Forms;
using Components.UI.Controls;
using System.Collections.ObjectModel;
using Components.UI.RemoteStreaming.Items;
using System.Windows.Input;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Threading;
using Framework.UI.Commands;
using Components.UI.OAuthBrowser;
using System.Windows.Threading;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public abstract class Plugin : DynamicBindableObject
    {
        /// <summary>
        /// Created in the constructor and used by WebPage and Signup; those two calls pass the same
        /// arguments except the last flag.
        /// </summary>
        protected OAuthBrowser.OAuthBrowser Browser;

        public abstract string Name { get; }
        public abstract bool AllowMultiChannelSelections { get; }
        public abstract Guid Identifier { get; }
        /// <summary>
        /// The setter is protected, so only plugins can replace the whole collection, while callers
        /// can still change its contents.
        /// </summary>
        public abstract ObservableCollection<SelectableItem> SelectableItemCollection { get; protected set; }

        public virtual bool IsTCDefault
        {
            get { return false; }
        }

        public virtual bool MDSOnly
        {
            get { return false; }
        }

        public virtual bool IsRecorder
        {
            get { return false; }
        }

        public virtual bool IsSDKPlugin
        {
            get { return false; }
        }

        public virtual bool IsFacebook
        {
            get { return false; }
        }


        public virtual string SelectableItemName
        {
            get { return string.Empty; }
        }

        public virtual string OptionName
        {
            get { return string.Empty; }
        }

        public virtual string UsernameLabel
        {
            get { return "Username"; }
        }

        public virtual string PasswordLabel
        {
            get { return "Password"; }
        }

        public virtual string SignUpUrl
        {
            get { return string.Empty; }
        }

        public virtual string ManageUrl
        {
            get { return string.Empty; }
        }

        public virtual string InfoText
        {
            get { return string.Empty; }
        }

        public virtual string InfoText2
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Plain auto-property, stored outside the bindable property store that UserMessage uses,
        /// so setting it does not go through SetPropertyValue.
        /// </summary>
        public virtual bool PrivacyEnabled { get; set; }

        public virtual int KeyframeRate
        {
            get { return 2; }    // in seconds
        }

        public virtual EncoderMode EncodingMode
        {
            get { return EncoderMode.VBR; }
        }

        public virtual bool BrowserPompt
        {
            get { return false; }
        }

        /// <summary>
        /// Also a plain auto-property that overrides may replace.
        /// </summary>
        public virtual string Error { get; set; }

        public virtual string UserMessage
        {
            // Kept in the base class's property store, so setting it goes through SetPropertyValue
            // like other bindable values.
            get { return GetPropertyValue<string>(nameof(UserMessage)); }
            set { SetPropertyValue(nameof(UserMessage), value); }
        }

        public ICommand CreateNewCommand
        {
            // A new DelegateCommand is built on every read, so each evaluation of the getter hands
            // out a fresh command object.
            get { return new DelegateCommand(CreateNewPreset); }
        }

        public Plugin()
        {
            // Every plugin gets its own browser instance, ready before derived constructor bodies
            // run.
            Browser = new OAuthBrowser.OAuthBrowser();
        }


        public virtual void Initialize()
        {
        }

        public virtual void InitializeConnection(StreamConnectionPreset preset)
        {
        }

        public virtual void OpenInitialize(StreamConnectionPreset preset)
        {
        }

        public virtual void WebPage(string url)
        {
            Browser.LaunchOrShowBrowser(url, false, OAuthBrowser.OAuthBrowser.eBrowser.Default, false, false);
        }

        public virtual void Autoconfigure(StreamConnectionPreset preset, AuthenticationResultEvent callback)
        {
            // By default this reports success without contacting anything. When the current
            // thread's dispatcher is not shutting down and a callback is given, the callback runs
            // through Invoke at Background priority with an empty message and IsSuccessful true.
            // Invoke is synchronous, so the caller has the result before this method returns.
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher != null && !System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownStarted)
            {
                if (callback != null)
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<AuthenticationResultArgs>((result) =>
                    {
                        callback(this, result);
                    }), new AuthenticationResultArgs(string.Empty, true));
            }
        }

        public virtual void AuthenticatePreset(StreamConnectionPreset preset, AuthenticationResultEvent callback)
        {
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher != null && !System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownStarted)
            {
                // Same immediate success report as Autoconfigure, with the plugin itself as
                // sender.
                if(callback != null )
                     System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<AuthenticationResultArgs>((result) =>
                    {
                        callback(this, result);
                    }), new AuthenticationResultArgs(string.Empty, true));
            }
        }

        public virtual bool DeleteAuthentication(StreamConnectionPreset preset, bool bOpenBrowser = true)
        {
            // The base returns false without using either argument.
            return false;
        }

        public virtual void PostInitializeChanges(StreamConnectionPreset preset)
        {
        }


        public virtual void Refresh(StreamConnectionPreset preset, AuthenticationResultEvent callback)
        {
            if (System.Windows.Threading.Dispatcher.CurrentDispatcher != null && !System.Windows.Threading.Dispatcher.CurrentDispatcher.HasShutdownStarted)
            {
                if (callback != null)
                {
                    // The caller's dispatcher is captured here. Inside the new thread,
                    // Dispatcher.CurrentDispatcher would give that thread's own dispatcher, and
                    // the callback has to run back on the calling thread.
                    var dispatcher = Dispatcher.CurrentDispatcher;
                    // The worker only marshals the result. Its Invoke blocks the worker until the
                    // callback finishes on the captured dispatcher, while Refresh itself returns
                    // at once. The callback therefore runs once the caller's dispatcher gets to
                    // Background-priority work.
                    System.Threading.Thread RefreshTask = new System.Threading.Thread(() =>
                    {
                        dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action<AuthenticationResultArgs>((result) =>
                        {
                            callback(this, result);
                        }), new AuthenticationResultArgs(string.Empty, true));
                    })
                    {
                        // A background thread does not keep the process alive at exit.
                        IsBackground = true,
                        Name = "DefaultPlugin:RefreshTask"
                    };
                    // The apartment state has to be set before Start; setting it on a started
                    // thread throws.
                    RefreshTask.SetApartmentState(ApartmentState.STA);
                    RefreshTask.Start();
                }
            }
        }

        public virtual string GenerateConnectionString(StreamConnectionPreset preset)
        {
            // The base implementations ignore the preset and return an empty string.
            return string.Empty;
        }

        public virtual string GenerateBroadcastUrl(StreamConnectionPreset preset)
        {
            return string.Empty;
        }

        public virtual bool PostStartAPIExec(StreamConnectionPreset preset)
        {
            // Both post-execution hooks report success by default; StopResult is not consulted
            // here.
            return true;
        }

        public virtual bool PostStopAPIExec(StreamConnectionPreset preset, bool StopResult)
        {
            return true;
        }

        // for plugins that support StreamIDs
        public virtual string GenerateStreamIDArgs(StreamConnectionPreset preset, StreamingProfile encoderProfile)
        {
            // The base adds no arguments, and encoderProfile is unused here.
            return string.Empty;
        }

        public void CreateNewPreset()
        {
            // Hands preset creation to StreamingConfiguration, passing this plugin;
            // CreateNewCommand routes here.
            StreamingConfiguration.CreateConnectionPreset(this);
        }

        /// <summary>
        /// Does nothing in the base class.
        /// </summary>
        public virtual void AutoDownload(string DownloadURL, string UserAgent, string Headers,string CookieData)
        {

        }

        public override string ToString()
        {
            // Items shown without a template display this text, so a plugin appears by its Name.
            return Name;
        }

        public void Signup(string url)
        {
            Browser.LaunchOrShowBrowser(url, false, OAuthBrowser.OAuthBrowser.eBrowser.Default, false, true);
        }

        protected static string[] GetAllLocalIPv4_v2(System.Net.NetworkInformation.NetworkInterfaceType _type)
        {
            try
            {
                IEnumerable<string> items = from x in System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces()
                                            where x.NetworkInterfaceType == _type
                                               && x.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up
                                               && (x.GetIPProperties().GatewayAddresses.FirstOrDefault() != null)
                                               && x.GetIPProperties().UnicastAddresses.FirstOrDefault(ip => ip.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) != null
                                            from x2 in x.GetIPProperties().UnicastAddresses
                                            where x2.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork
                                            select x2.Address.ToString();


                // ToArray runs the deferred query here, inside the try, so errors from reading the
                // interfaces are caught below.
                return items.ToArray();
            }
            catch
            {
                // Any failure gives a one-element array holding an empty string, unlike the empty
                // array returned when nothing matches.
                return new string[1] { "" };
            }
        }

        /// <summary>
        /// WebClient that reuses one CookieContainer across requests, so cookies set by a response
        /// are sent on later requests made through the same client or any client sharing that
        /// container.
        /// </summary>
        public class CookieAwareWebClient : WebClient
        {
            public CookieAwareWebClient(CookieContainer container)
            {
                // Field initializers run before the constructor body, so the container passed in
                // replaces the one created below; passing null leaves m_container null.
                m_container = container;
            }
            readonly CookieContainer m_container = new CookieContainer();
            protected override WebRequest GetWebRequest(Uri address)
            {
                WebRequest request = base.GetWebRequest(address);
                // Only HTTP requests get the container; other WebRequest kinds are returned
                // unchanged.
                if(request is HttpWebRequest httpRequest)
                {
                    httpRequest.CookieContainer = m_container;
                }
                return request;
            }
            protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
            {
                // Both GetWebResponse overloads, synchronous and asynchronous, collect cookies, so
                // neither request path skips them.
                WebResponse response = base.GetWebResponse(request, result);
                ReadCookies(response);
                return response;
            }

            protected override WebResponse GetWebResponse(WebRequest request)
            {
                WebResponse response = base.GetWebResponse(request);
                ReadCookies(response);
                return response;
            }

            
            private void ReadCookies(WebResponse response)
            {
                if(response is HttpWebResponse webResponse)
                {
                    try
                    {
                        if (m_container != null)
                        {
                            // Response cookies are merged into the shared container. An exception
                            // while adding them is swallowed, so a bad cookie does not fail the
                            // request.
                            if(webResponse.Cookies.Count > 0)
                            {
                                CookieCollection cookies = webResponse.Cookies;
                                m_container.Add(cookies);
                            }
                        }
                    }
                    catch (Exception ex) { string error = ex.Message; }
                }
            }
        }
    }

    public class MultibindingAndConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Logical AND over the bound values: any boolean false gives false. Non-bool values,
            // including null, are ignored, and an empty array gives true. Example: {true, null,
            // false} gives false.
            bool returnvalue = true;
            foreach (object val in values)
            {
                if (val is bool b && !b)
                    returnvalue = false;
            }
            return returnvalue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the forward direction is supported; ConvertBack throws.
            throw new NotImplementedException();
        }
    }

    public class MultibindingInvertedOrConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // NOR over the values: the result is true unless some value is boolean true. Non-bool
            // values are ignored, and an empty array gives true. Example: {false, "x"} gives true,
            // and {false, true} gives false.
            bool returnvalue = false;
            foreach (object val in values)
            {
                if (val is bool b && b)
                    returnvalue = true;
            }
            return !returnvalue;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

}
