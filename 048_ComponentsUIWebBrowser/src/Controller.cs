/*
 * Manages a single static web browser window, along with per-buffer caches of titles, dimensions
 * and scales keyed by buffer index. OpenWebBrowser closes any previous window, stores the
 * requested dimensions and builds a new window. When the parent is the application's main window,
 * it also ties the new window's owner handle to the switcher and centres it on the primary
 * display, then shows it modally or modelessly. The other methods push URL, title and credential
 * requests into whichever window is open, marshalled through NetUtilities.InvokeIfNecessary. The
 * caches outlive each window, and the Transfer methods copy the entries stored under -1 onto a
 * real buffer index.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Framework.UI;
using UnifiedDisplayManager = Framework.UI.UnifiedDisplayManager;

namespace Components.UI.WebBrowser
{
    public class Controller
    {
        /// <summary>
        /// The current window. It is replaced on every open and cleared after a blocking open
        /// returns, so other methods must tolerate null.
        /// </summary>
        static WebBrowser _instance = null;
        /// <summary>
        /// Held for the whole of OpenWebBrowser, including a modal ShowDialog, so a re-entrant open
        /// on the same thread can be detected with Monitor.IsEntered.
        /// </summary>
        static readonly object _lock = new object();
        /// <summary>
        /// Titles stay cached after a window closes, so a reopened window for the same buffer can
        /// show its last title immediately.
        /// </summary>
        static Dictionary<int, string> _titles = new Dictionary<int, string>();
        /// <summary>
        /// Width, height and portrait flag per buffer index; -1 holds the entry that
        /// TransferStandAloneDimensions moves to a real index.
        /// </summary>
        static Dictionary<int, Tuple<int, int, bool>> _dimensions_portrait = new Dictionary<int, Tuple<int, int, bool>>();
        static Dictionary<int, int> _scales = new Dictionary<int, int>();

        /// <summary>
        /// Overwritten only when a blocking stand-alone dialog is accepted; otherwise it keeps its
        /// previous value, initially 100.
        /// </summary>
        public static int StandAloneScale
        {
            get;
            set;
        } = 100;

        /// <summary>
        /// Returns the window's CurrentUrl only when blocking is true and the dialog returns true.
        /// A non-blocking open, a cancelled dialog, a re-entrant call or any exception gives an
        /// empty string.
        /// </summary>
        public static string OpenWebBrowser( Window parent, int bufferIndex, string currentUrl, int width, int height, bool is_portrait, 
            bool blocking, bool isLoadUrlNow = false, bool hasMaxResolution = false, int maxWidth = 3840, int maxHeight = 2160, bool noMacros = false, bool hideFormatControl = false, bool forceStandAlone = false, string allowedURL = null)
        {
            var output = string.Empty;
            try
            {
                // The previous window is closed before the field is overwritten, so at most one
                // window is tracked at a time.
                _instance?.Close();
                //If we are busy with the window - direct call.
                if (System.Threading.Monitor.IsEntered(_lock))
                {
                    return "";
                }

                lock (_lock)
                {
                    // isLoadUrlNow acts as isForceClean here. With it set, a 0x0 size replaces
                    // stored dimensions; without it, 0x0 keeps whatever was stored for the buffer.
                    SetDimensions( bufferIndex, width, height, is_portrait, isLoadUrlNow );

                    _instance = new WebBrowser(bufferIndex, currentUrl, isLoadUrlNow, hasMaxResolution, maxWidth, maxHeight, noMacros, hideFormatControl, forceStandAlone, allowedURL);                    
                    _instance.Owner = parent;

                    //If the parent is the primary switcher, make the WebBrowser display on the same screen.
                    if (parent == Application.Current.MainWindow)
                    {
                        IntPtr switcherHwnd = IntPtr.Zero;

                        // Prefers a switcher handle exposed by the main window, falling back to
                        // the main window's own native handle.
                        if (Application.Current.MainWindow is Controls.ControlsHelper.IHasSwitcherHwnd hasSwitcherHwnd)
                        {
                            switcherHwnd = hasSwitcherHwnd.GetSwitcherHandle();
                        }
                        else
                        {
                            switcherHwnd = new System.Windows.Interop.WindowInteropHelper(Application.Current.MainWindow).Handle;
                        }

                        if (switcherHwnd != IntPtr.Zero)
                        {
                            //Make sure both windows are going to end up on the same display.
                            new System.Windows.Interop.WindowInteropHelper(_instance).Owner = switcherHwnd;
                            // Sets WPF's private _ownerHandle field by reflection so the Window's
                            // record of its owner matches the native owner assigned on the line
                            // above.
                            typeof(Window).InvokeMember("_ownerHandle", System.Reflection.BindingFlags.SetField | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, _instance, new object[] { switcherHwnd });
                        }

                        UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay.CenterWindowOnDisplay(_instance);
                    }

                    // Stand-alone windows never receive a cached title; others get the last
                    // non-empty title cached for their buffer.
                    if (!_instance.IsStandAlone && _titles.ContainsKey(bufferIndex) && !string.IsNullOrEmpty(_titles[bufferIndex]))
                    {
                        _instance.UpdateTitle(_titles[bufferIndex], bufferIndex); 
                    }

                    if (blocking)
                    {
                        if (_instance.ShowDialog() == true)
                        {
                            output = _instance.CurrentUrl;
                            if( _instance.IsStandAlone )
                            {
                                StandAloneScale = _instance.Scale;
                            }
                        }
                    }
                    else
                    {
                        _instance.Show();
                    }
                }
            }
            catch
            {
                output = string.Empty;
            }
            finally
            {
                // After a blocking call the window has already closed, so the reference is
                // dropped. A modeless window stays referenced so later updates can reach it.
                if (blocking)
                {
                    _instance = null;
                }
            }
            return output;
        }

        public static void CloseWebBrowser(int bufferIndex)
        {
            // Closes the window only if it currently shows the given buffer; the call is a no-op
            // when no window is open.
            NetUtilities.InvokeIfNecessary(() =>
            {
                if (bufferIndex == _instance?.BufferIndex)
                {
                    _instance?.Close();
                }
            });

            // The cached dimensions are removed whether or not a window was open, and outside the
            // UI-thread invoke.
            _dimensions_portrait.Remove(bufferIndex);
        }


        public static bool IsWebBrowserOpen()
        {
            return _instance?.IsVisible ?? false;
        }
        
        public static void UpdateUrl(string url, int id)
        {
            if (string.IsNullOrEmpty(url))
            {
                return;
            }

            NetUtilities.InvokeIfNecessary(() =>
            {
                // If no window is open, the null-conditional call below does nothing even when the
                // condition is true.
                if(_instance != null && string.IsNullOrEmpty(_instance?.CurrentUrl) && url == "about:blank" || _instance?.CurrentUrl != url)
                {
                    _instance?.UpdateUrl(url, id);
                }
            });
        }

        public static void UpdateTitle( string title, int id )
        {
            if( string.IsNullOrEmpty( title ) )
            {
                return;
            }

            NetUtilities.InvokeIfNecessary( () =>
            {
                // The title is cached before forwarding, so it is kept even when no window is
                // open.
                _titles[id] = title;
                _instance?.UpdateTitle( title, id );
            } );
        }

        public static void TransferStandAloneTitle( int id )
        {
            NetUtilities.InvokeIfNecessary( () =>
            {
                // The -1 title is copied but kept, unlike the dimension transfer, which removes
                // its source.
                if( _titles.ContainsKey( -1 ) )
                {
                    _titles[id] = _titles[-1];
                }
            } );
        }

        public static void TransferStandAloneDimensions(int id)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                if (_dimensions_portrait.ContainsKey(-1))
                {
                    _dimensions_portrait[id] = _dimensions_portrait[-1];
                    _dimensions_portrait.Remove(-1);
                }
            });
        }

        public static void RequestCredentials(string origin_url, int id)
        {
            NetUtilities.InvokeIfNecessary(() =>
            {
                _instance?.RequestCredentials(origin_url, id);
            });
        }
        
        public static void SetDimensions(int id, int width, int height, bool isPortrait, bool isForceClean=false)
        {
            // A 0x0 request cannot wipe existing dimensions unless forced. For example, with
            // (1920, 1080, false) stored, SetDimensions(id, 0, 0, true) leaves it unchanged, while
            // passing isForceClean stores (0, 0, true).
            if (width == 0 && height == 0 && _dimensions_portrait.ContainsKey(id) && !isForceClean)
            {
                return;
            }
            _dimensions_portrait[id] = new Tuple<int, int, bool>(width, height, isPortrait);
        }
        public static Tuple<int, int, bool> GetDimensions(int id)
        {
            return _dimensions_portrait.ContainsKey(id) ? _dimensions_portrait[id] : null;
        }

        public static void SetScale(int bufferIndex, int scale )
        {
            // Negative indices, such as the -1 key, are never stored, so GetScale for them always
            // returns 100.
            if (bufferIndex < 0)
            {
                return;
            }

            _scales[bufferIndex] = scale;
        }

        public static int GetScale(int bufferIndex)
        {
            if (_scales.TryGetValue(bufferIndex, out var returnval) == false)
            {
                return 100; // Default scale = 100
            }
            return returnval;
        }
    }
}
