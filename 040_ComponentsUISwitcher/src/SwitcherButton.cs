/*
 * A toggle button that carries the switcher-definition data for one button cell: column type,
 * switcher and audio numbers, internal, default and audio names, command and response names,
 * ghosting, column count and alias. Each of these is a WPF dependency property, so XAML can set,
 * bind or style it, and most are grouped with a description for a designer property grid. The type
 * replaces the default Background with an application brush resource. It also gives every instance
 * its own collection of additional audio numbers.
 */
using Components.UI.Styles;
using Components.UI.Switcher.Interfaces.Constants;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Components.UI.Switcher
{
    public class SwitcherButton : OnyxToggleButton
    {
        /// <summary>
        /// Registered with a null default, and the instance constructor assigns the real
        /// collection, because a collection object placed in metadata would be one instance shared
        /// by every button.
        /// </summary>
        public static readonly DependencyProperty AdditionalAudioNumsProperty = DependencyProperty.Register("AdditionalAudioNums", typeof(ObservableCollection<int>), typeof(SwitcherButton), new PropertyMetadata(null));
        /// <summary>
        /// Type reads ColumnType.Other until a definition sets it.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register("Type", typeof(ColumnType), typeof(SwitcherButton), new UIPropertyMetadata(ColumnType.Other));
        /// <summary>
        /// Reads -1 until assigned.
        /// </summary>
        public static readonly DependencyProperty SwitcherNumProperty = DependencyProperty.Register("SwitcherNum", typeof(int), typeof(SwitcherButton), new UIPropertyMetadata(-1));
        /// <summary>
        /// Also reads -1 until assigned. It holds a single number, and AdditionalAudioNums holds
        /// any further ones.
        /// </summary>
        public static readonly DependencyProperty AudioNumProperty = DependencyProperty.Register("AudioNum", typeof(int), typeof(SwitcherButton), new UIPropertyMetadata(-1));
        public static readonly DependencyProperty InternalNameProperty = DependencyProperty.Register("InternalName", typeof(string), typeof(SwitcherButton), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DefaultLongNameProperty = DependencyProperty.Register("DefaultLongName", typeof(string), typeof(SwitcherButton), new UIPropertyMetadata(null));
        public static readonly DependencyProperty DefaultShortNameProperty = DependencyProperty.Register("DefaultShortName", typeof(string), typeof(SwitcherButton), new UIPropertyMetadata(null));
        /// <summary>
        /// IsGhosted defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsGhostedProperty = DependencyProperty.Register("IsGhosted", typeof(bool), typeof(SwitcherButton), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ResponseNameProperty = DependencyProperty.Register("ResponseName", typeof(string), typeof(SwitcherButton), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CommandNameProperty = DependencyProperty.Register("CommandName", typeof(string), typeof(SwitcherButton), new UIPropertyMetadata(null));
        /// <summary>
        /// Defaults to 0 until assigned.
        /// </summary>
        public static readonly DependencyProperty NumColumnsProperty = DependencyProperty.Register("NumColumns", typeof(int), typeof(SwitcherButton), new UIPropertyMetadata(0));
        public static readonly DependencyProperty DefaultAudioNameProperty = DependencyProperty.Register("DefaultAudioName", typeof(string), typeof(SwitcherButton), new UIPropertyMetadata(null));
        public static readonly DependencyProperty AliasProperty = DependencyProperty.Register("Alias", typeof(string), typeof(SwitcherButton), new PropertyMetadata(null));
        /// <summary>
        /// Does nothing beyond the base initialization.
        /// </summary>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
        }
        /// <summary>
        /// Sets the default value of the background of the SwitcherButton
        /// </summary>
        static SwitcherButton()
        {
            // Runs once, the first time the type is used, and changes the Background default for
            // SwitcherButton only. Application.Current must exist by then and must hold a
            // UIButtonBrush resource, because FindResource throws when the key cannot be found.
            // The brush is only a default value, so a local or styled Background still takes
            // precedence.
            BackgroundProperty.OverrideMetadata(typeof(SwitcherButton), new FrameworkPropertyMetadata((Brush)Application.Current.FindResource("UIButtonBrush")));
        }
        public SwitcherButton()
        {
            // Each button gets its own empty collection here, so adding a number to one button's
            // AdditionalAudioNums never changes another button's. Assigning the property later
            // replaces this collection.
            AdditionalAudioNums = new ObservableCollection<int>();
        }
        /// <summary>
        /// The Category and Description attributes only control how the property is listed in a
        /// designer's property grid. They have no effect at run time.
        /// </summary>
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public string InternalName
        {
            get
            {
                return (string)GetValue(InternalNameProperty);
            }
            set
            {
                SetValue(InternalNameProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public string DefaultLongName
        {
            get
            {
                return (string)GetValue(DefaultLongNameProperty);
            }
            set
            {
                SetValue(DefaultLongNameProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public string DefaultShortName
        {
            get
            {
                return (string)GetValue(DefaultShortNameProperty);
            }
            set
            {
                SetValue(DefaultShortNameProperty, value);
            }
        }
        /// <summary>
        /// DefaultAudioName and Alias have no Category or Description, so a property grid lists
        /// them under its default grouping.
        /// </summary>
        public string DefaultAudioName
        {
            get
            {
                return (string)GetValue(DefaultAudioNameProperty);
            }
            set
            {
                SetValue(DefaultAudioNameProperty, value);
            }
        }

        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public ColumnType Type
        {
            get
            {
                return (ColumnType)GetValue(TypeProperty);
            }
            set
            {
                SetValue(TypeProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public int SwitcherNum
        {
            get
            {
                return (int)GetValue(SwitcherNumProperty);
            }
            set
            {
                SetValue(SwitcherNumProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public int AudioNum
        {
            get
            {
                return (int)GetValue(AudioNumProperty);
            }
            set
            {
                SetValue(AudioNumProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public bool IsGhosted
        {
            get
            {
                return (bool)GetValue(IsGhostedProperty);
            }
            set
            {
                SetValue(IsGhostedProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public string ResponseName
        {
            get
            {
                return (string)GetValue(ResponseNameProperty);
            }
            set
            {
                SetValue(ResponseNameProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public string CommandName
        {
            get
            {
                return (string)GetValue(CommandNameProperty);
            }
            set
            {
                SetValue(CommandNameProperty, value);
            }
        }
        [Category("ZennoNia")]
        [Description("Switcher Definition")]
        public int NumColumns
        {
            get
            {
                return (int)GetValue(NumColumnsProperty);
            }
            set
            {
                SetValue(NumColumnsProperty, value);
            }
        }
        public string Alias
        {
            get
            {
                return (string)GetValue(AliasProperty);
            }
            set
            {
                SetValue(AliasProperty, value);
            }
        }
        public ObservableCollection<int> AdditionalAudioNums
        {
            get
            {
                // Returns whatever collection was last set, which is null if a caller assigned
                // null.
                return (ObservableCollection<int>)GetValue(AdditionalAudioNumsProperty);
            }
            set
            {
                SetValue(AdditionalAudioNumsProperty, value);
            }
        }
        /// <summary>
        /// A plain CLR property, not a dependency property, so it cannot be bound, styled or
        /// animated, and changing it raises no notification.
        /// </summary>
        public int Index { get; set; }
    }
}
