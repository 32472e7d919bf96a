/*
 * Base user control for a video preview tile. It exposes its model, configuration popup and color
 * settings as dependency properties. It keeps dirty flags (NeedsLoading, NeedsUpdate,
 * OverlayChanged) that model and layout events raise and that its Handler and subclasses read, and
 * it asks the Handler to refresh previews. Subclasses supply their own parts by overriding
 * PreviewArea, HudArea, ConfigurationButton and the hover storyboards. Mouse handlers use those
 * parts to play the storyboards, raise Click from the HUD area, open the context menu and the
 * configuration popup, and switch a label into an editable name box. PreviewWindowArea sizes the
 * preview region so that it fills the grid row left over.
 */
using Components.UI.Config;
using Components.UI.Styles;
using Framework.UI;
using Framework.UI.Graphics;
using Framework.UI.Video;
using Framework.UI.Video.AutoColor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using TextBox = System.Windows.Controls.TextBox;

namespace Modules2.Replay.WPF
{
    public class PreviewWindow : UserControl
    {
        #region Dependency Properties

        /// <summary>
        /// Each change of Model goes through PropertyChangedCallback to OnModelChanged, which moves
        /// the PropertyChanged subscription from the old model to the new one.
        /// </summary>
        public static readonly DependencyProperty ModelProperty = DependencyProperty.Register("Model", typeof(PreviewWindowModel), typeof(PreviewWindow), new PropertyMetadata(null, PropertyChangedCallback));

        public static readonly DependencyProperty ConfigurationPopupProperty = DependencyProperty.Register("ConfigurationPopup", typeof(Popup), typeof(PreviewWindow), new FrameworkPropertyMetadata(null));

        public static readonly DependencyProperty ConfigurationButtonVisibleProperty = DependencyProperty.Register("ConfigurationButtonVisible", typeof(bool), typeof(PreviewWindow), new FrameworkPropertyMetadata(true));

        /// <summary>
        /// Procamp and AutoColor share OnColorChanged, which forces the hover storyboard on while
        /// either color UI is enabled.
        /// </summary>
        public static readonly DependencyProperty ProcampProperty = DependencyProperty.Register("Procamp", typeof(Procamp), typeof(PreviewWindow), new UIPropertyMetadata(null, OnColorChanged));

        public static readonly DependencyProperty AutoColorProperty = DependencyProperty.Register("AutoColor", typeof(InputAutoColorConfig), typeof(PreviewWindow), new UIPropertyMetadata(null, OnColorChanged));

        /// <summary>
        /// Bubbling event that is raised only from OnMouseLeftButtonUp, and only for clicks inside
        /// HudArea.
        /// </summary>
        public static readonly RoutedEvent ClickEvent = EventManager.RegisterRoutedEvent("Click", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PreviewWindow));

        #endregion

        #region Public Routed Events

        // Provide CLR accessors for the event
        public event RoutedEventHandler Click
        {
            add { AddHandler(ClickEvent, value); }
            remove { RemoveHandler(ClickEvent, value); }
        }

        #endregion

        #region Public Properties

        public PreviewWindowModel Model
        {
            get { return (PreviewWindowModel)GetValue(ModelProperty); }
            set { SetValue(ModelProperty, value); }
        }

        public Popup ConfigurationPopup
        {
            get { return (Popup)GetValue(ConfigurationPopupProperty); }
            set { SetValue(ConfigurationPopupProperty, value); }
        }

        public Procamp Procamp
        {
            get { return (Procamp)GetValue(ProcampProperty); }
            set { SetValue(ProcampProperty, value); }
        }

        public InputAutoColorConfig AutoColor
        {
            get { return (InputAutoColorConfig)GetValue(AutoColorProperty); }
            set { SetValue(AutoColorProperty, value); }
        }

        /// <summary>
        /// The base returns null, so the configuration-button checks in OnMouseLeftButtonUp never
        /// match unless a subclass overrides this.
        /// </summary>
        public virtual ToggleButton ConfigurationButton
        {
            get { return null; }
        }

        public bool ConfigurationButtonVisible
        {
            get { return (bool)GetValue(ConfigurationButtonVisibleProperty); }
            set { SetValue(ConfigurationButtonVisibleProperty, value); }
        }

        /// <summary>
        /// This class never reads this flag itself. The flag starts true and is exposed for the
        /// Handler or subclasses.
        /// </summary>
        public bool NeedsLoading
        {
            get { return m_NeedsLoading; }
            set { m_NeedsLoading = value; }
        }

        /// <summary>
        /// Backed by m_SubControlChanged. Model changes, Loaded, SizeChanged and visibility changes
        /// set it to true. It is cleared only through this setter.
        /// </summary>
        public bool NeedsUpdate
        {
            get { return m_SubControlChanged; }
            set { m_SubControlChanged = value; }
        }

        /// <summary>
        /// Set to true when the model changes or an overlay-related model property changes. It is
        /// cleared only through this setter.
        /// </summary>
        public bool OverlayChanged
        {
            get { return m_OverlayChanged; }
            set { m_OverlayChanged = value; }
        }

        public PreviewWindowHandler Handler { get; set; }

        public bool IsCaseDisplay { get; set; }

        /// <summary>
        /// Gets the parent display of this preview window.
        /// </summary>
        /// <remarks>
        /// The parent display is the <see cref="Display"/> in which the preview window is placed. 
        /// A preview window could cover more than one <see cref="Display"/>.
        /// </remarks>
        public Display ParentDisplay
        {
            get
            {
                Display parent = null;
                try
                {
                    // PointToScreen throws when the control is not connected to a presentation
                    // source, for example before it is shown. The catch then reports no display.
                    // Only the top-left corner is used, so a window spanning several displays
                    // reports the display under that corner.
                    var point = PointToScreen(new Point(0, 0));
                    parent = DisplayManager.GetDisplayFromPoint(new System.Drawing.Point((int)point.X, (int)point.Y));
                }
                catch
                {
                    parent = null;
                }
                return parent;
            }
        }

        /// <summary>
        /// When a subclass returns a child element here, size changes are forwarded to it and it is
        /// watched separately in SetSubControlEvents. Right-clicks and double-clicks must hit this
        /// element itself.
        /// </summary>
        public virtual FrameworkElement PreviewArea
        {
            get { return this; }
        }

        public virtual FrameworkElement HudArea
        {
            get { return null; }
        }

        public virtual System.Windows.Media.Animation.Storyboard MouseEnterStoryboard
        {
            get { return null; }
        }

        public virtual System.Windows.Media.Animation.Storyboard MouseLeaveStoryboard
        {
            get { return null; }
        }

        #endregion

        #region Virtual Methods

        /// <summary>
        /// Returns true only if the names list was filled. UpdateHudVisibility then shows or hides
        /// those named elements together with IsHudVisible.
        /// </summary>
        public virtual bool GetCollapsibleControls(List<string> names)
        {
            return false;
        }

        public virtual void OnClick(RoutedEventArgs e)
        {
            // Callers see any Handled flag that a listener set on the same args object;
            // OnMouseLeftButtonUp depends on this.
            base.RaiseEvent(e);
        }

        #endregion

        #region Public Methods

        public PreviewWindow()
        {
            // The base constructor runs before a subclass's InitializeComponent, so these
            // converter keys already exist when the subclass XAML refers to them.
            if (!Resources.Contains("NegationConverter"))
            {
                Resources.Add("NegationConverter", new NegationConverter());
            }

            if (!Resources.Contains("BoolToVisibilityConverter"))
            {
                Resources.Add("BoolToVisibilityConverter", new BooleanToVisibilityConverter());
            }

            // Invalidating the child's measure makes PreviewWindowArea.MeasureOverride run again
            // with the new ActualHeight.
            SizeChanged += (object sender, SizeChangedEventArgs sizeInfo) =>
            {
                if (PreviewArea != this)
                {
                    PreviewArea.InvalidateMeasure();
                }
            };

            Focusable = true;
        }

        public void ToggleMouseStoryboards(bool enabled)
        {
            // Because repeated calls with the same state return here, the constant calls from
            // OnMouseMove cost little.
            if (m_MouseStoryboardEnabled == enabled)
            {
                return;
            }

            if (!enabled)
            {
                //No mouse leave animation while this window's configuration popup is open
                if (ConfigurationPopup != null && ConfigurationPopup.IsOpen && ConfigurationPopup.Tag == this as object)
                {
                    return;
                }
            }

            if (enabled)
            {
                if (MouseEnterStoryboard != null)
                {
                    MouseEnterStoryboard.Begin();
                }
            }
            else
            {
                // While a color UI is active the controls are kept visible. The leave storyboard
                // is skipped, but the state is still recorded as disabled below.
                bool bColorControlsOn = (Procamp != null && Procamp.IsUiEnabled) || (AutoColor != null && AutoColor.IsEnabled);
                if (MouseLeaveStoryboard != null && !bColorControlsOn)
                {
                    MouseLeaveStoryboard.Begin();
                }
            }

            m_MouseStoryboardEnabled = enabled;
        }

        public void OpenConfigurationPopup(bool fromDoubleClick, UIElement placementTarget, PlacementMode placementMode)
        {
            if (ConfigurationPopup == null)
            {
                return;
            }

            // Each subscription is removed in OnConfigPopupClosed once the popup closes.
            ConfigurationPopup.Closed += OnConfigPopupClosed;
            // Offsets and the placement rectangle are reset so a placement from an earlier opening
            // does not carry over.
            ConfigurationPopup.VerticalOffset = 0;
            ConfigurationPopup.HorizontalOffset = 0;
            ConfigurationPopup.PlacementRectangle = Rect.Empty;
            ConfigurationPopup.PlacementTarget = placementTarget;
            ConfigurationPopup.Placement = placementMode;
            // Tag records which preview window owns the shared popup; ToggleMouseStoryboards
            // checks it.
            ConfigurationPopup.Tag = this;

            UiUtils.BindPopupToToggleButton(ConfigurationButton, ConfigurationPopup);

            var popupWithParent = ConfigurationPopup as Components.UI.Controls.DoubleClickPopup;
            if (popupWithParent != null)
            {
                // When the popup is opened by a double-click, that popup type is told to ignore
                // mouse activity.
                popupWithParent.IgnoreMouseActivity = fromDoubleClick;
            }

            if (!ConfigurationPopup.IsOpen)
            {
                ConfigurationPopup.IsOpen = true;
            }
        }

        #endregion

        #region Protected Methods

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            // Mouse move also enables the storyboards, so hover returns after the state was held
            // during an open popup.
            ToggleMouseStoryboards(true);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            ToggleMouseStoryboards(true);
            base.OnMouseMove(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            ToggleMouseStoryboards(false);
            // Any cursor override set while hovering is cleared when the mouse leaves.
            Mouse.OverrideCursor = null;
            base.OnMouseLeave(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            // Walks up the visual parents of the click source, stopping at this control, to see
            // whether the click came from ConfigurationButton.
            bool isConfigButtonClick = (ConfigurationButton != null) && (UiUtils.GetVisualParent<ToggleButton>(e.OriginalSource as DependencyObject, this) == ConfigurationButton);
            // If HudArea is null, isInHudArea is false and no Click is raised for any left-button
            // click.
            bool isInHudArea = (HudArea != null) && (UiUtils.GetVisualParent<FrameworkElement>(e.OriginalSource as DependencyObject, this, (FrameworkElement o) => { return o == HudArea; }) != null);

            //Limit clicking to the hud area only (if specified), and make sure it is not on the config button
            if (isInHudArea && !isConfigButtonClick)
            {
                var options = new RoutedEventArgs(ClickEvent, this);
                OnClick(options);
                // A Handled flag from a Click listener is copied onto the mouse event so the event
                // stops bubbling.
                if (options.Handled)
                {
                    e.Handled = true;
                }
            }
        }

        protected override void OnMouseRightButtonUp(MouseButtonEventArgs e)
        {
            // The right-button event is always marked handled, even when no menu opens.
            e.Handled = true;

            // The menu opens only when the click source is PreviewArea itself; a click on one of
            // its child elements does not open it.
            if (ContextMenu != null && e.OriginalSource == PreviewArea)
            {
                if ((ContextMenu.PlacementTarget == null) || (ContextMenu.PlacementTarget != this))
                {
                    if (!ContextMenu.IsOpen)
                    {
                        ContextMenu.IsOpen = false;
                    }
                    // The menu is anchored to this preview window before it is opened.
                    ContextMenu.PlacementTarget = this;
                }
                ContextMenu.IsOpen = true;
            }

            base.OnMouseRightButtonUp(e);
        }

        protected override void OnMouseDoubleClick(MouseButtonEventArgs e)
        {
            //Set event handled means the event will not be bubbled up the tree for any other event handlers are ours. 
            //That means the method will only get called if someone explicitly handles the "Handled" event
            if (e.OriginalSource != PreviewArea)
            {
                // A double-click on a child of PreviewArea is consumed here and does not reach the
                // base handler.
                e.Handled = true;
                return;
            }
            base.OnMouseDoubleClick(e);
        }

        protected void EnterDisplayNameEditMode(object sender, MouseButtonEventArgs e)
        {
            // Every edit path starts here. With ms_AllowEditing false, the method returns before
            // anything changes.
            if (!ms_AllowEditing)
            {
                return;
            }

            var labelControl = sender as FrameworkElement;
            if (labelControl == null)
            {
                return;
            }

            // Label and editor are paired by name. For example, a label named "DisplayName" is
            // paired with an editor named "DisplayNameText".
            var textControl = this.FindName(labelControl.Name + "Text") as FrameworkElement;
            if (textControl == null)
            {
                return;
            }

            //toggle the visibility
            labelControl.Visibility = Visibility.Collapsed;
            textControl.Visibility = Visibility.Visible;

            if (Handler != null)
            {
                Handler.UpdatePreviews(false, false);
            }

            m_InTextEditMode = true;

            //setting the focus doesn't have any affect if the control is currently marked hidden
            textControl.Focus();

            var textBox = textControl as TextBox;
            if (textBox != null)
            {
                // The editor is filled with the current model name, or with an empty string when
                // there is no model. Selecting all lets typing replace the name.
                textBox.Text = Model != null ? Model.Name : string.Empty;
                textBox.SelectAll();
            }
        }

        protected void DisplayNameEditModeKeyPress(object sender, KeyEventArgs e)
        {
            var textControl = sender as FrameworkElement;
            if (!m_InTextEditMode || textControl == null)
            {
                return;
            }

            // Escape leaves edit mode and discards the text, while Return leaves it and keeps the
            // text.
            if (Key.Escape == e.Key)
            {
                ExitDisplayNameEditMode(textControl, false);
                return;
            }

            if (Key.Return == e.Key)
            {
                ExitDisplayNameEditMode(textControl, true);
                return;
            }
        }

        protected void DisplayNameEditModeLostFocus(object sender, RoutedEventArgs e)
        {
            var textControl = sender as FrameworkElement;
            if (!m_InTextEditMode || textControl == null)
            {
                return;
            }

            // Losing focus counts as accepting the typed name.
            ExitDisplayNameEditMode(textControl, true);
        }

        protected void ExitDisplayNameEditMode(FrameworkElement srcElement, bool acceptValue)
        {
            //restore the label control visibility and hide the text control
            if (!srcElement.Name.EndsWith("Text"))
            {
                return;
            }

            var textControl = srcElement as TextBox;
            if (textControl != null)
            {
                if (acceptValue)
                {
                    if (Model != null)
                    {
                        // The name is written to the model before the label is looked up. If no
                        // matching label is found, the new name is kept but m_InTextEditMode stays
                        // true.
                        Model.Name = textControl.Text;
                    }
                }
            }

            // Removes the four-character "Text" suffix. For example, "DisplayNameText" has 15
            // characters, so Substring(0, 11) gives "DisplayName".
            var labelControl = this.FindName(srcElement.Name.Substring(0, srcElement.Name.Length - 4)) as FrameworkElement;
            if (labelControl == null)
            {
                return;
            }

            //toggle the visibility
            srcElement.Visibility = Visibility.Collapsed;
            labelControl.Visibility = Visibility.Visible;

            if (Handler != null)
            {
                Handler.UpdatePreviews(false, false);
            }

            m_InTextEditMode = false;
        }

        /// <summary>
        /// Subclasses call this to start change tracking. Loaded, size and visibility changes only
        /// set NeedsUpdate, while LayoutUpdated asks the Handler to refresh at once.
        /// </summary>
        protected void SetSubControlEvents()
        {
            Loaded += EventPropertyChanged;
            LayoutUpdated += LayoutEventPropertyChanged;
            SizeChanged += EventPropertyChanged;
            IsVisibleChanged += DependencyPropertyChanged;
            if (PreviewArea != this)
            {
                // A separate PreviewArea is watched too, because its size can change while this
                // control keeps the same size.
                PreviewArea.SizeChanged += EventPropertyChanged;
            }
        }

        protected void OnConfigButtonToggled(object sender, RoutedEventArgs e)
        {
            var button = sender as ToggleButton;
            if (button == null || !button.IsChecked.HasValue)
            {
                return;
            }

            // Reads ConfigurationButton rather than the sender, so the two are expected to be the
            // same button. When checked, the popup opens to the right of the button.
            if (ConfigurationButton.IsChecked.Value)
            {
                OpenConfigurationPopup(false, button, PlacementMode.Right);
            }
            else
            {
                // Subclasses can read this protected flag. OnConfigPopupClosed clears it.
                m_ConfigJustClosed = true;
            }
        }

        private void OnConfigPopupClosed(object sender, EventArgs e)
        {
            var popup = sender as Popup;
            if (popup == null)
            {
                return;
            }

            // Undoes the binding made in OpenConfigurationPopup and removes the Closed
            // subscription added there.
            UiUtils.UnbindPopupToToggleButton(ConfigurationButton, ConfigurationPopup);
            popup.Closed -= OnConfigPopupClosed;
            m_ConfigJustClosed = false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The base passes updateAll to no one. It only requests a preview refresh without
        /// animation, and overrides may add their own view updates.
        /// </summary>
        protected virtual void UpdateView(bool updateAll)
        {
            //we don't actually want to start an animation here
            if (Handler != null)
            {
                Handler.UpdatePreviews(false, false);
            }
        }

        /// <summary>
        /// Gets called when the model needs to update the view
        /// </summary>
        protected virtual void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications without a property name return here without requesting a refresh.
            if (e == null || string.IsNullOrEmpty(e.PropertyName))
            {
                return;
            }

            if (e.PropertyName == "IsHudVisible")
            {
                UpdateHudVisibility();
            }
            else if ((from p in new string[] { "IsTitleSafeAreaVisible", "Is43SafeAreaVisible", "IsCenterCrossVisible", "AreVuMetersVisible", "IsCheckerBoardVisible", "HorizontalOrientation", "LiveOn" }
                      where p == e.PropertyName
                      select p).Any())
            {
                // These property names change only drawn overlays, so they mark OverlayChanged.
                // Every named property, matched or not, still reaches UpdatePreviews below.
                OverlayChanged = true;
            }

            if (Handler != null)
            {
                Handler.UpdatePreviews(false, false);
            }
        }

        private void OnModelChanged(PreviewWindowModel oldModel, PreviewWindowModel newModel)
        {
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }

            if (newModel != null)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
            }

            // A new model invalidates both sub-controls and overlays. It also becomes the
            // DataContext so the XAML bindings follow it.
            m_SubControlChanged = true;
            m_OverlayChanged = true;
            DataContext = newModel;

            UpdateHudVisibility();
        }

        private void LayoutEventPropertyChanged(object sender, EventArgs e)
        {
            // LayoutUpdated fires after every layout pass, so a refresh is requested on each pass.
            if (Handler != null)
            {
                Handler.UpdatePreviews(false, false);
            }
        }

        private void EventPropertyChanged(object sender, EventArgs e)
        {
            NeedsUpdate = true;
        }

        private void DependencyPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NeedsUpdate = true;
        }

        private void UpdateHudVisibility()
        {
            if (Model == null)
            {
                return;
            }

            Visibility visibility = Model.IsHudVisible ? Visibility.Visible : Visibility.Collapsed;

            var collapsibleControls = new List<string>();
            // Names starting with "DisplayName" are skipped, so the name label stays visible when
            // the HUD is hidden. Names that FindName cannot resolve are ignored.
            if (GetCollapsibleControls(collapsibleControls))
            {
                foreach (var controlName in collapsibleControls)
                {
                    if (controlName.StartsWith("DisplayName"))
                    {
                        continue;
                    }
                    var label = this.FindName(controlName) as FrameworkElement;
                    if (label != null)
                    {
                        label.Visibility = visibility;
                    }
                }
            }

            // Called with true after the HUD changes, so overrides can do a full view update.
            UpdateView(true);
        }

        private static void OnColorChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var pw = sender as PreviewWindow;
            if (pw == null)
            {
                return;
            }

            // This callback only turns the hover storyboard on. Turning a color UI off does not
            // hide the controls until the mouse leaves.
            if (pw.Procamp != null && pw.Procamp.IsUiEnabled)
            {
                pw.ToggleMouseStoryboards(true);
            }

            if (pw.AutoColor != null && pw.AutoColor.IsEnabled)
            {
                pw.ToggleMouseStoryboards(true);
            }
        }

        private static void PropertyChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            PreviewWindow control = sender as PreviewWindow;
            if (control == null)
            {
                return;
            }

            // Only Model is registered with this callback, but the property is checked anyway
            // before the model is rewired.
            if (e.Property.Equals(ModelProperty))
            {
                control.OnModelChanged(e.OldValue as PreviewWindowModel, e.NewValue as PreviewWindowModel);
                return;
            }
        }

        #endregion

        #region Private Static Data Members

        /// <summary>
        /// Gates EnterDisplayNameEditMode, which is the only way into name editing.
        /// </summary>
        private static readonly bool ms_AllowEditing = false;

        #endregion

        #region Private Data Members

        private bool m_OverlayChanged;
        private bool m_InTextEditMode;
        /// <summary>
        /// Holds the last hover state that was applied, so ToggleMouseStoryboards can skip repeated
        /// calls.
        /// </summary>
        private bool m_MouseStoryboardEnabled = false;
        protected bool m_ConfigJustClosed = false;

        /// <summary>
        /// Both flags start true, so the first pass always loads and updates the sub-controls.
        /// </summary>
        private bool m_NeedsLoading = true;
        private bool m_SubControlChanged = true;

        #endregion
    }

    /// <summary>
    /// Lays out the preview region inside a PreviewWindow. The region takes the height that the
    /// other fixed rows of its parent Grid leave free, and each dimension is limited by
    /// UiUtils.ConstraintSize.
    /// </summary>
    public class PreviewWindowArea : FrameworkElement
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            //This method is calculating a height based on the fixed height of the row in the grid that DOES NOT contain the preview window.  
            //The remaining height available is assigned to the preview window allowing it to scale accurately without causing the user control to scroll.  
            //If leveraging this method, ensure that both rows in the grid have a fixed height definition aside from the row containing the preview window.  
            //The row containing the preview window MUST have a height definition of *
            if (Parent is System.Windows.Controls.Grid)
            {
                System.Windows.Controls.Grid parentGrid = Parent as System.Windows.Controls.Grid;
                int row = System.Windows.Controls.Grid.GetRow(this);
                double prevRowHeight = 0;
                // Only rows with absolute heights are summed. Auto and star rows other than this
                // element's own row add nothing.
                for (int i = 0; i < parentGrid.RowDefinitions.Count; i++)
                {
                    if (i != row)
                    {
                        RowDefinition child = parentGrid.RowDefinitions[i];
                        if (child.Height.IsAbsolute)
                        {
                            prevRowHeight += child.Height.Value;
                        }
                    }
                }

                PreviewWindow parent = UiUtils.GetVisualParent<PreviewWindow>(this);
                if (parent != null)
                {
                    // The parent height is used only when the offered height is unbounded. For
                    // example, rows of 30, * and 40 in a window whose ActualHeight is 400 give 400
                    // - 70 = 330. A negative result is raised to 0.
                    if (double.IsNaN(availableSize.Height) || double.IsPositiveInfinity(availableSize.Height))
                    {
                        availableSize.Height = Math.Max(parent.ActualHeight - prevRowHeight, 0.0);
                    }
                }
            }

            var constrainedSize = UiUtils.ConstraintSize(availableSize, false);

            // Each dimension is the constrained size, lowered to the available size whenever that
            // size is finite.
            return new Size
            {
                Width = (!double.IsNaN(availableSize.Width) && !double.IsPositiveInfinity(availableSize.Width)) ? Math.Min(constrainedSize.Width, availableSize.Width) : constrainedSize.Width,
                Height = (!double.IsNaN(availableSize.Height) && !double.IsPositiveInfinity(availableSize.Height)) ? Math.Min(constrainedSize.Height, availableSize.Height) : constrainedSize.Height
            };
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arrange applies the same constraint as measure, so the arranged size matches the
            // measured size.
            return base.ArrangeOverride(UiUtils.ConstraintSize(finalSize, false));
        }
    }
}
