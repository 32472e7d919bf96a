/*
 * Routes key presses into switcher bank changes, bank paging with Tab, popup closing and macro key
 * combos. It also opens and places the title editor, expands macro variables in text, and passes
 * switcher input changes on to the tally outputs. Keys arrive by two paths: keyboard-hook handlers
 * and the window's own preview handlers, each with a key-down and a key-up handler. On both paths,
 * holding Alt selects bank 1, Ctrl+Alt selects bank 2, and releasing Alt goes back to bank 0. The
 * title editor is one window kept in m_TitleEditor and reused; its size and position come from
 * saved session attributes. InputsChanged waits for the previous queued update before it queues
 * the next one, then updates scheduler triggers, every tally kind, the preview-following tabs and
 * the shortcut delegates.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Framework.UI.Graphics;
using Components.UI.Switcher;
using Components.UI.Shortcuts;
using Components.UI.CG;
using Components.UI.VideoControls;
using Components.UI.Macros;
using Components.UI.LiveStory;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.PTZ;
using Components.UI.Config;
using Framework.Publishing;
using Microsoft.Win32;
using Framework.UI.Localization;
using Framework.UI.Video.WebServer;
using Framework.UI.Video;
using Components.UI.Record;
using Components.UI.AudioMixer;
using System.Windows.Media.Animation;
using System.Windows.Automation;
using Components.UI.DDR;
using Framework.Licensing;
using TextBlock = System.Windows.Controls.TextBlock;
using Timer = System.Timers.Timer;
using MessageBox = System.Windows.Forms.MessageBox;
using FrameWork.Versions.CLR;
using Components.UI.StreamUpdate;
using Components.UI.IsoMonitors;
using Components.UI.Controls;
using Modules.UI.Utilities.DriveDiagnostic.Controls;
using Modules.UI.Utilities.DriveDiagnostic;
using Framework.UI;
using System.Security.Cryptography;
using System.Threading;
using System.Collections.ObjectModel;
using Components.UI.Switcher.Interfaces;
using static Components.UI.Macros.Macros;
using Modules.UI.Common;

namespace Modules.UI
{
    /// <summary>
    /// Root user interface.
    /// </summary>
    public partial class TCHDLive : Window, I_PreviewHandler, ITitleEditOwner, IMacroVarsDatalink, IShortcutProvider, ITCHDLiveService, Components.UI.Ext.IExtApp, Components.UI.Controls.ControlsHelper.IHasSwitcherHwnd
    {
        private void OnKeyboardHookKeyDown(object sender, KeyboardHookEventArgs e)
        {
            // The main window's handle is read further down, so without an application or a main
            // window there is nothing to compare against and the key is ignored.
            if (Application.Current == null || Application.Current.MainWindow == null)
                return;

            // When PreviewForceShutdown returns true, nothing else runs for this key, not even the
            // macro combo check.
            if (PreviewForceShutdown(e))
                return;

            // SystemKey is checked as well because, while Alt is held, WPF reports the key as
            // Key.System and puts the real key in SystemKey.
            bool isAltDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) || e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt;
            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl) || e.SystemKey == Key.LeftCtrl || e.SystemKey == Key.RightCtrl;

            // This bank switching happens before the active-window and focused-control checks
            // below, so those checks do not affect it.
            if (e.Key == Key.System || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                Key systemKey = e.SystemKey;
                // Alt+Space and F10 are marked handled so they do not reach the standard Windows
                // handling for the system menu and menu activation.
                if ((isAltDown && systemKey == Key.Space) || systemKey == Key.F10)
                    e.Handled = true;
                else if (isAltDown && isCtrlDown)
                    Switcher.TriggerSwitcherBank(2);
                else if (isAltDown)
                    Switcher.TriggerSwitcherBank(1);
            }

            Type focusedType = Keyboard.FocusedElement != null ? Keyboard.FocusedElement.GetType() : null;

            IntPtr activeHwnd = Common.NativeMethods.GetActiveWindow();
            IntPtr mainHwnd = new WindowInteropHelper(Application.Current.MainWindow).Handle;
            IntPtr activeRoot = Common.NativeMethods.GetActiveRoot();
            IntPtr activeRootOwner = Common.NativeMethods.GetActiveRootOwner();

            // The key is handled only if the active window, its root or the root's owner is the
            // main window or this window's top-level ancestor. Otherwise the key belongs to
            // another window and is left alone.
            if (activeHwnd != mainHwnd && activeHwnd != GetParentHwnd()
                && activeRoot != mainHwnd && activeRoot != GetParentHwnd()
                && activeRootOwner != mainHwnd && activeRootOwner != GetParentHwnd())
                return;

            StringBuilder className = new StringBuilder(256);
            // When there is no active window the class name stays empty, so the dialog check below
            // does not match.
            if (activeHwnd != IntPtr.Zero)
                Common.NativeMethods.GetClassName(activeHwnd, className, 256);

            // Standard dialog boxes keep their own keys.
            if ("#32770".Equals(className.ToString()))
                return;

            // Text-entry controls keep their keys, so typing does not trigger Escape, Tab paging
            // or macro combos. TextBoxPopup is in this list here but not in the window-event
            // version.
            if (Keyboard.FocusedElement != null && focusedType != null)
            {
                if (focusedType == typeof(TextBox) || focusedType.IsSubclassOf(typeof(TextBox)) || focusedType == typeof(TextBlock)
                    || focusedType == typeof(TextControl) || focusedType == typeof(ComboBoxItem) || focusedType == typeof(PasswordBox)
                    || focusedType == typeof(TextBoxPopup))
                    return;
            }

            if (e.Key == Key.Escape)
            {
                // If CloseAllClickAwayPopups returns true, the two visibility tests are skipped by
                // short-circuiting, but the block still hides whichever of the editor and the
                // diagnostic window is open.
                if (PopupCloser.CloseAllClickAwayPopups()
                    || (m_Editor != null && m_Editor.Visibility == Visibility.Visible)
                    || (DiagnosticWindow != null && DiagnosticWindow.Visibility == Visibility.Visible))
                {
                    if (m_Editor != null && m_Editor.Visibility == Visibility.Visible)
                        m_Editor.Hide();
                    if (DiagnosticWindow != null && DiagnosticWindow.Visibility == Visibility.Visible)
                        DiagnosticWindow.Hide();
                    e.Handled = true;
                }
                else if (isAltDown && isCtrlDown)
                {
                    // Ctrl+Alt+Escape with nothing to close is consumed without any action.
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                // Modifiers must be exactly Shift. Tab with any other mix of modifiers goes to the
                // next branch and pages forward.
                Switcher.TriggerSwitcherBank(Switcher.CurrentPage - 1);
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // For example, on page 3 Tab asks for page 4. The crosspoint pane named CpPane1 is
                // also told to switch banks when it is found in the logical tree.
                Switcher.TriggerSwitcherBank(Switcher.CurrentPage + 1);
                ((CrosspointPane)LogicalTreeHelper.FindLogicalNode(this, "CpPane1"))?.CpSwitchBanks();
                e.Handled = true;
            }

            // A key consumed by a macro key combo is also marked handled; Handled values set above
            // are kept.
            if (Components.UI.Macros.Macros.InputHandler.ProcessKeyCombo(e) > 0)
                e.Handled = true;
        }

        /// <summary>
        /// Handles key release on the hook path: the bank returns to 0 only when the last Alt key
        /// is released.
        /// </summary>
        private void OnKeyboardHookKeyUp(object sender, KeyboardHookEventArgs e)
        {
            if (PreviewForceShutdown(e))
                return;

            bool isAltDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);

            // Releasing one Alt while the other is still held keeps the Alt bank. For example,
            // with both Alts down, releasing LeftAlt does nothing here.
            if (((e.SystemKey == Key.LeftAlt || e.Key == Key.LeftAlt) && !Keyboard.IsKeyDown(Key.RightAlt))
                || ((e.SystemKey == Key.RightAlt || e.Key == Key.RightAlt) && !Keyboard.IsKeyDown(Key.LeftAlt)))
            {
                Switcher.TriggerSwitcherBank(0);
            }

            // Releasing the last Ctrl while Alt is still held steps back from bank 2 to bank 1. If
            // Alt is not held, the bank is left as it is.
            if (((e.SystemKey == Key.LeftCtrl || e.Key == Key.LeftCtrl) && !Keyboard.IsKeyDown(Key.RightCtrl))
                || ((e.SystemKey == Key.RightCtrl || e.Key == Key.RightCtrl) && !Keyboard.IsKeyDown(Key.LeftCtrl)))
            {
                if (isAltDown)
                    Switcher.TriggerSwitcherBank(1);
            }
        }

        /// <summary>
        /// Window-event version of the hook handler. Modifier state comes only from
        /// Keyboard.IsKeyDown, and entering an Alt bank sets _IsAltDown for OnIxteZoKeyUp.
        /// </summary>
        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (PreviewForceShutdown(e))
                return;

            bool isAltDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            if (e.Key == Key.System || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl || e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                Key systemKey = e.SystemKey;
                if ((isAltDown && systemKey == Key.Space) || systemKey == Key.F10)
                {
                    e.Handled = true;
                }
                else if (isAltDown && isCtrlDown)
                {
                    // _IsAltDown records that this path changed the bank, so that the matching
                    // key-up can restore bank 0.
                    _IsAltDown = true;
                    Switcher.TriggerSwitcherBank(2);
                }
                else if (!isCtrlDown && isAltDown)
                {
                    _IsAltDown = true;
                    Switcher.TriggerSwitcherBank(1);
                }
            }

            Type focusedType = Keyboard.FocusedElement != null ? Keyboard.FocusedElement.GetType() : null;
            // Unlike the hook handler, no active-window or dialog check is made here, because this
            // event is raised only for this window.
            if (Keyboard.FocusedElement != null && focusedType != null)
            {
                if (focusedType == typeof(TextBox) || focusedType.IsSubclassOf(typeof(TextBox)) || focusedType == typeof(TextBlock)
                    || focusedType == typeof(TextControl) || focusedType == typeof(ComboBoxItem) || focusedType == typeof(PasswordBox))
                    return;
            }

            if (e.Key == Key.Escape)
            {
                if (PopupCloser.CloseAllClickAwayPopups()
                    || (m_Editor != null && m_Editor.Visibility == Visibility.Visible)
                    || (DiagnosticWindow != null && DiagnosticWindow.Visibility == Visibility.Visible))
                {
                    if (m_Editor != null && m_Editor.Visibility == Visibility.Visible)
                        m_Editor.Hide();
                    if (DiagnosticWindow != null && DiagnosticWindow.Visibility == Visibility.Visible)
                        DiagnosticWindow.Hide();
                    e.Handled = true;
                }
                else if (isAltDown && isCtrlDown)
                {
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Tab && Keyboard.Modifiers == ModifierKeys.Shift)
            {
                Switcher.TriggerSwitcherBank(Switcher.CurrentPage - 1);
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                Switcher.TriggerSwitcherBank(Switcher.CurrentPage + 1);
                ((CrosspointPane)LogicalTreeHelper.FindLogicalNode(this, "CpPane1"))?.CpSwitchBanks();
                e.Handled = true;
            }

            // As in the hook handler, a macro result adds to the earlier Handled values.
            if (Components.UI.Macros.Macros.InputHandler.ProcessKeyCombo(e) > 0)
                e.Handled = true;
        }

        /// <summary>
        /// Paired with OnPreviewKeyDown through _IsAltDown: bank 0 is restored only after this path
        /// entered an Alt bank and no Alt key is still down.
        /// </summary>
        private void OnIxteZoKeyUp(object sender, KeyEventArgs e)
        {
            if (PreviewForceShutdown(e))
                return;

            bool isAltDown = Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt);
            bool isCtrlDown = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt || e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                // Every Alt release is marked handled, whether or not the bank changes.
                e.Handled = true;
                // For example, Alt held selects bank 1 and sets _IsAltDown. Releasing it makes
                // isAltDown false, so bank 0 is selected and the flag is cleared, and later Alt
                // releases do nothing.
                if (!isAltDown && _IsAltDown)
                {
                    Switcher.TriggerSwitcherBank(0);
                    _IsAltDown = false;
                }
            }

            if (e.SystemKey == Key.LeftCtrl || e.SystemKey == Key.RightCtrl || e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
            {
                // Releasing Ctrl from Ctrl+Alt falls back to bank 1 and keeps _IsAltDown set, so
                // the later Alt release still returns to bank 0.
                if (isAltDown && !isCtrlDown)
                {
                    Switcher.TriggerSwitcherBank(1);
                    _IsAltDown = true;
                }
            }
        }

        /// <summary>
        /// Key-up for the hook path only consumes Alt releases. The bank changes for those releases
        /// come from OnKeyboardHookKeyUp.
        /// </summary>
        private void OnIxteZoKeyUpForKeyboardHook(object sender, KeyEventArgs e)
        {
            if (PreviewForceShutdown(e))
                return;

            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt || e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
                e.Handled = true;
        }

        private void TcPreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Mouse-up is passed to _TcWndProc only when one is set.
            if (_TcWndProc != null)
                _TcWndProc.HandleTcMouseUp();
        }

        private void TcPreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (m_TitleEditor != null)
            {
                // The position is taken relative to the editor window. Any press outside the
                // rectangle from 0,0 to its Width and Height closes the editor.
                Point position = e.GetPosition((Window)m_TitleEditor);
                if (position.X < 0 || position.Y < 0 || position.X > m_TitleEditor.Width || position.Y > m_TitleEditor.Height)
                    CloseTitleEditWindow();
            }
        }

        private void OnScreensInitialized(object sender, EventArgs e)
        {
            // Once the screens are initialized, focus is moved with FocusIxteZoWindow, passing
            // false.
            FocusIxteZoWindow(false);
        }

        public IntPtr GetParentHwnd()
        {
            // Walks up the parent chain from this window's handle until WpfUtilities.GetParent
            // returns IntPtr.Zero, and returns the last handle reached. The key-down hook compares
            // the active window handles with this result.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            IntPtr parent;
            while ((parent = WpfUtilities.GetParent(hwnd)) != IntPtr.Zero)
                hwnd = parent;
            return hwnd;
        }

        public bool IsTitleEditOpen
        {
            // True for as long as a title editor window is held, whether or not it is shown.
            get { return m_TitleEditor != null; }
        }

        public void CloseTitleEditor()
        {
            CloseTitleEditWindow();
        }

        /// <summary>
        /// Opens the title editor on a frame buffer's title (040's FrameBufferTitle, sent by a DSK's
        /// gear): the frame buffer is the title host, its bin item the title file. A buffer's title
        /// is not playing out of a player, and it takes its DataLink values.
        /// </summary>
        public void OpenTitleEditor(object itemToUpdate)
        {
            var frameBufferTitle = itemToUpdate as FrameBufferTitle;
            // A parameter that is not a FrameBufferTitle, or a title without a bin item, is
            // ignored and no editor opens.
            if (frameBufferTitle == null || frameBufferTitle.BinItem == null)
                return;

            OpenTitleWindow(frameBufferTitle.Host, frameBufferTitle.BinItem, frameBufferTitle.BinItem.Filename, true, false, frameBufferTitle.SimplePresets);
        }

        /// <summary>
        /// Expands {name} tokens. Lookup order is local vars, then global macro vars, then DataLink
        /// values for names wrapped in %, then shortcut state. Names found in none of these stay in
        /// the text. stringFragment must not be null.
        /// </summary>
        public string UpdateVariables(string stringFragment, ref Dictionary<string, string> localVars)
        {
            string retVal = stringFragment;
            List<string> varNames;
            // Text without '{' is returned unchanged without scanning. FindVars receives retVal by
            // reference.
            if (stringFragment.Contains('{'))
            {
               varNames = MacroVariables.FindVars(ref retVal);
                if (varNames.Count < 1)
                    return retVal;

                foreach (string name in varNames)
                {
                    string macroVarName = '{' + name + '}';
                    // For example, "Score {home}" with localVars home = "3" becomes "Score 3".
                    // String.Replace changes every occurrence of the token.
                    if (localVars.ContainsKey(name))
                        retVal = retVal.Replace(macroVarName, localVars[name]);
                    else if (MacroVariables.GlobalVars.ContainsKey(name))
                        retVal = retVal.Replace(macroVarName, MacroVariables.GlobalVars[name]);
                    else if (name.StartsWith("%") && name.EndsWith("%"))
                    {
                        // The whole name, including its % signs, is passed to
                        // DataLinkState.GetFinalString.
                        string value = m_TCHDCommand.DataLinkState.GetFinalString(name);
                        retVal = retVal.Replace(macroVarName, value);
                    }
                    else
                    {

                        // The shortcut state is used only when it is not null, and its ToString()
                        // value is inserted.
                        object objState = Shortcuts.GetShortcuts().GetState(name);
                        if (objState != null)
                            retVal = retVal.Replace(macroVarName, objState.ToString());
                    }
                }
            }
            return retVal;
        }

        public void UpdateWebPage(XElement varsElm)
        {
            // Publishes the variables element as XML text under the page key "macro_variables".
            _varsPageDict.UpdatePage("macro_variables", varsElm.ToString());
        }

        public void SetDatalinkVariable(string key, string value)
        {
            // Writes to the same DataLinkState that UpdateVariables reads for %name% tokens.
            m_TCHDCommand.DataLinkState.SetKey(key, value);
        }

        private void TitleEditCloseExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            CloseTitleEditWindow();
        }

        /// <summary>
        /// The open-title-editor command's parameter is the title to edit (a buffer's
        /// FrameBufferTitle).
        /// </summary>
        private void TitleEditOpenExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            OpenTitleEditor(e.Parameter);
        }

        /// <summary>
        /// Shows the title editor for a host and title file. The window is created only on the
        /// first call; later calls reuse it and point it at the new host, item and file.
        /// </summary>
        private void OpenTitleWindow(ITitleHost theHost, object _itemToUpdate, string titleFile, bool _useDataLink, bool _isPlaying, ObservableCollection<FBBinDataItem> _simplePresets)
        {
            if (theHost == null)
                return;

            // Both the saved-size limit and the position check use the primary display's current
            // mode bounds.
            System.Drawing.Rectangle screenBounds = DisplayManager.PrimaryDisplay.CurrentDisplayMode.Bounds;

            if (m_TitleEditor == null)
            {
                // When _isHLC100 is set, an HlcTitleWindow is created with the simple presets, and
                // this window becomes its owner. No saved size is applied to it.
                if (_isHLC100)
                {
                    HlcTitleWindow hlcWindow = new HlcTitleWindow();
                    hlcWindow.SimplePresets = _simplePresets;
                    m_TitleEditor = hlcWindow;
                    m_TitleEditor.Owner = this;
                }
                else
                {
                    TitleEditWindow editWindow = new TitleEditWindow();
                    editWindow.RequestClose += new RoutedEventHandler(RequestClose);
                    editWindow.IsSimpleEdit = false;

                    double width = editWindow.Width;
                    double height = editWindow.Height;
                    // Saved sizes are raised to at least 488 by 480. For example, a saved width of
                    // 300 becomes 488.
                    string savedWidth = SessionHandler.GetSessionHandler().GetAttribute("WindowWidth", "TitleEditWindow_Settings");
                    if (!string.IsNullOrEmpty(savedWidth))
                        width = Math.Max(488.0, FixedConvert.ToDouble(savedWidth));
                    string savedHeight = SessionHandler.GetSessionHandler().GetAttribute("WindowHeight", "TitleEditWindow_Settings");
                    if (!string.IsNullOrEmpty(savedHeight))
                        height = Math.Max(480.0, FixedConvert.ToDouble(savedHeight));

                    // The saved size is used only if both sides fit the display. For example, a
                    // width of 3000 on a 1920-wide display keeps the window's default size.
                    if (width <= screenBounds.Width && height <= screenBounds.Height)
                    {
                        editWindow.Width = width;
                        editWindow.Height = height;
                    }
                    m_TitleEditor = editWindow;
                }
                // The item to update is stored only when the window is created. Reuse updates
                // CurrentPlaylistItem instead.
                m_TitleItemToUpdate = _itemToUpdate;
            }

            // The Closed handler is removed before it is added, so repeated opens leave exactly
            // one subscription from this method.
            m_TitleEditor.Closed -= new EventHandler(TheTitleEditWindowClosed);
            m_TitleEditor.Closed += new EventHandler(TheTitleEditWindowClosed);
            m_TitleEditor.UseDataLink = _useDataLink;
            m_TitleEditor.OpenedPlaying = _isPlaying;

            // Let the preview window own the editor.
            IntPtr previewsHwnd = (IntPtr)_TcModel.DisplaySettings.SwitcherWindows.HwndPreviews;
            // The owner field is set only when the switcher reports a previews window handle.
            // Without one, the owner stays as set at creation.
            if (previewsHwnd != IntPtr.Zero)
            {
                // Window has no public setter for an owner handle, so the private _ownerHandle
                // field is written through reflection.
                typeof(Window).InvokeMember("_ownerHandle",
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField,
                    null, m_TitleEditor, new object[] { previewsHwnd });
            }

            m_TitleEditor.TitleHost = theHost;
            m_TitleEditor.CurrentPlaylistItem = _itemToUpdate;
            m_TitleEditor.Filename = titleFile;

            double left = 0;
            double top = 0;
            bool hasLeft = false;
            bool hasTop = false;
            string savedLeft = SessionHandler.GetSessionHandler().GetAttribute("WindowLeft", "TitleEditWindow_Settings");
            if (!string.IsNullOrEmpty(savedLeft))
            {
                hasLeft = true;
                left = FixedConvert.ToDouble(savedLeft);
            }
            string savedTop = SessionHandler.GetSessionHandler().GetAttribute("WindowTop", "TitleEditWindow_Settings");
            if (!string.IsNullOrEmpty(savedTop))
            {
                hasTop = true;
                top = FixedConvert.ToDouble(savedTop);
            }

            // The saved position is used only when both values exist, are not negative and fall
            // inside the display's width and height. Otherwise the editor is centred.
            if (hasLeft && hasTop && left >= 0 && top >= 0 && (int)left < screenBounds.Width && (int)top < screenBounds.Height)
            {
                m_TitleEditor.Left = left;
                m_TitleEditor.Top = top;
            }
            else
            {
                // Centring example: on a 1920x1080 display at 0,0 with an 800x600 editor, Left =
                // 960 - 400 = 560 and Top = 540 - 300 = 240.
                m_TitleEditor.Left = screenBounds.Left + screenBounds.Width / 2f - m_TitleEditor.Width / 2;
                m_TitleEditor.Top = screenBounds.Top + screenBounds.Height / 2f - m_TitleEditor.Height / 2;
            }

            m_TitleEditor.Show();
        }

        private void TitleEditCloseCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void TitleEditOpenCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void TheSwitcherPane_LookAheadPreviewChanged(object sender, LookAheadPreviewEventArgs e)
        {
        }

        private void InputsChanged(object sender, InputChangedArgs e)
        {
            // A null argument is ignored.
            if (e == null)
                return;

            // The page is refreshed only once pgDic exists.
            if (Switcher.pgDic != null)
                Switcher.UpdatePage();

            // Waiting on the previous result first makes the queued updates run in order, one at a
            // time.
            _currInputChangedOp?.Wait();
            _currInputChangedOp = NetUtilities.BeginInvokeIfNecessaryWithResult<Dictionary<eAllSwitcherSources, int>, Dictionary<int, SourceActive>, Dictionary<eAllSwitcherSources, Pair<int, SourceActive>>>(
                (sourcesCurrentlyChanged, activeColumnSources, allStates) =>
                {
                    // Scheduler triggers need an earlier state to compare with, so the first
                    // update after start sends none.
                    if (PreviousActiveColumnSources.Count() != 0 && activeColumnSources.Count() > 0)
                    {
                        // Except on the two dictionaries yields key/value pairs that are new or
                        // whose active flags changed. Only those columns send a trigger.
                        ControlsHelper.ForEach(activeColumnSources.Except(PreviousActiveColumnSources), kv =>
                        {
                            Column changedColumn = m_Columns.GetColumn(kv.Key);
                            if (changedColumn != null)
                            {
                                bool activeOnMain = (kv.Value & SourceActive.Main) == SourceActive.Main;
                                // For example, a column with Id "Cam1" that is now on Main sends
                                // "Cam1|becomes visible". Without the Main bit it sends
                                // "Cam1|becomes hidden".
                                xeScheduler.SetAttributeValue("value", changedColumn.Id + (activeOnMain ? "|becomes visible" : "|becomes hidden"));
                                // Triggers are sent only while the setting
                                // /features/macros_automation is exactly the string "true".
                                if ("true".Equals(Access.Setting("/features/macros_automation")))
                                    Switcher.SendTriggersToScheduler(xeScheduler.ToString());
                            }
                        });
                    }

                    // Every tally kind is refreshed on each update, not only when something
                    // changed.
                    SetHWTally(e.ActiveColumnSources, e.IpSourceNotifier);
                    SetupNDITally(activeColumnSources);
                    SetupIsoTally(sourcesCurrentlyChanged, activeColumnSources);
                    SetLEDTally(sourcesCurrentlyChanged, activeColumnSources);
                    SetupLocalTally(sourcesCurrentlyChanged, activeColumnSources);

                    if (sourcesCurrentlyChanged.ContainsKey(eAllSwitcherSources.Main))
                        _mainIndex = sourcesCurrentlyChanged[eAllSwitcherSources.Main];

                    if (sourcesCurrentlyChanged.ContainsKey(eAllSwitcherSources.Preview))
                    {
                        _previewIndex = sourcesCurrentlyChanged[eAllSwitcherSources.Preview];
                        m_TeeConfig.PreviewRow = _previewIndex;
                        // The preview counts as black when its index equals the column named
                        // "Black".
                        bool isBlack = m_Columns.GetColumnByName("Black").ColumnIndex == _previewIndex;

                        if (TopBarControl.MenuController.GetOption(MenuOption.TabsFollowPreview) || TopBarControl.MenuController.GetOption(MenuOption.TabsFollowVirtualInputs))
                        {
                            try
                            {
                                if (!isBlack && m_Columns.GetColumn(_previewIndex) != null)
                                {
                                    // With only TabsFollowVirtualInputs on, tabs open just for
                                    // virtual-input columns. TabsFollowPreview opens a tab for any
                                    // non-black preview column.
                                    if (m_Columns.GetColumn(_previewIndex).Type == Components.UI.Switcher.Interfaces.Constants.ColumnType.VirtualInput || TopBarControl.MenuController.GetOption(MenuOption.TabsFollowPreview))
                                        OpenTabForInputNumber(_previewIndex);
                                }
                            }
                            catch
                            {
                            }
                        }

                        // Each shortcut delegate gets the preview column's Id, or "Black" when the
                        // preview is black or its column is not found.
                        if (DelegateManager != null)
                        {
                            Column previewColumn = m_Columns.GetColumn(_previewIndex);
                            foreach (Components.UI.Shortcuts.Delegate shortcutDelegate in DelegateManager.DelegateList)
                            {
                                string previewId = isBlack ? "Black" : previewColumn != null ? previewColumn.Id : "Black";
                                shortcutDelegate.HandlePreviewRowChanged(previewId);
                            }
                        }
                    }

                    // This update's state becomes the baseline that the next update compares
                    // against.
                    PreviousActiveColumnSources = activeColumnSources;
                }, e.SourcesCurrentlyChanged, e.ActiveColumnSources, e.AllStates);
        }

        private void SetupIsoTally(Dictionary<eAllSwitcherSources, int> SourcesCurrentlyChanged, Dictionary<int, SourceActive> ActiveColumnSources)
        {
            // The lists are rebuilt on every call. An input that is active on both Main and
            // Preview goes into both lists.
            m_inputsOnOutput = new List<int>();
            m_inputsOnPreview = new List<int>();

            foreach (KeyValuePair<int, SourceActive> source in ActiveColumnSources)
            {
                if ((source.Value & SourceActive.Main) == SourceActive.Main)
                    m_inputsOnOutput.Add(source.Key);
                if ((source.Value & SourceActive.Preview) == SourceActive.Preview)
                    m_inputsOnPreview.Add(source.Key);
            }

            using (RootViewModel.ChangeBlock changeBlock = new RootViewModel.ChangeBlock(_TcModel.DisplaySettings))
            {
                // The layout updates are repeated until ChangedAndSync accepts the change block.
                do
                {
                    foreach (WorkspaceManager workspace in Workspaces)
                    {
                        foreach (IsoMonitorLayout layout in workspace.IsoMonitors)
                        {
                            layout.SetInputsVisibleOnOutput(m_inputsOnOutput);
                            layout.SetInputsVisibleOnPreview(m_inputsOnPreview);
                        }
                    }
                } while (!_TcModel.DisplaySettings.Owner.ChangedAndSync(changeBlock));
            }

            ColumnList columns = ColumnList.GetColumnList();

            // Program and preview columns are resolved from the switcher's own module ids, not
            // from the event's dictionaries.
            Column mainColumn = columns.GetColumnByInternalSwitcherModuleId(Switcher.GetMainSource());
            if (mainColumn != null)
            {
                foreach (WorkspaceManager workspace in Workspaces)
                {
                    foreach (IsoMonitorLayout layout in workspace.IsoMonitors)
                        layout.ProcessProgramRowChanged(mainColumn.ColumnIndex);
                }
                m_LowerTabPane.ProcessNewProgramSelection(mainColumn.ColumnIndex);
                // The program selection goes to the ISO monitor layouts first, then the lower tab
                // pane, then MePane. A source with no matching column is skipped.
                this.MePane.ProcessNewProgramSelection(mainColumn.ColumnIndex);
            }

            Column previewColumn = columns.GetColumnByInternalSwitcherModuleId(Switcher.GetPrevSource());
            if (previewColumn != null)
            {
                foreach (WorkspaceManager workspace in Workspaces)
                {
                    foreach (IsoMonitorLayout layout in workspace.IsoMonitors)
                        layout.ProcessPreviewRowChanged(previewColumn.ColumnIndex);
                }
                m_LowerTabPane.ProcessNewPreviewSelection(previewColumn.ColumnIndex);
                this.MePane.ProcessNewPreviewSelection(previewColumn.ColumnIndex);
            }
        }

        private void SetLEDTally(Dictionary<eAllSwitcherSources, int> SourcesCurrentlyChanged, Dictionary<int, SourceActive> ActiveColumnSources)
        {
            // With no LED control, LED tally is skipped.
            if (m_LEDControl == null)
                return;

            // The LED control gets the changed sources first, then one tally update per active
            // column.
            m_LEDControl.SwitcherChange(SourcesCurrentlyChanged);
            foreach (KeyValuePair<int, SourceActive> source in ActiveColumnSources)
            {
                if (m_LEDControl != null)
                    m_LEDControl.TallyUpdate(source);
            }
        }
    }
}
