/*
 * Drives a grid of toggle buttons that shows the 16 slots of one preset in a LivePanelData.
 * Assigning the data runs SetupData, which binds each button's on and off appearance to its slot,
 * applies column and row spans, hides the cells a span covers and subscribes to change
 * notifications from the data and from every slot. Outside configure mode, checking or unchecking
 * a button fires that slot's macros. The new checked state is then copied to the same-named button
 * in every registered grid on the same preset, and a static flag keeps those copies from firing
 * the macros again. In configure mode a click only marks the slot as selected for editing.
 */
using Components.UI.Controls;
using Framework.UI.Admin;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace Components.UI.VideoControls.LivePanel
{
    /// <summary>
    /// Interaction logic for LivePanelButtonGrid.xaml
    /// </summary>
    public partial class LivePanelButtonGrid : UserControl
    {
        /// <summary>
        /// The toggle handlers decide between one-state and two-state behaviour from each slot's
        /// IsTwoStateMode, not from this enum.
        /// </summary>
        public enum Mode
        {
            SingleState = 0,
            DoubleState = 1,
        }

        /// <summary>
        /// Registry of every grid built, used by SyncCheckedState. A grid is added in the
        /// constructor, removed on Unloaded, and added again on Loaded when it is not already
        /// present, so a grid loaded again after being unloaded stays synced.
        /// </summary>
        private static List<LivePanelButtonGrid> s_ActiveCollection = new List<LivePanelButtonGrid>();

        /// <summary>
        /// Index into _listOfLivePanelToggleButton of the slot selected in configure mode. It
        /// starts at 0, and SetupData leaves that button's selection and visibility as they are
        /// while it resets all the other buttons.
        /// </summary>
        private int _currentSlotSelectionIndex;
        private LivePanelData _livePanelData;

        /// <summary>
        /// Backed by _currentPresetSelectionIndex, which starts at -1 to mean no preset chosen yet.
        /// While it is -1, SetupData adopts the data's active preset and the mouse handler ignores
        /// clicks.
        /// </summary>
        public int CurrentPresetSelectionIndex { get => _currentPresetSelectionIndex; set => _currentPresetSelectionIndex = value; }
        public int CurrentSlotSelectionIndex { get => _currentSlotSelectionIndex; set => _currentSlotSelectionIndex = value; }
        /// <summary>
        /// Setting this rebuilds every binding and span at once. It must not be set to null,
        /// because SetupData dereferences the data without a check.
        /// </summary>
        public LivePanelData TheLivePanelData
        {
            get
            {
                return _livePanelData;
            }
            set
            {
                _livePanelData = value;
                SetupData();
            }
        }

        /// <summary>
        /// Static, so it is shared by every grid. It is true only while SyncCheckedState is pushing
        /// a checked state into another button, which lets the Checked and Unchecked handlers tell
        /// a mirrored change from a user's click.
        /// </summary>
        public static bool IsSyncingCheckedState { get; set; }
        public static readonly DependencyProperty IsInConfigureModeProperty = DependencyProperty.Register(nameof(IsInConfigureMode), typeof(bool), typeof(LivePanelButtonGrid), new PropertyMetadata(defaultValue: false));

        /// <summary>
        /// Rebuilds the grid from the current preset. Toggle handlers are detached first and
        /// reattached last, so restoring IsChecked from the data raises no macro. It needs at least
        /// 16 buttons in the list, because ElementAt is called for slots 0 to 15.
        /// </summary>
        private void SetupData()
        {
            if (CurrentPresetSelectionIndex == -1)
            {
                CurrentPresetSelectionIndex = TheLivePanelData.GetActivePreset();
            }

            UnhookToggleButtons();

            // Clears selection and restores visibility on every button except the selected slot,
            // which also undoes cells hidden by an earlier span.
            _listOfLivePanelToggleButton.Select((x, i) => new { Value = x, Index = i }).ForEach(tb =>
            {
                if (tb.Index != CurrentSlotSelectionIndex)
                {
                    tb.Value.IsSelected = false;
                    tb.Value.Visibility = Visibility.Visible;
                }
            });

            Binding ObjectBinding;

            foreach (var i in Enumerable.Range(0, 16))
            {
                var stringData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, i);
                // A slot with no data keeps its previous bindings and span.
                if (stringData != null)
                {
                    var toggleButton = _listOfLivePanelToggleButton.ElementAt(i);
                    // In configure mode the checked state is left alone, so that editing a preset
                    // does not show the live on/off state.
                    if (!IsInConfigureMode)
                    {
                        toggleButton.IsChecked = stringData.CurrentCheckedState;
                    }

                    // Each pair of bindings below links an ON property of the slot to the button's
                    // Toggled property and an OFF property to its normal one, with the slot itself
                    // as the binding source. Later edits to the slot therefore update the button
                    // without another call to SetupData.
                    ObjectBinding = new Binding(nameof(stringData.IsTwoStateMode))
                    {
                        Source = stringData,
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.IsToggleableProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.TButtonOnLabel))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.ButtonTextToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.TButtonOffLabel))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.ButtonTextProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.TButtonOnBackground))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.BackgroundToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.TButtonOffBackground))
                    {
                        Source = stringData
                    };
                    toggleButton.SetBinding(LivePanelToggleButton.BackgroundProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ImageONSource))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.BackgroundImageToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ImageOFFSource))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.BackgroundImageProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.TextONColour))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.ForegroundToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.TextOFFColour))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.ForegroundProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ONFontWeight))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.FontWeightToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.OFFFontWeight))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.FontWeightProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ONTextStyle))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.FontStyleToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.OFFTextStyle))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.FontStyleProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ONTextUnderline))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.TextDecorationsToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.OFFTextUnderline))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.TextDecorationsNormalProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ONTextSize))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.FontSizeToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.OFFTextSize))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.FontSizeProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ONHorizontalText))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.OFFHorizontalText))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.HorizontalTextAlignmentProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.ONVerticalText))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.VerticalTextAlignmentToggledProperty, ObjectBinding);

                    ObjectBinding = new Binding(nameof(stringData.OFFVerticalText))
                    {
                        Source = stringData
                    };

                    toggleButton.SetBinding(LivePanelToggleButton.VerticalTextAlignmentProperty, ObjectBinding);

                    // The span is parsed from the slot's ColumnSpan text and applied only when it
                    // differs from the span the button already has. Row span is handled the same
                    // way below.
                    var columnSpan = ControlsHelper.ExtractNumbersAsInt(stringData.ColumnSpan);

                    if (Grid.GetColumnSpan(toggleButton) != columnSpan)
                    {
                        Grid.SetColumnSpan(toggleButton, columnSpan);
                    }

                    var rowSpan = ControlsHelper.ExtractNumbersAsInt(stringData.RowSpan);
                    if (Grid.GetRowSpan(toggleButton) != rowSpan)
                    {
                        Grid.SetRowSpan(toggleButton, rowSpan);
                    }

                    // The matrix returns every cell index that the span starting at slot i covers.
                    // Each one except i is hidden, and Hidden still takes up its grid cell in
                    // layout. For example, with i = 0 and a column span of 2, a result of {0, 1}
                    // hides button 1.
                    var neighbours = _livePanelData.TheMatrix.GetIndexexForSpanningColRow(i, columnSpan, rowSpan);

                    foreach (var neighbour in neighbours)
                    {
                        if (neighbour != i)
                        {
                            _listOfLivePanelToggleButton.ElementAt(neighbour).Visibility = Visibility.Hidden;
                        }
                    }
                }
            }

            // Removing the handler before adding it keeps exactly one subscription, however many
            // times SetupData runs, because delegates to the same method on the same instance
            // compare equal.
            _livePanelData.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(TheLivePanelData_PropertyChanged);
            _livePanelData.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TheLivePanelData_PropertyChanged);

            // Every slot is unsubscribed and then subscribed again, so that a change in any slot,
            // not only in the current preset, reaches TheLivePanelData_PropertyChanged exactly
            // once.
            _livePanelData.ListOfData.ForEach((StringData data) =>
            {
                data.PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(TheLivePanelData_PropertyChanged);
            });

            _livePanelData.ListOfData.ForEach((StringData data) =>
            {
                data.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(TheLivePanelData_PropertyChanged);
            });

            // Reattached only now, after all IsChecked values are restored, so the restore does
            // not run ToggleButton_Checked or ToggleButton_Unchecked.
            HookToggleButtons();
        }


        public int TheeSelectedPreset
        {
            get;
            set;
        }

        public Mode CurrentMode
        {
            get;
            set;
        }

        private int _currentPresetSelectionIndex = -1;
        public bool IsInConfigureMode
        {
            get => (bool)GetValue(IsInConfigureModeProperty);
            set => SetValue(IsInConfigureModeProperty, value);
        }

        /// <summary>
        /// The list built at the end must come after InitializeComponent, because the named inner
        /// grid and its children do not exist before it. A button's position in that list is its
        /// slot index.
        /// </summary>
        public LivePanelButtonGrid()
        {
            InitializeComponent();
            s_ActiveCollection.Add(this);

            this.Unloaded += LivePanelButtonGrid_Unloaded;
            this.Loaded += (s, args) => { if (!s_ActiveCollection.Contains(this)) s_ActiveCollection.Add(this); };

            // The selected button starts as the first named button before any configure-mode click
            // replaces it.
            SelectedToggleButton = ToggleButton_01;

            _listOfLivePanelToggleButton = LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>().ToList();
        }

        private void LivePanelButtonGrid_Unloaded(object sender, RoutedEventArgs e)
        {
            s_ActiveCollection.Remove(this);
        }


        /// <summary>
        /// The code to toggle switches in the base code... 
        /// </summary>
        private void HookToggleButtons()
        {
            LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>().ForEach(x =>
            {
                x.Checked += ToggleButton_Checked;
                x.Unchecked += ToggleButton_Unchecked;
            });
        }


        private void UnhookToggleButtons()
        {
            LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>().ForEach(x =>
            {
                x.Checked -= ToggleButton_Checked;
                x.Unchecked -= ToggleButton_Unchecked;
            });
        }


        /// <summary>
        /// Reacts to a change only when the sender is the current slot of the current preset, or
        /// any slot of that same preset. A LivePanelData sender is tested by looking up the same
        /// slot again from it. For example, when preset 2 is shown and any slot in preset 2 changes
        /// RowSpan, spanning is rebuilt, while the same change in preset 3 is ignored.
        /// </summary>
        private void TheLivePanelData_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            //Check if it is the active preset that has changed, otherwise ignore.

            var activeProperty = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);

            // With no data in the current slot there is nothing to compare against, so every
            // notification is dropped.
            if (activeProperty == null)
            {
                return;
            }

            bool refreshRequired = false;
            StringData stringData = sender as StringData;
            if (stringData != null)
            {
                refreshRequired = ReferenceEquals(stringData, activeProperty);
                if (!refreshRequired)
                    refreshRequired = stringData.Preset == activeProperty.Preset;
            }
            else
            {
                LivePanelData livePanelData = sender as LivePanelData;
                if (livePanelData != null)
                {
                    var data = livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, CurrentSlotSelectionIndex);
                    if (data != null)
                    {
                        refreshRequired = ReferenceEquals(data, activeProperty);
                        if (!refreshRequired)
                            refreshRequired = data.Preset == activeProperty.Preset;
                    }
                }
            }

            if (refreshRequired)
            {
                // A preset switch needs a full SetupData. Span changes only need spanning rebuilt,
                // and every other property already reaches the buttons through the bindings made
                // in SetupData.
                if (e.PropertyName.Equals("SelectedPresetIndex"))
                {
                    SetupData();
                }
                else if (e.PropertyName.Equals("ColumnSpan"))
                {
                    ReInitTGButtonGridSpanning();
                }
                else if (e.PropertyName.Equals("RowSpan"))
                {
                    ReInitTGButtonGridSpanning();
                }
            }
        }

        /// <summary>
        /// Recomputes spanning for the current preset from the matrix. Every button is made visible
        /// first, then each anchor cell gets its slot's spans. Each cell it covers is reset to a
        /// 1x1 span in the matrix, in its slot data and on its button, is hidden and is flagged
        /// IsAlreadySpanning. Every index the matrix returns must have a slot in the current
        /// preset, because data is used without a null check.
        /// </summary>
        private void ReInitTGButtonGridSpanning()
        {
            StringData? data = null;
            LivePanelToggleButton? toggleButton = null;

            _listOfLivePanelToggleButton.ForEach(x =>
            {
                x.Visibility = Visibility.Visible;
            });

            foreach (var i in Enumerable.Range(0, 16))
            {
                var neighbours = _livePanelData.TheMatrix.GetIndexexForSpanningColRow(i);

                // An empty result means the matrix reports no cells to lay out for slot i, so
                // nothing changes there.
                if (neighbours.Count == 0)
                {
                    continue;
                }

                foreach (var neighbour in neighbours)
                {
                    data = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, neighbour);
                    toggleButton = _listOfLivePanelToggleButton.ElementAt(neighbour);

                    if (neighbour == i)
                    {
                        //this is the cell that intended to span everything, we need to create it such that it trhows all other cells under this.
                        var rowSpan = data.RowSpanInt;
                        Grid.SetRowSpan(toggleButton, rowSpan);

                        var colSpan = data.ColumnSpanInt;
                        Grid.SetColumnSpan(toggleButton, colSpan);

                    }
                    else
                    {
                        // A covered cell loses its own span, so it cannot stretch over further
                        // cells. For example, if cell 1 spanned 2 rows but lies under cell 0's
                        // column span, it drops back to 1 by 1.
                        _livePanelData.TheMatrix.SetMatrixSlotColumnSpan(neighbour, 1);
                        _livePanelData.TheMatrix.SetMatrixSlotRowSpan(neighbour, 1);
                        data.ResetColRowSpan();
                        Grid.SetColumnSpan(toggleButton, 1);
                        Grid.SetRowSpan(toggleButton, 1);

                        _listOfLivePanelToggleButton.ElementAt(neighbour).Visibility = Visibility.Hidden;

                        data.IsAlreadySpanning = true;
                    }
                }
            }
        }

        private void UserControl_Initialized(object sender, EventArgs e)
        {

        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var x = TheeSelectedPreset;
        }

        /// <summary>
        /// Returns the list itself, not a copy. Changing it changes how every handler maps a button
        /// to its slot index.
        /// </summary>
        public List<Components.UI.VideoControls.LivePanel.LivePanelToggleButton> ListOfLivePanelToggleButton
        {
            get
            {
                return _listOfLivePanelToggleButton;
            }
        }

        private List<Components.UI.VideoControls.LivePanel.LivePanelToggleButton> _listOfLivePanelToggleButton;

        private static void OnTwoStateModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void OnSingleStateModeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// The button last selected in configure mode. It is set in the constructor and by the
        /// toggle handlers.
        /// </summary>
        LivePanelToggleButton SelectedToggleButton;

        /// <summary>
        /// Copies sender's IsChecked to the button with the same Name in every registered grid
        /// showing the same preset index, including this grid. Single throws if a grid has no
        /// button with that name, or more than one. The flag stays set around each assignment so
        /// the handler that runs in the other grid skips its macro. That handler calls
        /// SyncCheckedState again, but that call finds its targets already equal or sets the ones
        /// still behind, so the states converge.
        /// </summary>
        private void SyncCheckedState(LivePanelToggleButton sender)
        {
            s_ActiveCollection.Where(x => x.CurrentPresetSelectionIndex == this.CurrentPresetSelectionIndex).ForEach(x =>
              {
                  var currentToggleButton = x.LivePanelButtonInnerGrid.Children.OfType<LivePanelToggleButton>().Single(y => y.Name.Equals(sender.Name));

                  if (currentToggleButton.IsChecked != sender.IsChecked)
                  {

                      IsSyncingCheckedState = true;
                      currentToggleButton.IsChecked = sender.IsChecked;
                      IsSyncingCheckedState = false;
                  }
              });
        }

        /// <summary>
        /// Ignores senders that are not among this grid's toggle buttons, and does nothing before
        /// data is assigned.
        /// </summary>
        private void ToggleButton_Checked(object sender, RoutedEventArgs e)
        {
            LivePanelToggleButton? tb = sender as LivePanelToggleButton;
            if (tb != null)
            {
                if ((_livePanelData != null) && (_listOfLivePanelToggleButton.Count > 0))
                {
                    int index = _listOfLivePanelToggleButton.IndexOf(tb);
                    if (index != -1)
                    {
                        // In configure mode a check only moves the selection to this button and
                        // records its slot. No macro fires and no other grid is synced.
                        if (IsInConfigureMode)
                        {
                            this.ListOfLivePanelToggleButton.ForEach(toggleBtn =>
                            {
                                if (ReferenceEquals(toggleBtn, tb))
                                {
                                    toggleBtn.IsSelected = true;
                                    this.CurrentSlotSelectionIndex = this.ListOfLivePanelToggleButton.IndexOf(tb);
                                    SelectedToggleButton = toggleBtn;
                                }
                                else
                                {
                                    toggleBtn.IsSelected = false;
                                }
                            });

                            return;
                        }
                        else
                        {

                            var stringData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, index);
                            if (stringData != null)
                            {

                                // A check that SyncCheckedState copied from another grid skips the
                                // macro, so each click fires it only once across all grids.
                                if (!IsSyncingCheckedState)
                                {
                                    if (stringData.IsTwoStateMode != null && stringData.IsTwoStateMode.Value == true)
                                    {
                                        // The on macro is fired in both modes unless the slot's
                                        // OnState is "[none]".
                                        if (stringData != null && stringData.OnState != "[none]")
                                        {
                                            stringData.TriggerMacroOn();
                                        }
                                    }
                                    else
                                    {
                                        if (stringData != null && stringData.OnState != "[none]")
                                        {
                                            stringData.TriggerMacroOn();
                                        }


                                    }
                                }
                            }


                            // Runs even when the slot has no data, so the other grids still follow
                            // the new checked state.
                            SyncCheckedState(tb);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors ToggleButton_Checked, with one difference in which macro fires.
        /// </summary>
        private void ToggleButton_Unchecked(object sender, RoutedEventArgs e)
        {
            LivePanelToggleButton? tb = sender as LivePanelToggleButton;
            if (tb != null)
            {
                if ((_livePanelData != null) && (_listOfLivePanelToggleButton.Count > 0))
                {
                    int index = _listOfLivePanelToggleButton.IndexOf(tb);
                    if (index != -1)
                    {
                        if (IsInConfigureMode)
                        {
                            this.ListOfLivePanelToggleButton.ForEach(toggleBtn =>
                            {
                                if (ReferenceEquals(toggleBtn, tb))
                                {
                                    toggleBtn.IsSelected = true;
                                    this.CurrentSlotSelectionIndex = this.ListOfLivePanelToggleButton.IndexOf(tb);
                                    SelectedToggleButton = toggleBtn;
                                }
                                else
                                {
                                    toggleBtn.IsSelected = false;
                                }
                            });

                            return;
                        }
                        else
                        {

                            var stringData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, index);

                            if (stringData != null)
                            {
                                if (!IsSyncingCheckedState)
                                {
                                    // In two-state mode unchecking fires the off macro, guarded by
                                    // OffState. In single-state mode it fires the on macro again,
                                    // guarded by OnState, so each click fires the same macro
                                    // whichever way the button flips.
                                    if (stringData.IsTwoStateMode != null && stringData.IsTwoStateMode.Value == true)
                                    {
                                        if (stringData != null && stringData.OffState != "[none]")
                                        {
                                            stringData.TriggerMacroOff();
                                        }
                                    }
                                    else
                                    {
                                        if (stringData != null && stringData.OnState != "[none]")
                                        {
                                            stringData.TriggerMacroOn();
                                        }


                                    }
                                }
                            }

                            // The other grids follow the uncheck just as they follow a check.
                            SyncCheckedState(tb);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs before the click changes the checked state, and only after a preset index has been
        /// chosen.
        /// </summary>
        private void ToggleButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var localToggleButton = sender as LivePanelToggleButton;
            if (localToggleButton != null && CurrentPresetSelectionIndex != -1)
            {
                // In configure mode the clicked button becomes the selected slot and SetupData
                // rebuilds the grid around it, clearing selection on every other button. Leaving
                // Handled false lets the click go on to the Checked and Unchecked handlers.
                if (IsInConfigureMode)
                {
                    this._listOfLivePanelToggleButton.ForEach(x =>
                    {
                        if (ReferenceEquals(x, localToggleButton))
                        {
                            localToggleButton.IsSelected = true;
                            this.CurrentSlotSelectionIndex = this.ListOfLivePanelToggleButton.IndexOf(localToggleButton);
                            this.SetupData();
                        }
                        else
                        {
                            x.IsSelected = false;
                        }

                    });
                    e.Handled = false;

                }
                else
                {
                    var index = this._listOfLivePanelToggleButton.IndexOf(localToggleButton);
                    var stringData = _livePanelData.GetActivePresetSlot(CurrentPresetSelectionIndex, index);

                    // Outside configure mode the click is left unhandled, so the normal toggle and
                    // its macro handlers run.
                    e.Handled = false;

                }


            }
        }
    }
}
