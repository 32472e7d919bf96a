/*
 * Part of the TCHDLive window that hooks the case display monitor and switcher load events, lays
 * the window out across the attached monitors, builds the auto-play processor once and removes
 * OpenGL previews. AdjustDisplaySettings either collapses the primary and multiview grids when
 * neither the primary nor the secondary display is attached, or hands off to ValidateUiDimensions.
 * That method sizes the window to the box around the configured displays and places each output
 * grid over its monitor using a grid column and margins. It then calls ProcessMonitorsSizeChange.
 * ValidateUiDimensionsDpi does the same layout from the unified display manager's active displays,
 * using a single DPI divisor taken from the primary display.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Components.UI.Ext;
using Components.UI.IsoMonitors;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Switcher;
using Components.UI.VideoControls;
using Framework.UI;
using Framework.UI.Graphics;

namespace Modules.UI
{
    public partial class TCHDLive : ITCHDLiveService, IExtApp
    {
        /// <summary>
        /// Handles the Loaded event of the CaseDisplayMonitor control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnCaseDisplayMonitorLoaded(object sender, EventArgs e)
        {
            // Only an IsoMonitorLayout sender is handled; for any other sender the method returns
            // before the case display workspace is notified.
            if (!(sender is IsoMonitorLayout instance))
            {
                return;
            }
            if (OutputConfigPanel != null)
            {
                // While the panel has no rows yet, the interlock wiring is deferred to
                // RowsCreated; the lambda captures instance so it can run later.
                if (OutputConfigPanel.Rows == null)
                {
                    OutputConfigPanel.RowsCreated += (o, ev) =>
                    {
                        IsoMonitorLayout isoMonitorLayout = instance;
                        // The view model list is copied to an array before the loop walks it.
                        IsoMonitorViewModel[] viewModels = isoMonitorLayout.IsoMonitorVMList.ToArray();
                        OutputConfigPanel.CaseDisplayIso = isoMonitorLayout;
                        foreach (IsoMonitorViewModel isoMonitorViewModel in viewModels)
                        {
                            // Each RowType 0 view model is written to every interlock, so if two
                            // view models have RowType 0, the second overwrites the first and all
                            // interlocks end up pointing at it.
                            if (isoMonitorViewModel.RowType == 0)
                            {
                                OutputConfigPanel.Interlocks.ForEach((OutputWindowInterlock x) => x.CaseDISPLAYISO = isoMonitorViewModel);
                            }
                        }
                    };
                }
                else
                {
                    IsoMonitorLayout isoMonitorLayout = instance;
                    IsoMonitorViewModel[] viewModels = isoMonitorLayout.IsoMonitorVMList.ToArray();
                    OutputConfigPanel.CaseDisplayIso = isoMonitorLayout;
                    foreach (IsoMonitorViewModel isoMonitorViewModel in viewModels)
                    {
                        if (isoMonitorViewModel.RowType == 0)
                        {
                            OutputConfigPanel.Interlocks.ForEach((OutputWindowInterlock x) => x.CaseDISPLAYISO = isoMonitorViewModel);
                        }
                    }
                }
            }
            // The workspace is told of the monitor even when OutputConfigPanel is null.
            caseDisplayWorkspace.OnIsoMonitorInitialized(sender, e);
            // Here sender is known to be an IsoMonitorLayout, so this sets instance again after
            // the workspace call; in the deferred case it is the first assignment, and RowsCreated
            // repeats it later.
            if (OutputConfigPanel != null)
                OutputConfigPanel.CaseDisplayIso = sender as IsoMonitorLayout;
        }

        /// <summary>
        /// Handles the <see cref="Switcher"/> that has signaled it is loaded.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void SwitcherLoadedEvent(object sender, EventArgs e)
        {
            OnSwitcherLoaded();
        }
        
        /// <summary>
        /// Handles the RequestInputConfig event from the <see cref="Switcher"/>.
        /// </summary>
        /// <param name="sender">The control that raised the event.</param>
        /// <param name="e">The <see cref="ColumnEventArgs"/> instance containing the event data.</param>
        private void OnSwitcherRequestInputConfig(object sender, ColumnEventArgs e)
        {
            // When the sender is not a FrameworkElement, the as cast hands null to
            // OpenInputConfig.
            OpenInputConfig(e.Column, sender as FrameworkElement);
        }

        /// <summary>
        /// Adjust the case display display if monitors are detected.
        /// </summary>
        public void AdjustDisplaySettings()
        {
            // The body changes WPF element properties, so it goes through InvokeIfNecessary at
            // Normal dispatcher priority.
            NetUtilities.InvokeIfNecessary(() =>
            {
                // Full-screen layout leaves TCXDLiveTab aligned Top/Left, so it is put back to
                // Stretch at the start of each adjustment.
                if (TCXDLiveTab.HorizontalAlignment != HorizontalAlignment.Stretch ||
                    TCXDLiveTab.VerticalAlignment != VerticalAlignment.Stretch)
                {
                    TCXDLiveTab.HorizontalAlignment = HorizontalAlignment.Stretch;
                    TCXDLiveTab.VerticalAlignment = VerticalAlignment.Stretch;
                }

                // With neither the primary nor the secondary display attached, four grids are
                // collapsed and no layout pass or ProcessMonitorsSizeChange runs;
                // CaseDisplayContainer is left as it is.
                if (!DisplayManager.PrimaryDisplay.IsAttached && !DisplayManager.SecondaryDisplay.IsAttached)
                {
                    TCXDLiveTab.Visibility = Visibility.Collapsed;
                    MultiviewContainer.Visibility = Visibility.Collapsed;
                    MultiviewOutContainer2.Visibility = Visibility.Collapsed;
                    MultiviewOutContainer3.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // m_WindowedMode picks between the single-window layout and the layout that
                    // spans the monitors.
                    ValidateUiDimensions(m_WindowedMode);
                }
            }, DispatcherPriority.Normal);
        }

        private void CreateProcessAutoPlayIfNecessary()
        {
            // The processor is built at most once; later calls keep the existing instance.
            if (processAutoPlay != null) return;
            // On _isHLC100 the DDR source comes from InputConfigPanel.ListOfDDRHLC instead of the
            // lower tab pane's DDR entries; all other arguments are the same.
            if (_isHLC100)
            {
                processAutoPlay = new ProcessAutoPlay(m_LowerTabPane.DdrList.Select(data => data.Action), AudioMixer,
                    InputConfigPanel.ListOfDDRHLC.Select(data => data), Switcher.ListOfTheSwitcherViewModels.Cast<ISwitcherViewModel>().ToList(),m_LowerTabPane, _TcModel.NetoutHwInputs);
            }
            else
            {
                processAutoPlay = new ProcessAutoPlay(m_LowerTabPane.DdrList.Select(data => data.Action), AudioMixer,
                    m_LowerTabPane.DdrList.Select(data => data.Ddr), Switcher.ListOfTheSwitcherViewModels.Cast<ISwitcherViewModel>().ToList(),m_LowerTabPane, _TcModel.NetoutHwInputs);
            }

            // The top bar is given the same instance, so it shares state with the processor built
            // here.
            TopBarControl.ProcAutoPlay = processAutoPlay;
        }

        private Display DisplayCrossMatch(Framework.UI.UnifiedDisplayManager.Display disp, Display[] disps)
        {
            // SingleOrDefault returns the one display equal to disp, or null if none matches, and
            // throws InvalidOperationException if more than one matches; the match across the two
            // Display types depends on their Equals.
            return disps.SingleOrDefault(disp.Equals);
        }

        private Framework.UI.UnifiedDisplayManager.Display DisplayCrossMatch(Display disp,
            Framework.UI.UnifiedDisplayManager.Display[] disps)
        {
            // Mirror of the overload above, matching in the other direction with the same
            // single-match rule.
            return disps.SingleOrDefault(disp.Equals);
        }

        /// <summary>
        /// Second pass version of ValidateUiDimensions that handles DPI scaling.
        /// Validate all dimensions to ensure monitor placements and sizes are correct.
        /// This function scales a window and display frequency validation to the preferred screen frequency.
        /// </summary>
        /// <param name="windowed"></param>
        private void ValidateUiDimensionsDpi(bool windowed)
        {
            // Frequency validation runs only when the setting reads "true", compared without
            // regard to case.
            if (FrameWork.Versions.CLR.Access.Setting("/features/validate_display_frequency")
                .Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                validateFreq();
            }

            // Setting Normal state and Manual startup location lets the Left, Top, Width and
            // Height assignments below take effect.
            WindowState = WindowState.Normal;
            WindowStartupLocation = WindowStartupLocation.Manual;

            // The case display is the attached display whose device name matches
            // GetCaseDisplayName, compared in upper case.
            var csd = DisplayManager.AttachedDisplays.Where(disp =>
                    disp.Device.ToUpper().InvariantEquals(DisplayManager.GetCaseDisplayName().ToUpper()))
                .FirstOrDefault();
            // displays and elements are parallel: slot 0 primary to TCXDLiveTab, slots 1 to 3
            // multiview to the multiview containers, slot 4 case display to CaseDisplayContainer.
            // A missing multiview display leaves a null slot, and its grid is later collapsed.
            var displays = new[]
            {
                DisplayManager.PrimaryDisplay,
                DisplayManager.MultiviewDisplays.Count > 0 ? DisplayManager.MultiviewDisplays[0] : null,
                DisplayManager.MultiviewDisplays.Count > 1 ? DisplayManager.MultiviewDisplays[1] : null,
                DisplayManager.MultiviewDisplays.Count > 2 ? DisplayManager.MultiviewDisplays[2] : null,
                csd
            };

            var elements = new Grid[]
            {
                TCXDLiveTab, MultiviewContainer, MultiviewOutContainer2, MultiviewOutContainer3, CaseDisplayContainer
            };
            // Bounds come from every active display, ordered by each edge; the right and bottom
            // edges add the current size to the screen origin.
            var all = Framework.UI.UnifiedDisplayManager.DisplayManager.GetActiveDisplays;
            var leftOrder = all.OrderBy(d => d.Screen.Bounds.Left).ToList();
            var topOrder = all.OrderBy(d => d.Screen.Bounds.Top).ToList();
            var rightOrder = all.OrderBy(d => d.Screen.Bounds.Left + d.GetCurrentBoundsIgnoreDiscrepancy.Width).ToList();
            var bottomOrder = all.OrderBy(d => d.Screen.Bounds.Top + d.GetCurrentBoundsIgnoreDiscrepancy.Height)
                .ToList();
            // Null entries are dropped so that index 0 and Last() refer to real displays.
            leftOrder.RemoveAll(item => item == null);
            topOrder.RemoveAll(item => item == null);
            rightOrder.RemoveAll(item => item == null);
            bottomOrder.RemoveAll(item => item == null);

            // In windowed mode only the main tab shows, sized to the window; the others are
            // Hidden, so they stay invisible but still take part in layout.
            if (windowed)
            {
                // Force TCXDLiveTab to be visible
                elements[0].Visibility = Visibility.Visible;

                // Reset the Margin property of TCXDLiveTab to have no margin
                elements[0].Margin = new Thickness(0.0);

                // Set the width and height of TCXDLiveTab to match the main window's width and height
                elements[0].Width = Width;
                elements[0].Height = Height;


                for (int i = 1; i < elements.Count(); i++)
                {
                    elements[i].Visibility = Visibility.Hidden;
                }
            }
            else
            {
                var instance = Framework.UI.UnifiedDisplayManager.DisplayManager.GetPrimaryDisplay;
                // DPI values are percentages, so 150 becomes a scale of 1.5.
                var currentDpi = (float)instance.CurrentDPI.Value / 100f;
                var originalDpi = (float)instance.OriginalDPI.Value / 100f;
                var divisor = 0f;
                // With an original scale of 1 the divisor is the current scale (current 150 gives
                // 1.5); otherwise it is original over current (original 125 and current 150 give
                // about 0.833).
                if (originalDpi == 1)
                {
                    divisor = currentDpi;
                }
                else
                {
                    divisor = originalDpi / currentDpi;
                }

                // top and left are the smallest edges divided by the divisor; right and bottom
                // become the width and height of the whole box. Example with divisor 1 and two
                // 1920-wide screens at 0 and 1920: left 0, right 1920 + 1920 - 0 = 3840.
                double top = topOrder[0].Screen.Bounds.Top / divisor;
                double left = leftOrder[0].Screen.Bounds.Left / divisor;
                double right = rightOrder.Last().Screen.Bounds.Left / divisor +
                               rightOrder.Last().GetCurrentBoundsIgnoreDiscrepancy.Width - left;
                double bottom = bottomOrder.Last().Screen.Bounds.Top / divisor +
                                bottomOrder.Last().GetCurrentBoundsIgnoreDiscrepancy.Height - top;

                // A parent window is moved with SetWindowPos in raw pixels, so the values are
                // multiplied back by the divisor, and right and bottom are passed as the width and
                // height. Without a parent, the WPF properties are set directly.
                nint parent = GetParentHwnd();
                if (parent == IntPtr.Zero)
                {
                    Left = left;
                    Top = top;
                    Width = right;
                    Height = bottom;
                }
                else
                {
                    WindowManager.SetWindowPos(parent, 0,
                        (int)(left * divisor), (int)(top * divisor),
                        (int)(right * divisor), (int)(bottom * divisor), 0);
                }

                for (int i = 0; i < displays.Count(); i++)
                {
                    if (displays[i] == null || !displays[i].IsAttached)
                    {
                        elements[i].Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // The slot's display is matched into the active list, and its position in
                        // leftOrder becomes the grid column. If no match is found, the element
                        // keeps its previous visibility and size.
                        var match = DisplayCrossMatch(displays[i], all.ToArray());
                        int index = leftOrder.IndexOf(match);
                        if (match != null && index >= 0)
                        {
                            Grid.SetColumn(elements[i], index);
                            elements[i].Visibility = Visibility.Visible;
                            elements[i].VerticalAlignment = VerticalAlignment.Top;
                            elements[i].HorizontalAlignment = HorizontalAlignment.Left;
                            var margin = new Thickness(0.0)
                            {
                                Top = match.Screen.Bounds.Top / (match.CurrentDPI.Value / 100.0f) - top
                            };

                            // offset is the gap between this display's left edge and the right
                            // edge of the nearest display to its left that has an attached
                            // counterpart in displays. It stays 0 for the leftmost display: a
                            // neighbour at 0 with width 1920 and this display at 2000 gives 80.
                            double offset = 0;
                            if (index > 0)
                            {
                                Framework.UI.UnifiedDisplayManager.Display check = null;
                                for (int j = index - 1; j >= 0; j--)
                                {
                                    if (leftOrder[j] != null && DisplayCrossMatch(leftOrder[j], displays) is { IsAttached: true })
                                    {
                                        check = leftOrder[j];
                                        break;
                                    }
                                }

                                if (check != null)
                                {
                                    offset = leftOrder[index].Screen.Bounds.Left / (leftOrder[index].CurrentDPI.Value / 100.0f) -
                                             (check.Screen.Bounds.Left / (check.CurrentDPI.Value / 100.0f) +
                                              check.GetCurrentBoundsIgnoreDiscrepancy.Width);
                                }
                            }

                            var width = match.GetCurrentBoundsIgnoreDiscrepancy.Width;
                            var height = match.GetCurrentBoundsIgnoreDiscrepancy.Height;
                            margin.Left = offset;
                            elements[i].Margin = margin;
                            // A size equal to the current one gets 0.01 added, so every assignment
                            // changes the value; 1920 against 1920 gives 1920.01, and the next
                            // pass with 1920 writes 1920 again.
                            elements[i].Width = elements[i].Width == width ? width + 0.01 : width;
                            elements[i].Height = elements[i].Height == height ? height + 0.01 : height;
                        }
                    }
                }
            }

            // Runs after both the windowed and the spanning layout, once sizes and margins are
            // set.
            ProcessMonitorsSizeChange();
        }
        
        /// <summary>
        /// This function scales a window and display frequency validation to the preferred screen frequency.
        /// </summary>
        /// <param name="windowed">The windowed.</param>
        private void ValidateUiDimensions(bool windowed)
        {
            if (FrameWork.Versions.CLR.Access.Setting("/features/validate_display_frequency")
                .Equals("true", StringComparison.OrdinalIgnoreCase))
            {
                validateFreq();
            }

            WindowState = WindowState.Normal;
            WindowStartupLocation = WindowStartupLocation.Manual;

            // Here the case display is picked by IsCaseDisplay, not by device name.
            var csd = DisplayManager.AttachedDisplays.Where(disp => disp.IsCaseDisplay()).FirstOrDefault();
            var displays = new[]
            {
                DisplayManager.PrimaryDisplay,
                DisplayManager.MultiviewDisplays.Count > 0 ? DisplayManager.MultiviewDisplays[0] : null,
                DisplayManager.MultiviewDisplays.Count > 1 ? DisplayManager.MultiviewDisplays[1] : null,
                DisplayManager.MultiviewDisplays.Count > 2 ? DisplayManager.MultiviewDisplays[2] : null,
                csd
            };
            var elements = new Grid[]
            {
                TCXDLiveTab, MultiviewContainer, MultiviewOutContainer2, MultiviewOutContainer3, CaseDisplayContainer
            };

            // Only the five configured slots are ordered, with null keys sorting first as
            // Double.MinValue before they are removed. Detached displays that are not null stay in
            // the lists, so they still count toward the box bounds and the column indices.
            var leftOrder = displays.OrderBy(disp => disp == null ? Double.MinValue : disp.CurrentDisplayMode.Left).ToList();
            var topOrder = displays.OrderBy(disp => disp == null ? Double.MinValue : disp.CurrentDisplayMode.Top).ToList();
            var rightOrder = displays.OrderBy(disp => disp == null ? Double.MinValue : disp.CurrentDisplayMode.Left + disp.CurrentDisplayMode.Width).ToList();
            var bottomOrder = displays.OrderBy(disp => disp == null ? Double.MinValue : disp.CurrentDisplayMode.Top + disp.CurrentDisplayMode.Height).ToList();
            leftOrder.RemoveAll(item => item == null);
            topOrder.RemoveAll(item => item == null);
            rightOrder.RemoveAll(item => item == null);
            bottomOrder.RemoveAll(item => item == null);

            if (windowed)
            {
                // Force TCXDLiveTab to be visible
                elements[0].Visibility = Visibility.Visible;
                
                // Reset the Margin property of TCXDLiveTab to have no margin
                elements[0].Margin = new Thickness(0.0);
                
                // Set the width and height of TCXDLiveTab to match the main window's width and height
                elements[0].Width = Width;
                elements[0].Height = Height;
                
            
                for (int i = 1; i < elements.Count(); i++)
                {
                    elements[i].Visibility = Visibility.Hidden;
                }
            }
            else
            {
                // Each edge and size is divided by that display's own DPI divisor, unlike the
                // single primary-display divisor used in ValidateUiDimensionsDpi.
                double top = topOrder[0].CurrentDisplayMode.Top / topOrder[0].GetDPIDivisor();
                double left = leftOrder[0].CurrentDisplayMode.Left / leftOrder[0].GetDPIDivisor();
                double right = rightOrder.Last().CurrentDisplayMode.Left / rightOrder.Last().GetDPIDivisor() +
                            rightOrder.Last().CurrentDisplayMode.Width / rightOrder.Last().GetDPIDivisor() - left;
                double bottom = bottomOrder.Last().CurrentDisplayMode.Top / bottomOrder.Last().GetDPIDivisor() +
                               bottomOrder.Last().CurrentDisplayMode.Height / bottomOrder.Last().GetDPIDivisor() -
                               top;

                nint parent = GetParentHwnd();
                if (parent == IntPtr.Zero)
                {
                    Left = left;
                    Top = top;
                    Width = right;
                    Height = bottom;
                }
                else
                {
                    // SetWindowPos receives the DPI-divided values directly, truncated to int.
                    WindowManager.SetWindowPos(parent, 0,
                        (int)left, (int)top, (int)right, (int)bottom, 0);
                }

                for (int i = 0; i < displays.Count(); i++)
                {
                    if (displays[i] == null || !displays[i].IsAttached)
                    {
                        elements[i].Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        // displays[i] is not null at this point, so it is in leftOrder and the
                        // column index is 0 or more.
                        Grid.SetColumn(elements[i], leftOrder.IndexOf(displays[i]));
                        elements[i].Visibility = Visibility.Visible;
                        elements[i].VerticalAlignment = VerticalAlignment.Top;
                        elements[i].HorizontalAlignment = HorizontalAlignment.Left;
                        var margin = new Thickness(0.0);
                        margin.Top = displays[i].CurrentDisplayMode.Top / displays[i].GetDPIDivisor() - top;

                        double offset = 0;
                        int index = leftOrder.IndexOf(displays[i]);
                        if (index > 0)
                        {
                            Display check = null;
                            for (int j = index - 1; j >= 0; j--)
                            {
                                // The nearest display to the left counts as a neighbour only if it
                                // is attached; detached displays in between are skipped.
                                if (leftOrder[j] != null && leftOrder[j].IsAttached)
                                {
                                    check = leftOrder[j];
                                    break;
                                }
                            }

                            if (check != null)
                            {
                                offset = leftOrder[index].CurrentDisplayMode.Left /
                                         leftOrder[index].GetDPIDivisor() -
                                         (check.CurrentDisplayMode.Left / check.GetDPIDivisor() +
                                          check.CurrentDisplayMode.Width / check.GetDPIDivisor());
                            }
                        }

                        // Element size is the display mode size divided by the display's DPI
                        // divisor, matching the units used for the margins.
                        var width = displays[i].CurrentDisplayMode.Width / displays[i].GetDPIDivisor();
                        var height = displays[i].CurrentDisplayMode.Height / displays[i].GetDPIDivisor();
                            
                        margin.Left = offset;
                        elements[i].Margin = margin;
                        elements[i].Width = elements[i].Width == width ? width + 0.01 : width;
                        elements[i].Height = elements[i].Height == height ? height + 0.01 : height;
                    }
                }
            }

            ProcessMonitorsSizeChange();
        }
        
        void ITCHDLiveService.RemovePreviewFromOpenGL(object preview)
        {
            // Objects that are not an OpenGLPreview are ignored.
            if (!(preview is OpenGLPreview))
                return;

            RemovePreviewFromOpenGL(preview as OpenGLPreview);
        }

        /// <summary>Removes a preview window</summary>
        public void RemovePreviewFromOpenGL(OpenGLPreview prevControl)
        {
            // The index is taken before removal because DisplaySettings drops the "Windows" entry
            // at the same position, which keeps both lists aligned. The remaining previews then
            // redo their video selection, and VideoSource is cleared even when the control was not
            // in the list.
            var prevIdx = m_PreviewRECTS.IndexOf(prevControl);

            if (prevIdx >= 0)
            {
                m_PreviewRECTS.Remove(prevControl);

                _TcModel.DisplaySettings.RemoveFromList(prevIdx, "Windows");
                for (int i = 0; i < m_PreviewRECTS.Count; i++)
                {
                    m_PreviewRECTS[i].HandleVideoSelection();
                }
            }

            prevControl.VideoSource = null;
        }

        void ITCHDLiveService.AttachPreviewToOpenGL(object preview)
        {
            // Objects that are not an OpenGLPreview are ignored, as in the remove path.
            if (!(preview is OpenGLPreview))
                return;

            AttachPreviewToOpenGL(preview as OpenGLPreview);
        }
    }
}
