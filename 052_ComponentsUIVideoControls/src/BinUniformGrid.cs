/*
 * A list box that carries the settings of a popup bin of items as dependency properties the
 * control's template can bind to. These settings cover the grid size, item size, placement and
 * which buttons the combo shows. It also exposes four commands that turn item actions into events.
 * Each command wraps a private handler that receives the command parameter, normally the bin item,
 * and passes it to the matching event. Only clear falls back to acting on the item itself when the
 * event has no subscribers. No state is kept outside the dependency property store and the event
 * subscribers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Controls.Primitives;
using Framework.UI;
using Framework.UI.Commands;

namespace Components.UI.VideoControls
{
    public class BinUniformGrid : ListBox
    {
        #region Properties

        /// <summary>
        /// Rows and columns have no validation callback, so zero or negative counts are stored
        /// unchanged; with the defaults of 3 and 3 the bin has nine cells.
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
        /// Item size defaults to 90 wide and 51 high, in WPF device-independent units.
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
        /// Defaults to PlacementMode.Left, so the popup opens to the left of its placement target
        /// unless changed.
        /// </summary>
        [Category("ZennoNia"), Description("Where should the popup bin be placed? Left, bottom, etc.")]
        public PlacementMode BinPlacement
        {
            get { return (PlacementMode)GetValue(BinPlacementProperty); }
            set { SetValue(BinPlacementProperty, value); }
        }

        /// <summary>
        /// The three HasCombo flags and ClosePopupOnClick all default to true, so each is on until
        /// set to false.
        /// </summary>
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

        [Category("ZennoNia"), Description("Should click selection close the popup?")]
        public bool ClosePopupOnClick
        {
            get { return (bool)GetValue(ClosePopupOnClickProperty); }
            set { SetValue(ClosePopupOnClickProperty, value); }
        }

        /// <summary>
        /// Defaults to false, unlike the other flags of this control.
        /// </summary>
        [Category("ZennoNia"), Description("Show special KeyBoard Focus")]
        public bool SpecialKeyBoardFocusOn
        {
            get { return (bool)GetValue(SpecialKeyBoardFocusOnProperty); }
            set { SetValue(SpecialKeyBoardFocusOnProperty, value); }
        }

        /// <summary>
        /// Typed as Object, so any model is accepted; it is only stored here for bindings to read.
        /// </summary>
        [Category("ZennoNia")]
        public Object OptionsDataModel
        {
            get { return GetValue(OptionsDataModelProperty); }
            set { SetValue(OptionsDataModelProperty, value); }
        }

        [Category("ZennoNia")]
        public DataTemplate OptionsDataTemplate
        {
            get { return (DataTemplate)GetValue(OptionsDataTemplateProperty); }
            set { SetValue(OptionsDataTemplateProperty, value); }
        }

        public static readonly DependencyProperty BinRowsProperty = DependencyProperty.Register
            ("BinRows", typeof(int), typeof(BinUniformGrid),
            new PropertyMetadata(3));

        public static readonly DependencyProperty BinColumnsProperty = DependencyProperty.Register
            ("BinColumns", typeof(int), typeof(BinUniformGrid),
            new PropertyMetadata(3));

        /// <summary>
        /// The default must be the exact registered type: 90.0 is a double, whereas a plain 90
        /// would be an int and Register would throw when the type is first used.
        /// </summary>
        public static readonly DependencyProperty BinItemWidthProperty = DependencyProperty.Register
            ("BinItemWidth", typeof(double), typeof(BinUniformGrid),
            new PropertyMetadata(90.0));

        public static readonly DependencyProperty BinItemHeightProperty = DependencyProperty.Register
            ("BinItemHeight", typeof(double), typeof(BinUniformGrid),
            new PropertyMetadata(51.0));

        public static readonly DependencyProperty ShowBinItemSelectionProperty = DependencyProperty.Register
            ("ShowBinItemSelection", typeof(bool), typeof(BinUniformGrid),
            new PropertyMetadata(true));

        public static readonly DependencyProperty BinPlacementProperty = DependencyProperty.Register
            ("BinPlacement", typeof(PlacementMode), typeof(BinUniformGrid),
            new PropertyMetadata(PlacementMode.Left));


        public static readonly DependencyProperty
            HasComboConfigureButtonProperty = DependencyProperty.Register
        (
            "HasComboConfigureButton",
            typeof(bool),
            typeof(BinUniformGrid),
            new PropertyMetadata(true)
        );

        public static readonly DependencyProperty
            HasComboClearButtonProperty = DependencyProperty.Register
        (
            "HasComboClearButton",
            typeof(bool),
            typeof(BinUniformGrid),
            new PropertyMetadata(true)
        );

        public static readonly DependencyProperty
            HasComboAddButtonProperty = DependencyProperty.Register
        (
            "HasComboAddButton",
            typeof(bool),
            typeof(BinUniformGrid),
            new PropertyMetadata(true)
        );

        public static readonly DependencyProperty
            ClosePopupOnClickProperty = DependencyProperty.Register
        (
            "ClosePopupOnClick",
            typeof(bool),
            typeof(BinUniformGrid),
            new PropertyMetadata(true)
        );

        public static readonly DependencyProperty
            SpecialKeyBoardFocusOnProperty = DependencyProperty.Register
        (
            "SpecialKeyBoardFocusOn",
            typeof(bool),
            typeof(BinUniformGrid),
            new PropertyMetadata(false)
        );
        /// <summary>
        /// Registered without metadata, so both options properties start as null.
        /// </summary>
        public static readonly DependencyProperty OptionsDataModelProperty = DependencyProperty.Register
        (
            "OptionsDataModel",
            typeof(Object),
            typeof(BinUniformGrid)
        );

        public static readonly DependencyProperty OptionsDataTemplateProperty = DependencyProperty.Register
        (
            "OptionsDataTemplate",
            typeof(DataTemplate),
            typeof(BinUniformGrid)
        );

        #endregion Properties

        #region Events

        /// <summary>
        /// All four events pass the command parameter through untouched, typed only as Object.
        /// </summary>
        [Category("ZennoNia"), Description("Triggered when browse/add is clicked on an item.")]
        public event Action<Object> BrowseClicked;

        [Category("ZennoNia"), Description("Triggered when configure is clicked on an item.")]
        public event Action<Object> ConfigureClicked;

        /// <summary>
        /// Subscribing here turns off the built-in clear: Clear then calls only the subscribers and
        /// never IBinDataItem.Clear.
        /// </summary>
        [Category("ZennoNia"), Description("Optional - replace the default clear on an item with your own event handler.")]
        public event Action<Object> ClearClicked;

        [Category("ZennoNia"), Description("Triggered when the Alias of an item has been edited.")]
        public event Action<Object> AliasEdited;

        #endregion Events
        
        #region Construction and Initialization

        public BinUniformGrid() : base()
        {
        }

        static BinUniformGrid()
        {
            // Points the default style key at this type, so WPF looks for a theme style keyed by
            // BinUniformGrid instead of applying the ListBox style.
            DefaultStyleKeyProperty.OverrideMetadata
                (typeof(BinUniformGrid), new FrameworkPropertyMetadata(typeof(BinUniformGrid)));
        }

        /// <summary>
        /// Only defers to the base; no template parts are fetched by name, so this class needs no
        /// named elements in the template.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
        }

        #endregion Construction and Initialization

        #region Command Handling

        /// <summary>
        /// Each read builds a new command object around Clear, so a binding gets a fresh instance
        /// every time it reads the property; the command parameter arrives as the sender argument.
        /// </summary>
        public ICommand ClearCommand { get { return new DelegateCommandWithParameter(Clear); } }

        private void Clear(Object sender)
        {
            // With a subscriber the event replaces the default behaviour entirely; for example, a
            // handler on ClearClicked receives the item, and the item's own Clear is not called.
            if (ClearClicked != null)
            {
                ClearClicked(sender);
            }
            else
            {
                // Without subscribers, a parameter that is null or not an IBinDataItem is ignored
                // silently; only bin data items are cleared in place.
                if (!(sender is IBinDataItem)) return;

                (sender as IBinDataItem).Clear();
            }
        }

        public ICommand BrowseCommand { get { return new DelegateCommandWithParameter(Browse); } }
        private void Browse(Object sender)
        {
            // With no subscriber the null-conditional call does nothing, so the browse, configure
            // and alias commands have no effect until handlers are attached.
            this.BrowseClicked?.Invoke(sender);
        }


        public ICommand ConfigureCommand { get { return new DelegateCommandWithParameter(Configure); } }
        private void Configure(Object sender)
        {
            this.ConfigureClicked?.Invoke(sender);
        }

        public ICommand AliasEditFinishedCommand { get { return new DelegateCommandWithParameter(AliasEditFinished); } }
        /// <summary>
        /// Only forwards the parameter to AliasEdited; it neither reads nor changes any alias
        /// itself.
        /// </summary>
        private void AliasEditFinished(Object sender)
        {
            AliasEdited?.Invoke(sender);
        }

        #endregion Command Handling

    }
}
