namespace Modules.UI
{
    #region Using directives.
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.IO.Ports;
    using System.Text;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Runtime.CompilerServices;
    using Components.UI.Controls;
    using Components.UI.Macros;
    using Components.UI.Services.Interfaces.Entities;
    using Components.UI.Publishing;
    using Components.UI.Shortcuts;
    using Components.UI.StreamUpdate;
    using Components.UI.Switcher;
    using Framework.UI.Localization;
    using Components.UI.Ext;
    #endregion

    public partial class OutputConfigPanel: Window, IOutputConfigPanel, INotifyPropertyChanged
    {
        #region Methods

#if DECOMPILED_XAML_CONNECT
        // The markup compiler generates InitializeComponent from outputconfigpanel.xaml, so this
        // copy is compiled only with DECOMPILED_XAML_CONNECT.
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/Modules.UI;component/outputconfigpanel.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
            //Do not add any other code here!
        }
#endif

        private void ExtOutputVideoSourcesCombo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while a reset is in progress, so changes made by the collision reset are not
            // treated as user picks.
            if (sender is not System.Windows.Controls.ComboBox || resettingCollidingOutputs)
                return;
            try
            {
                var esModel = (sender as System.Windows.Controls.ComboBox)?.SelectedItem as ExternalSourceModel;
                if (esModel == null)
                    return;
                // The finally block always clears the flag, even when a reset throws, so later
                // user selections are still handled.
                resettingCollidingOutputs = true; // avoid recursion
                // Every other row already showing this source by display name, but bound to a
                // different source object, is reset to "None", so one external source feeds at
                // most one output. The flag set just before stops the SelectionChanged raised by
                // SetDestByName from re-entering this handler.
                foreach (var r in Rows.Where(x => x.ExtOutVideoTeeController != null && x.ExtOutVideoTeeController.SelectedSourceDisplayName == esModel.DisplayItemLabel && !Object.ReferenceEquals(x.ExtOutVideoTeeController.CurrentExternalSource, esModel)))
                    r.ExtOutVideoTeeController.SetDestByName("None");
            }
            catch { }
            finally { resettingCollidingOutputs = false; }
        }

        private void ExtSourcesMenu_DropDownOpened(object sender, System.EventArgs e)
        {
            var controller = (sender as FrameworkElement).DataContext as IExternalInputSourceController;
            if (controller != null)
                controller.RefreshVideoSourceList();
        }

        private void UpdateAIStateInUI(AIData aiData, bool clearPrevious)
        {
            // On cleanup, the AI checkbox on the old input's switcher column stays set while any
            // other checked row still uses the previous target.
            if (clearPrevious)
            {
                // Uncheck the corresponding checkbox on the switcher panel if this souce AI row is not source for any other AI ROW
                var otherAIData = AIDataCollection.Where(x => x.IsChecked && x.RowNumber != aiData.RowNumber && x.SelectedTarget == aiData.PreviousSelectedTarget).FirstOrDefault();
                if (otherAIData != null)
                {
                    // Do not cleaar the check box on the Switcher panel
                    return;
                }

                // Convert.ToInt32 yields 0 for a null string and throws on text that is not a
                // number. A missing column, or a column with no input, is skipped silently.
                var PreviosPhysicalInputNumber = Convert.ToInt32(aiData.PreviousPhysicalInputNumber);
                var column = Components.UI.Switcher.Switcher.TheColumnList.FirstOrDefault(x => x.SwitcherInputNumber == PreviosPhysicalInputNumber);
                if (column == null || column.Input == null) return;
                column.Input.AiEnabled = false;
            }
            else
            {
                // On uncheck, the column stays enabled if another checked row still targets the
                // same input. On check, it is always enabled.
                if (!aiData.IsChecked)
                {
                    var dummy = AIDataCollection.Where(x => x.IsChecked && x.RowNumber != aiData.RowNumber && x.SelectedTarget == aiData.SelectedTarget).FirstOrDefault();
                    if (dummy != null)
                        return;
                }

                var PhysicalInputNumber = Convert.ToInt32(aiData.PhysicalInputNumber);
                var column = Components.UI.Switcher.Switcher.TheColumnList.FirstOrDefault(x => x.SwitcherInputNumber == PhysicalInputNumber);
                if (column == null || column.Input == null) return;
                column.Input.AiEnabled = aiData.IsChecked;
            }
        }

        private void RemoveDuplicatedAIRows(AIData aiData)
        {
            //Remove any other AI row with same physical target and same feature
            var otherAIData = AIDataCollection.Where(x => x.IsChecked && x.RowNumber != aiData.RowNumber && x.SelectedTarget == aiData.SelectedTarget && x.SelectedAIFeatureIndex == aiData.SelectedAIFeatureIndex).FirstOrDefault();
            if (otherAIData != null)
            {
                // The flag is raised around the programmatic uncheck so the handlers that fire
                // from it return at once and send no extra message.
                AIIgnoreUIEvents = true;
                otherAIData.IsChecked = false;
                AIIgnoreUIEvents = false;
            }
        }

        private AIData CreateAggregatedAIData(AIData aiData, bool ignoreCurrentRowData, bool usePreviousTarget = false)
        {
            if (aiData == null)
                return null;

            var aggregatedAIData = (AIData)aiData.Clone();

            // When the current row is being turned off or moved away, its own features are cleared
            // so the message carries only what other checked rows still ask for.
            if (ignoreCurrentRowData)
            {
                aggregatedAIData.GazeCorrection = false;
                aggregatedAIData.GreenScreenBlurred = false;
                aggregatedAIData.GreenScreenRemoved = false;
            }

            List<AIData> otherAIData = null;
            // For cleanup, the message is addressed to the previous input, and every checked row
            // still on the previous target is merged. The current row is not excluded here,
            // because it has already moved off that target.
            if (usePreviousTarget)
            {
                // PhysicalInputNumber is overwritten on the clone only, so the row itself keeps
                // its new input number.
                aggregatedAIData.PhysicalInputNumber = aggregatedAIData.PreviousPhysicalInputNumber;
                otherAIData = AIDataCollection.Where(x => x.IsChecked && x.SelectedTarget == aiData.PreviousSelectedTarget).ToList();
            }
            else
                otherAIData = AIDataCollection.Where(x => x.IsChecked && x.SelectedTarget == aiData.SelectedTarget && x.RowNumber != aiData.RowNumber).ToList();

            foreach (var row in otherAIData)
            {
                // Only the first true flag in each row is merged, in the order gaze, blurred,
                // removed. A row with several flags adds only its first one to the aggregate.
                if (row.GazeCorrection == true)
                    aggregatedAIData.GazeCorrection = true;
                else if (row.GreenScreenBlurred == true)
                    aggregatedAIData.GreenScreenBlurred = true;
                else if (row.GreenScreenRemoved == true)
                    aggregatedAIData.GreenScreenRemoved = true;
            }
            return aggregatedAIData;
        }

        private void ValidateAIFeatures(AIData aiData)
        {
            //Remove existing row with coliding AI feature
            var coliddingAIData = AIDataCollection.Where(x => x.IsChecked && x.SelectedTarget == aiData.SelectedTarget && x.RowNumber != aiData.RowNumber).ToList();
            if (coliddingAIData != null && coliddingAIData.Count > 0)
            {
                AIIgnoreUIEvents = true;
                foreach (var row in coliddingAIData)
                {
                    // Blurred and removed green screen on the same target exclude each other, and
                    // the older conflicting row is unchecked. Gaze correction never conflicts.
                    if (aiData.GreenScreenBlurred == true && row.GreenScreenRemoved == true)
                        row.IsChecked = false;
                    else if (aiData.GreenScreenRemoved == true && row.GreenScreenBlurred == true)
                        row.IsChecked = false;
                }
                AIIgnoreUIEvents = false;
            }
        }

        private void OnActiveAIRowChanged(object sender, RoutedEventArgs e)
        {
            if (AIIgnoreUIEvents)
                return;
            _aiDataIsDirty = true;


            // Tag holds the 1-based row number, so Tag "3" maps to AIDataCollection[2]. A Tag that
            // is not a number throws.
            var index = Convert.ToInt32((sender as FrameworkElement).Tag.ToString()) - 1;
            var rowAIData = AIDataCollection[index];

            if (rowAIData.IsChecked)
            {
                // Conflicts are resolved before aggregating, so rows unchecked here are left out
                // of the message sent next.
                ValidateAIFeatures(rowAIData);
                RemoveDuplicatedAIRows(rowAIData);
            }

            // A row with no target sends nothing. It still marks the data dirty.
            if (rowAIData.SelectedTarget != Strings.None)
            {
                var aggregatedAIData = CreateAggregatedAIData(rowAIData, !rowAIData.IsChecked, false);
                SendAIXmlMessage(aggregatedAIData);
                UpdateAIStateInUI(rowAIData, false);
            }
        }

        private void OnAITargetRowChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AIIgnoreUIEvents)
                return;
            _aiDataIsDirty = true;

            var index = Convert.ToInt32((sender as FrameworkElement).Tag.ToString()) - 1;
            var rowAIData = AIDataCollection[index];

            // Changing the target of an unchecked row only marks the data dirty, because nothing
            // was sent for it.
            if (rowAIData.IsChecked)
            {
                // Remove Previous rows only if the prev target was valid (not none)
                if (rowAIData.PreviousSelectedTarget != Strings.None)
                {
                    // The order matters: first the old target gets a message without this row's
                    // features, then the new target gets the full aggregate. With the steps the
                    // other way round, the old input would keep this row's effect.
                    var cleanUpAIData = CreateAggregatedAIData(rowAIData, true, true);
                    SendAIXmlMessage(cleanUpAIData);
                    UpdateAIStateInUI(rowAIData, true);
                }

                // Aggregate need to be done again since target changed,
                // make sure the new target (if it was "none") was aggregated in the next step
                if (rowAIData.SelectedTarget != Strings.None)
                {
                    ValidateAIFeatures(rowAIData);
                    RemoveDuplicatedAIRows(rowAIData);
                    var aggregatedAIData = CreateAggregatedAIData(rowAIData, false, false);
                    SendAIXmlMessage(aggregatedAIData);
                    UpdateAIStateInUI(rowAIData, false);
                }
            }
        }


        private void OnAIFeatureRowChanged(object sender, SelectionChangedEventArgs e)
        {
            if (AIIgnoreUIEvents)
                return;

            _aiDataIsDirty = true;

            var index = Convert.ToInt32((sender as FrameworkElement).Tag.ToString()) - 1;
            var rowAIData = AIDataCollection[index];

            // A feature change on an unchecked row sends nothing.
            if (rowAIData.IsChecked)
            {
                ValidateAIFeatures(rowAIData);
                RemoveDuplicatedAIRows(rowAIData);

                if (rowAIData.SelectedTarget != Strings.None)
                {
                    // Create aggregated AI data looking at all the other rows affecting the same target as this one
                    var aggregatedAIData = CreateAggregatedAIData(rowAIData, false, false);
                    SendAIXmlMessage(aggregatedAIData);
                }
            }
        }

        /// <summary>
        /// Builds the message from scratch for one input, from every checked row targeting it, with
        /// no base row. A feature whose plugin is not valid is left false.
        /// </summary>
        private AIData CreateAggregatedAIData2(int inputNbr)
        {
            AIData aggregatedAIData = new AIData();
            aggregatedAIData.PhysicalInputNumber = inputNbr.ToString();
            // Create aggregated AI data looking at all the other rows affecting the same target as this one
            var otherAIData = AIDataCollection.Where(x => x.IsChecked && x.SelectedTarget == aggregatedAIData.PhysicalInputNumber).ToList();

            foreach (var row in otherAIData)
            {
                if (row.GazeCorrection == true && GalvavikAIPluginChecker.IsGazePluginValid)
                {
                    aggregatedAIData.GazeCorrection = true;
                }
                else if (row.GreenScreenBlurred == true && GalvavikAIPluginChecker.IsGreenRoomPluginValid)
                {
                    aggregatedAIData.GreenScreenBlurred = true;
                }
                else if (row.GreenScreenRemoved == true && GalvavikAIPluginChecker.IsGreenRoomPluginValid)
                {
                    aggregatedAIData.GreenScreenRemoved = true;
                }
            }

            return aggregatedAIData;
        }

        public void CreateAndSendAIMessage(int inputNbr)
        {
            var aggregatedAIData = CreateAggregatedAIData2(inputNbr);
            SendAIXmlMessage(aggregatedAIData);
        }

        private string CreateAIXmlMessage(AIData aiAggregatedData)
        {
            // A null aggregate produces an empty string, and that empty string is still passed to
            // SendXML.
            if (aiAggregatedData == null)
                return string.Empty;
            StringBuilder sb = new StringBuilder(AI_XML_MESSAGE_SIZE);
            // Gives one physical_input element carrying the input number and the aggregated
            // feature string. For example, input 4 gives physical_input_number="4".
            sb.Append(String.Format("<switcher_update><inputs><physical_input physical_input_number=\"{0}\" feature=\"{1}\" /></inputs></switcher_update>", aiAggregatedData.PhysicalInputNumber, aiAggregatedData.ToFeaturesXml()));
            return sb.ToString();
        }

        private void SendAIXmlMessage(AIData aiAggregatedRows)
        {
            Components.UI.Switcher.Switcher.SendXML(CreateAIXmlMessage(aiAggregatedRows));
        }


        /// <summary>
        /// Called when user klicks away from a video name or button name text box
        /// Shows macro recording if the name was edited
        /// </summary>
        private void OnSelectTextBoxLostFocus(object sender, RoutedEventArgs e)
        {


            var textBox = sender as TextBox;

            var column = textBox?.DataContext as Column;
            if (column != null)
            {

                // Without a Text binding, the lost-focus handler does nothing, and keyboard focus
                // is left where it is.
                var bindingExp = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                if (bindingExp == null)
                    return;


                // Use "tag"
                string shortcut_prefix = textBox.Tag != null ? textBox.Tag.ToString() : String.Empty;

                // A macro shortcut is recorded only when the box has a Tag prefix and the text
                // differs from the stored name. The source is updated in either case.
                if (!string.IsNullOrEmpty(shortcut_prefix))
                {
                    if (ControlsHelper.FastEquals(textBox.Name, "tbVideoName") && ControlsHelper.FastNotEquals(column.CustomLongName, textBox.Text))
                    {
                        SendShortcutToMacro(column, shortcut_prefix, textBox.Text);
                    }
                    else if (ControlsHelper.FastEquals(textBox.Name, "tbBtnName") && ControlsHelper.FastNotEquals(column.CustomShortName, textBox.Text))
                    {
                        SendShortcutToMacro(column, shortcut_prefix, textBox.Text);
                    }
                }

                // The source is updated after the comparison, because once it updates,
                // CustomLongName and CustomShortName would already equal the new text.
                bindingExp.UpdateSource();

                // Remove the focus
                System.Windows.Input.Keyboard.ClearFocus();
            }
        }

        private void OnSelectTextBoxGotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
            {
                tb.Focus();
                tb.Select(0, tb.Text.Length);
                // The selection is made again at Render priority, after the mouse click has
                // finished, because the click could otherwise clear the selection made above.
                this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new System.Action(() =>
                {
                    tb.Focusable = true;
                    tb.Focus();
                    System.Windows.Input.Keyboard.Focus(tb);
                    tb.SelectAll();
                }));
                e.Handled = true;
            }
        }


        //Select all the text of the text box if he's not in focus (first time click)
        private void OnSelectTextBoxPreviewMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            var tb = sender as TextBox;
            // Only the first click into an unfocused box is handled, which selects all the text.
            // Later clicks inside a focused box place the caret normally.
            if (tb != null && !tb.IsKeyboardFocusWithin)
            {
                tb.Focusable = true;
                tb.Focus();
                System.Windows.Input.Keyboard.Focus(tb);
                tb.SelectAll();
                e.Handled = true;
            }
        }

        private void ClickAwayTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            var textBox = sender as TextBox;

            if (textBox != null)
            {
                var column = textBox.DataContext as Column;
                if (column != null)
                {

                    var bindingExp = BindingOperations.GetBindingExpression(textBox, TextBox.TextProperty);
                    if (bindingExp == null)
                        return;

                    string shortcut_prefix = textBox.Tag != null ? textBox.Tag.ToString() : String.Empty;


                    // Enter
                    if (e.Key == System.Windows.Input.Key.Enter)
                    {

                        // On Enter, an empty name is rejected by restoring the bound value. A
                        // non-empty name is committed only when the box has a Tag prefix.
                        if (!string.IsNullOrEmpty(textBox.Text))
                        {



                            if (!string.IsNullOrEmpty(shortcut_prefix))
                            {
                                if (ControlsHelper.FastEquals(textBox.Name, "tbVideoName") && ControlsHelper.FastNotEquals(column.CustomLongName, textBox.Text))
                                {
                                    SendShortcutToMacro(column, shortcut_prefix, textBox.Text);
                                }
                                else if (ControlsHelper.FastEquals(textBox.Name, "tbBtnName") && ControlsHelper.FastNotEquals(column.CustomShortName, textBox.Text))
                                {
                                    SendShortcutToMacro(column, shortcut_prefix, textBox.Text);
                                }

                                // update the bound business object from the text box value
                                bindingExp.UpdateSource();
                            }
                        }
                        else
                        {
                            // update the text box value from the bound business object
                            bindingExp.UpdateTarget();
                        }
                    }

                    // Escape
                    if (e.Key == System.Windows.Input.Key.Escape)
                    { // update the text box value from the bound business object
                        // Escape discards the edit by reloading the text from the bound object.
                        bindingExp.UpdateTarget();
                    }
                }
            }
        }

        private void SendShortcutToMacro(Column column, string shortcut_prefix, string name)
        {
            if (column != null)
            {
                // The shortcut key is the lowercased column Id followed by the Tag prefix.
                Shortcuts.GetShortcuts().SendShortcutToMacro(column.Id.ToLower() + shortcut_prefix, name);
            }
        }
        public void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Methods 
    }
}
