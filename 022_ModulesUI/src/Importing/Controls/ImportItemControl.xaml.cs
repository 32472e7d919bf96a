/*
 * Code-behind for one row in the import list: it turns mouse and keyboard input into selection
 * changes and drag-and-drop on the shared ImportConfiguration. The cell's ImportItem ViewModel
 * tracks its DataContext. Input handlers are attached once, on the first Loaded event, and only
 * outside the designer. A left press arms a one-shot MouseLeave handler, so dragging the pointer
 * out of a selected row starts a drag. A release without leaving disarms it. While import data is
 * dragged over the cell, a top or bottom bar marks whether the drop lands above or below it.
 */
#nullable disable
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using Modules.UI.Importing.ViewModels;

namespace Modules.UI.Importing.Controls
{
    /// <summary>
    /// Import setup cell display.
    /// </summary>
    public partial class ImportItemControl : UserControl
    {
        #region - Properties -
        public ImportItem ViewModel { get; set; }
        #endregion

        #region - Constructor -
        public ImportItemControl()
        {
            // Design mode is skipped so the designer never runs selection or drag logic.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Loaded += OnLoaded;
            }

            InitializeComponent();
        }
        #endregion

        #region - Private Methods -
        /// <summary>
        /// Counts the pointer as over the element when it lies inside the element's render box,
        /// edges included: with a width of 100, X=100 is inside and X=100.5 is not.
        /// </summary>
        private bool IsMouseOverControl(UIElement element)
        {
            Point mousePos = Mouse.GetPosition(element);
            if (mousePos.X < 0 || mousePos.X > element.RenderSize.Width)
            {
                return false;
            }

            if (mousePos.Y < 0 || mousePos.Y > element.RenderSize.Height)
            {
                return false;
            }

            return true;
        }

        protected override void OnInitialized(EventArgs e)
        {
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                // Hooked here rather than in OnLoaded so the ViewModel can be set from a
                // DataContext assigned before the control loads.
                this.DataContextChanged += OnDataContextChanged;
            }
            base.OnInitialized(e);
        }
        #endregion

        #region - Event Handlers -
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribing first means a later Loaded event, such as after reparenting, never
            // attaches the handlers below a second time.
            this.Loaded -= OnLoaded;
            this.AllowDrop = true;

            this.PreviewKeyDown += OnPreviewKeyDown;

            LayoutRoot.MouseLeftButtonDown += OnMouseLeftButtonDown;
            LayoutRoot.PreviewMouseLeftButtonUp += OnMouseLeftButtonUp;

            this.PreviewDragEnter += OnPreviewDragEnter;
            this.PreviewDragLeave += OnPreviewDragLeave;
            this.PreviewDragOver += OnPreviewDragOver;
            this.PreviewDrop += OnPreviewDrop;

            this.Unloaded += OnUnloaded;

            // Covers a DataContext that was set before OnDataContextChanged was subscribed, which
            // would leave ViewModel unset.
            if (this.ViewModel == null && this.DataContext != null && this.DataContext is ImportItem)
            {
                ViewModel = this.DataContext as ImportItem;
            }
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // A release inside the control disarms the drag, so a plain click never starts one.
            this.MouseLeave -= OnMouseLeave;

            // A click with no modifiers on a row that is already selected reduces the selection to
            // this row alone.
            if (this.ViewModel != null && this.ViewModel.IsSelected && Keyboard.Modifiers == ModifierKeys.None)
            {
                ImportConfiguration.RemoveSelections();
                ImportConfiguration.SelectItem(this.ViewModel);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Delete is ignored while the comment field is being edited, so the key edits the text
            // instead of removing rows.
            if (this.ViewModel != null && !this.ViewModel.IsCommentFieldInEdit && e.Key == Key.Delete && Keyboard.Modifiers == ModifierKeys.None)
            {
                ImportConfiguration.DeleteSelections();
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Removing before adding keeps exactly one subscription, however many presses happen
            // without a leave or release.
            this.MouseLeave -= OnMouseLeave;
            this.MouseLeave += OnMouseLeave;

            if (this.ViewModel != null)
            {
                if (!this.ViewModel.IsSelected)
                {
                    // This is not currently selected.
                    // If shift is not set then remove all selections and then select this entry
                    // else add / remove from selection.
                    if (Keyboard.Modifiers == ModifierKeys.None)
                    {
                        ImportConfiguration.SelectItem(this.ViewModel);
                    }
                    else if (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        ImportConfiguration.MultiselectItem(this.ViewModel);
                    }

                    if (!this.ViewModel.IsSelected)
                    {
                        // If we have not selected then do not enable dragging.
                        this.MouseLeave -= OnMouseLeave;
                        return;
                    }
                }
                else
                {
                    // A modifier press on a selected row toggles it through MultiselectItem, and
                    // the drag stays armed only if the row is still selected afterwards.
                    if (Keyboard.Modifiers == ModifierKeys.Shift || Keyboard.Modifiers == ModifierKeys.Control)
                    {
                        ImportConfiguration.MultiselectItem(this.ViewModel);
                        if (!this.ViewModel.IsSelected)
                        {
                            // If we have not selected then do not enable dragging.
                            this.MouseLeave -= OnMouseLeave;
                            return;
                        }
                    }
                }
            }
            else
            {
                // Remove the handler
                this.MouseLeave -= OnMouseLeave;
            }
        }

        private void OnMouseLeave(object sender, MouseEventArgs e)
        {
            // One-shot: the drag is configured at most once per press.
            this.MouseLeave -= OnMouseLeave;

            if (this.ViewModel != null)
            {
                ImportConfiguration.ConfigureDrag(this);
            }
            e.Handled = true;
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (this.DataContext != null)
            {
                if (this.ViewModel != null)
                {
                    // The old ViewModel is cleared first, so a DataContext that is not an
                    // ImportItem leaves ViewModel null.
                    this.ViewModel = null;
                }
                if (this.DataContext is ImportItem)
                {
                    this.ViewModel = this.DataContext as ImportItem;
                }
            }
            else
            {
                this.ViewModel = null;
            }
        }

        private void OnPreviewDragEnter(object sender, DragEventArgs e)
        {
            // Check if this is a media drag.
            if (this.ViewModel != null && ImportConfiguration.IsImportData(e.Data))
            {
                Point pos = e.GetPosition(this);

                // Highlights on every row are cleared before this row's bar is set, so only one
                // insertion marker shows at a time.
                ImportConfiguration.ResetHighlights();
                this.ViewModel.IsTopbarVisible = this.ViewModel.IsBottombarVisible = false;


                // The row's half decides the bar: with a height of 40, Y=19.9 shows the top bar
                // and Y=20 shows the bottom bar.
                if (pos.Y < (this.RenderSize.Height / 2))
                {
                    this.ViewModel.IsTopbarVisible = true;
                }
                else
                {
                    this.ViewModel.IsBottombarVisible = true;
                }
            }
            else
            {
                // Data that is not import data, or a cell with no ViewModel, shows a no-drop
                // cursor.
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        private void OnPreviewDragLeave(object sender, DragEventArgs e)
        {
            ImportConfiguration.ResetHighlights();
        }

        private void OnPreviewDragOver(object sender, DragEventArgs e)
        {
            // Repeats the DragEnter logic so the marker follows the pointer as it crosses the
            // row's midpoint.
            if (this.ViewModel != null && ImportConfiguration.IsImportData(e.Data))
            {
                Point pos = e.GetPosition(this);

                ImportConfiguration.ResetHighlights();
                this.ViewModel.IsTopbarVisible = this.ViewModel.IsBottombarVisible = false;


                if (pos.Y < (this.RenderSize.Height / 2))
                {
                    this.ViewModel.IsTopbarVisible = true;
                }
                else
                {
                    this.ViewModel.IsBottombarVisible = true;
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        private void OnPreviewDrop(object sender, DragEventArgs e)
        {
            // The drop is handed over with this row's ViewModel, which may be null, and
            // ImportConfiguration uses it as the drop target.
            ImportConfiguration.DoDragDrop(this.ViewModel, e.Data);

            e.Handled = true;
        }
        #endregion
    }
}
