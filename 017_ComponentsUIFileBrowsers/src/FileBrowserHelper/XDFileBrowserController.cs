/*
 * Opens a media file browser, either as a blocking FileBrowser dialog, a native open-file dialog
 * or an external plugin process, and delivers the chosen files. The static StartFileBrowser
 * overloads return the selected paths directly. SelectFileBrowser chooses one of the instance
 * paths from the modifier keys held, and each of them reports its result as Asset lists through
 * FileBrowserFinished. SetupCategoryExtensions and SetupCategoryDirAndExt build the per-category
 * directory and extension tables the browser shows. Window size, folder, scroll positions and
 * recent locations are kept as UserHandler attributes under NameSpace and NameSpaceWithParentName,
 * static strings that must be set before those attributes are read or written.
 */
using System;
using System.Linq;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using Framework.UI;
using Components.UI.Controls;
using Components.UI.Config;
using System.Windows.Input;
using System.Reflection;
using System.Windows.Media;
using Components.UI.Services.Interfaces.Services;
using System.Threading.Tasks;
using System.Threading;
using Framework.UI.Localization;
using System.Diagnostics;
using Framework.UI.UnifiedDisplayManager;
using System.Windows.Media.Media3D;
using System.Collections;
using System.Drawing;
using System.Windows.Threading;
using Components.UI.Services.Interfaces.Entities;
using DataFormats = System.Windows.DataFormats;
using DragEventArgs = System.Windows.DragEventArgs;
using Application = System.Windows.Application;
using Point = System.Drawing.Point;
using Utilities = FrameWork.Win32Utilities.Utilities;

namespace Components.UI.FileBrowsers.FileBrowserHelper
{
    /// <summary>
    /// A class used to control and invoke asynchronous calls to a FileBrowser specific to the current XD react or radial instance.
    /// </summary>
    public partial class XDFileBrowserController
    {
        /// <summary>
        /// Carries a browse result to FileBrowserFinished subscribers: the chosen files as Asset
        /// objects, plus an error text. The one-argument constructor leaves Error null, while the
        /// blocking browser passes string.Empty, so a subscriber should treat both null and empty
        /// as "no error".
        /// </summary>
        public class FileBrowserChangedEventArgs : EventArgs
        {
            public readonly List<Asset> ListOfAssets;
            public readonly string Error;

            public FileBrowserChangedEventArgs(List<Asset> LAssets)
            {
                this.ListOfAssets = LAssets;
            }

            public FileBrowserChangedEventArgs(List<Asset> LAssets, string err)
            {
                this.ListOfAssets = LAssets;
                this.Error = err;
            }
        }

        /// <summary>
        /// Holds the element whose Name keys the per-control preferences; every entry point resets
        /// it to a fresh FrameworkElement and then replaces it with the passed Window or the
        /// nearest UserControl ancestor. Because it is static, SetupCategoryDirAndExt reads
        /// whichever value the most recent caller assigned, so it must be assigned before that
        /// method runs.
        /// </summary>
        private static FrameworkElement usercontrol;
        /// <summary>
        /// Preference scope for one owning control, formed as NameSpace + "." + usercontrol.Name.
        /// Size, category, folder, content offset and scroll positions are stored under it.
        /// FileBrowserUnloaded reads the last value assigned here, not one captured per browser.
        /// </summary>
        private static string NameSpaceWithParentName;
        /// <summary>
        /// Preference scope shared by all browsers: FileBrowser's namespace. Recent media
        /// locations, their count and the recent-folder list live here.
        /// </summary>
        private static string NameSpace;
        /// <summary>
        /// Re-entry guard for StartDefaultBlockingFileBrowser: set just before its dialog opens and
        /// cleared in its finally block, so a second call made while a blocking browser is open
        /// returns without showing anything.
        /// </summary>
        private static bool _isFileBrowserOpen = false;
        /// <summary>
        /// When true, SetupCategoryExtensions keeps only VideoClip with one fixed directory and
        /// skips the known-folder additions. The blocking browser also skips loading the stored
        /// recent locations and recent folders.
        /// </summary>
        public static bool debugFB = false;

        [DllImport("user32.dll", EntryPoint = "FindWindow", SetLastError = true)]
        static extern IntPtr FindWindow(string lpClassName, string lpWindowName);
        [DllImport("user32.dll", EntryPoint = "GetWindowLong", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int GetWindowLong(IntPtr hwnd, int index);
        [DllImport("user32.dll", EntryPoint = "SetWindowLong", CharSet = CharSet.Auto, SetLastError = true)]
        static extern int SetWindowLong(IntPtr hwnd, int index, int newStyle);
        [DllImport("user32.dll", EntryPoint = "SetParent", SetLastError = true)]
        static extern IntPtr SetParent(IntPtr hWndChild, IntPtr hWndNewParent);
        [DllImport("user32.dll", EntryPoint = "SetForegroundWindow")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);

        const int WS_EX_NOACTIVATE = 0x08000000;
        const int GWL_EXSTYLE = -20;

        /// <summary>
        /// Occurs when a request for closing this functionality has been accepted by the Ramp Up, invoking any subscribed delegates.
        /// </summary>
        public static event EventHandler RequestClose;

        /// <summary>
        /// The browser for one kind of file whose thumbnails come from the same kind (046's form).
        /// </summary>
        public static List<string> StartFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags)
        {
            // With two flag arguments and no extension list or TopDirectory, this call binds to
            // the overload that takes only optional centerPoint and targetMultiviewIndex after the
            // flags. The same flags value is passed as both the category flags and the thumbnail
            // flags.
            return StartFileBrowser(framework, selectmode, flags, flags);
        }

        /// <summary>
        /// Initializes a new file browser with parameters for a single-select operation.
        /// </summary>
        /// <param name="framework">Parent framework element used in displaying the parent instance name </param>
        /// <param name="selectmode">single/multiple select</param>
        /// <param name="flags"> enum value of control type which contains the tab fields</param>
        /// <param name="flags"> enum value of the tab fields which hits the png</param>
        public static List<string> StartFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG, List<string> ListOfExtensions, Point centerPoint = default(Point), int targetMultiviewIndex = -1)
        {
            // Runs the browser modally with a caller-supplied extension list and returns the
            // chosen paths, or an empty list when the dialog is cancelled or throws. If framework
            // is a Window it is both the title source and the owner. Otherwise the nearest
            // UserControl ancestor becomes usercontrol, and the Window above that control becomes
            // the owner.
            var ListToReturn = new List<string>();
            usercontrol = new FrameworkElement();
            Window winOwner = null;
            if (framework is Window)
            {
                usercontrol = framework;
                winOwner = (Window) framework;
            }
            else
            {
                // The inner search runs only when a UserControl ancestor is found, so winOwner
                // stays null when framework sits directly in a window without a UserControl
                // between them. In that case Owner is never set below.
                ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<UserControl>(framework, (uc) =>
                {
                    usercontrol = uc;
                    ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Window>(uc, (win) =>
                    {
                        winOwner = win;
                    });
                });
            }
            // The title is usercontrol.Name. When no UserControl ancestor was found, usercontrol
            // is still the fresh FrameworkElement assigned above, whose Name is empty, so the
            // title is empty.
            string strTitle = (usercontrol != null || ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(usercontrol.Name)) ? usercontrol.Name : string.Empty;
            Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Starting.1");
            // The current SynchronizationContext is captured at construction, so this method has
            // to run on the thread that owns the UI. The using block disposes the browser once
            // ShowDialog has returned and the results have been read.
            using (var fileBrowser = new FileBrowser(strTitle, selectmode, flags, flagsWithCorrespondingPNG, SynchronizationContext.Current, winOwner))
            {
                Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Started.1");
                // Category setup runs before Owner is assigned and before centering. It needs the
                // static usercontrol set above, because it derives NameSpaceWithParentName from
                // usercontrol.Name and restores the stored size through it.
                SetupCategoryDirAndExt(fileBrowser, framework, flags, ListOfExtensions);
                if (winOwner != null)
                {
                    fileBrowser.Owner = winOwner;
                }
                
                fileBrowser.CenterPoint = centerPoint;
                fileBrowser.TargetDisplayMultiviewIndex = targetMultiviewIndex;
                DisplayManager.CenterWindowOnPrimaryDisplay(fileBrowser);

                // FileBrowserUnloaded writes the browser's category, folder, size and scroll
                // positions back to preferences when the window unloads. That is the only save
                // step in the static overloads.
                fileBrowser.SessionName = SessionHandler.GetSessionHandler().GetSessionName();
                fileBrowser.Unloaded += FileBrowserUnloaded;
                // Each FileBrowserClosing is forwarded as the static RequestClose event with a
                // null sender, so subscribers cannot tell which browser instance closed.
                fileBrowser.FileBrowserClosing += (s, o) =>
                {
                    if (RequestClose != null)
                    {
                        RequestClose(null, EventArgs.Empty);
                    }
                };

                try
                {
                    Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Opening.1");
                    // ShowDialog blocks until the window closes. A null result counts as false, so
                    // paths are collected only for an explicit true result, and the wait cursor
                    // covers just the GetSelectedPaths call.
                    if (fileBrowser.ShowDialog().GetValueOrDefault() == true)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        ListToReturn.AddRange(fileBrowser.GetSelectedPaths());
                        Mouse.OverrideCursor = null;
                    }

                    // Focus goes back to the window or popup owner the browser reports. If that
                    // element refuses focus, the application's main window gets it instead. With
                    // neither owner set, focus is left alone.
                    if (fileBrowser.TheWinOwner != null)
                    {
                        if (!fileBrowser.TheWinOwner.Focus())
                        {
                            Application.Current.MainWindow.Focus();
                        }
                    }
                    else 
                    {
                        if (fileBrowser.ThePopOwner != null)
                        {
                            if (!fileBrowser.ThePopOwner.Focus())
                            {
                                Application.Current.MainWindow.Focus();
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                    // Any exception from showing the dialog or reading the selection is only
                    // logged. The method then returns whatever ListToReturn holds, which is empty
                    // unless the failure came after AddRange.
                    Utilities.FrameworkDebugOutput(ex.ToString(), "MEDIA BROWSER:Exception.12");
                }
                finally
                {
                    // If WPF still reports left Shift as pressed once the dialog is gone, a
                    // synthetic key-up is sent. SelectFileBrowser treats a held Shift as a request
                    // for the native dialog, so a Shift state left down would send the next open
                    // there.
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        WindowsInput.InputSimulator inputSimulator = new WindowsInput.InputSimulator();
                        inputSimulator.Keyboard.KeyUp(WindowsInput.Native.VirtualKeyCode.LSHIFT);
                    }
                }
            }

            return ListToReturn;
        }

        /// <summary>
        /// Initializes a new file browser with parameters for a single-select operation.
        /// </summary>
        /// <param name="framework">Parent framework element used in displaying the parent instance name </param>
        /// <param name="selectmode">single/multiple select</param>
        /// <param name="flags"> enum value of control type which contains the tab fields</param>
        /// <param name="flags"> enum value of the tab fields which hits the png</param>
        public static List<string> StartFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG, Point centerPoint = default(Point), int targetMultiviewIndex = -1)
        {
            // Same modal flow as the overload above, but it also accepts a Popup as host and
            // collects the folders to show even when empty. There is no caller-supplied extension
            // list, so SetupCategoryDirAndExt reads extensions from ExtensionHandler for each
            // category. This overload does not call CenterWindowOnPrimaryDisplay.
            var ListToReturn = new List<string>();
            usercontrol = new FrameworkElement();
            var winOwner = (Window) null;
            var popOwner = (Popup) null;
            // A Popup host gets no usercontrol lookup, so the title comes from the fresh, unnamed
            // FrameworkElement. The popup is passed to the FileBrowser constructor and later
            // causes Topmost to be set instead of Owner.
            if (framework is Window)
            {
                usercontrol = framework;
                winOwner = (Window)framework;
            }
            else if (framework is Popup)
            {
                popOwner = (Popup) framework;
            }
            else
            {
                ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<UserControl>(framework, (uc) =>
                {
                    usercontrol = uc;
                    ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Window>(uc, (win) =>
                    {
                        winOwner = win;
                    });
                });
            }

            string strTitle = (usercontrol != null || ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(usercontrol.Name)) ? usercontrol.Name : string.Empty;
            Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Starting.2");
            using (var fileBrowser = new FileBrowser(strTitle, selectmode, flags, flagsWithCorrespondingPNG, SynchronizationContext.Current, winOwner, popOwner))
            {
                Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Started.2");
                fileBrowser.Title = "MediaBrowser";
                fileBrowser.CenterPoint = centerPoint;
                fileBrowser.TargetDisplayMultiviewIndex = targetMultiviewIndex;

                // This dictionary starts empty and SetupCategoryDirAndExt fills it with the known
                // folders (Videos, Pictures, Music, Desktop, Downloads) whose names appear in the
                // category name reported by DirectoryProperties. It is then handed to the browser
                // as DictShowEvenIfEmpty.
                var DictShowEvenIfEmpty = new Dictionary<DirectoryProperties.ShortcutType,List<string>>();
                SetupCategoryDirAndExt(fileBrowser, framework, flags, new List<string>(), DictShowEvenIfEmpty);

                if (winOwner != null)
                {
                    fileBrowser.Owner = winOwner;
                    
                    IntPtr applicationWindowHandle = IntPtr.Zero;
                    var helper = new WindowInteropHelper(winOwner);
                    applicationWindowHandle = helper.Handle;

                    IntPtr mainWindowHandle = IntPtr.Zero;
                    helper = new WindowInteropHelper(Application.Current.MainWindow);
                    mainWindowHandle = helper.Handle;

                    IntPtr applicationSwitcherHandle = IntPtr.Zero;
                    var service = Application.Current.MainWindow as ControlsHelper.IHasSwitcherHwnd;
                    // Picks the native handle the browser is parented to. When the main window
                    // implements IHasSwitcherHwnd and the owner has no handle yet or is the main
                    // window itself, the switcher's handle is used. Otherwise the owner's own
                    // handle is used. Example: owner is the main window, handle H, and main window
                    // is H, so the switcher handle wins. For a separate tool window with handle K,
                    // K is used.
                    if (service != null && ((applicationWindowHandle == IntPtr.Zero) || (applicationWindowHandle == mainWindowHandle)) )
                    {
                            applicationSwitcherHandle = service.GetSwitcherHandle();
                    }
                    else
                    {
                            applicationSwitcherHandle = applicationWindowHandle;
                    }

                    if (applicationSwitcherHandle != IntPtr.Zero)
                    {
                        // The non-public Window field _ownerHandle is written through reflection,
                        // after Owner has been set. Renaming or removing that field would make
                        // InvokeMember throw here, outside the try block below.
                        typeof(Window).InvokeMember("_ownerHandle", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, fileBrowser, new object[] { applicationSwitcherHandle });
                    }
                }
                else if (popOwner != null)
                {
                    // A popup cannot be assigned as Owner, so Topmost is what keeps the browser
                    // above a popup host.
                    fileBrowser.Topmost = true;
                }

                fileBrowser.DictShowEvenIfEmpty = DictShowEvenIfEmpty;

                fileBrowser.SessionName = SessionHandler.GetSessionHandler().GetSessionName();
                fileBrowser.Unloaded += FileBrowserUnloaded;
                fileBrowser.FileBrowserClosing += (s, o) =>
                {
                    if (RequestClose != null)
                    {
                        RequestClose(null, EventArgs.Empty);
                    }
                };

                try
                {
                    Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Opening.2");
                    if (fileBrowser.ShowDialog().GetValueOrDefault() == true)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        ListToReturn.AddRange(fileBrowser.GetSelectedPaths());
                        Mouse.OverrideCursor = null;
                    }

                    if (fileBrowser.TheWinOwner != null)
                    {
                        if (!fileBrowser.TheWinOwner.Focus())
                        {
                            Application.Current.MainWindow.Focus();
                        }
                    }
                    else
                    {
                        if (fileBrowser.ThePopOwner != null)
                        {
                            if (!fileBrowser.ThePopOwner.Focus())
                            {
                                Application.Current.MainWindow.Focus();
                            }
                        }
                    }

                }
                catch (Exception ex)
                {

                    Utilities.FrameworkDebugOutput(ex.ToString(), "MEDIA BROWSER:Exception.10");
                }
                finally
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        WindowsInput.InputSimulator inputSimulator = new WindowsInput.InputSimulator();
                        inputSimulator.Keyboard.KeyUp(WindowsInput.Native.VirtualKeyCode.LSHIFT);
                    }
                }
            }

            return ListToReturn;        
        }

        /// <summary>
        /// Initializes a new file browser with parameters for a single-select operation.
        /// </summary>
        /// <param name="framework">Parent framework element used in displaying the parent instance name </param>
        /// <param name="selectmode">single/multiple select</param>
        /// <param name="flags"> enum value of control type which contains the tab fields</param>
        /// <param name="flags"> enum value of the tab fields which hits the png</param>
        public static List<string> StartFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG, Dictionary<DirectoryProperties.ShortcutType, string> TopDirectory, Point centerPoint = default(Point), int targetMultiviewIndex = -1)
        {
            // Modal flow like the first overload, except that the caller supplies TopDirectory, a
            // per-category root folder, and extensions come from ExtensionHandler because an empty
            // list is passed to SetupCategoryDirAndExt.
            var ListToReturn = new List<string>();
            usercontrol = new FrameworkElement();
            Window winOwner = null;
            if (framework is Window)
            {
                usercontrol = framework;
                winOwner = (Window) framework;
            }
            else
            {
                ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<UserControl>(framework, (uc) =>
                {
                    usercontrol = uc;
                    ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<Window>(uc, (win) =>
                    {
                        winOwner = win;
                    });
                });
            }
            string strTitle = (usercontrol != null || ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(usercontrol.Name)) ? usercontrol.Name : string.Empty;
            Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Starting.3");
            using (var fileBrowser = new FileBrowser(strTitle, selectmode, flags, flagsWithCorrespondingPNG, SynchronizationContext.Current, winOwner))
            {
                Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Started.3");
                // TopDirectory is assigned before SetupCategoryDirAndExt runs, so it is already in
                // place when the category tables are attached to the browser.
                fileBrowser.TopDirectory = TopDirectory;

                fileBrowser.CenterPoint = centerPoint;
                fileBrowser.TargetDisplayMultiviewIndex = targetMultiviewIndex;

                SetupCategoryDirAndExt(fileBrowser, framework, flags, new List<string>());
                if (winOwner != null)
                {
                    fileBrowser.Owner = winOwner;
                }
                DisplayManager.CenterWindowOnPrimaryDisplay(fileBrowser);

                fileBrowser.SessionName = SessionHandler.GetSessionHandler().GetSessionName();
                fileBrowser.Unloaded += FileBrowserUnloaded;
                fileBrowser.FileBrowserClosing += (s, o) =>
                {
                    if (RequestClose != null)
                    {
                        RequestClose(null, EventArgs.Empty);
                    }
                };

                try
                {
                    Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Opening.3");
                    if (fileBrowser.ShowDialog().GetValueOrDefault() == true)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        ListToReturn.AddRange(fileBrowser.GetSelectedPaths());

                        Mouse.OverrideCursor = null;
                    }

                    if (fileBrowser.TheWinOwner != null)
                    {
                        if (!fileBrowser.TheWinOwner.Focus())
                        {
                            Application.Current.MainWindow.Focus();
                        }
                    }
                    else
                    {
                        if (fileBrowser.ThePopOwner != null)
                        {
                            if (!fileBrowser.ThePopOwner.Focus())
                            {
                                Application.Current.MainWindow.Focus();
                            }
                        }
                    }

                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        WindowsInput.InputSimulator inputSimulator = new WindowsInput.InputSimulator();
                        inputSimulator.Keyboard.KeyUp(WindowsInput.Native.VirtualKeyCode.LSHIFT);
                    }
                }
                catch (Exception ex)
                {

                    Utilities.FrameworkDebugOutput(ex.ToString(), "MEDIA BROWSER:Exception.11");
                }
                finally
                {
                    if (Keyboard.IsKeyDown(Key.LeftShift))
                    {
                        WindowsInput.InputSimulator inputSimulator = new WindowsInput.InputSimulator();
                        inputSimulator.Keyboard.KeyUp(WindowsInput.Native.VirtualKeyCode.LSHIFT);
                    }
                }
            }

            return ListToReturn;
        }

        /// <summary>
        /// Occurs when one or more files/clips has been selected from the Asset Manager, invoking any subscribed delegates.
        /// </summary>
        public event EventHandler<FileBrowserChangedEventArgs> FileBrowserFinished;
        /// <summary>
        /// Re-raises FileBrowserFinished with a null sender and a new args object copied from e's
        /// asset list and error. Subscribers get the same list instance the caller passed.
        /// </summary>
        private void OnFileBrowserFinished(FileBrowserChangedEventArgs e)
        {
            if (FileBrowserFinished != null)
            {
                FileBrowserFinished(null, new FileBrowserChangedEventArgs(e.ListOfAssets, e.Error));
            }
        }

        /// <summary>
        /// Entry point for callers without a TopDirectory. It passes null through
        /// SelectFileBrowser, so whichever path the modifier keys choose gets no per-category root
        /// folder.
        /// </summary>
        public void OpenFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG, Point centerPoint = default(Point), int targetMultiviewIndex = -1)
        {
            SelectFileBrowser(framework, selectmode, flags, flagsWithCorrespondingPNG, null, centerPoint, targetMultiviewIndex);
        }

        public void StartPluginFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG, Dictionary<DirectoryProperties.ShortcutType, string> TopDirectory, Point centerPoint = default(Point), int targetMultiviewIndex = -1)
        {
            // Starts an external asset browser whose executable path is the default value of a
            // machine-wide registry key, and reports its result asynchronously through
            // FileBrowserFinished. A null framework ends the call with no event raised.
            if (framework == null)
            {
                return;
            }

            object regKeyMelderhandler = Microsoft.Win32.Registry.GetValue("HKEY_LOCAL_MACHINE\\SOFTWARE\\ZennoNia\\XD\\Plugins\\Asset", "", null);
            // The blocking built-in browser is used instead whenever the registry value is
            // missing, is not a string, or is empty. In that case the result also arrives through
            // FileBrowserFinished, from the blocking call.
            if (regKeyMelderhandler == null || !(regKeyMelderhandler is string) || string.IsNullOrEmpty((string)regKeyMelderhandler))
            {
                StartDefaultBlockingFileBrowser(framework, selectmode, flags, flagsWithCorrespondingPNG, TopDirectory, centerPoint, targetMultiviewIndex);
                return;
            }
            // The popup host and the parent window are resolved before the launch because both are
            // locked against input while the plugin runs. The main window stands in when framework
            // has no parent window.
            Popup PopupParent = GetPopup(framework);

            Window parentWin = Window.GetWindow(framework);
            if (parentWin == null)
            {
                parentWin = Application.Current.MainWindow;
            }

            // The parent window's native handle goes to the plugin as lowercase hexadecimal text.
            // Example: a handle with value 6699 becomes "1a2b", and the argument becomes
            // "/parent=1a2b".
            string inst = Convert.ToString((int)(new WindowInteropHelper(parentWin)).Handle, 16);

            // UseShellExecute must be false for standard output to be redirected. The working
            // directory is the folder of the running assembly, not the plugin's own folder.
            var ps = new ProcessStartInfo((string)regKeyMelderhandler, "/parent=" + inst);
            ps.UseShellExecute = false;
            ps.RedirectStandardOutput = true;
            ps.WorkingDirectory = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var clear = new Process();
            clear.StartInfo = ps;

            try
            {
                
                clear.Start();

                // While the plugin runs, the main window, the parent window and any popup host
                // stop taking mouse input. These are switched back only in the completion block
                // below.
                Application.Current.MainWindow.IsHitTestVisible = false;
                parentWin.IsHitTestVisible = false;
                if (PopupParent != null)
                {
                    PopupParent.IsHitTestVisible = false;
                }
            }
            catch
            {
                // If Start throws, the blocking built-in browser runs instead. Input blocking is
                // only set after Start succeeds, so a failed launch leaves nothing disabled.
                StartDefaultBlockingFileBrowser(framework, selectmode, flags, flagsWithCorrespondingPNG, TopDirectory, centerPoint, targetMultiviewIndex);
                return;
            }
            Task.Run(() =>
            {
                // Standard output is read to the end before waiting for the exit, so a plugin
                // that writes more than the pipe buffer holds is not left blocked on the write.
                string pluginOutput = clear.StandardOutput.ReadToEnd();
                clear.WaitForExit();
                // Parsing, raising the event and restoring input all go through
                // BeginInvokeIfNecessary, because they touch WPF elements, which only accept calls
                // from their own dispatcher thread.
                NetUtilities.BeginInvokeIfNecessary(() =>
                {
                    var ListOfAssets = new List<Asset>();
                    try
                    {
                        // The plugin's output must be an XML root named clips holding clip
                        // elements. Only clips with a filename attribute are kept. Example:
                        // <clips><clip filename="a.mov" name="A" markin="1.5"/></clips> gives one
                        // Asset with Filename a.mov, Name A, InPoint 1.5, OutPoint null and
                        // Comment empty. Empty output, any other root, or unparsable XML or
                        // numbers are swallowed, and the event still fires.
                        var xdoc_clips = XElement.Parse(pluginOutput);
                        if (xdoc_clips.Name == "clips" && xdoc_clips.HasElements)
                        {
                            ListOfAssets.AddRange(xdoc_clips.Elements("clip").Where(x => x.Attribute("filename") != null).Select(x => new Asset
                            {
                                Name = x.Attribute("name") != null ? x.Attribute("name").Value : "",
                                Filename = x.Attribute("filename").Value,
                                InPoint = x.Attribute("markin") != null ? (double?)x.Attribute("markin") : null,
                                OutPoint = x.Attribute("markout") != null ? (double?)x.Attribute("markout") : null,
                                Comment = x.Attribute("notes") != null ? x.Attribute("notes").Value : "",
                            }));
                        }
                    }
                    catch { }
                    
                    // The event fires with this as sender and a null Error, even when the list is
                    // empty. Input is restored afterwards, so a subscriber that throws would keep
                    // the windows blocked.
                    if (FileBrowserFinished != null)
                    {
                        FileBrowserFinished(this, new FileBrowserChangedEventArgs(ListOfAssets));
                    }
                    Application.Current.MainWindow.IsHitTestVisible = true;
                    parentWin.IsHitTestVisible = true;
                    if (PopupParent != null)
                    {
                        PopupParent.IsHitTestVisible = true;
                    }
                });
            });
        }

        /// <summary>
        /// Shows the native open-file dialog, filtered to every extension of the categories chosen
        /// by flags, and raises FileBrowserFinished with the picked files as Assets. Only the
        /// extension table is used here; the category directories are built but not passed to the
        /// dialog.
        /// </summary>
        public void StartWindowsFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG)
        {
            if (framework == null)
            {
                return;
            }

            Dictionary<DirectoryProperties.ShortcutType, List<string>> CategoryDirLocations = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();
            Dictionary<DirectoryProperties.ShortcutType, List<string>> CategoryExtensions = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();
            Dictionary<DirectoryProperties.ShortcutType, List<string>> DictShowEvenIfEmpty = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();
            SetupCategoryExtensions(framework.Name, flags, CategoryDirLocations, CategoryExtensions, DictShowEvenIfEmpty);

            List<Asset> ListOfSelectedItems = new List<Asset>();

            // Windows media types
            StringBuilder sbExt = new StringBuilder(1000);

            // All category extension lists are flattened into one pattern string. Example:
            // VideoClip [".mov", ".mp4"] and Still [".png"] give "*.mov;*.mp4;*.png;", so the
            // filter becomes "Media Files|*.mov;*.mp4;*.png;". A duplicate extension across
            // categories simply appears twice.
            ControlsHelper.ForEach(CategoryExtensions.Values, (cat) =>
            {
                cat.ForEach(ext =>
                {
                    sbExt.Append('*').Append(ext).Append(';');
                });
            });

            // The dialog helper calls this with the chosen filenames. They are wrapped as Assets
            // with only Filename set, appended to ListOfSelectedItems, and reported through
            // OnFileBrowserFinished with a null Error.
            Action<List<string>> TheAction = (files) =>
            {
                ListOfSelectedItems.AddRange(files.ConvertAll(new Converter<string, Asset>((string filename) =>
                {
                    return new Asset()
                    {
                        Filename = filename
                    };
                })));
                OnFileBrowserFinished(new FileBrowserChangedEventArgs(ListOfSelectedItems));
            };

            // The title is localized through the "SelectSingleFile" resource, and
            // "SelectMultipleFiles" replaces it when multiple selection is requested. Only
            // SelectionMode.Multiple turns multiselect on; Extended stays single.
            bool isMultiSelect = false;
            string strTitleBar = LocalizedString.GetStringResource("SelectSingleFile");
            if (selectmode == SelectionMode.Multiple)
            {
                strTitleBar = LocalizedString.GetStringResource("SelectMultipleFiles");
                isMultiSelect = true;
            }

            // The nearest parent window is used, or the main window as a fallback. When both are
            // null the dialog is not shown and no event fires.
            Window winOwner = framework.GetParentWindow();
            if (winOwner == null)
            {
                winOwner = Application.Current.MainWindow;
            }
            if (winOwner != null)
            {
                bool oldStaysOpen = false;
                IntPtr mainWindowHandle = IntPtr.Zero;
                Popup PopupParent = GetPopup(framework);
                // For a popup host, StaysOpen is forced on so the popup does not close when the
                // native dialog takes focus. The earlier value is kept in oldStaysOpen and
                // restored afterwards.
                if (PopupParent != null)
                {
                    NetUtilities.InvokeIfNecessary(() => {
                        PopupParent.Focus();
                        oldStaysOpen = PopupParent.StaysOpen;
                        PopupParent.StaysOpen = true;
                        HwndSource source = (HwndSource)PresentationSource.FromVisual(PopupParent.Child);
                        if (source != null)
                        {
                            IntPtr handle = source.Handle;
                            mainWindowHandle = handle;
                        }
                    });
                }
                else
                {
                    var service = Application.Current.MainWindow as ControlsHelper.IHasSwitcherHwnd;
                    if (service == null)
                    {
                        mainWindowHandle = (new WindowInteropHelper(winOwner)).Handle;
                    }
                    else
                    {
                        mainWindowHandle = service.GetSwitcherHandle();
                    }
                }
                // The owner window takes no mouse input for the duration of the ShowOpenFileDialog
                // call and is switched back as soon as that call returns.
                winOwner.IsHitTestVisible = false;
                Components.UI.Config.Win32OpenFileDialogUtil.ShowOpenFileDialog(strTitleBar,
                                               Environment.SpecialFolder.MyComputer.ToString(),
                                               "Media Files|" + sbExt.ToString(),
                                               isMultiSelect,
                                               TheAction,
                                               null,
                                               null
                                              );

                winOwner.IsHitTestVisible = true;
                // The popup's StaysOpen is restored half a second later from a pool thread,
                // through InvokeIfNecessary. Without a popup, the owner window is activated and
                // focused at once.
                if (PopupParent != null)
                {
                    Task.Run(() => {
                        Thread.Sleep(500);
                        NetUtilities.InvokeIfNecessary(() => {
                            PopupParent.Focus();
                            PopupParent.StaysOpen = oldStaysOpen;
                        });
                    });
                }
                else
                {
                    winOwner.Activate();
                    winOwner.Focus();
                }
            }
        }

        public void SelectFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG, Dictionary<DirectoryProperties.ShortcutType, string> TopDirectory, Point centerPoint = default(Point), int targetMultiviewIndex = -1)
        {
            // Chooses how to browse from the keyboard state at call time. Nothing happens while a
            // native open-file dialog is already open. Shift selects the native dialog, Control
            // selects the plugin, and anything else selects the blocking browser. Shift is tested
            // first, so Ctrl+Shift opens the native dialog.
            if (Components.UI.Config.Win32OpenFileDialogUtil.IsGetOpenFileNameAlreadyOpened)
            {
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                StartWindowsFileBrowser(framework, selectmode, flags, flagsWithCorrespondingPNG);
                return;
            }

            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                StartPluginFileBrowser(framework, selectmode, flags, flagsWithCorrespondingPNG, TopDirectory, centerPoint, targetMultiviewIndex);
                return;
            }
            StartDefaultBlockingFileBrowser(framework, selectmode, flags, flagsWithCorrespondingPNG, TopDirectory, centerPoint, targetMultiviewIndex);
        }

        public void StartDefaultBlockingFileBrowser(FrameworkElement framework, SelectionMode selectmode, DirectoryProperties.ShortcutType flags, DirectoryProperties.ShortcutType flagsWithCorrespondingPNG, Dictionary<DirectoryProperties.ShortcutType, string> TopDirectory, Point centerPoint = default(Point), int targetMultiviewIndex = -1)
        {
            // Shows the full built-in browser modally and reports the result through
            // FileBrowserFinished instead of returning it. A null framework, or a call made while
            // another blocking browser is open, returns silently with no event.
            var owner=framework;
            if (owner == null)
            {
                return;
            }

            if (_isFileBrowserOpen == true)
            {
                return;
            }

            usercontrol = new FrameworkElement();
            // The host window is framework's window, or framework itself when it is a Window, or
            // the main window as a last fallback. The popup host is found separately and may exist
            // alongside a window.
            var primaryWin = Window.GetWindow(framework);
            var PopupParent = GetPopup(framework);

            if (framework is Window)
            {
                usercontrol = framework;
                primaryWin = (Window)framework;
            }
            else
            {
                ControlsHelper.FindSpecificParentOrTemplatedParentAndDoAction<UserControl>(framework, (uc) =>
                {
                    usercontrol = uc;
                });
            }

            if (primaryWin == null)
            {
                primaryWin = Application.Current.MainWindow;
            }

            var CategoryDirLocations = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();
            var CategoryExtensions = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();
            var DictShowEvenIfEmpty = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();
            
            var listMediaLocations = new List<string>();

            // NameSpace is set before any preference is read, because the recent locations and the
            // recent-folder list are keyed by it. The category tables are built using framework's
            // own Name, not usercontrol's Name.
            NameSpace = typeof(FileBrowser).Namespace;
            SetupCategoryExtensions(owner.Name, flags, CategoryDirLocations, CategoryExtensions, DictShowEvenIfEmpty);

            //Get Recent Locations
            int mLocCnt = 0;
            // Stored recent locations are read as MediaLocationCount followed by MediaLocation0 up
            // to MediaLocation(count-1). Example: count "2" loads MediaLocation0 and
            // MediaLocation1. Unlike SetupCategoryDirAndExt, paths are kept even if the directory
            // no longer exists.
            if (!debugFB && !string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("MediaLocationCount", NameSpace)))
            {
                //retrieve from the fileexplorer instance the counter and use it to add all the MediaLocations to the ListOfMediaLocations
                mLocCnt = Convert.ToInt32(UserHandler.GetUserHandler().GetAttribute("MediaLocationCount", NameSpace));
                if (mLocCnt > 0)
                {
                    foreach (int i in Enumerable.Range(0, Convert.ToInt32(UserHandler.GetUserHandler().GetAttribute("MediaLocationCount", NameSpace))))
                    {
                        string dirPath = UserHandler.GetUserHandler().GetAttribute("MediaLocation" + i.ToString(), NameSpace);
                        listMediaLocations.Add(dirPath);
                    }
                }
            }

            //Get the Previous Size and Location of the MediaBrowser, and Category and Folder if exists
            double FWidth = 991, FHeight = 800;
            NameSpaceWithParentName = NameSpace + "." + usercontrol.Name;
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("Size", NameSpaceWithParentName)))
            {
                FWidth = UserHandler.GetUserHandler().GetAttribute("Size", NameSpaceWithParentName).Split('|')[0].ToDouble();
                FHeight = UserHandler.GetUserHandler().GetAttribute("Size", NameSpaceWithParentName).Split('|')[1].ToDouble();
            }
            double FLeft = 0, FTop = 0;
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("Location", NameSpaceWithParentName)))
            {
                FLeft = UserHandler.GetUserHandler().GetAttribute("Location", NameSpaceWithParentName).Split('|')[0].ToDouble();
                FTop = UserHandler.GetUserHandler().GetAttribute("Location", NameSpaceWithParentName).Split('|')[1].ToDouble();
            }

            string UserHandlerCategory = UserHandler.GetUserHandler().GetAttribute("Category", NameSpaceWithParentName);
            string UserHandlerFolder = UserHandler.GetUserHandler().GetAttribute("Folder", NameSpaceWithParentName);
            string UserHandlerContentVerticalOffset = UserHandler.GetUserHandler().GetAttribute("ContentVerticalOffset", NameSpaceWithParentName);

            int iImagesPerRow = Convert.ToInt32(
                                                string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("iImagesPerRow", NameSpaceWithParentName)) ? "0" : UserHandler.GetUserHandler().GetAttribute("iImagesPerRow", NameSpaceWithParentName)
                                    );
            double dSingleRowHeight = (
                                                string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("dSingleRowHeight", NameSpaceWithParentName)) ? "0" : UserHandler.GetUserHandler().GetAttribute("dSingleRowHeight", NameSpaceWithParentName)
                                    ).ToDouble();


            double dHeightOfExpWithHeaderOnly = (
                                                string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("dHeightOfExpWithHeaderOnly", NameSpaceWithParentName)) ? "0" : UserHandler.GetUserHandler().GetAttribute("dHeightOfExpWithHeaderOnly", NameSpaceWithParentName)
                                    ).ToDouble();

            double ViewportHeight = (
                                                string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("ViewportHeight", NameSpaceWithParentName)) ? "0" : UserHandler.GetUserHandler().GetAttribute("ViewportHeight", NameSpaceWithParentName)
                                    ).ToDouble();

            // Scroll positions are stored as "index~offset|" pairs. Example: "0~120.5|3~40|" gives
            // {0: 120.5, 3: 40}. The empty piece after the trailing bar is skipped, and pieces
            // whose index is not an integer are ignored. Dictionary.Add throws if the same index
            // appears twice.
            var ListOfScrollViewerPos = new Dictionary<int, double>();
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("ListOfScrollViewerPos", NameSpaceWithParentName)))
            {
                var TheAttribString = new StringBuilder(UserHandler.GetUserHandler().GetAttribute("ListOfScrollViewerPos", NameSpaceWithParentName));
                var iIndex = -1;
                foreach (var ValPairString in TheAttribString.ToString().Split('|'))
                {
                    if (!string.IsNullOrEmpty(ValPairString) && int.TryParse(ValPairString.Split('~')[0], out iIndex)) { ListOfScrollViewerPos.Add(iIndex, ValPairString.Split('~')[1].ToDouble()); }
                }
            }

            // Builds the browser's file-type list from the configured FileTypes, skipping null
            // entries. The last constructor argument is true only for the ".liveset" suffix.
            var ListFileType = new List<FileType>();
            if (FileBrowserHandler.GetFileBrowserHandler() != null && FileBrowserHandler.GetFileBrowserHandler().FileTypes() != null)
            {
                foreach (Config.FileType ft in FileBrowserHandler.GetFileBrowserHandler().FileTypes())
                {
                    if (ft != null) { ListFileType.Add(new FileType(ft.suffix, ft.directoryname, ft.pngicon, ft.suffix.Equals(".liveset"))); }
                }
            }

            string strTitle = (usercontrol != null || ControlsHelper.IsNOTNullOrEmptyOrEmptySpace(usercontrol.Name)) ? usercontrol.Name : string.Empty;
            bool oldStaysOpen = false;
            // Set just before the try block, so the finally block below always clears it.
            _isFileBrowserOpen = true;
            try
            {
                Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Starting.4");
                using (var fileBrowser = new FileBrowser(strTitle, selectmode, flags, flagsWithCorrespondingPNG, SynchronizationContext.Current, primaryWin, PopupParent))
                {

                    Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Started.4");

                    fileBrowser.Title = "MediaBrowser";
                    fileBrowser.CenterPoint = centerPoint;
                    fileBrowser.TargetDisplayMultiviewIndex = targetMultiviewIndex;
                    // The thread that opens the browser is recorded in a static on FileBrowser, so
                    // a later browser overwrites it.
                    FileBrowser.StartupThread = Thread.CurrentThread;

                    // For a popup host, StaysOpen is forced on so the popup does not close when
                    // focus moves to the browser. The previous value is kept in oldStaysOpen and
                    // put back after the dialog closes. The popup's native handle goes to the
                    // browser, and Topmost keeps the browser above the popup.
                    if (PopupParent != null)
                    {
                        fileBrowser.ThePopOwner = PopupParent;
                        NetUtilities.InvokeIfNecessary(() => {
                            PopupParent.Focus();
                            oldStaysOpen = PopupParent.StaysOpen;
                            PopupParent.StaysOpen = true;
                            HwndSource source = (HwndSource)PresentationSource.FromVisual(PopupParent.Child);
                            if (source != null)
                            {
                                IntPtr handle = source.Handle;
                                fileBrowser.PopupIntPrt = (IntPtr)handle;
                            }
                        });
                        fileBrowser.Topmost = true;
                    }

                    fileBrowser.DictCategoryMappedToDirectory = CategoryDirLocations;
                    fileBrowser.CategoryExtensions = CategoryExtensions;
                    fileBrowser.DictShowEvenIfEmpty = DictShowEvenIfEmpty;
                    fileBrowser.ListMediaLocations = listMediaLocations;
                    fileBrowser.SessionName = SessionHandler.GetSessionHandler().GetSessionName();
                    fileBrowser.SessionClips = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.VideoClip);

                    // The recent-folder queue is created with a limit of 5 and refilled from the
                    // "|"-separated MediaBrowserRecentFolders preference, skipping empty pieces.
                    // This step is skipped in debug mode.
                    fileBrowser.ListRecentFolders = new Framework.UI.QueueSizeLimited<string>(5);
                    // add recent folders for current usercontrol instance
                    //  reattach from buffer
                    var recentMediaLocation = UserHandler.GetUserHandler().GetAttribute("MediaBrowserRecentFolders", NameSpace);
                    if (!debugFB && !string.IsNullOrEmpty(recentMediaLocation))
                    {
                        recentMediaLocation.Split('|').ForEach(recFolder => {
                            if (!string.IsNullOrEmpty(recFolder))
                            {
                                fileBrowser.ListRecentFolders.Enqueue(recFolder);
                            }
                        });
                    }

                    // Recording (VideoClip) and grab (Still) directory lookups each fall back to
                    // an empty set if they throw, so the browser always gets non-null HashSets.
                    // The code below then adds to those sets.
                    var RecordingDirList = new List<string>();
                    try
                    {
                        RecordingDirList = DirectoryProperties.GetAllRecordDirectories(DirectoryProperties.ShortcutType.VideoClip, true, false);
                    }
                    catch(Exception ex)
                    {
                        Utilities.FrameworkDebugOutput(ex.ToString(),"MEDIA.BROWSER:GetAllRecordDirectories");
                    }
                    fileBrowser.AllRecordDirectories = new System.Collections.Generic.HashSet<string>(RecordingDirList);

                    var GrabDirectoryList = new List<string>();
                    try
                    {
                        GrabDirectoryList= DirectoryProperties.GetAllRecordDirectories(DirectoryProperties.ShortcutType.Still, true, false);
                    }
                    catch(Exception ex)
                    {
                        Utilities.FrameworkDebugOutput(ex.ToString(),"MEDIA.BROWSER:GetAllRecordDirectories");
                    }
                    fileBrowser.AllGrabDirectories = new System.Collections.Generic.HashSet<string>(GrabDirectoryList);

                    // Adds every path listed under the session's session_recordings element to
                    // CustomRecordings, unless it is already there or is a newly received still.
                    // Then each recording's folder is added to AllRecordDirectories. The whole
                    // step is skipped when that set is empty, so custom recordings never create
                    // the first record directory.
                    Action GetCustomeRecordings = () =>
                    {
                        XElement session_recordings = SessionHandler.GetSessionHandler().GetXmlElement("session_recordings");

                        if (session_recordings != null && fileBrowser.AllRecordDirectories != null && fileBrowser.AllRecordDirectories.Count > 0)
                        {
                            foreach (XElement rec in session_recordings.Elements())
                            {
                                if ( (fileBrowser.NewlyReceivedStills == null) || (!fileBrowser.NewlyReceivedStills.Contains(rec.Attribute("path").Value)))
                                {
                                    if (!fileBrowser.CustomRecordings.Contains(rec.Attribute("path").Value))
                                    {
                                        fileBrowser.CustomRecordings.Add(rec.Attribute("path").Value);
                                    }
                                }
                            }

                            var strBdr = new StringBuilder();

                            foreach (var file in fileBrowser.CustomRecordings)
                            {
                                strBdr.Append(System.IO.Path.GetDirectoryName(file));
                                fileBrowser.AllRecordDirectories.Add(strBdr.ToString());
                                strBdr.Length = 0;
                            }
                        }
                    };

                    // Stays false during the catch-up call inside the service notifier and becomes
                    // true only after it. If the notifier calls back immediately, that first call
                    // therefore skips GetCustomeRecordings, which reads CustomRecordings before
                    // that list is assigned further down.
                    bool processNewReceived = false;

                    // Merges the file service's recently changed files into the browser. Clips and
                    // stills go into their own lists without duplicates, and their folders join
                    // the record and grab directory sets. The browser is then notified with the
                    // counts. Once processNewReceived is set, custom recordings are gathered again
                    // as well.
                    Action<object, System.EventArgs> RecentFileChangedAction = (sender, e) =>
                    {
                        var serviceSender = sender as IFileNotificationService;
                        if (serviceSender != null && fileBrowser!=null)
                        {
                            if (fileBrowser.NewlyReceivedClips == null)
                            {
                                fileBrowser.NewlyReceivedClips = new List<string>();
                            }
                            if (fileBrowser.NewlyReceivedStills == null)
                            {
                                fileBrowser.NewlyReceivedStills = new List<string>();
                            }

                            // The counts cover every file the service currently reports, not just
                            // the ones added in this call. Example: 2 clips and 1 still reported,
                            // all already known, still yields RecentFilesChangedEventArgs(2, 1).
                            int RecentlyReceivedClips = serviceSender.GetRecentlyChangedFiles().Count(recent => recent.IsClip);
                            int RecentlyReceivedStills = serviceSender.GetRecentlyChangedFiles().Count(recent => !recent.IsClip);

                            foreach (var recent in serviceSender.GetRecentlyChangedFiles())
                            {
                                if (recent.IsClip)
                                {
                                    if (!fileBrowser.NewlyReceivedClips.Contains(recent.FileLocation))
                                    {
                                        fileBrowser.NewlyReceivedClips.Add(recent.FileLocation);
                                    }
                                }
                                else if (!fileBrowser.NewlyReceivedStills.Contains(recent.FileLocation))
                                {
                                    fileBrowser.NewlyReceivedStills.Add(recent.FileLocation);
                                }
                            }

                            // Folders are added for every clip and still held so far, not only the
                            // new ones. The HashSets ignore repeats, so re-adding a folder has no
                            // effect.
                            var strBdr = new StringBuilder();

                            foreach (var file in fileBrowser.NewlyReceivedClips)
                            {
                                strBdr.Append(System.IO.Path.GetDirectoryName(file));
                                fileBrowser.AllRecordDirectories.Add(strBdr.ToString());
                                strBdr.Length = 0;
                            }

                            foreach (var file in fileBrowser.NewlyReceivedStills)
                            {
                                strBdr.Append(System.IO.Path.GetDirectoryName(file));
                                fileBrowser.AllGrabDirectories.Add(strBdr.ToString());
                                strBdr.Length = 0;
                            }

                            fileBrowser.OnFileBrowserNewReceived(new RecentFilesChangedEventArgs(RecentlyReceivedClips, RecentlyReceivedStills));

                            if (processNewReceived)
                            {
                                GetCustomeRecordings();
                            }
                        }
                    };


                    EventHandler RecentFilesChanged = (s, e) =>
                    {
                        RecentFileChangedAction(s, e);
                    };

                    IFileNotificationService Service = null;

                    // When the file notification service becomes available, it is stored, any
                    // pending changes are applied at once, and the handler is subscribed. The
                    // subscription is removed right after ShowDialog returns, so updates only
                    // reach the browser while it is open.
                    Components.UI.Services.Interfaces.Services.ServiceResolver.AddServiceNotifier<IFileNotificationService>((service) => {
                        Service = service;
                        if (Service != null)
                        {
                            if (Service.RecentlyChangedFiles > 0)
                            {
                                RecentFileChangedAction(Service, EventArgs.Empty);
                            }

                            processNewReceived = true;

                            Service.RecentFilesChanged += RecentFilesChanged;
                        }
                    });

                    // CustomRecordings must exist before GetCustomeRecordings runs, since that
                    // action calls Contains and Add on it. This initial call is made with
                    // processNewReceived possibly already true.
                    fileBrowser.CustomRecordings = new List<string>();
                    GetCustomeRecordings();

                    // Directory.CreateDirectory creates any missing parent folders and does
                    // nothing if the folder exists, so the capture, import and saved-stream
                    // folders are guaranteed to exist before the browser shows them.
                    fileBrowser.CaptureClips = DirectoryProperties.GetCaptureDirectory(DirectoryProperties.ShortcutType.VideoClip);
                    Directory.CreateDirectory(fileBrowser.CaptureClips);

                    fileBrowser.CaptureStills = DirectoryProperties.GetCaptureDirectory(DirectoryProperties.ShortcutType.Still);
                    Directory.CreateDirectory(fileBrowser.CaptureStills);

                    fileBrowser.ImportClips = DirectoryProperties.GetImportDirectory(DirectoryProperties.ShortcutType.VideoClip);
                    Directory.CreateDirectory(fileBrowser.ImportClips);

                    fileBrowser.ImportStills = DirectoryProperties.GetImportDirectory(DirectoryProperties.ShortcutType.Still);
                    Directory.CreateDirectory(fileBrowser.ImportStills);

                    fileBrowser.SavedStreams = DirectoryProperties.GetSavedStreamsDirectory();
                    Directory.CreateDirectory(fileBrowser.SavedStreams);

                    // The stored size is clamped to at least 991 by 800. Example: a saved
                    // "800|600" opens at 991 by 800, while "1200|700" opens at 1200 by 800.
                    fileBrowser.Width = FWidth < 991 ? 991 : FWidth;
                    fileBrowser.Height = FHeight < 800 ? 800 : FHeight;
                    fileBrowser.UserHandlerCategory = UserHandlerCategory;
                    fileBrowser.UserHandlerFolder = UserHandlerFolder;
                    fileBrowser.UserHandlerContentVerticalOffset = UserHandlerContentVerticalOffset;
                    // Thumbnails are always 210 by 118 here. SetupCategoryDirAndExt sets these
                    // sizes only when switcher properties are set.
                    fileBrowser.ImageWidth = 210;
                    fileBrowser.ImageHeight = 118;
                    fileBrowser.MediaLocationCount = mLocCnt;
                    fileBrowser.ListOfScrollViewerPos = ListOfScrollViewerPos;
                    fileBrowser.TopDirectory = TopDirectory;
                    fileBrowser.ListFileType = ListFileType;
                    fileBrowser.FileBrowserClosing += (s, o) =>
                    {
                        if (RequestClose != null)
                        {
                            RequestClose(null, EventArgs.Empty);
                        }
                    };

                    Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Opening.4");
                    // ShowDialog blocks until the browser closes. Unsubscribing and clearing the
                    // delegate straight after stops later service notifications from writing into
                    // a closed browser.
                    bool? dialogResult = fileBrowser.ShowDialog();
                    
                    if (Service != null)
                    {
                        Service.RecentFilesChanged -= RecentFilesChanged;
                    }
                    Service = null;
                    RecentFileChangedAction = null;

                    if (fileBrowser.TheWinOwner != null)
                    {
                        if ( (!fileBrowser.TheWinOwner.Focus()) && (Application.Current.MainWindow!=null) )
                        {
                            Application.Current.MainWindow.Focus();
                        }
                    }
                    else
                    {
                        if (fileBrowser.ThePopOwner != null)
                        {
                            if ( (!fileBrowser.ThePopOwner.Focus()) && (Application.Current.MainWindow!=null) )
                            {
                                Application.Current.MainWindow.Focus();
                            }
                        }
                    }

                    // Only an explicit true result is handled. When the user did not cancel, each
                    // selected path becomes an Asset, the folder of the first one joins the recent
                    // folders, and the list is saved. Even with UserCancelled set,
                    // FileBrowserFinished still fires, with an empty list.
                    if (dialogResult.HasValue && dialogResult.Value == true)
                    {
                        // only append folders when there are actual items selected
                        var TheList = new List<Asset>();
                        if (fileBrowser != null && !fileBrowser.UserCancelled)
                        {
                            var LdbSelectedItems = fileBrowser.GetSelectedPaths();
                            if (LdbSelectedItems != null && LdbSelectedItems.Count > 0)
                            {
                                TheList.AddRange(LdbSelectedItems.Select(x => new 
                                Asset
                                {
                                    Filename = x
                                }).ToList());

                                if (TheList.Count > 0)
                                {
                                    // get the location of the first item in the list of chosen items
                                    if (!string.IsNullOrEmpty(TheList.First().Filename))
                                    {
                                        // The recent folder is the directory part of the first
                                        // selection. Example: "D:\Media\a.mov" adds "D:\Media",
                                        // and only when the queue does not already hold it.
                                        string rPath = System.IO.Path.GetDirectoryName(TheList.First().Filename);
                                        if (!fileBrowser.ListRecentFolders.Contains(rPath))
                                        {
                                            fileBrowser.ListRecentFolders.Enqueue(rPath);
                                        }
                                    }
                                }

                                // Recent folders are saved as one "|"-joined string, the same
                                // format read back when the browser opens.
                                string RecentFolderAttribute = string.Join("|", fileBrowser.ListRecentFolders.ToArray());
                                UserHandler.GetUserHandler().SetAttribute("MediaBrowserRecentFolders", RecentFolderAttribute, NameSpace);
                                
                            }
                        }

                        if (primaryWin != null)
                        {
                            // The finished event is raised synchronously on the host window's
                            // dispatcher with an empty Error string. It runs before the popup is
                            // restored and before preferences are saved.
                            primaryWin.Dispatcher.Invoke(new Action(() =>
                                {
                                    OnFileBrowserFinished(new FileBrowserChangedEventArgs(TheList, string.Empty));
                                }
                            ));
                        }

                    }

                    // The popup's StaysOpen is restored half a second later on a pool thread,
                    // presumably to let focus settle back on the popup first. This happens
                    // whether the dialog was confirmed or cancelled.
                    if (PopupParent != null)
                    {
                        Task.Run(() => {
                            Thread.Sleep(500);
                            NetUtilities.InvokeIfNecessary(() => {
                                if (PopupParent !=null)
                                {
                                    PopupParent.Focus();
                                    PopupParent.StaysOpen = oldStaysOpen;
                                }
                            });
                        });
                    }

                    // Browser state is saved whether the dialog was confirmed or cancelled:
                    // category, folder (only when not empty), actual size and position as "a|b"
                    // strings, and the content offset. These are the values read back on the next
                    // open.
                    if (fileBrowser != null)
                    {
                        UserHandler.GetUserHandler().SetAttribute("Category", FileBrowser.CurrentCategory.ToString(), NameSpaceWithParentName);
                        if (!string.IsNullOrEmpty(fileBrowser.FolderName))
                        {
                            UserHandler.GetUserHandler().SetAttribute("Folder", fileBrowser.FolderName, NameSpaceWithParentName);
                        }
                        UserHandler.GetUserHandler().SetAttribute("Size", fileBrowser.ActualWidth.ToString() + "|" + fileBrowser.ActualHeight.ToString(), NameSpaceWithParentName);

                        UserHandler.GetUserHandler().SetAttribute("Location", fileBrowser.Left.ToString() + "|" + fileBrowser.Top.ToString(), NameSpaceWithParentName);

                        UserHandler.GetUserHandler().SetAttribute("ContentVerticalOffset", FixedConvert.ToString(fileBrowser.scrollViewer1.ContentVerticalOffset), NameSpaceWithParentName);

                        // The old recent-location slots are blanked before the current recents are
                        // written. Example: 4 slots stored and 2 recents now gives slots 0 and 1
                        // rewritten, slots 2 and 3 emptied, and MediaLocationCount "2". When there
                        // is no MediaBrowserRecents category, the slots stay blank and the count
                        // is unchanged.
                        foreach (int i in Enumerable.Range(0, fileBrowser.MediaLocationCount))
                        {
                            UserHandler.GetUserHandler().SetAttribute("MediaLocation" + i.ToString(), string.Empty, NameSpace);
                        }

                        if (fileBrowser.DictCategoryMappedToDirectory.ContainsKey(DirectoryProperties.ShortcutType.MediaBrowserRecents))
                        {
                            foreach (int i in Enumerable.Range(0, fileBrowser.DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.MediaBrowserRecents].Count()))
                            {
                                UserHandler.GetUserHandler().SetAttribute("MediaLocation" + i.ToString(), fileBrowser.DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.MediaBrowserRecents].ElementAt(i), NameSpace);
                            }
                            UserHandler.GetUserHandler().SetAttribute("MediaLocationCount", fileBrowser.DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.MediaBrowserRecents].Count().ToString(), NameSpace);
                        }

                        // Positions are written back in the same "index~offset|" form that is
                        // parsed when the browser opens.
                        var ContentScrollerPosSBuilder = new StringBuilder();
                        foreach (var pair in fileBrowser.ListOfScrollViewerPos)
                        {
                            ContentScrollerPosSBuilder.Append(pair.Key.ToString() + "~" + FixedConvert.ToString(pair.Value) + "|");
                        }
                        UserHandler.GetUserHandler().SetAttribute("ListOfScrollViewerPos", ContentScrollerPosSBuilder.ToString(), NameSpaceWithParentName);

                    }
                    Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Closing");
                }
            }
            catch (Exception ex)
            {

                // Any failure while building, showing or saving the browser is logged. No
                // FileBrowserFinished event fires unless the failure came after it was raised.
                Utilities.FrameworkDebugOutput(ex.ToString(), "MEDIA.BROWSER:Exception.2");
            }
            finally
            {
                if (Keyboard.IsKeyDown(Key.LeftShift))
                {
                    WindowsInput.InputSimulator inputSimulator = new WindowsInput.InputSimulator();
                    inputSimulator.Keyboard.KeyUp(WindowsInput.Native.VirtualKeyCode.LSHIFT);
                }
                // The guard is cleared in finally, so a failed open does not block later calls.
                _isFileBrowserOpen = false;
                Utilities.FrameworkDebugOutput("MEDIA.BROWSER:Closed");
            }
        }

        /// <summary>
        /// Fills CategoryDirLocations and CategoryExtensions for each valid category allowed by
        /// flags. It adds known user folders for VideoClip and Still and records which of those
        /// should show even when empty. strTitle only matters for "TitleEdit", which narrows Still
        /// to common image types.
        /// </summary>
        public static void SetupCategoryExtensions(string strTitle,
                                                    DirectoryProperties.ShortcutType flags,
                                                    Dictionary<DirectoryProperties.ShortcutType, List<string>> CategoryDirLocations,
                                                    Dictionary<DirectoryProperties.ShortcutType, List<string>> CategoryExtensions,
                                                    Dictionary<DirectoryProperties.ShortcutType, List<string>> DictShowEvenIfEmpty = null)
        {
            // All is used as a loop: the lambda always returns true, so every ShortcutType value
            // is visited, in enum order. Lookups of keys filled by an earlier category depend on
            // that order.
            Enum.GetValues(typeof(DirectoryProperties.ShortcutType)).Cast<DirectoryProperties.ShortcutType>()
                                                                    .All(cat =>
                                                                    {

                                                                    if (FileBrowser.IsValidMediaBrowserCategory(cat))
                                                                    {
                                                                        // In debug mode every category except VideoClip is
                                                                        // skipped.
                                                                        if (debugFB)
                                                                        {
                                                                            if (cat == DirectoryProperties.ShortcutType.VideoClip) { }
                                                                            else return true;
                                                                        }

                                                                        string strRetCatName = string.Empty;
                                                                        // Applies when the overlap of cat and flags equals
                                                                        // MDocs exactly. The category gets the MDocs
                                                                        // directories and extensions. ".trans" is dropped
                                                                        // when MediaBrowserDuDocs already has a directory
                                                                        // entry, which is true only if that category came
                                                                        // earlier in the enum and was selected.
                                                                        // strRetCatName stays empty on this branch.
                                                                        if ((cat & flags) == DirectoryProperties.ShortcutType.MDocs) // DocumentDirs
                                                                        {
                                                                            CategoryDirLocations.AddOrUpdate(cat, DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.MDocs).ToList());
                                                                            var ListOfExts = Config.ExtensionHandler.GetExtensionHandler().GetExtensions(Config.ExtensionHandler.FilterType.MDocs).Cast<string>().ToList();
                                                                            if (CategoryDirLocations.ContainsKey(DirectoryProperties.ShortcutType.MediaBrowserDuDocs) && ListOfExts.Contains(".trans"))
                                                                            {
                                                                                ListOfExts.Remove(".trans");
                                                                            }
                                                                            CategoryExtensions.Add(cat, ListOfExts);
                                                                        }
                                                                        else if ((cat & flags) == cat && ((int)cat & (int)(FrameWork.Versions.Base.CLR.ProductType.xdSbs)) != (int)cat)
                                                                        {
                                                                            // Used when cat is fully contained in flags and its
                                                                            // bits are not all within the xdSbs product-type
                                                                            // value. The directory lookup also fills
                                                                            // strRetCatName, which the known-folder steps below
                                                                            // test. In debug mode a single fixed directory
                                                                            // replaces the lookup result.
                                                                            var LdbCategory = DirectoryProperties.GetDirectories(Enum.GetValues(typeof(DirectoryProperties.ShortcutType)).Cast<DirectoryProperties.ShortcutType>().First(sct => sct.ToString().Equals(cat.ToString())), ref strRetCatName).ToList();  // returns new list containing the dirs
                                                                            CategoryDirLocations.AddOrUpdate(cat, debugFB ? new List<string>() { "C:\\ProgramData\\Selroto\\Media\\Clips\\" } : LdbCategory);

                                                                            // Maps each category to its extension filter. A
                                                                            // category reaching this branch must be in this
                                                                            // table, because the indexer throws
                                                                            // KeyNotFoundException for any other key, and that
                                                                            // exception leaves SetupCategoryExtensions.
                                                                            var dictPairing = new Dictionary<DirectoryProperties.ShortcutType, ExtensionHandler.FilterType>()
                                                                            {
                                                                                {DirectoryProperties.ShortcutType.VideoClip, ExtensionHandler.FilterType.MediaBrowserVideoClips},
                                                                                {DirectoryProperties.ShortcutType.Still, ExtensionHandler.FilterType.MediaBrowserStills},
                                                                                {DirectoryProperties.ShortcutType.AudioClip, ExtensionHandler.FilterType.MediaBrowserAudioClips},
                                                                                {DirectoryProperties.ShortcutType.TitleSchedule, ExtensionHandler.FilterType.MediaBrowserTitles},
                                                                                {DirectoryProperties.ShortcutType.PanelLights, ExtensionHandler.FilterType.MediaBrowserPanels},
                                                                                {DirectoryProperties.ShortcutType.Other, ExtensionHandler.FilterType.MediaBrowserOther},
                                                                                {DirectoryProperties.ShortcutType.MediaBrowserDuDocs, ExtensionHandler.FilterType.xdGFX},
                                                                                {DirectoryProperties.ShortcutType.MDocs, ExtensionHandler.FilterType.MDocs},
                                                                                {DirectoryProperties.ShortcutType.xdDevered, ExtensionHandler.FilterType.MediaBrowserDevered},
                                                                                {DirectoryProperties.ShortcutType.Aux, ExtensionHandler.FilterType.MediaBrowserAux},
                                                                                {DirectoryProperties.ShortcutType.MediaBrowserRecents, ExtensionHandler.FilterType.MediaBrowserRecents},
                                                                                {DirectoryProperties.ShortcutType.Any, ExtensionHandler.FilterType.MediaBrowserAny},
                                                                                {DirectoryProperties.ShortcutType.xdMasterClipLinksProj, ExtensionHandler.FilterType.MediaBrowserMasterClipLinkProjects},
                                                                                {DirectoryProperties.ShortcutType.xdCGProj, ExtensionHandler.FilterType.MediaBrowserCGProjects},
                                                                            };

                                                                            //pass in the DirectoryProperties enum to get the proper set of extensions
                                                                            ArrayList exts = Config.ExtensionHandler.GetExtensionHandler().GetExtensions(dictPairing[cat]);

                                                                            // For VideoClip, ".asf" and ".wmv" are removed when
                                                                            // the running product type equals the value tested
                                                                            // here.
                                                                            if( (FrameWork.Versions.CLR.Access.ProductType() == FrameWork.Versions.Base.CLR.ProductType.SafeDisk) && ((cat & flags)==DirectoryProperties.ShortcutType.VideoClip))
                                                                            {
                                                                                exts.Remove(".asf");
                                                                                exts.Remove(".wmv");
                                                                            }

                                                                            // Add throws on a duplicate key. Each category is
                                                                            // visited once, so this only fails if the caller
                                                                            // passes a dictionary that already holds cat.
                                                                            CategoryExtensions.Add(cat, exts.Cast<string>().ToList());
                                                                        }

                                                                        // For VideoClip, the Media_Explorer directories are
                                                                        // appended, followed by the user's Videos, Desktop
                                                                        // and Downloads folders, each with a trailing
                                                                        // backslash. After each addition Distinct removes
                                                                        // repeats, so a folder already listed stays once, in
                                                                        // its first position.
                                                                        if (!debugFB && (cat & flags) == DirectoryProperties.ShortcutType.VideoClip)
                                                                        {
                                                                            CategoryDirLocations[cat].AddRange(DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.Media_Explorer).ToList());
                                                                            //Adding the MyVideos
                                                                            string rec = @"Videos";
                                                                            string pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) + @"\";
                                                                            if (pathPrimary.NotNullAndEmpty())
                                                                            {
                                                                                CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                // A known folder goes into DictShowEvenIfEmpty only
                                                                                // if the category name from the directory lookup
                                                                                // contains its label. Example: a name containing
                                                                                // "Desktop" but not "Videos" marks only the Desktop
                                                                                // path. With strRetCatName empty, nothing is marked.
                                                                                if(DictShowEvenIfEmpty!=null && strRetCatName.Contains(rec))
                                                                                {
                                                                                    DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                }
                                                                            }

                                                                            //Desktop
                                                                            rec = @"Desktop";
                                                                            pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
                                                                            if (pathPrimary.NotNullAndEmpty())
                                                                            {
                                                                                CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                {
                                                                                    DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                }
                                                                            }

                                                                            //Downloads
                                                                            rec = @"Downloads";
                                                                            pathPrimary = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Downloads") + @"\";
                                                                            if (pathPrimary.NotNullAndEmpty())
                                                                            {
                                                                                CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                {
                                                                                    DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                }
                                                                            }
                                                                        }

                                                                        // When cat's overlap with xdDevered equals 2 and
                                                                        // flags hold all xdDevered bits, the category's
                                                                        // directories are replaced by the xdDevered
                                                                        // directories.
                                                                        if ((((int)(cat) & (int)(DirectoryProperties.ShortcutType.xdDevered)) == 2) && (((int)(flags) & (int)(DirectoryProperties.ShortcutType.xdDevered)) == (int)(DirectoryProperties.ShortcutType.xdDevered)))
                                                                        {
                                                                            CategoryDirLocations.AddOrUpdate(cat, DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.xdDevered).ToList());
                                                                        }

                                                                        // When both cat and flags contain all xdCGProj bits,
                                                                        // the directories are replaced and ".livegfx" is
                                                                        // appended to the xdCGProj extension list. That list
                                                                        // must already exist, or the indexer throws.
                                                                        if (
                                                                                (((int)(cat) & (int)(DirectoryProperties.ShortcutType.xdCGProj)) == (int)(DirectoryProperties.ShortcutType.xdCGProj)) 
                                                                             && 
                                                                                (((int)(flags) & (int)(DirectoryProperties.ShortcutType.xdCGProj)) == (int)(DirectoryProperties.ShortcutType.xdCGProj))
                                                                           )
                                                                        {
                                                                            CategoryDirLocations.AddOrUpdate(cat, DirectoryProperties.GetDirectories(DirectoryProperties.ShortcutType.xdCGProj).ToList());
                                                                            CategoryExtensions[DirectoryProperties.ShortcutType.xdCGProj].Add(".livegfx");
                                                                        }

                                                                        // For a category containing all Still bits while
                                                                        // flags do too, a directory list is ensured before
                                                                        // the Pictures, Desktop and Downloads folders are
                                                                        // added the same way as for VideoClip.
                                                                        if ( 
                                                                                (((int)(cat) & (int)(DirectoryProperties.ShortcutType.Still)) == (int)(DirectoryProperties.ShortcutType.Still)) 
                                                                             && 
                                                                                (((int)(flags) & (int)(DirectoryProperties.ShortcutType.Still)) == (int)(DirectoryProperties.ShortcutType.Still))
                                                                           )
                                                                        {
                                                                            if (!CategoryDirLocations.ContainsKey(cat)) CategoryDirLocations[cat] = new List<string>();

                                                                            // For the "TitleEdit" caller, the Still extensions
                                                                            // are replaced by six common image types. The Still
                                                                            // extension entry must already exist at this point.
                                                                            if (strTitle.Equals("TitleEdit"))  /** Operator Title Editor **/
                                                                            {
                                                                                CategoryExtensions[DirectoryProperties.ShortcutType.Still].Clear();
                                                                                CategoryExtensions[DirectoryProperties.ShortcutType.Still].AddRange(new List<string>() {".bmp",".jpg",".jpeg",".png",".tiff",".gif"});
                                                                            }

                                                                            //Adding the MyPictures
                                                                            string rec = @"Pictures";
                                                                            string pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + @"\";
                                                                            if (pathPrimary.NotNullAndEmpty())
                                                                            {
                                                                                CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();

                                                                                if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                {
                                                                                    DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                }
                                                                            }

                                                                            //Desktop
                                                                            rec = @"Desktop";
                                                                            pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
                                                                            if (pathPrimary.NotNullAndEmpty())
                                                                            {
                                                                                CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                {
                                                                                    DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                }
                                                                            }

                                                                            //Downloads
                                                                            rec = @"Downloads";
                                                                            pathPrimary = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Downloads") + @"\";
                                                                            if (pathPrimary.NotNullAndEmpty())
                                                                            {
                                                                                CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                {
                                                                                    DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                }
                                                                            }
                                                                        }
                                                                    }

                                                                    return true;
                                                                    
        });
        }
        
        /// <summary>
        /// Saves the browser's state to preferences when a browser from the static overloads
        /// unloads. It writes category, folder, size, content offset, recent locations and scroll
        /// positions, using the static NameSpace and NameSpaceWithParentName as they are at that
        /// moment. Window position is not written here.
        /// </summary>
        private static void FileBrowserUnloaded(object sender, RoutedEventArgs e)
        {
            var fileBrowser = (FileBrowser) sender;
            UserHandler.GetUserHandler().SetAttribute("Category", FileBrowser.CurrentCategory.ToString(), NameSpaceWithParentName);
            if (!string.IsNullOrEmpty(fileBrowser.FolderName))
            {
                UserHandler.GetUserHandler().SetAttribute("Folder", fileBrowser.FolderName, NameSpaceWithParentName);
            }
            UserHandler.GetUserHandler().SetAttribute("Size", fileBrowser.ActualWidth.ToString() + "|" + fileBrowser.ActualHeight.ToString(), NameSpaceWithParentName);

            UserHandler.GetUserHandler().SetAttribute("ContentVerticalOffset", FixedConvert.ToString(fileBrowser.scrollViewer1.ContentVerticalOffset), NameSpaceWithParentName);

            foreach (int i in Enumerable.Range(0, fileBrowser.MediaLocationCount))
            {
                UserHandler.GetUserHandler().SetAttribute("MediaLocation" + i.ToString(), string.Empty, NameSpace);
            }

            // Same slot handling as in the blocking browser: old MediaLocation slots are blanked
            // first, then the current recents and their count are written.
            if (fileBrowser.DictCategoryMappedToDirectory.ContainsKey(DirectoryProperties.ShortcutType.MediaBrowserRecents))
            {
                foreach (int i in Enumerable.Range(0, fileBrowser.DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.MediaBrowserRecents].Count()))
                {
                    UserHandler.GetUserHandler().SetAttribute("MediaLocation" + i.ToString(), fileBrowser.DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.MediaBrowserRecents].ElementAt(i), NameSpace);
                }
                UserHandler.GetUserHandler().SetAttribute("MediaLocationCount", fileBrowser.DictCategoryMappedToDirectory[DirectoryProperties.ShortcutType.MediaBrowserRecents].Count().ToString(), NameSpace);
            }

            var ContentScrollerPosSBuilder = new StringBuilder();
            // Offsets here are formatted with double.ToString(), while the content offset above
            // goes through FixedConvert.ToString().
            foreach (var pair in fileBrowser.ListOfScrollViewerPos)
            {
                ContentScrollerPosSBuilder.Append(pair.Key.ToString() + "~" + pair.Value.ToString() + "|");
            }
            UserHandler.GetUserHandler().SetAttribute("ListOfScrollViewerPos", ContentScrollerPosSBuilder.ToString(), NameSpaceWithParentName);
            ContentScrollerPosSBuilder.Length = 0;
        }

        /// <summary>
        /// Sets up the fb.
        /// </summary>
        /// <param name="framework">The framework.</param>
        /// <param name="PrimaryCategories">primary category enum flags</param>
        private static void SetupCategoryDirAndExt(FileBrowser fb, FrameworkElement framework, DirectoryProperties.ShortcutType PrimaryCategories, List<string> ListOfExtensions, Dictionary<DirectoryProperties.ShortcutType, System.Collections.Generic.List<string>> DictShowEvenIfEmpty = null)
        {

            // Builds the category tables for the static overloads and loads the stored per-control
            // settings straight into fb. It reads the static usercontrol, so the caller must set
            // usercontrol first. Categories are taken in the browser's preferred order when one is
            // set.
            Dictionary<DirectoryProperties.ShortcutType, List<string>> CategoryDirLocations = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();
            Dictionary<DirectoryProperties.ShortcutType, List<string>> CategoryExtensions = new Dictionary<DirectoryProperties.ShortcutType, List<string>>();

            List<string> listMediaLocations = new List<string>();

            //get the namespace of this assembly since the app.exe xml file will be used to access the prefs
            NameSpace = typeof(FileBrowser).Namespace;

            List<DirectoryProperties.ShortcutType> TheListToProcess = null;
            // When FileBrowser.PreferredCategoryOrder holds entries, the enum values are reordered
            // by it before processing, which also sets the order of the dictionaries' entries.
            if (FileBrowser.PreferredCategoryOrder != null && FileBrowser.PreferredCategoryOrder.Count() != 0)
            {
                TheListToProcess = Enum.GetValues(typeof(DirectoryProperties.ShortcutType)).Cast<DirectoryProperties.ShortcutType>().ToList().OrderByUsingIndexOf(FileBrowser.PreferredCategoryOrder);
            }
            else
            {
                TheListToProcess = Enum.GetValues(typeof(DirectoryProperties.ShortcutType)).Cast<DirectoryProperties.ShortcutType>().ToList();
            }
            TheListToProcess.All(cat =>
            {
                                                                            // Only categories wholly inside PrimaryCategories
                                                                            // and accepted by IsValidMediaBrowserCategory get
                                                                            // directories and extensions.
                                                                            if ( (cat & PrimaryCategories) == cat && (FileBrowser.IsValidMediaBrowserCategory(cat)))
                                                                            {
                                                                                string strRetCatName = string.Empty;
                                                                                var LdbCategory = DirectoryProperties.GetDirectories(Enum.GetValues(typeof(DirectoryProperties.ShortcutType)).Cast<DirectoryProperties.ShortcutType>().First(sct => sct.ToString().Equals(cat.ToString())), ref strRetCatName).ToList();  // returns new list containing the dirs
                                                                                CategoryDirLocations.AddOrUpdate(cat, LdbCategory);

                                                                                // VideoClip, Still and AudioClip each get the
                                                                                // matching user folder (Videos, Pictures, Music)
                                                                                // plus Desktop and Downloads. Each addition is
                                                                                // followed by Distinct, and a folder goes into
                                                                                // DictShowEvenIfEmpty only when its label occurs in
                                                                                // the returned category name.
                                                                                if (cat == DirectoryProperties.ShortcutType.VideoClip)
                                                                                {
                                                                                    //Adding the MyVideos
                                                                                    string rec = @"Videos";
                                                                                    string pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos) + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }

                                                                                    //Desktop
                                                                                    rec = @"Desktop";
                                                                                    pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }

                                                                                    //Downloads
                                                                                    rec = @"Downloads";
                                                                                    pathPrimary = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Downloads") + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }
                                                                                }

                                                                                if (cat == DirectoryProperties.ShortcutType.Still)
                                                                                {
                                                                                    //Adding the MyPictures
                                                                                    string rec = @"Pictures";
                                                                                    string pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures) + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }

                                                                                    //Desktop
                                                                                    rec = @"Desktop";
                                                                                    pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }

                                                                                    //Downloads
                                                                                    rec = @"Downloads";
                                                                                    pathPrimary = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Downloads") + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }
                                                                                }

                                                                                if (cat == DirectoryProperties.ShortcutType.AudioClip)
                                                                                {
                                                                                    //Adding the MyMusic
                                                                                    string rec = @"Music";
                                                                                    string pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.MyMusic) + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }

                                                                                    //Desktop
                                                                                    rec = @"Desktop";
                                                                                    pathPrimary = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory) + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }

                                                                                    //Downloads
                                                                                    rec = @"Downloads";
                                                                                    pathPrimary = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), @"Downloads") + @"\";
                                                                                    if (pathPrimary.NotNullAndEmpty())
                                                                                    {
                                                                                        CategoryDirLocations.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        CategoryDirLocations[cat] = CategoryDirLocations[cat].Distinct().ToList();
                                                                                        if (DictShowEvenIfEmpty != null && strRetCatName.Contains(rec))
                                                                                        {
                                                                                            DictShowEvenIfEmpty.AddOrUpdateList(cat, pathPrimary, false);
                                                                                        }
                                                                                    }
                                                                                }

                                                                                // With no caller-supplied extensions, the filter is
                                                                                // the FilterType whose name equals the category
                                                                                // name. VideoClip maps to MediaBrowserVideoClips and
                                                                                // MediaBrowserDuDocs maps to xdGFX. If nothing
                                                                                // matches, FirstOrDefault yields the zero FilterType
                                                                                // value. Categories whose lookup returns null get no
                                                                                // extension entry.
                                                                                if (ListOfExtensions.Count() == 0)
                                                                                {
                                                                                    //Check the flags for the Ext and add it to correct dictionary for both
                                                                                    ExtensionHandler.FilterType FilType = Enum.GetValues(typeof(ExtensionHandler.FilterType)).Cast<ExtensionHandler.FilterType>().FirstOrDefault(sct => sct.ToString().Equals(cat.ToString()) || (sct == ExtensionHandler.FilterType.MediaBrowserVideoClips && cat == DirectoryProperties.ShortcutType.VideoClip) || (sct == ExtensionHandler.FilterType.xdGFX && cat == DirectoryProperties.ShortcutType.MediaBrowserDuDocs));
                                                                                    if (Config.ExtensionHandler.GetExtensionHandler().GetExtensions(FilType) != null)
                                                                                    {
                                                                                        List<string> list_ext = Config.ExtensionHandler.GetExtensionHandler().GetExtensions(FilType).Cast<string>().ToList();
                                                                                        CategoryExtensions.Add(cat, list_ext);
                                                                                    }
                                                                                }
                                                                            }

                                                                            // For Still, a directory list is ensured. When no
                                                                            // extensions were supplied and the element is named
                                                                            // "TitleEdit", the Still extensions are replaced by
                                                                            // six image types; that Still entry must already
                                                                            // exist.
                                                                            if ( 
                                                                                    (((int)(cat) & (int)(DirectoryProperties.ShortcutType.Still)) == (int)(DirectoryProperties.ShortcutType.Still)) 
                                                                                 && 
                                                                                    (((int)PrimaryCategories & (int)(DirectoryProperties.ShortcutType.Still)) == (int)(DirectoryProperties.ShortcutType.Still))
                                                                               )
                                                                            {
                                                                                if (!CategoryDirLocations.ContainsKey(cat)) CategoryDirLocations[cat] = new List<string>();

                                                                                if (ListOfExtensions.Count() == 0 && (framework != null) && framework.Name.Equals("TitleEdit"))
                                                                                {
                                                                                    CategoryExtensions[DirectoryProperties.ShortcutType.Still].Clear();
                                                                                    CategoryExtensions[DirectoryProperties.ShortcutType.Still].AddRange(new List<string>() {".bmp",".jpg",".jpeg",".png",".tiff",".gif"});
                                                                                }
                                                                            }
                                                                            return true;
                                                                       });
            //Checks if any of the flags match the bits of the possible flags in the enum
            if ((ListOfExtensions.Count() > 0) && Enum.GetValues(typeof(DirectoryProperties.ShortcutType)).Cast<DirectoryProperties.ShortcutType>()
                                                                   .Any(cat => cat == PrimaryCategories))
            {
                // Supplied extensions are used only when PrimaryCategories equals one defined enum
                // value, and they go under that key. Example: VideoClip with [".mov"] gives
                // {VideoClip: [".mov"]}. A combination that no single member equals gets no
                // extensions at all.
                CategoryExtensions.Add(PrimaryCategories, new List<string>(ListOfExtensions));
            }

            //Get Recent Locations
            int mLocCnt = 0;
            // The stored recent locations are loaded as in the blocking browser, but only folders
            // that still exist are kept. fb.MediaLocationCount keeps the stored count, so the
            // unload handler still blanks every old slot.
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("MediaLocationCount", NameSpace)))
            {
                //retrieve from the fileexplorer instance the counter and use it to add all the MediaLocations to the ListOfMediaLocations
                fb.MediaLocationCount = mLocCnt = Convert.ToInt32(UserHandler.GetUserHandler().GetAttribute("MediaLocationCount", NameSpace));
                if (mLocCnt > 0)
                {
                    foreach (int i in Enumerable.Range(0, Convert.ToInt32(UserHandler.GetUserHandler().GetAttribute("MediaLocationCount", NameSpace))))
                    {
                        string dirPath = UserHandler.GetUserHandler().GetAttribute("MediaLocation" + i.ToString(), NameSpace);
                        if (Directory.Exists(dirPath))
                        {
                            listMediaLocations.Add(dirPath);
                        }
                    }
                }
            }

            // The file-type list is built the same way as in the blocking browser: null entries
            // are skipped and only ".liveset" is flagged.
            var ListFileType = new List<FileType>();
            if (FileBrowserHandler.GetFileBrowserHandler() != null && FileBrowserHandler.GetFileBrowserHandler().FileTypes() != null)
            {
                foreach (Config.FileType ft in FileBrowserHandler.GetFileBrowserHandler().FileTypes())
                {
                    if (ft != null) { ListFileType.Add(new FileType(ft.suffix, ft.directoryname, ft.pngicon, ft.suffix.Equals(".liveset"))); }
                }
            }
            fb.ListFileType = ListFileType;

            fb.DictCategoryMappedToDirectory = CategoryDirLocations;
            fb.CategoryExtensions = CategoryExtensions;
            fb.ListMediaLocations = listMediaLocations;

            /**NEW SETTINGS CONFIG TO ADD PER TAB**/
            //Get the Previous Size of the MediaBrowser
            NameSpaceWithParentName = NameSpace + "." + usercontrol.Name;
            // The size is restored exactly as stored, "width|height", with no minimum applied,
            // unlike the blocking browser.
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("Size", NameSpaceWithParentName)))
            {
                fb.Width = UserHandler.GetUserHandler().GetAttribute("Size", NameSpaceWithParentName).Split('|')[0].ToDouble();
                fb.Height = UserHandler.GetUserHandler().GetAttribute("Size", NameSpaceWithParentName).Split('|')[1].ToDouble();
            }

            fb.UserHandlerCategory = UserHandler.GetUserHandler().GetAttribute("Category", NameSpaceWithParentName);
            fb.UserHandlerFolder = UserHandler.GetUserHandler().GetAttribute("Folder", NameSpaceWithParentName);
            fb.UserHandlerContentVerticalOffset = UserHandler.GetUserHandler().GetAttribute("ContentVerticalOffset", NameSpaceWithParentName);

            // Stored scroll positions are parsed as "index~offset|" pairs and added to the
            // dictionary fb already holds. A duplicate index makes Add throw.
            if (!string.IsNullOrEmpty(UserHandler.GetUserHandler().GetAttribute("ListOfScrollViewerPos", NameSpaceWithParentName)))
            {
                var TheAttribString = new StringBuilder(UserHandler.GetUserHandler().GetAttribute("ListOfScrollViewerPos", NameSpaceWithParentName));
                var iIndex = -1;
                foreach (var ValPairString in TheAttribString.ToString().Split('|'))
                {
                    if (!string.IsNullOrEmpty(ValPairString) && int.TryParse(ValPairString.Split('~')[0], out iIndex)) { fb.ListOfScrollViewerPos.Add(iIndex, ValPairString.Split('~')[1].ToDouble()); }
                }
            }

            // Thumbnail size is set only when switcher properties have been loaded; otherwise the
            // browser keeps its own defaults.
            if (Config.SwitcherProperties.PropertiesSet) {
                fb.ImageWidth = 210;
                fb.ImageHeight = 118;
            }
        }


        /// <summary>
        /// Traverses the specified element to get it's parent popup
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private static Popup GetPopup(FrameworkElement element)
        {
            // Walks the logical tree upward and returns the first Popup found, or null. A null
            // element, or one without a logical parent, returns null at once.
            if (element == null)
                return null;

            DependencyObject ele = element.Parent;

            if (ele == null)
                return null;

            // The loop steps up before its first test, so the first element checked is the logical
            // parent of element.Parent.
            do
            {
                ele = LogicalTreeHelper.GetParent(ele);
            }
            while ((ele is Popup) == false && ele != null);

            return ele as Popup;
        }

        /// <summary>
        /// Find all of the Sessions
        /// </summary>
        /// <returns><see cref="List<string>"/> of the file paths of the found sessions</returns>
        public static List<string> GetAllSessions()
        {
            // Lists the names of session files found in a sessions folder at the root of each
            // usable drive. The same name can appear once per drive.
            var ListOfSessions = new List<string>();
            var Drives = DriveInfo.GetDrives();
            string dir = DirectoryProperties.GetFirstDirectory(DirectoryProperties.ShortcutType.SessionDirs);
            // The folder name is the last segment of the first SessionDirs directory. Example:
            // "D:\Data\Sessions\" is trimmed to "D:\Data\Sessions" and gives "Sessions\". With no
            // configured directory, "Sessions\" is used.
            if (dir != null && 0 < dir.Length)
            {
                dir = Path.GetFileName(dir.TrimEnd(Path.DirectorySeparatorChar)) + "\\";
            }
            else
            {
                dir = "Sessions\\";
            }

            foreach (DriveInfo DRV in Drives)
            {
                if (!DRV.IsReady)
                {
                    continue;
                }
                DriveType driveTyp = DriveType.Unknown;
                try
                {
                    driveTyp = DRV.DriveType;
                }
                catch
                {
                }
                // Only removable, fixed and network drives are searched. If reading DriveType
                // throws, it counts as Unknown and the drive is skipped.
                if (driveTyp != DriveType.Removable && driveTyp != DriveType.Fixed && driveTyp != DriveType.Network)
                {
                    continue;
                }
                DirectoryInfo rootInfo = new DirectoryInfo(DRV.Name);
                #region Attempt to write to drives, if there is a failure then don't add it to the list.
                try
                {
                    // Drives whose root carries the ReadOnly attribute are skipped. Any failure on
                    // a drive is swallowed, and the search moves on to the next drive.
                    if (rootInfo != null && (rootInfo.Attributes & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
                    {
                        var sroot = DRV.Name + dir;
                        if (Directory.Exists(sroot))
                        {
                            var sDotSessions = new string[0];
                            try
                            {
                                sDotSessions = Directory.GetDirectories(sroot);
                            }
                            catch { }
                            foreach (var dotSessions in sDotSessions)
                            {
                                var sFiles = new string[0];
                                try
                                {
                                    sFiles = Directory.GetFiles(dotSessions);
                                }
                                catch { }
                                foreach (var file in sFiles)
                                {
                                    // A file counts only when its base name equals its folder's
                                    // name and its extension is ".session", compared
                                    // case-insensitively. Example:
                                    // "E:\Sessions\Show1\Show1.SESSION" adds "Show1", while
                                    // "E:\Sessions\Show1\Backup.session" is ignored.
                                    if (System.IO.Path.GetFileNameWithoutExtension(file) == Path.GetFileName(dotSessions) && System.IO.Path.GetExtension(file).ToLower() == ".session")
                                    {
                                        ListOfSessions.Add(System.IO.Path.GetFileNameWithoutExtension(file));
                                    }
                                }
                            }
                        }
                    }
                }
                catch { }
                #endregion
            }

            return ListOfSessions;
        }

        /// <summary>
        /// Display the File Browser in such a way that it can not hide behind other elements that are currently staying on top.
        /// </summary>
        /// <param name="fileDialog"></param>
        /// <returns></returns>
        public static bool? ShowWindowTopMost(Microsoft.Win32.FileDialog fileDialog)
        {
            // Runs a file dialog while a hidden, borderless, topmost WPF window is in its own
            // modal loop. The dialog's result is returned, or false if the window's Loaded handler
            // never runs.
            Window form = new Window
            {
                ResizeMode = ResizeMode.NoResize,
                WindowStyle = WindowStyle.None,
                Topmost = true,
            };
            form.Visibility = Visibility.Hidden;
            form.Content = fileDialog;
            bool? result = false;
            // The file dialog is shown from inside the window's Loaded handler, which then closes
            // the window. That ends the outer ShowDialog, and the stored result is returned.
            form.Loaded += (s, e) =>
            {
                result = fileDialog.ShowDialog();
                form.Close();
            };
            form.ShowDialog();
            form.Close();
            return result;
        }

    }
}
