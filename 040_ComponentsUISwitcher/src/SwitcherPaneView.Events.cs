/*
 * Wires the pane's background keyer and up to four compact DSK controls to their models, and
 * routes their change events into preset saving. BKGDControlSetup configures either the rocker
 * control (simple layout) or the live-set toggle control, and DSKsSetup shows each DSK control the
 * switcher's DSK count allows, gives it its model, title and default source, then subscribes it
 * through DsksEventSubscribeSetup. Transition, auto-take and positioning changes from the
 * background and from every subscribed DSK share the same handlers, which call DeferSaveToPreset
 * unless the view model reports an ME tab index change in progress. Each subscribe method has a
 * matching unsubscribe method that removes the same handlers under the same conditions.
 */
using System.Linq;

using Components.UI.Controls;
using Components.UI.Switcher.Interfaces.Constants;
using Components.UI.Switcher.Interfaces.Models;
using Components.UI.Switcher.Interfaces.Views;

namespace Components.UI.Switcher
{
    public sealed partial class SwitcherPaneView
    {

        /// <summary>
        /// Hooks the background DSK's transition, T-bar take, T-bar auto-take and positioning
        /// events to the handlers shared with the DSK controls. The T-bar is reached through an
        /// ITBarSupport cast, which throws InvalidCastException if BackgroundDsk does not implement
        /// that interface.
        /// </summary>
        internal void SubscribeToBKGDEvents()
        {
            BackgroundDsk.Transition.Changed += new System.EventHandler<TransitionChangeEventArgs>(Transition_Changed);
            ((ITBarSupport)BackgroundDsk).TBar.TakePushed += new System.EventHandler<TBarEventArgs>(DSK_TakePushed);
            ((ITBarSupport)BackgroundDsk).TBar.AutoTakePushed += new System.EventHandler<TBarEventArgs>(TBar_AutoTakePushed);
            BackgroundDsk.Positioning.Changed += new System.EventHandler<PositioningChangedEventArgs>(Positioning_Changed);
        }

        /// <summary>
        /// Removes the handlers added by SubscribeToBKGDEvents. A freshly built delegate still
        /// removes the earlier one, because delegates compare equal when they share target and
        /// method.
        /// </summary>
        internal void UnSubscribeToBKGDEvents()
        {
            BackgroundDsk.Transition.Changed -= new System.EventHandler<TransitionChangeEventArgs>(Transition_Changed);
            ((ITBarSupport)BackgroundDsk).TBar.TakePushed -= new System.EventHandler<TBarEventArgs>(DSK_TakePushed);
            ((ITBarSupport)BackgroundDsk).TBar.AutoTakePushed -= new System.EventHandler<TBarEventArgs>(TBar_AutoTakePushed);
            BackgroundDsk.Positioning.Changed -= new System.EventHandler<PositioningChangedEventArgs>(Positioning_Changed);
        }

        /// <summary>
        /// The IsMETabIndexChanging check keeps changes raised while the ME tab is switching from
        /// scheduling a preset save; the two handlers below use the same rule.
        /// </summary>
        private void Transition_Changed(object sender, TransitionChangeEventArgs e)
        {
            if (!SwitcherViewModel.IsMETabIndexChanging)
                DeferSaveToPreset();
        }

        private void TBar_AutoTakePushed(object sender, TBarEventArgs e)
        {
            if (!SwitcherViewModel.IsMETabIndexChanging)
                DeferSaveToPreset();
        }

        private void Positioning_Changed(object sender, PositioningChangedEventArgs e)
        {
            if (!SwitcherViewModel.IsMETabIndexChanging)
                DeferSaveToPreset();
        }

        /// <summary>
        /// Picks one of two background controls by layout. Simple panes use RockerDsk and other
        /// panes use LiveSet_BKGD_Toggle_Control. Both are named, registered with ViewStateManager,
        /// stretched in both directions and placed in grid column 3.
        /// </summary>
        internal void BKGDControlSetup()
        {
            if (IsSimple)
            {
                RockerDsk.Name = "LiveSet_BKGD_Toggle_Control";

                Services.Views.ViewStateManager.SetName
                   (this.RockerDsk as System.Windows.UIElement, "comapct_background_transition");

                RockerDsk.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                RockerDsk.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                System.Windows.Controls.Grid.SetColumn(RockerDsk, 3);
            }
            else
            {
                LiveSet_BKGD_Toggle_Control.Name = "LiveSet_BKGD_Toggle_Control";

                Services.Views.ViewStateManager.SetName
                   (LiveSet_BKGD_Toggle_Control as System.Windows.UIElement, "live_set_dsk_combo");

                // Binds the live-set X offset two-way to the spinner's XValue. The PropertyChanged
                // trigger sends each value change at once rather than waiting for focus loss, so
                // the spinner and the live-set offset follow each other while being edited.
                System.Windows.Data.Binding binding = new System.Windows.Data.Binding("XValue");
                binding.Source = LiveSet_Position_Spinner;
                binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                binding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;

                LiveSet_BKGD_Toggle_Control.LiveSet.SetBinding(Components.UI.LiveSetControls.LiveSet_Control.XOffsetProperty, binding);

                binding = new System.Windows.Data.Binding("YValue");
                binding.Source = LiveSet_Position_Spinner;
                binding.Mode = System.Windows.Data.BindingMode.TwoWay;
                binding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;

                LiveSet_BKGD_Toggle_Control.LiveSet.SetBinding(Components.UI.LiveSetControls.LiveSet_Control.YOffsetProperty, binding);

                // Main panes allow only Dsk mode. Other panes allow Keyer when the pane data
                // reports IsNX1440 and DualKeyer otherwise. The margin is zero in both branches.
                if (IsMain)
                {
                    LiveSet_BKGD_Toggle_Control.AllowedModes = SwitcherConfigurationMode.Dsk;
                    LiveSet_BKGD_Toggle_Control.Margin = new System.Windows.Thickness(0.00, 0.00, 0.00, 0.00);
                }
                else
                {
                    LiveSet_BKGD_Toggle_Control.AllowedModes = m_ViewModel.TheSwitcherPaneData.IsNX1440 ? SwitcherConfigurationMode.Keyer : SwitcherConfigurationMode.DualKeyer;
                    LiveSet_BKGD_Toggle_Control.Margin = new System.Windows.Thickness(0.00, 0.00, 0.00, 0.00);
                }

                LiveSet_BKGD_Toggle_Control.HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch;
                LiveSet_BKGD_Toggle_Control.VerticalAlignment = System.Windows.VerticalAlignment.Stretch;

                System.Windows.Controls.Grid.SetColumn(LiveSet_BKGD_Toggle_Control, 3);
            }
        }

        /// <summary>
        /// Sets up DSK controls 1 to 4 in order. Each is configured only when the DSK count for
        /// this pane type exceeds its index minus one. For example, a main pane with iMain_num_dsks
        /// = 2 makes DSK 1 and DSK 2 visible and leaves controls 3 and 4 untouched. Controls that
        /// are null are skipped.
        /// </summary>
        private void DSKsSetup()
        {
            // Main panes read iMain_num_dsks and other panes read iME_num_dsks. This pairing is
            // repeated in every block below and in both subscribe setups.
            if ((IsMain && Switcher.iMain_num_dsks > 0) || (!IsMain && Switcher.iME_num_dsks > 0))
            {
                if (_dSK1_Control is not null)
                {
                    _dSK1_Control.Visibility = System.Windows.Visibility.Visible;
                    // A main pane gives its source combobox to the first switcher view model only
                    // (Take(1)). Other panes give it to every view model after the first
                    // (Skip(1)). DSK control n always maps to DSKs entry n, so entries 1 to 4 are
                    // used here.
                    if (IsMain)
                        Switcher.ListOfTheSwitcherViewModels.Take(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(1).DSKSourceCombobox = _dSK1_Control.DSK_Source_Combobox);
                    else Switcher.ListOfTheSwitcherViewModels.Skip(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(1).DSKSourceCombobox = _dSK1_Control.DSK_Source_Combobox);
                    // The model must be set before DsksEventSubscribeSetup runs, because
                    // SubscribeToDSKEvents does nothing for a control whose Model is null.
                    _dSK1_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[1];
                    // The title follows the pane mode, for example "DSK 1" in Dsk mode and "KEY 1"
                    // in any other mode.
                    _dSK1_Control.Title = m_ViewModel.SwitcherPaneMode == SwitcherConfigurationMode.Dsk ? "DSK " + 1 : "KEY " + 1;
                    // Each DSK gets its own default source: Stills for DSK 1, Titles for DSK 2,
                    // DDR for DSK 3 and DDR2 for DSK 4.
                    _dSK1_Control.Model.DefaultSource = SwitcherColumn.Stills;
                    _dSK1_Control.Model.SwitcherPane =  m_ViewModel;
                }

                // Only a main pane with at least one DSK gets this minimum height for its switcher
                // area.
                if (IsMain)
                    Main_Switcher_Area.MinHeight = 158.00;
            }

            if ((IsMain && Switcher.iMain_num_dsks > 1) || (!IsMain && Switcher.iME_num_dsks > 1))
            {
                if (_dSK2_Control is not null)
                {
                    _dSK2_Control.Visibility = System.Windows.Visibility.Visible;
                    if (IsMain)
                        Switcher.ListOfTheSwitcherViewModels.Take(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(2).DSKSourceCombobox = _dSK2_Control.DSK_Source_Combobox);
                    else Switcher.ListOfTheSwitcherViewModels.Skip(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(2).DSKSourceCombobox = _dSK2_Control.DSK_Source_Combobox);
                    _dSK2_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[2];
                    _dSK2_Control.Title = m_ViewModel.SwitcherPaneMode == SwitcherConfigurationMode.Dsk ? "DSK " + 2 : "KEY " + 2;
                    _dSK2_Control.Model.DefaultSource = SwitcherColumn.Titles;
                    _dSK2_Control.Model.SwitcherPane = m_ViewModel;
                }
            }

            if ((IsMain && Switcher.iMain_num_dsks > 2) || (!IsMain && Switcher.iME_num_dsks > 2))
            {
                if (_dSK3_Control is not null)
                {
                    _dSK3_Control.Visibility = System.Windows.Visibility.Visible;
                    if (IsMain)
                        Switcher.ListOfTheSwitcherViewModels.Take(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(3).DSKSourceCombobox = _dSK3_Control.DSK_Source_Combobox);
                    else Switcher.ListOfTheSwitcherViewModels.Skip(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(3).DSKSourceCombobox = _dSK3_Control.DSK_Source_Combobox);
                    _dSK3_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[3];
                    _dSK3_Control.Title = m_ViewModel.SwitcherPaneMode == SwitcherConfigurationMode.Dsk ? "DSK " + 3 : "KEY " + 3;
                    _dSK3_Control.Model.DefaultSource = SwitcherColumn.DDR;
                    _dSK3_Control.Model.SwitcherPane = m_ViewModel;
                }
            }

            if ((IsMain && Switcher.iMain_num_dsks > 3) || (!IsMain && Switcher.iME_num_dsks > 3))
            {
                if (_dSK4_Control is not null)
                {
                    _dSK4_Control.Visibility = System.Windows.Visibility.Visible;
                    if (IsMain)
                        Switcher.ListOfTheSwitcherViewModels.Take(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(4).DSKSourceCombobox = _dSK4_Control.DSK_Source_Combobox);
                    else Switcher.ListOfTheSwitcherViewModels.Skip(1).ForEach(SwitViewModel => SwitViewModel.TheSwitcherPaneData.DSKs.ElementAt(4).DSKSourceCombobox = _dSK4_Control.DSK_Source_Combobox);
                    _dSK4_Control.Model = m_ViewModel.TheSwitcherPaneData.DSKs[4];
                    _dSK4_Control.Title = m_ViewModel.SwitcherPaneMode == SwitcherConfigurationMode.Dsk ? "DSK " + 4 : "KEY " + 4;
                    _dSK4_Control.Model.DefaultSource = SwitcherColumn.DDR2;
                    _dSK4_Control.Model.SwitcherPane = m_ViewModel;
                }
            }

            // Subscription comes last so that each control already has the model whose events are
            // hooked.
            DsksEventSubscribeSetup();
        }

        /// <summary>
        /// Subscribes each DSK control that DSKsSetup would have shown, using the same count
        /// conditions.
        /// </summary>
        private void DsksEventSubscribeSetup()
        {
            // DSK 1 has no count check here. SubscribeToDSKEvents itself skips a null control or a
            // control without a model.
            SubscribeToDSKEvents(_dSK1_Control);

            if (_dSK2_Control is not null)
            {
                if ((IsMain && Switcher.iMain_num_dsks > 1) || (!IsMain && Switcher.iME_num_dsks > 1))
                {
                    SubscribeToDSKEvents(_dSK2_Control);
                }
            }

            if (_dSK3_Control is not null)
            {
                if ((IsMain && Switcher.iMain_num_dsks > 2) || (!IsMain && Switcher.iME_num_dsks > 2))
                {
                    SubscribeToDSKEvents(_dSK3_Control);
                }
            }

            if (_dSK4_Control is not null)
            {
                if ((IsMain && Switcher.iMain_num_dsks > 3) || (!IsMain && Switcher.iME_num_dsks > 3))
                {
                    SubscribeToDSKEvents(_dSK4_Control);
                }
            }
        }

        /// <summary>
        /// Mirrors DsksEventSubscribeSetup with the same null and count checks, so the set of
        /// controls unsubscribed matches the set subscribed as long as the DSK counts have not
        /// changed between the two calls.
        /// </summary>
        private void DsksEventUnSubsribeSetup()
        {
            UnSubscribeToDSKEvents(_dSK1_Control);

            if (_dSK2_Control is not null)
            {
                if ((IsMain && Switcher.iMain_num_dsks > 1) || (!IsMain && Switcher.iME_num_dsks > 1))
                {
                    UnSubscribeToDSKEvents(_dSK2_Control);
                }
            }

            if (_dSK3_Control is not null)
            {
                if ((IsMain && Switcher.iMain_num_dsks > 2) || (!IsMain && Switcher.iME_num_dsks > 2))
                {
                    UnSubscribeToDSKEvents(_dSK3_Control);
                }
            }

            if (_dSK4_Control is not null)
            {
                if ((IsMain && Switcher.iMain_num_dsks > 3) || (!IsMain && Switcher.iME_num_dsks > 3))
                {
                    UnSubscribeToDSKEvents(_dSK4_Control);
                }
            }
        }

        /// <summary>
        /// Adds the shared transition, take, auto-take and positioning handlers to the control's
        /// model, together with the positioning open and close handlers. Nothing happens if the
        /// control or its model is null.
        /// </summary>
        internal void SubscribeToDSKEvents(CompactDSK DSKCntrl)
        {
            if (DSKCntrl is not null && DSKCntrl.Model is not null)
            {
                DSKCntrl.Model.Transition.Changed += new System.EventHandler<TransitionChangeEventArgs>(Transition_Changed);
                DSKCntrl.Model.TBar.TakePushed += new System.EventHandler<TBarEventArgs>(DSK_TakePushed);
                DSKCntrl.Model.TBar.AutoTakePushed += new System.EventHandler<TBarEventArgs>(TBar_AutoTakePushed);
                DSKCntrl.Model.Positioning.Changed += new System.EventHandler<PositioningChangedEventArgs>(Positioning_Changed);
                DSKCntrl.Model.PositioningStarted += new System.EventHandler(DSK_PositioningOpened);
                DSKCntrl.Model.PositioningEnded += new System.EventHandler(DSK_PositioningClosed);

                // Every row model in RowModels also gets RowOptions_DSK_PositioningOpened. Because
                // this runs once per subscribed DSK, each call adds one more handler to every row
                // model.
                m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rom => rom.PositioningStarted += new System.EventHandler(RowOptions_DSK_PositioningOpened));
            }
        }

        /// <summary>
        /// Removes everything SubscribeToDSKEvents added, under the same null checks. The row-model
        /// loop removes one handler per row model per call.
        /// </summary>
        internal void UnSubscribeToDSKEvents(CompactDSK DSKCntrl)
        {
            if (DSKCntrl is not null && DSKCntrl.Model is not null)
            {
                DSKCntrl.Model.Transition.Changed -= new System.EventHandler<TransitionChangeEventArgs>(Transition_Changed);
                DSKCntrl.Model.TBar.TakePushed -= new System.EventHandler<TBarEventArgs>(DSK_TakePushed);
                DSKCntrl.Model.TBar.AutoTakePushed -= new System.EventHandler<TBarEventArgs>(TBar_AutoTakePushed);
                DSKCntrl.Model.Positioning.Changed -= new System.EventHandler<PositioningChangedEventArgs>(Positioning_Changed);
                DSKCntrl.Model.PositioningStarted -= new System.EventHandler(DSK_PositioningOpened);
                DSKCntrl.Model.PositioningEnded -= new System.EventHandler(DSK_PositioningClosed);

                m_ViewModel.TheSwitcherPaneData.RowModels.ForEach(rom => rom.PositioningStarted -= new System.EventHandler(RowOptions_DSK_PositioningOpened));
            }
        }

        /// <summary>
        /// Hooks the simulated input data change events of both the incoming and the outgoing data
        /// to their own handlers.
        /// </summary>
        private void SourcesChangesSetup()
        {
            m_ViewModel.TheSwitcherPaneData.IncSimInpData.SimulatedInputDataChanged += new System.EventHandler<SimulatedInputDataChangedEventArgs>(IncSimInpData_SimulatedInputDataChanged);
            m_ViewModel.TheSwitcherPaneData.OutSimInpData.SimulatedInputDataChanged += new System.EventHandler<SimulatedInputDataChangedEventArgs>(OutSimInpData_SimulatedInputDataChanged);
        }

    }
}
