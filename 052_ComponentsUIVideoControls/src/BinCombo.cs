/*
 * Extends the WPF ComboBox with a default style looked up by its own type, so its dropdown can be
 * laid out as a grid "bin" of items, and exposes dependency properties for that layout and for
 * which buttons to show. The template binds item buttons to the command properties, and each
 * command passes its parameter to a private method that raises the matching event. Clear is the
 * only action with a fallback: with no subscriber it clears the item itself. While the drop-down
 * is open, a mouse-down outside the element holding capture closes it.
 */
namespace Components.UI.VideoControls
{
    using Framework.UI;
    using Framework.UI.Commands;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class BinCombo : ComboBox
    {
        /// <summary>
        /// Raised by Browse through BrowseCommand with the object handed to the command, usually
        /// the clicked item; with no subscriber the click does nothing.
        /// </summary>
        [Category("ZennoNia"), Description("Triggered when browse/add is clicked on an item.")]
        public event Action<object> BrowseClicked;
        [Category("ZennoNia"), Description("Triggered when configure is clicked on an item.")]
        public event Action<object> ConfigureClicked;
        /// <summary>
        /// Subscribing here replaces the default entirely: Clear then calls only these handlers and
        /// never calls IBinDataItem.Clear on the item.
        /// </summary>
        [Category("ZennoNia"), Description("Optional - replace the default clear on an item with your own event handler.")]
        public event Action<object> ClearClicked;
        [Category("ZennoNia"), Description("Triggered when transcode is clicked on an item.")]
        public event Action<object> TranscodeClicked;
        [Category("ZennoNia"), Description("Triggered when the Alias of an item has been edited.")]
        public event Action<object> AliasEdited;
        /// <summary>
        /// Defaults to 3 (see BinRowsProperty), so with the default BinColumns the bin holds a 3×3
        /// grid of nine cells; this class never reads the value, only the style can.
        /// </summary>
        [Category("ZennoNia"), Description("Number of rows in the popup bin.")]
        public int BinRows
        {
            get { return (int)GetValue(BinRowsProperty); }
            set { SetValue(BinRowsProperty, value); }
        }

        [Category("ZennoNia"), Description("Number of columns in the popup bin.")]
        public int BinColumns
        {
            get { return (int)GetValue(BinColumnsProperty); }
            set { SetValue(BinColumnsProperty, value); }
        }

        /// <summary>
        /// Defaults to 90.0 wide by 51.0 high per item (BinItemHeight below); only the style reads
        /// these sizes.
        /// </summary>
        [Category("ZennoNia"), Description("The width of each item in the popup bin.")]
        public double BinItemWidth
        {
            get { return (double)GetValue(BinItemWidthProperty); }
            set { SetValue(BinItemWidthProperty, value); }
        }

        [Category("ZennoNia"), Description("The height of each item in the popup bin.")]
        public double BinItemHeight
        {
            get { return (double)GetValue(BinItemHeightProperty); }
            set { SetValue(BinItemHeightProperty, value); }
        }

        [Category("ZennoNia"), Description("Show the selected state on selected bin items?")]
        public bool ShowBinItemSelection
        {
            get { return (bool)GetValue(ShowBinItemSelectionProperty); }
            set { SetValue(ShowBinItemSelectionProperty, value); }
        }

        /// <summary>
        /// Defaults to PlacementMode.Left, so the bin opens beside the combo rather than below it
        /// unless the host changes it.
        /// </summary>
        [Category("ZennoNia"), Description("Where should the popup bin be placed? Left, bottom, etc.")]
        public PlacementMode BinPlacement
        {
            get { return (PlacementMode)GetValue(BinPlacementProperty); }
            set { SetValue(BinPlacementProperty, value); }
        }

        [Category("ZennoNia"), Description("If the selected BinItem has a Configure button, should the combo itself show one?")]
        public bool HasComboConfigureButton
        {
            get { return (bool)GetValue(HasComboConfigureButtonProperty); }
            set { SetValue(HasComboConfigureButtonProperty, value); }
        }

        [Category("ZennoNia"), Description("If the selected BinItem has a Clear button, should the combo itself show one?")]
        public bool HasComboClearButton
        {
            get { return (bool)GetValue(HasComboClearButtonProperty); }
            set { SetValue(HasComboClearButtonProperty, value); }
        }

        [Category("ZennoNia"), Description("If the selected BinItem has an Add button, should the combo itself show one?")]
        public bool HasComboAddButton
        {
            get { return (bool)GetValue(HasComboAddButtonProperty); }
            set { SetValue(HasComboAddButtonProperty, value); }
        }

        /// <summary>
        /// Defaults to true; no code in this class reads it, so it only has an effect through
        /// bindings in the style.
        /// </summary>
        [Category("ZennoNia"), Description("Should click selection close the popup?")]
        public bool ClosePopupOnClick
        {
            get { return (bool)GetValue(ClosePopupOnClickProperty); }
            set { SetValue(ClosePopupOnClickProperty, value); }
        }

        [Category("ZennoNia"), Description("Show special KeyBoard Focus")]
        public bool SpecialKeyBoardFocusOn
        {
            get { return (bool)GetValue(SpecialKeyBoardFocusOnProperty); }
            set { SetValue(SpecialKeyBoardFocusOnProperty, value); }
        }
        /// <summary>
        /// Each default value must be exactly the registered type, because WPF rejects a mismatched
        /// default at registration; that is why the double properties use 90.0 and 51.0 rather than
        /// integer literals. The getters unbox with the same types, so SetValue with another type
        /// would fail there.
        /// </summary>
        public static readonly DependencyProperty BinRowsProperty = DependencyProperty.Register("BinRows", typeof(Int32), typeof(BinCombo), new PropertyMetadata(3) );
        public static readonly DependencyProperty BinColumnsProperty = DependencyProperty.Register("BinColumns", typeof(Int32), typeof(BinCombo), new PropertyMetadata(3) );
        public static readonly DependencyProperty BinItemWidthProperty = DependencyProperty.Register("BinItemWidth", typeof(double), typeof(BinCombo), new PropertyMetadata(90.0) );
        public static readonly DependencyProperty BinItemHeightProperty = DependencyProperty.Register("BinItemHeight", typeof(double), typeof(BinCombo), new PropertyMetadata(51.0) );
        public static readonly DependencyProperty ShowBinItemSelectionProperty = DependencyProperty.Register("ShowBinItemSelection", typeof(bool), typeof(BinCombo), new PropertyMetadata(true) );
        public static readonly DependencyProperty BinPlacementProperty = DependencyProperty.Register("BinPlacement", typeof(PlacementMode), typeof(BinCombo), new PropertyMetadata(PlacementMode.Left) );
        public static readonly DependencyProperty HasComboConfigureButtonProperty = DependencyProperty.Register("HasComboConfigureButton", typeof(bool), typeof(BinCombo), new PropertyMetadata(true) );
        public static readonly DependencyProperty HasComboClearButtonProperty = DependencyProperty.Register("HasComboClearButton", typeof(bool), typeof(BinCombo), new PropertyMetadata(true) );
        public static readonly DependencyProperty HasComboAddButtonProperty = DependencyProperty.Register("HasComboAddButton", typeof(bool), typeof(BinCombo), new PropertyMetadata(true) );
        public static readonly DependencyProperty ClosePopupOnClickProperty = DependencyProperty.Register("ClosePopupOnClick", typeof(bool), typeof(BinCombo), new PropertyMetadata(true) );
        public static readonly DependencyProperty SpecialKeyBoardFocusOnProperty = DependencyProperty.Register("SpecialKeyBoardFocusOn", typeof(bool), typeof(BinCombo), new PropertyMetadata(false) );
        
        // Display settings that the hosts' XAML sets on the combo (040's LiveSet_DSK_Toggle_Control); the theme's template reads them.
        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register("DisplayMode", typeof(string), typeof(BinCombo));
        /// <summary>
        /// These mode strings have no metadata default, so they read as null until XAML or code
        /// sets them.
        /// </summary>
        public static readonly DependencyProperty TitleModeProperty = DependencyProperty.Register("TitleMode", typeof(string), typeof(BinCombo));
        public static readonly DependencyProperty BinModeProperty = DependencyProperty.Register("BinMode", typeof(string), typeof(BinCombo));
        public static readonly DependencyProperty ActiveImageOnlyProperty = DependencyProperty.Register("ActiveImageOnly", typeof(bool), typeof(BinCombo), new PropertyMetadata(false));

        [Category("ZennoNia")]
        public string DisplayMode { get { return (string)GetValue(DisplayModeProperty); } set { SetValue(DisplayModeProperty, value); } }
        [Category("ZennoNia")]
        public string TitleMode { get { return (string)GetValue(TitleModeProperty); } set { SetValue(TitleModeProperty, value); } }
        [Category("ZennoNia")]
        public string BinMode { get { return (string)GetValue(BinModeProperty); } set { SetValue(BinModeProperty, value); } }
        [Category("ZennoNia")]
        public bool ActiveImageOnly { get { return (bool)GetValue(ActiveImageOnlyProperty); } set { SetValue(ActiveImageOnlyProperty, value); } }

        /// <summary>
        /// Registered as object with no default, so it is null until set; it pairs with
        /// OptionsDataTemplate below as that template's model.
        /// </summary>
        public static readonly DependencyProperty OptionsDataModelProperty = DependencyProperty.Register(
            "OptionsDataModel", typeof (object), typeof (BinCombo));

        public static readonly DependencyProperty OptionsDataTemplateProperty =
            DependencyProperty.Register("OptionsDataTemplate", typeof (DataTemplate), typeof (BinCombo));

        /// <summary>
        /// Gets or sets the model for OptionsDataTemplate
        /// </summary>
        [Category("ZennoNia")]
        public object OptionsDataModel
        {
            get { return GetValue(OptionsDataModelProperty); }
            set { SetValue(OptionsDataModelProperty, value); }
        }

        /// <summary>
        /// Gets or sets the OptionsDataTemplate.
        /// </summary>
        [Category("ZennoNia")]
        public DataTemplate OptionsDataTemplate
        {
            get { return (DataTemplate)GetValue(OptionsDataTemplateProperty); }
            set { SetValue(OptionsDataTemplateProperty, value); }
        }

        /// <summary>
        /// Overriding the default style key makes WPF look up a theme style keyed by BinCombo
        /// instead of ComboBox; without it the control would render with the plain ComboBox
        /// template and none of the bin parts or command bindings would exist.
        /// </summary>
        static BinCombo()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(BinCombo), new FrameworkPropertyMetadata(typeof(BinCombo)));            
        }

        public BinCombo()
        {
        }

        /// <summary>
        /// The handler is added here rather than in the constructor so it is in place once the
        /// template, and with it the popup, exists.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // handler to cancel drop-down if we click outside of the bin 
            Mouse.AddPreviewMouseDownOutsideCapturedElementHandler(this, PopupPreviewMouseDownOutsideCapturedElementHandler);
        }
        /// <summary>
        /// Closing the drop-down and marking the event handled keeps the outside click from also
        /// reaching the element beneath it.
        /// </summary>
        void PopupPreviewMouseDownOutsideCapturedElementHandler(object sender, MouseButtonEventArgs e)
        {
            IsDropDownOpen = false;
            e.Handled = true;
        }

        /// <summary>
        /// Each read builds a new command around Clear; the template binds to it and supplies the
        /// item as the parameter.
        /// </summary>
        public ICommand ClearCommand
        {
            get { return new DelegateCommandWithParameter(Clear); }
        }

        /// <summary>
        /// Example: clicking clear on an item with no ClearClicked subscriber casts it to
        /// IBinDataItem and calls its Clear; if a handler is subscribed, only the handler runs.
        /// </summary>
        void Clear(object sender)
        {
            if (ClearClicked != null)
                ClearClicked(sender);
            else
            {
                // A null parameter or an item that does not implement IBinDataItem is ignored
                // without error.
                IBinDataItem item = sender as IBinDataItem;
                if (item == null) return;
                item.Clear();
            }
        }

        public ICommand BrowseCommand
        {
            get { return new DelegateCommandWithParameter(Browse); }
        }

        void Browse(object sender)
        {
            if (BrowseClicked != null)
                BrowseClicked(sender);
        }

        /// <summary>
        /// As with BrowseCommand, the command only forwards its parameter to the event; nothing is
        /// configured by default.
        /// </summary>
        public ICommand ConfigureCommand
        {
            get { return new DelegateCommandWithParameter(Configure); }
        }

        void Configure(object sender)
        {
            if (ConfigureClicked != null)
                ConfigureClicked(sender);
        }

        public ICommand TranscodeCommand
        {
            get { return new DelegateCommandWithParameter(Transcode); }
        }

        void Transcode(object sender)
        {
            if (TranscodeClicked != null)
                TranscodeClicked(sender);
        }

        /// <summary>
        /// Intended for the end of an alias edit in an item; AliasEdited receives the same object
        /// the command was given.
        /// </summary>
        public ICommand AliasEditFinishedCommand
        {
            get { return new DelegateCommandWithParameter(AliasEditFinished); }
        }

        void AliasEditFinished(object sender)
        {
            if (AliasEdited != null)
                AliasEdited(sender);
        }
    }
}
