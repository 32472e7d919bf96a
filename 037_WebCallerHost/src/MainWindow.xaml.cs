/*
 * Hosts a web page in a WebView2 window in one of three modes, chosen from command-line pairs.
 * FaceTime mode asks for a call link and then polls the page every 25 ms. Each poll can remove
 * speaker borders, switch to grid view above two participants and block prominence toggles. Region
 * mode shows a start page and uses two named pipes: GO and GETURL commands arrive on one, and URL
 * replies go out on the other. Otherwise the given address is opened, and pop-ups are adopted into
 * owned child windows, where Messenger gets a script every 500 ms. The constructor sets the mode
 * flags that the later event handlers read.
 */
using FrameWork.Debug.CLR;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Timer = System.Timers.Timer;

namespace WebCallerHost
{
    public partial class MainWindow : Window, IDisposable
    {
        /// <summary>
        /// Returns the child count of the layout container inside the facetime iframe; if any
        /// lookup throws, the script yields no value and the caller's integer parse fails.
        /// </summary>
        const string ELM_COUNT_FACE_TIME = @"try{const iframe = document.getElementById('facetime');const element = iframe.contentWindow.document.getElementById('canvas-layout-container');element.children.length;} catch(ex) {}";
        /// <summary>
        /// Clicks the grid toggle only while its aria-pressed is 'false', so running it in grid
        /// view does nothing; it falls back to the top document when the iframe has no reachable
        /// document.
        /// </summary>
        const string SET_GRID_MODE = @"setTimeout(function () {try {var doc = document.getElementById('facetime');if (!!doc && !!doc?.contentWindow?.document) {doc = doc.contentWindow.document;} else {doc = document; }var gridButton = doc.querySelector('#grid-button ui-toggle-button');if (!!gridButton && gridButton.ariaPressed == 'false') {gridButton.click(); }} catch(ex) {}}, 0);";
        /// <summary>
        /// Adds a click listener that stops immediate propagation on each button whose label
        /// contains ' toggle prominence'. Only buttons present when it runs get the listener, which
        /// is why it is re-run whenever the caller count changes.
        /// </summary>
        const string LAYOUT_CNTRL_SCRIPT = @"setTimeout(function () {try {var doc = document.getElementById('facetime');if (!!doc && !!doc?.contentWindow?.document) {doc = doc.contentWindow.document;} else {doc = document; }doc.querySelectorAll('button[aria-label*="" toggle prominence""]').forEach(elem => elem.addEventListener('click', function(e){e.stopImmediatePropagation();})); } catch(ex) {}}, 0);";
        /// <summary>
        /// Appends a style removing the speaking-participant border to both the top document and
        /// the iframe, each in its own try so that one failing does not stop the other.
        /// </summary>
        const string CSS_OVERRIDE = @"setTimeout(function () {try {document.head.insertAdjacentHTML('beforeend', `<style>.has-more-than-one button.participant-frame.is-speaking, .has-more-than-one button.participant-frame.is-speaking:focus {border: none !important;}</style>`);} catch(ex) {}try {const iframe = document.getElementById('facetime');iframe.contentWindow.document.head.insertAdjacentHTML('beforeend', `<style>.has-more-than-one button.participant-frame.is-speaking, .has-more-than-one button.participant-frame.is-speaking:focus {border: none !important;}</style>`);}  catch(ex) {}}, 0);";

        /// <summary>
        /// Maps each command-line switch to its value; filled pairwise in the constructor and read
        /// through TryGetParam.
        /// </summary>
        private readonly Dictionary<string, string> dict = [];
        private Timer timer;
        private WebView2 childBrowser;
        private readonly bool isFaceTime;
        private readonly bool isMessenger;
        private readonly bool isRegionBrowser;
        string startPageContent = string.Empty;
        string currentUrl = string.Empty;
        /// <summary>
        /// Holds a pending pop-up request between CoreWebView2_NewWindowRequested and
        /// Tmp_CoreWebView2InitializationCompleted.
        /// </summary>
        CoreWebView2Deferral deferral;
        CoreWebView2NewWindowRequestedEventArgs args;
        bool disposed;
        CancellationTokenSource pipeServerCancellationToken;
        /// <summary>
        /// FaceTime poll state, touched only inside the dispatcher callback. gridModeSet stops
        /// repeated grid clicks, hasBeenWarned limits parse-failure logging to one per failing
        /// streak, and firstRun makes the CSS override run once.
        /// </summary>
        bool gridModeSet = false;
        bool hasBeenWarned = false;
        bool firstRun = true;

        /// <summary>
        /// -1 is never a child count, so the first successful poll always counts as a change.
        /// </summary>
        int currentCallerCount = -1;
        public MainWindow()
        {
            InitializeComponent();
            DebugOut($"WebCallerHost version: {System.Reflection.Assembly.GetEntryAssembly().GetName().Version}");
            browser.EnsureCoreWebView2Async();
            browser.CoreWebView2InitializationCompleted += browser_CoreWebView2InitializationCompleted;
            browser.NavigationCompleted += Browser_NavigationCompleted;
            string[] args = Environment.GetCommandLineArgs();
            string arguments = string.Empty;
            args.ToList().ForEach(x => arguments = arguments + x + " ");
            // Pairs each switch with its value, starting after the program path: for "app -id X
            // -addr Y", i takes 1 and 3, giving -id→X and -addr→Y. A switch given twice makes Add
            // throw.
            for (uint i = 1; i < args.Length; i += 2) { dict.Add(args[i], args[i + 1]); }
            DebugOut($"Host started with: {arguments}");
            string addr = string.Empty;
            string ft = string.Empty;
            string browserMode = string.Empty;
            string orangeProduct = string.Empty;

            // Only the presence of -orange-product matters; its value is not read, and the same
            // palette folder is always merged.
            if (TryGetParam("-orange-product", out orangeProduct))
            {
                // custom palette override for Neo
                IncludeResourceDictionaries("neo");
            }

            // -id becomes the window title; without it the application shuts down and the
            // constructor stops here.
            if(TryGetParam("-id", out string id))
            {
                base.Title = id;
            }
            else
            {
                DebugOut("No id provided, quitting...");
                Application.Current.Shutdown(1);
                return;
            }

            // Each else-if reads -addr only when its own mode switch is absent. With "-id A -addr
            // U" both branches set Source to U. With "-facetime true -addr U" the second branch
            // still sets U, and the FaceTime dialog later replaces it.
            if (TryGetParam("-facetime", out ft))
            {
                isFaceTime = ft.ToLowerInvariant().Equals("true");
            }
            else if(!isFaceTime && TryGetParam("-addr", out addr))
            {
                DebugOut($"Navigating to: {addr}");
                browser.Source = new Uri(addr);
            }

            if (TryGetParam("-region", out browserMode))
            {
                isRegionBrowser = browserMode.ToLowerInvariant().Equals("true");
            }
            else if (!isRegionBrowser && TryGetParam("-addr", out addr))
            {
                DebugOut($"Navigating to: {addr}");
                browser.Source = new Uri(addr);
            }

            // Reached when neither mode is set and there is no address, e.g. when only -id is
            // given; passing this check guarantees Source is non-null on IconGen's default path.
            if (!isFaceTime && !isRegionBrowser && browser.Source == null)
            {
                DebugOut("Cannot infer target, quitting...");
                Application.Current.Shutdown(1);
                return;
            }

            // "NULL" is used only in the log line below.
            if (string.IsNullOrEmpty(addr))
                addr = "NULL";

            // Messenger is inferred from the title, i.e. from -id being exactly "Messenger"; it
            // affects only the script run in pop-up windows.
            isMessenger = Title.Equals("Messenger");
            DebugOut($"Host id: {id} addr: {addr}");

            if (isMessenger)
            {
                DebugOut("Hosting Messenger inferred.");
            }

            if (isFaceTime)
            {
                DebugOut("Hosting FaceTime inferred.");

                var faceTimeDialog = new LinkDialog
                {
                    TitleText = "FaceTime"
                };

                // Closing the dialog without a valid link returns false and shuts the application
                // down. The link is also passed to IconGen, though in this mode IconGen uses the
                // local FaceTime image.
                var result = faceTimeDialog.ShowDialog();

                if (result == null || result == false)
                {
                    DebugOut("No link, quitting...");
                    Application.Current.Shutdown(1);
                    return;
                }

                DebugOut($"Navigating to: {faceTimeDialog.Link}");
                browser.Source = faceTimeDialog.Link;
                IconGen(faceTimeDialog.Link);
            }
            else if (isRegionBrowser)
            {
                DebugOut("Hosting Region Browser inferred.");
                browser.SourceChanged += Browser_SourceChanged;
                try
                {
                    // The start page is kept as text and shown by NavigateToString once
                    // CoreWebView2 exists. If the resource cannot be read, the user is asked for a
                    // URL instead, and startPageContent stays empty so the start page is not
                    // shown.
                    StreamReader reader = new StreamReader(Application.GetResourceStream(new Uri($"pack://application:,,/Start.html")).Stream);
                    startPageContent = reader.ReadToEnd();
                    DebugOut($"Navigating to: Start Page");
                }
                catch
                {
                    startPageContent = string.Empty;
                    LinkDialog linkDialog = new LinkDialog
                    {
                        TitleText = "Enter URL"
                    };

                    var result = linkDialog.ShowDialog();

                    if (result == null || result == false)
                    {
                        DebugOut("No link, quitting...");
                        Application.Current.Shutdown(1);
                        return;
                    }

                    DebugOut($"Navigating to: {linkDialog.Link}");
                    browser.Source = linkDialog.Link;
                }
                // The command pipe server starts in this mode whichever way the first page was
                // chosen.
                StartupNamedPipeServer();
                IconGen();
            }
            else
            {
                IconGen();
            }

            Closing += Window_Closing;
        }

        /// <summary>
        /// Cancelling ends the pipe loop's pending wait so the loop exits; unhooking SourceChanged
        /// stops URL replies from being sent while the window closes.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            if (isRegionBrowser)
            {
                pipeServerCancellationToken?.Cancel();
                browser.SourceChanged -= Browser_SourceChanged;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Standard dispose pattern; the flag makes repeated calls do nothing. Only the token
        /// source, the FaceTime timer and the pending deferral are released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                pipeServerCancellationToken?.Dispose();
                timer?.Dispose();
                deferral?.Dispose();
            }

            disposed = true;
        }

        static void DebugOut(string str)
        {
            FrameWork.Debug.CLR.DebugOut.FrameworkDebugOutput(str, "WEB_CALLER_HOST");
        }

        static void IncludeResourceDictionaries(string userPalette)
        {
            // Overwrites Brushes-Shared.xaml
            System.Windows.Application myApp = Application.Current;
            // The dictionary is added last to the merged dictionaries, so its brushes take
            // precedence over same-named keys in earlier dictionaries.
            myApp.Resources.MergedDictionaries.Add(Application.LoadComponent(new Uri($"/Components.UI.Styles;Component/{userPalette}/Brushes-Shared.xaml", UriKind.Relative)) as ResourceDictionary);
        }

        /// <summary>
        /// FaceTime and region modes use packaged icons and return early. Otherwise the icon is
        /// requested from a public favicon service by host name, with overrideUri supplying the
        /// host in place of Source when given. A failure to build the image is logged, and the
        /// default icon stays.
        /// </summary>
        public void IconGen(Uri overrideUri = null)
        {
            if (isFaceTime)
            {
                DebugOut("Skipping icon generation, using local.");
                Icon = new BitmapImage(new Uri("pack://application:,,/Help_Logo_FaceTime.png"));
                return;
            }
            else if (isRegionBrowser)
            {
                DebugOut("Skipping icon generation, using local.");
                Icon = new BitmapImage(new Uri("pack://application:,,/WebLinkIcon.png"));
                return;
            }

            string fqdn = browser.Source.DnsSafeHost;
            DebugOut($"Generating icon fqdn: {fqdn}");

            try
            {
                if (overrideUri != null)
                {
                    fqdn = overrideUri.DnsSafeHost;
                }
                string uriStr = "http://www.google.com/s2/favicons?domain=" + fqdn;
                Icon = new BitmapImage(new Uri(uriStr));
            }
            catch (Exception exc)
            {
                DebugOut($"Exception: {exc}");
            }
        }

        /// <summary>
        /// A missing switch makes the indexer throw; the catch turns that into false with a null
        /// result and logs it.
        /// </summary>
        public bool TryGetParam(string delimiter, out string result)
        {
            try
            {
                result = dict[delimiter];
                return true;
            }
            catch
            {
                DebugOut($"Agument {delimiter} not defined.");
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Pop-up handling is registered here because CoreWebView2 is null before this event.
        /// </summary>
        private void browser_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            DebugOut("Init complete.");

            if(isRegionBrowser)
            {
                // In region mode a pop-up is cancelled and its URL is opened in the initialising
                // main browser instead. That navigation in turn raises SourceChanged and sends a
                // URL reply.
                browser.CoreWebView2.NewWindowRequested += delegate (object s, CoreWebView2NewWindowRequestedEventArgs x)
                {
                    x.Handled = true;
                    if (sender is WebView2)
                    {
                        (sender as WebView2).Source = new Uri(x.Uri);
                    }
                };
            }
            else
            {
                browser.CoreWebView2.NewWindowRequested += CoreWebView2_NewWindowRequested;
            }
            
            // NavigateToString needs CoreWebView2, so the start page is shown here rather than in
            // the constructor.
            if (isRegionBrowser && !string.IsNullOrEmpty(startPageContent))
            {
                browser.NavigateToString(startPageContent);
            }   
        }

        /// <summary>
        /// Takes a deferral so WebView2 waits while a new owned window and WebView2 are created;
        /// the request is finished in Tmp_CoreWebView2InitializationCompleted, which reads args and
        /// deferral.
        /// </summary>
        private void CoreWebView2_NewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            args = e;
            DebugOut("New Window Requested");
            deferral = e.GetDeferral();

            WebView2 tmp = new WebView2();
            Window wnd = new Window
            {
                Icon = Icon,
                Owner = this,
                Content = tmp,
                Title = Title + " Call",
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            tmp.CoreWebView2InitializationCompleted += Tmp_CoreWebView2InitializationCompleted;
            wnd.Show();
            // EnsureCoreWebView2Async initialises the new WebView2 without navigating it; its
            // initialisation completion then signals that CoreWebView2 is ready to adopt the pop-up.
            tmp.EnsureCoreWebView2Async();
        }

        private void Tmp_CoreWebView2InitializationCompleted(object sender, CoreWebView2InitializationCompletedEventArgs e)
        {
            WebView2 s = (WebView2)sender;
            childBrowser = s;
            // Unsubscribed at once so the request is adopted and the deferral completed only once.
            s.CoreWebView2InitializationCompleted -= Tmp_CoreWebView2InitializationCompleted;
            // Setting this CoreWebView2 as NewWindow makes the pop-up open inside the child
            // window; completing the deferral lets the request continue.
            args.NewWindow = s.CoreWebView2;
            deferral.Complete();
            DebugOut("New Window Redirected");

            // Starts the 500 ms poll for the child browser; this timer is not stored in a field.
            Timer t = new Timer(500);
            t.Elapsed += ChildBrowserTimer_Elapsed;
            t.Start();
        }

        /// <summary>
        /// Timer ticks arrive on a pool thread, so the script runs through the dispatcher; for
        /// hosts other than Messenger each tick does nothing.
        /// </summary>
        private async void ChildBrowserTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (isMessenger)
            {
                await Dispatcher.InvokeAsync(async () =>
                {
                    if (childBrowser == null || childBrowser.CoreWebView2 == null) return;
                    string result = await childBrowser.CoreWebView2.ExecuteScriptAsync(BuildPayloadMessenger());
                    DebugOut($"Messenger payload result: {result}");
                });
            }
        }

        string BuildPayloadMessenger()
        {
            // Sets the first minimize button's width to 0px. When no such button exists yet, the
            // try swallows the error, and the next tick tries again.
            return @"try{document.querySelectorAll('button[aria-label*=""Click to minimize""]')[0].style.width = ""0px"";}catch(ex){ }";
        }

        private void Browser_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            DebugOut("Navigation complete.");

            // Only FaceTime needs polling, and the null check keeps later navigations from
            // starting a second timer.
            if (!isFaceTime || timer != null) return;
            timer = new Timer(25);
            timer.Elapsed += FaceTimeTimer_Elapsed;
            timer.Start();
        }

        /// <summary>
        /// Each 25 ms tick reads the caller count on the UI thread. For counts 2, 3, 4, 2, 3 the
        /// grid is clicked at the first 3, skipped at 4, reset at 2 and clicked again at the second
        /// 3. Every change also re-applies the prominence-button script.
        /// </summary>
        private async void FaceTimeTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
           await Dispatcher.InvokeAsync(async () => 
           {
               string r = await browser.CoreWebView2.ExecuteScriptAsync(ELM_COUNT_FACE_TIME);
               // ExecuteScriptAsync returns JSON text. A number such as "3" parses, while an
               // undefined result such as "null" fails and ends the tick.
               if(!int.TryParse(r, out int rC))
               {
                   if(!hasBeenWarned)
                   {
                       DebugOut($"Failed to parse caller count: {r}");
                       hasBeenWarned = true;
                   }
                   return;
               }
               else
               {
                   hasBeenWarned = false;
               }

               if (firstRun)
               {
                   string r2 = await browser.CoreWebView2.ExecuteScriptAsync(CSS_OVERRIDE);
                   DebugOut($"CSS Override: {r2}");
                   firstRun = false;
               }

               if(currentCallerCount != rC)
               {
                   if(rC > 2 && !gridModeSet)
                   { 
                       string r3 = await browser.CoreWebView2.ExecuteScriptAsync(SET_GRID_MODE);
                       DebugOut($"Set Grid Layout: {r3}");
                       gridModeSet = true;
                   }

                   if (rC <= 2)
                   {
                       gridModeSet = false;
                   }

                   DebugOut($"Caller Count: {rC}");
                   currentCallerCount = rC;
                   string r4 = await browser.CoreWebView2.ExecuteScriptAsync(LAYOUT_CNTRL_SCRIPT);
                   DebugOut($"Layout Override: {r4}");
               }
           }); 
        }

        /// <summary>
        /// Sends a URL reply only when the absolute URI differs from the last one seen; a null
        /// Source throws and is ignored.
        /// </summary>
        private void Browser_SourceChanged(object sender, CoreWebView2SourceChangedEventArgs e)
        {
            if (sender is WebView2 thisBrowser)
            {
                try
                {
                    string prevUrl = currentUrl;
                    currentUrl = thisBrowser.Source.AbsoluteUri;
                    if (prevUrl != currentUrl) SendCurrentUrl();
                }
                catch { }

            }
        }

        private void StartupNamedPipeServer()
        {
            DebugOut($"Starting Command Pipe Server");
            pipeServerCancellationToken = new CancellationTokenSource();
            // The loop runs on the thread pool until Window_Closing cancels the token.
            Task.Run(() => PipeServerRunner("selroto.regionbrowser.cmds", PipeDirection.In, (e) => HandleCommandMsg(e)));
        }

        /// <summary>
        /// Creates a fresh single-instance, message-mode pipe for each client. It waits for a
        /// connection, reads until the client closes its end, and passes the text to the handler on
        /// this pool thread. Any exception, including cancellation from WaitForConnectionAsync, is
        /// swallowed, and the loop re-checks the token.
        /// </summary>
        private async Task PipeServerRunner(string pipeName, PipeDirection dir, Action<string> msgHandler)
        {
            string message = string.Empty;           
            while (!pipeServerCancellationToken.IsCancellationRequested)
            {
                try
                {
                    // Server -- Incoming Messages
                    using (var pipeServer = new NamedPipeServerStream(pipeName, dir, 1, PipeTransmissionMode.Message, PipeOptions.Asynchronous))
                    {
                        await pipeServer.WaitForConnectionAsync(pipeServerCancellationToken.Token);
                        using (var sr = new StreamReader(pipeServer)) { message = await sr.ReadToEndAsync(); }                       
                        msgHandler.Invoke(message);
                    }
                }
                catch { }
            }
        }

        private void HandleCommandMsg(string message)
        {
            try
            {
                if (message.StartsWith("GO:") && message.Length > 10)
                {
                    DebugOut($"Got a GO msg: {message}");
                    Dispatcher.Invoke(new Action(() =>
                    {
                        currentUrl = message.Substring(3).Trim();
                        browser.Source = new Uri(currentUrl);
                    }));
                }
                else if (message.StartsWith("GETURL"))
                {
                    // GETURL is matched by prefix and answered through the dispatcher with the
                    // current URL.
                    Dispatcher.Invoke(new Action(() => SendCurrentUrl()));
                }
            }
            catch { }
        }

        private void SendCurrentUrl()
        {
            // Runs on the thread pool without being awaited, so the UI thread never waits on the
            // pipe.
            Task.Run(() => SendBrowserResponse($"URL:{currentUrl}"));
        }

        /// <summary>
        /// Connects to the response pipe with a 100 ms timeout and writes one line of the form
        /// "URL:" followed by the address. If no reader connects in time, the reply is dropped
        /// silently.
        /// </summary>
        private static async Task SendBrowserResponse(string response)
        {
            try
            {
                // Client -- Outgoing Messages
                using (var pipeClient = new NamedPipeClientStream(".", "selroto.regionbrowser.resp", PipeDirection.Out))
                {
                    await pipeClient.ConnectAsync(100);
                    using (var sw = new StreamWriter(pipeClient))
                    {
                        await sw.WriteLineAsync(response);
                        await sw.FlushAsync();
                    }
                }
            }
            catch { }
        }
    }
}
