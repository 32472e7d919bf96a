/*
 * Keeps one process-wide list of application desktop app models, loaded from an Apps.xml catalogue
 * found in the company directories. Loading recovers that file from an Apps.back copy or backs it
 * up, filters groups by the desktop app filter setting, adjusts entries from registry values, adds
 * user-defined region capture apps, and posts notices about a missing WebView2 runtime and
 * disabled apps. The static Init queues this load once on the caller's synchronization context.
 * ValidateAppInstallations reruns the same parse into a throwaway list. After a full load,
 * active-window changes mark the foreground model, and on session exit running apps have their
 * window coordinates recorded and are stopped. A separate download path can swap in a newer
 * catalogue, and static helpers map workspace numbers to desktop windows.
 */
using Components.UI.Config;
using Components.UI.Controls;
using Components.UI.VideoControls.AppDesktop.RegionCapture;
using Components.UI.VideoControls.AppDesktop.Zoom;
using FrameWork.Versions.CLR;
using Framework.UI;
using Framework.UI.Admin;
using Framework.UI.Localization;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows;
using System.Xml.Linq;
using static Components.UI.Config.DirectoryProperties;

namespace Components.UI.VideoControls.AppDesktop
{
    /// <summary>
    /// Singleton created through _lazy; the private constructor subscribes to the session's exit
    /// event, so that hook exists from the first time any static member touches _instance.
    /// </summary>
    public sealed class ProcessOrchestrator
    {
        /// <summary>
        /// Held so the exit handler can cancel a catalogue download still in flight; stays null
        /// until CheckForAppUpdates finds a URL.
        /// </summary>
        private WebClient _updatesWebClient;

        /// <summary>
        /// Lazy&lt;T&gt; with its default mode builds the instance once, even under concurrent
        /// first access.
        /// </summary>
        private static readonly Lazy<ProcessOrchestrator> _lazy = new Lazy<ProcessOrchestrator>(() => new ProcessOrchestrator());

        /// <summary>
        /// Version of the catalogue loaded most recently; a downloaded catalogue is written only
        /// when its Version is strictly greater.
        /// </summary>
        private int _currentAppXmlVersion;
        
        /// <summary>
        /// Loaded models paired with their Name, kept as a list of pairs, so duplicate names
        /// survive. Only a normal-mode init fills it, and Init treats an empty list as "not loaded
        /// yet".
        /// </summary>
        private readonly List<KeyValuePair<string, AppModel>> m_appDesktopAppModels = new List<KeyValuePair<string, AppModel>>();
        private string m_lastActiveApp;

        private ProcessOrchestrator()
        {
            SessionHandler.GetSessionHandler().SaveForExit += SessionHandler_SaveForExit;
        }

        private void SessionHandler_SaveForExit(object sender, EventArgs e)
        {
            // Cancelling first keeps a late download from replacing Apps.xml during shutdown,
            // since WebUpdateDownloadCompleted returns early on Cancelled.
            _updatesWebClient?.CancelAsync();

            // Coordinates are taken before KillAllProcesses runs, while the apps still report
            // IsRunning and still have windows.
            foreach (var proc in GetProcesses().Select(x => x.Value).Where(proc => proc.IsRunning))
            {
                AppDesktopWindow.CoordsSavedOnExit.Add(proc.FC4Name, proc.GetWindowCoords());
            }

            KillAllProcesses();
        }

        /// <summary>
        /// HKLM key holding the engine values and the catalogue update URL.
        /// </summary>
        private const string VERSION_REGISTRY_PATH = "Software\\ZennoNia\\Version\\";
        private const string APPDESKTOP_REGISTRY_PATH = "Software\\ZennoNia\\AppDesktop\\";

        /// <summary>
        /// Static map from workspace number to its desktop window, independent of the singleton
        /// instance.
        /// </summary>
        private static readonly Dictionary<int, Window> m_appDesktopWorkspaces = new Dictionary<int, Window>();

        /// <summary>
        /// Deserialize.
        /// </summary>
        private List<AppModel> init(bool onlySerialize = false, String overridePath = null)
        {
            // An explicit overridePath is used as given. Otherwise the first company directory
            // containing Apps.xml wins, so directory order decides which copy is read when there
            // are several.
            string appsXmlPath = string.Empty;
            string appsBackPath = string.Empty;
            if (overridePath != null)
            {
                appsXmlPath = overridePath;
            }
            else
            {
                IEnumerable<string> dirs = GetDirectories(ShortcutType.COMPANY);
                // Materialised once because the directories may be walked up to twice below.
                var enumerable = dirs as string[] ?? dirs.ToArray();
                foreach (var dir in enumerable)
                {
                    var path = Path.Combine(dir, "Apps.xml");
                    if (File.Exists(path))
                    {
                        appsXmlPath = path;
                        break;
                    }
                }
                // No Apps.xml anywhere: the first Apps.back in the same directory order is copied
                // to an .xml beside it, and the rest of the method reads that restored file.
                if (string.IsNullOrEmpty(appsXmlPath))
                {
                    foreach (var dir in enumerable)
                    {
                        var path = Path.Combine(dir, "Apps.back");
                        if (File.Exists(path))
                        {
                            appsBackPath = path;
                            break;
                        }
                    }
                    if (string.IsNullOrEmpty(appsBackPath))
                    {
                        NotificationSystem.Instance.AddMessage("Unable to locate the apps.xml configuration file.", PriorityLevel.HIGH);
                    }
                    else
                    {
                        // For example, a backup at dir\Apps.back restores to dir\Apps.xml in the
                        // backup's own directory.
                        appsXmlPath = Path.ChangeExtension(appsBackPath, ".xml");
                        try
                        {
                            File.Copy(appsBackPath, appsXmlPath, true);
                            NotificationSystem.Instance.AddMessage("Apps.xml configuration file successfully recovered.", PriorityLevel.MEDIUM);
                        }
                        catch
                        {
                            // Clearing the path makes the method return an empty list below
                            // instead of parsing a file that was never written.
                            appsXmlPath = string.Empty;
                            NotificationSystem.Instance.AddMessage("Error recovering apps.xml configuration file.", PriorityLevel.HIGH);
                        }
                    }
                }
                else
                {
                    // With Apps.xml found, a fresh backup is written beside it only when no
                    // company directory already holds an Apps.back. An existing backup elsewhere
                    // is left as it is.
                    if (string.IsNullOrEmpty(appsBackPath))
                    {
                        foreach (var dir in enumerable)
                        {
                            var path = Path.Combine(dir, "Apps.back");
                            if (File.Exists(path))
                            {
                                appsBackPath = path;
                                break;
                            }
                        }
                        if (string.IsNullOrEmpty(appsBackPath))
                        {
                            appsBackPath = Path.ChangeExtension(appsXmlPath, ".back");
                            try
                            {
                                // A failed backup only posts a notice; loading still continues
                                // from Apps.xml.
                                File.Copy(appsXmlPath, appsBackPath, true);
                            }
                            catch
                            {
                                NotificationSystem.Instance.AddMessage("Failed to back up apps.xml configuration file.", PriorityLevel.MEDIUM);
                            }
                        }
                    }
                }
            }
            // Reached with an empty path when nothing was found or the restore failed. The caller
            // gets an empty list, and the registry cleanup and window-change subscription further
            // down are skipped.
            if (string.IsNullOrEmpty(appsXmlPath))
            {
                return new List<AppModel>();
            }
            try
            {
                var appCollection = default(AppCollection);
                using (var inFile = new StreamReader(appsXmlPath))
                {
                    // The whole file is read into a string and deserialised by XmlUtil; any read
                    // or parse exception goes to the outer catch and is reported as a read error.
                    appCollection = XmlUtil<AppCollection>.Deserialize(inFile.ReadToEnd());
                }
                if (appCollection != null)
                {
                    // Recorded before any filtering, so the update check compares against the
                    // file's own version.
                    _currentAppXmlVersion = appCollection.Version;
                }

                // The filter setting is a '|'-separated list. With no setting, every group is
                // shown. Example: 'news|sports' hides groups with category 'weather' and groups
                // with no category, while '*|news' shows both. A value made only of '|' leaves no
                // entries, so reading the first one throws, and the outer catch reports it.
                string[] featureSet = null;
                bool defaultIsEnabled = true; // assume all categories are visible until otherwise specified
                var appDesktopFeatures = Access.Setting("/features/desktop_app_filter");
                if (!string.IsNullOrEmpty(appDesktopFeatures))
                {
                    var categories = appDesktopFeatures.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
                    defaultIsEnabled = categories[0] == "*"; // if enumerating shown categories then unknown categories are not visible
                    featureSet = categories.Where(x => x != "*").ToArray();
                }

                if (appCollection != null)
                {
                    if (appCollection.UpdateNotifications != null && appCollection.UpdateNotifications.Count > 0)
                    {
                        // Only notifications flagged AlwaysShow are raised on every load; the
                        // others appear only when a downloaded update is applied.
                        foreach (var mess in appCollection.UpdateNotifications.Where(x => x.AlwaysShow))
                            NotificationSystem.Instance.AddMessage(mess.Message, mess.Priority);
                    }

                    var appModels = new List<AppModel>();
                    // In serialise-only mode, models go into a throwaway list, so validation never
                    // changes the live collection.
                    var targetModels = onlySerialize ? new List<KeyValuePair<string, AppModel>>() : m_appDesktopAppModels;
                    var appGroups =
                        from x in appCollection.AppGroups
                        where
                            string.IsNullOrEmpty(x.Category) ? defaultIsEnabled
                            : featureSet != null && featureSet.Contains(x.Category) ? featureSet.Contains(x.Category) : defaultIsEnabled
                        select x;


                    List<String> disabledApps = new List<String>();
                    List<String> disabledWCH = new List<String>();
                    if (onlySerialize)
                    {
                        // Validation ignores the category filter and walks every group.
                        appGroups = appCollection.AppGroups;
                    }
                    foreach (var ag in appGroups)
                    {
                        // Reused for each group and cleared here, so it holds only the current
                        // group's apps until they are copied into targetModels.
                        appModels.Clear();
                        foreach (var app in ag.Apps)
                        {
                            // The entry named launcher is forced to auto-start and show in the
                            // taskbar when the registry engine equals the literal compared here.
                            if (app.Name == "launcher")
                            {
                                // Called per app; when the version key is missing, this also
                                // creates it with the default values.
                                var manusSettings = ReadManusSettingsFromRegistry();
                                var manusEngine = manusSettings.Item1;
                                if (manusEngine == "Showmaker")
                                {
                                    app.AutoStart = true;
                                    app.ShowInTaskbar = true;
                                }
                            }
                            if (!string.IsNullOrEmpty(app.RegSetting))
                            {
                                var manusSettings = ReadManusSettingsFromRegistry();
                                var manusEngine = manusSettings.Item1;
                                if (!string.IsNullOrEmpty(manusEngine))
                                {
                                    if (manusEngine != app.RegSetting)
                                    {
                                        continue;
                                    }
                                    String manusMseIp = manusSettings.Item1 == "Showmaker" ? manusSettings.Item2 : null;
                                    if (!string.IsNullOrEmpty(manusMseIp))
                                    {
                                        app.Args = "-mse "+manusMseIp;
                                    }
                                }
                            }

                            app.SetGroup(ag);
                            // An app whose Init throws is written to the console and skipped, so
                            // it never reaches the group's list or the notice lists.
                            try
                            {
                                app.Init(onlySerialize, IsOrangeProduct);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                                continue;
                            }

                            appModels.Add(app);

                            // Disabled apps feed the install reminder at the end, except those in
                            // the category excluded here. Apps whose Name contains
                            // Application.WebCallerHost are gathered for the WebView2 notice
                            // whether or not they are disabled.
                            if (app.IsDisabled && !app.Category.Equals("verdi"))
                            {
                                disabledApps.Add(app.DisplayName);
                            }
                            if (app.Name.Contains("Application.WebCallerHost"))
                            {
                                disabledWCH.Add(app.DisplayName);
                            }
                            // In a PriorityLoad group during a normal load, the first valid app
                            // ends that group's loop. Apps added before it stay, and later ones
                            // are never looked at.
                            if (ag.PriorityLoad && app.IsValid & !onlySerialize)
                            {
                                break;
                            }
                        }

                        foreach (var kv in appModels)
                        {
                            // Pairs are keyed by Name, so two apps with the same Name both end up
                            // in targetModels.
                            targetModels.Add(new KeyValuePair<string, AppModel>(kv.Name, kv));
                        }
                    }

                    // add RegionCapture apps if their key is enabled
                    var lccRegionCapture = Access.Setting("/features/lcc_region_capture");
                    // Region capture apps are added only when the setting is exactly the lowercase
                    // string true. BuildCustomAppEntries also fills builtinApps as a side output.
                    if (lccRegionCapture.Equals("true"))
                    {
                        var builtinApps = new List<KeyValuePair<string, bool>>();
                        var regionCaptureModels = BuildCustomAppEntries(builtinApps);
                        if (regionCaptureModels != null)
                        {
                            foreach (var kv in regionCaptureModels)
                            {
                                targetModels.Add(new KeyValuePair<string, AppModel>(kv.Name, kv));
                            }
                        }

                        // Models picked by these FC4Name literals collapse after showing. Each
                        // builtin toggle from the user file then sets PostShowCollapse on models
                        // with the same DisplayName, collapsing those whose toggle is disabled.
                        foreach (var model in targetModels.Where(x => x.Value.FC4Name.Equals("skypetx") || x.Value.FC4Name.EndsWith("facetime") || x.Value.FC4Name.EndsWith("regbrowser")).Select(y => y.Value))
                        {
                            model.PostShowCollapse = true;
                        }
                        foreach (var builtinApp in builtinApps)
                        {
                            foreach (var model in targetModels.Where(x => x.Value.DisplayName.Equals(builtinApp.Key)).Select(y => y.Value))
                            {
                                model.PostShowCollapse = !builtinApp.Value;
                            }
                        }
                    }

                    if (onlySerialize)
                    {
                        // Serialise-only mode returns here, before the WebView2 probe, the
                        // notices, the registry cleanup and the event subscription.
                        return targetModels.Select(y => y.Value).ToList();
                    }

                    var installedWithWebView2Runtime = false;
                    try
                    {
                        // microsoft webview2 registry key locations only found on x86 style systems
                        // add x64 style systems alternate registry key location
                        // Microsoft - GUID: F3017226-FE2A-4295-8BDF-00C3A9A7E4C5
                        var registryKey = Registry.LocalMachine;
                        // The runtime counts as installed when this EdgeUpdate client key has a
                        // non-empty pv value. A missing key or any registry error leaves it
                        // reported as missing.
                        registryKey = registryKey.OpenSubKey("Software\\WOW6432Node\\Microsoft\\EdgeUpdate\\Clients\\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}", false);
                        var value = registryKey?.GetValue("pv") as string;
                        if (value != null && !string.IsNullOrEmpty(value))
                            installedWithWebView2Runtime = true;
                    }
                    catch { }
                    WebView2Installed = installedWithWebView2Runtime;
                    if (!installedWithWebView2Runtime)
                    {
                        // Builds a sorted name list with 'and ' before the last name: three names
                        // give 'A, B, and C', two give 'A and B', one gives 'A'. The notice is
                        // posted whenever the runtime is missing, even with no names, in which
                        // case the placeholder is empty.
                        int lines = 1;
                        String runtimeBlockPrinted = string.Empty;
                        disabledWCH.Sort();
                        for (var index = 0; index < disabledWCH.Count; index++)
                        {
                            runtimeBlockPrinted += disabledWCH[index];
                            if (index < disabledWCH.Count - 1)
                            {
                                runtimeBlockPrinted += disabledWCH.Count > 2 ? ", " : " ";
                            }
                            if (index == disabledWCH.Count - 2)
                                runtimeBlockPrinted += "and ";
                            // Integer division of the whole length by the line count puts breaks
                            // roughly every 60 characters: the first once the text reaches 60, the
                            // next once it reaches 120.
                            if (runtimeBlockPrinted.Length / lines >= 60)
                            {
                                runtimeBlockPrinted += "\n";
                                ++lines;
                            }
                        }
                        string runtimeMessageFormat = LocalizedString.GetStringResource("WebView2Runtime");
                        var message = String.Format(runtimeMessageFormat, runtimeBlockPrinted);
                        NotificationSystem.Instance.AddMessage(message, PriorityLevel.MEDIUM, "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section", "https://developer.microsoft.com/en-us/microsoft-edge/webview2/#download-section");
                    }

                    // Same formatting for disabled apps, except ', ' is always used, so two names
                    // give 'Once installed, A, and B'. The prefix counts toward the 60-character
                    // measure, and the notice is posted only when at least one name exists.
                    int blockLines = 1;
                    String blockPrinted = "Once installed, ";
                    disabledApps.Sort();
                    for (var index = 0; index < disabledApps.Count; index++)
                    {
                        blockPrinted += disabledApps[index];
                        if (index < disabledApps.Count - 1)
                        {
                            blockPrinted += ", ";
                        }
                        if (index == disabledApps.Count - 2)
                            blockPrinted += "and ";
                        if (blockPrinted.Length / blockLines >= 60)
                        {
                            blockPrinted += "\n";
                            ++blockLines;
                        }
                    }
                    blockPrinted += " can be captured as video streams by Application Desktop.\nBe sure to exit to Windows before downloading and installing.";
                    if (disabledApps.Count > 0)
                    {
                        NotificationSystem.Instance.AddMessage(blockPrinted, PriorityLevel.LOW);
                    }
                }
                else
                {
                    // A null deserialisation result becomes an exception, so the catch below
                    // reports it like any other read failure.
                    throw new FileNotFoundException("Apps.xml file is not found");
                }
            }
            catch
            {
                // After this notice, the method still goes on to the cleanup and subscription
                // below, working with whatever models were collected before the failure.
                NotificationSystem.Instance.AddMessage("An error occurred reading the apps.xml configuration file.", PriorityLevel.HIGH);
            }

            // These steps run after both successful and failed parses in normal mode.
            AppUtil.CleanTeamsConfig();

            AppUtil.CleanRegistry(m_appDesktopAppModels.Select(x => x.Value).ToList());

            // The handler is added on every normal-mode run that reaches here; Init only calls
            // init again while the model list is empty.
            WindowManager.ActiveWindowChanged += WindowManager_ActiveWindowChanged;

            // Normal mode delivers its results through m_appDesktopAppModels, so the list returned
            // here is empty.
            return new List<AppModel>();
        }

        /// <summary>
        /// Turns each enabled entry of the user app file into a model in the region_capture group.
        /// Entries carrying the builtin toggle ID produce no model; they are reported through
        /// builtinApps as (DisplayName, Enabled) pairs. Returns null when the file holds no apps or
        /// reading fails, and an empty list when no enabled entry survives.
        /// </summary>
        private List<AppModel> BuildCustomAppEntries(List<KeyValuePair<string, bool>> builtinApps)
        {
            try
            {
                UserApps userApps = UserApps.Load();
                if ((userApps == null) || (userApps.Apps.Count == 0))
                    return null;

                List<AppModel> models = new List<AppModel>();

                AppGroup region_capture_group = new AppGroup() { Category = "region_capture", FC4Name = "region_capture" };

                foreach (UserApp userApp in userApps.Apps)
                {
                    // '?? false' treats an entry with a null ID as not being the toggle.
                    if (userApp.ID?.Equals(UserApp.BuiltinToggleID) ?? false)
                    {
                        builtinApps.Add(new KeyValuePair<string, bool>(userApp.DisplayName, userApp.Enabled));
                    }
                    else if (userApp.Enabled)
                    {
                        // An enabled entry without an ID gets one from UserApps.GetID, so the
                        // FC4Name below is never built from an empty ID.
                        if (userApp.ID.IsNullEmptyEmptySpace())
                        {
                            userApp.ID = UserApps.GetID();
                        }

                        AppModel model = new AppModel()
                        {
                            ShowControls = true,
                            ShowInTaskbar = true,
                        }; 

                        // AppDesktopApp:
                        model.DisplayName = userApp.DisplayName;
                        // Name comes from the executable's file name, FC4Name from the ID, and
                        // ShortcutPrefix from FC4Name. For example, ID 7 with C:\Tools\cap.exe
                        // gives Name cap, FC4Name region_capture_7 and prefix
                        // app_region_capture_7.
                        model.ExePath = userApp.ExePath;

                        // MacroButtonAppDesktop:
                        model.Args = userApp.Arguments ?? string.Empty;

                        // AppDesktopApp:
                        model.Name = System.IO.Path.GetFileNameWithoutExtension(model.ExePath);

                        // AppDesktopApp:
                        model.FC4Name = "region_capture_" + userApp.ID;

                        // AppModel:
                        model.ShortcutPrefix = "app_" + model.FC4Name;

                        // AppDesktopApp:
                        model.SetGroup(region_capture_group);

                        try
                        {
                            // An entry whose Init throws is written to the console and skipped.
                            model.Init(false, IsOrangeProduct);
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex.Message);
                            continue;
                        }

                        // Entries whose executable is missing are dropped without notice, after
                        // Init has already run on them.
                        if (File.Exists(model.ExePath))
                            models.Add(model);
                    }
                }

                return models;
            }
            catch
            {
                // Any failure posts a notice and returns null, so init adds nothing from the user
                // file.
                NotificationSystem.Instance.AddMessage("An error occurred reading the AppsUser.xml configuration file.", PriorityLevel.HIGH);
            }
            return null;
        }

        /// <summary>
        /// Applies a downloaded catalogue only if it deserialises and its Version is above the one
        /// loaded this session. The running session keeps its loaded models, which is why a restart
        /// notice follows.
        /// </summary>
        private void WebUpdateDownloadCompleted(object sender, DownloadStringCompletedEventArgs e)
        {
            if (e.Error != null || e.Cancelled)
            {
                return;
            }
            try
            {
                var appCollection = XmlUtil<AppCollection>.Deserialize(e.Result);
                if (appCollection == null || appCollection.Version <= _currentAppXmlVersion)
                {
                    return;
                }

                string appsXmlPath = string.Empty;
                foreach (var dir in GetDirectories(ShortcutType.COMPANY))
                {
                    var path = Path.Combine(dir, "Apps.xml");
                    if (File.Exists(path))
                    {
                        appsXmlPath = path;
                        break;
                    }
                }

                if (!string.IsNullOrEmpty(appsXmlPath))
                {
                    var appsBackPath = Path.ChangeExtension(appsXmlPath, ".back");
                    var tempXmlPath = Path.ChangeExtension(appsXmlPath, ".tmp");
                    // The raw text is parsed again as XML and saved to a .tmp beside the first
                    // Apps.xml found; a parse or write failure lands in the catch.
                    XElement.Parse(e.Result).Save(tempXmlPath);
                    var info = new FileInfo(tempXmlPath);
                    // FileInfo.Replace puts the .tmp in place of Apps.xml and moves the old
                    // Apps.xml to Apps.back.
                    info.Replace(appsXmlPath, appsBackPath);

                    if (appCollection.UpdateNotifications != null && appCollection.UpdateNotifications.Count > 0)
                    {
                        // Unlike a normal load, every update notification is raised here, not only
                        // the AlwaysShow ones; the restart reminder appears only when there are
                        // none.
                        foreach (var mess in appCollection.UpdateNotifications)
                            NotificationSystem.Instance.AddMessage(mess.Message, mess.Priority);
                    }
                    else
                    {
                        NotificationSystem.Instance.AddMessage("Restart the session to apply application desktop updates.", PriorityLevel.LOW);
                    }
                }
                else
                {
                    NotificationSystem.Instance.AddMessage("Failed to check for application updates.", PriorityLevel.LOW);
                }
            }
            catch
            {
                NotificationSystem.Instance.AddMessage("Failed to check for application updates.", PriorityLevel.LOW);
            }
        }
        
        /// <summary>
        /// Reads the update URL from the version key; a missing key or value ends quietly. A
        /// malformed URL throws from the Uri constructor, and that is swallowed. The result arrives
        /// later in WebUpdateDownloadCompleted.
        /// </summary>
        private void CheckForAppUpdates()
        {
            var xmlUrl = string.Empty;
            try
            {
                xmlUrl = Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH)?.GetValue("apps_xml_update_url") as string;
            }
            catch { }

            if (string.IsNullOrEmpty(xmlUrl))
            {
                return;
            }
            // Each call creates a new client and overwrites the field, so the exit handler can
            // cancel only the latest one.
            _updatesWebClient = new WebClient();
            _updatesWebClient.DownloadStringCompleted += WebUpdateDownloadCompleted;
            try
            {
                _updatesWebClient.DownloadStringAsync(new Uri(xmlUrl));
            }
            catch { }
        }

        /// <summary>
        /// Set by each normal-mode init from the registry probe above.
        /// </summary>
        public static bool WebView2Installed { get; private set; }

        /// <summary>
        /// Turned on when KillAllProcesses starts; nothing in this class turns it off.
        /// </summary>
        public static bool IsClosingApps { get; private set; }

        private static string m_productBrand = string.Empty;
        /// <summary>
        /// Read from the setting on first use and cached. Because the cache test is emptiness, an
        /// empty or failed read is tried again on every access.
        /// </summary>
        public static string ProductBrand
        {
            get
            {
                if (string.IsNullOrEmpty(m_productBrand))
                {
                    try
                    {
                        m_productBrand = Access.Setting("/product/brand");
                    }
                    catch
                    {
                        // don't care
                    }
                }
                return m_productBrand;
            }
        }

        public static bool IsOrangeProduct
        {
            get
            {
                // Lowercased substring test on the brand; the result is passed to every
                // AppModel.Init call.
                var result = !String.IsNullOrEmpty(ProductBrand) && ProductBrand.ToLower().Contains("selroto");
                return result;
            }
        }

        /// <summary>
        /// For each model, matches the newly active handle against the main window handle first and
        /// then the launcher handle. IsActiveApp is set true only on a match whose window is
        /// neither minimised nor hidden; every other model is set false.
        /// </summary>
        private void WindowManager_ActiveWindowChanged(object sender, IntPtr e)
        {
            foreach (var model in m_appDesktopAppModels.Select(x => x.Value))
            {
                bool isSame = false;
                // first check main windows for match
                var hwnd = model.GetHwnd();
                if (e == hwnd)
                {
                    isSame = true;
                }
                else
                {
                    // second check launcher windows for match if needed
                    hwnd = model.GetHwndMain();
                    if (e == hwnd)
                    {
                        isSame = true;
                    }
                }

                // A zero handle would match a model that has no window; requiring a non-zero hwnd
                // keeps such a model from being marked active.
                if (isSame && (hwnd != IntPtr.Zero))
                {
                    // ignore windows that are minimized or not visible
                    const int GWL_STYLE = -16;
                    const int WS_MINIMIZE = 0x20000000;
                    // WS_MINIMIZE is the minimised bit of the window style read with GWL_STYLE.
                    isSame = (NATIVE_UTIL.GetWindowLong(hwnd, GWL_STYLE) & WS_MINIMIZE) != WS_MINIMIZE
                        && NATIVE_UTIL.IsWindowVisible(hwnd);
                }
                else
                {
                    isSame = false;
                }

                model.IsActiveApp = isSame;
            }
        }

        /// <summary>
        /// Static access to the singleton's field; the comparison only skips writing an equal
        /// value.
        /// </summary>
        public static string LastActiveApp
        {
            get
            {
                return _instance.m_lastActiveApp;
            }
            set
            {
                if (_instance.m_lastActiveApp != value)
                {
                    _instance.m_lastActiveApp = value;
                }
            }
        }

        /// <summary>
        /// Returns (engine, address) from the version key, with defaults of iNews and 127.0.0.1.
        /// When the key is absent, it is created with those defaults under the module's registry
        /// security. Any exception, such as lacking rights to create the key under HKLM, also
        /// returns the defaults. A value stored as a non-string type comes back null through the
        /// 'as' cast.
        /// </summary>
        private static Tuple<String, String> ReadManusSettingsFromRegistry()
        {
            String manusEngine = "iNews";
            String manusMseIp = "127.0.0.1";
            try
            {
                using (var registryKey = Registry.LocalMachine.OpenSubKey(VERSION_REGISTRY_PATH))
                {
                    if (registryKey == null)
                    {
                        using (var subKey = Registry.LocalMachine.CreateSubKey(VERSION_REGISTRY_PATH, RegistryKeyPermissionCheck.ReadWriteSubTree, ZennoNiaRegistrySecurity.GetZennoNiaRegistrySecurity()))
                        {
                            subKey?.SetValue("manus_value", manusEngine);
                            subKey?.SetValue("manus_mse_ip", manusMseIp);
                        }
                    }
                    else
                    {
                        manusEngine = registryKey.GetValue("manus_value", manusEngine) as string;
                        manusMseIp = registryKey.GetValue("manus_mse_ip", manusMseIp) as string;
                    }
                    return Tuple.Create<String, String>(manusEngine, manusMseIp);
                }
            }
            catch
            {
                return Tuple.Create<String, String>(manusEngine, manusMseIp);
            }
        }

        private static void KillAllProcesses()
        {
            // Raised before anything is stopped, so code checking it during shutdown already sees
            // true.
            IsClosingApps = true;

            // Only models with LaunchedInThisSession set, a non-empty ExePath and IsRunning true
            // are stopped; other running apps are left alone.
            foreach (var model in
                _instance.m_appDesktopAppModels.Select(x => x.Value)
                    .Where(model => model.LaunchedInThisSession)
                    .Where(model => !string.IsNullOrEmpty(model.ExePath))
                    .Where(model => model.IsRunning))
            {
                model.StopApp();
            }
        }

        public static AppSettings ValidateAppInstallations(String overridePath = null)
        {
            var appSettings = new AppSettings();
            // Runs init in serialise-only mode on the given or default Apps.xml, leaving the live
            // list untouched. It lists FC4Name and category for every app that is not disabled and
            // not in the excluded category. With no catalogue found, the result holds no apps.
            foreach (var appModel in _instance.init(true, overridePath).Where(app => !app.IsDisabled && !app.Category.Equals("verdi")))
            {
                appSettings.Apps.Add(new AppValidation() { FC4Name = appModel.FC4Name, Catagory = appModel.Category });
            }
            return appSettings;
        }

        public static void AddDesktop(int workspace, Window window)
        {
            // Indexer assignment replaces any window already stored for that workspace.
            m_appDesktopWorkspaces[workspace] = window;
        }

        public static int Workspace(Window window)
        {
            // Reverse lookup by window, returning -1 when the window is not stored. If one window
            // sits under several numbers, the first in enumeration order is returned.
            if (m_appDesktopWorkspaces.ContainsValue(window))
            {
                return m_appDesktopWorkspaces.FirstOrDefault(x => x.Value == window).Key;
            }
            return -1;
        }

        public static void RemoveDesktop(int workspace)
        {
            // Removing a workspace that is not stored does nothing.
            m_appDesktopWorkspaces.Remove(workspace);
        }
        
        private static ProcessOrchestrator _instance => _lazy.Value;

        public static async void Init()
        {
            try
            {
                // Schedules the first load as a continuation on the caller's synchronization
                // context, so init runs there under the singleton lock. It loads only while no
                // models exist, so calls after a successful load do nothing. Being async void, it
                // gives the caller no signal when loading ends.
                await System.Threading.Tasks.Task.Factory.StartNew<System.Threading.Tasks.Task>(() => System.Threading.Tasks.Task.CompletedTask)
                    .ContinueWith(task =>
                    {
                        lock (_instance)
                        {
                            if (_instance.m_appDesktopAppModels.Count == 0)
                            {
                                try
                                {
                                    _instance.init();
                                }
                                catch (Exception ex)
                                {
                                    Console.WriteLine("Exception in init(): " + ex.Message);
                                }
                            }
                        }
                    }, System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext()); 
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception in task: "+ex.Message);
            }
        }

        public static void ClearCoordsForAppDesktop()
        {
            var sessionHandler = SessionHandler.GetSessionHandler();
            var processrs = GetProcesses();
            foreach (var model in processrs)
            {
                // Writes an empty element named from each FC4Name, lowercased, with backslashes
                // turned into hyphens and _app appended, then saves the session. For example,
                // Tools\Cap becomes tools-cap_app.
                sessionHandler.SetXmlElement(new XElement(model.Value.FC4Name.ToLower().Replace('\\','-')+ "_app"), false);
            }
            
            sessionHandler.SaveSession();
        }

        internal static List<KeyValuePair<string, AppModel>> GetProcesses()
        {
            // Returns the live list itself, so callers see later loads and anything they change
            // affects the orchestrator.
            return _instance.m_appDesktopAppModels;
        }
        
    }
}
