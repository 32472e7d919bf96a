using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Newtonsoft.Json;

namespace Modules2.Replay.WPF
{
    public partial class MainWindow
    {
        /// <summary>
        /// One cell of the tags grid: the tag it shows and how it is drawn. The styles are saved as
        /// JSON (TagsStyles.json, the zip export) through the colour strings, the underline flag,
        /// the font, size and alignment members; the brushes are built again from the strings.
        /// </summary>
        public class TagData : INotifyPropertyChanged
        {
            /// <summary>
            /// The theme's text and button brushes; a new cell starts with them.
            /// </summary>
            public static SolidColorBrush TextColorBase { get; set; } = Brushes.White;
            public static SolidColorBrush BackgroundColorBase { get; set; } = Brushes.Black;

            private TagItem m_TagItem;
            private SolidColorBrush m_TextColor;
            private SolidColorBrush m_BgColor;
            private TextDecorationCollection m_TextDecoration = new TextDecorationCollection();
            private double m_FontSize = 12.0;
            private FontStyle m_FontStyle = FontStyles.Normal;
            private FontWeight m_FontWeight = FontWeights.Normal;
            private double m_Height = double.NaN;
            private HorizontalAlignment m_HorizontalTextAlignment = HorizontalAlignment.Center;
            private VerticalAlignment m_VerticalTextAlignment = VerticalAlignment.Center;
            private double m_ColumnWidthForCerial = 1.0;

            public event PropertyChangedEventHandler PropertyChanged;

            public TagData()
            {
                m_TextColor = TextColorBase;
                m_BgColor = BackgroundColorBase;
            }

            public TagData(TagItem tag) : this()
            {
                m_TagItem = tag;
            }

            /// <summary>
            /// A copy of another cell: the same tag and the same style.
            /// </summary>
            public TagData(TagData other) : this()
            {
                if (other == null)
                    return;
                m_TagItem = other.m_TagItem;
                m_TextColor = other.m_TextColor;
                m_BgColor = other.m_BgColor;
                m_TextDecoration = other.m_TextDecoration;
                m_FontSize = other.m_FontSize;
                m_FontStyle = other.m_FontStyle;
                m_FontWeight = other.m_FontWeight;
                m_Height = other.m_Height;
                m_HorizontalTextAlignment = other.m_HorizontalTextAlignment;
                m_VerticalTextAlignment = other.m_VerticalTextAlignment;
                m_ColumnWidthForCerial = other.m_ColumnWidthForCerial;
            }

            [JsonIgnore]
            public TagItem TagItemFromCollection
            {
                get { return m_TagItem; }
                set { m_TagItem = value; OnPropertyChanged(nameof(TagItemFromCollection)); }
            }

            [JsonIgnore]
            public SolidColorBrush TextColor
            {
                get { return m_TextColor; }
                set { m_TextColor = value; OnPropertyChanged(nameof(TextColor)); OnPropertyChanged(nameof(TextColorStr)); }
            }

            [JsonIgnore]
            public SolidColorBrush BgColor
            {
                get { return m_BgColor; }
                set { m_BgColor = value; OnPropertyChanged(nameof(BgColor)); OnPropertyChanged(nameof(BgColorStr)); }
            }

            /// <summary>
            /// The text colour as "#AARRGGBB".
            /// </summary>
            public string TextColorStr
            {
                get { return ColorToString(m_TextColor); }
                set { TextColor = BrushFromString(value, TextColorBase); }
            }

            /// <summary>
            /// The button colour as "#AARRGGBB".
            /// </summary>
            public string BgColorStr
            {
                get { return ColorToString(m_BgColor); }
                set { BgColor = BrushFromString(value, BackgroundColorBase); }
            }

            [JsonIgnore]
            public TextDecorationCollection TextDecoration
            {
                get { return m_TextDecoration; }
                set { m_TextDecoration = value ?? new TextDecorationCollection(); OnPropertyChanged(nameof(TextDecoration)); OnPropertyChanged(nameof(Underline)); }
            }

            public bool Underline
            {
                get { return m_TextDecoration == TextDecorations.Underline; }
                set { TextDecoration = value ? TextDecorations.Underline : new TextDecorationCollection(); }
            }

            public double FontSize
            {
                get { return m_FontSize; }
                set { m_FontSize = value; OnPropertyChanged(nameof(FontSize)); }
            }

            public FontStyle FontStyle
            {
                get { return m_FontStyle; }
                set { m_FontStyle = value; OnPropertyChanged(nameof(FontStyle)); }
            }

            public FontWeight FontWeight
            {
                get { return m_FontWeight; }
                set { m_FontWeight = value; OnPropertyChanged(nameof(FontWeight)); }
            }

            /// <summary>
            /// The cell's text height; NaN until a row is resized.
            /// </summary>
            public double Height
            {
                get { return m_Height; }
                set { m_Height = value; OnPropertyChanged(nameof(Height)); }
            }

            public HorizontalAlignment HorizontalTextAlignment
            {
                get { return m_HorizontalTextAlignment; }
                set { m_HorizontalTextAlignment = value; OnPropertyChanged(nameof(HorizontalTextAlignment)); }
            }

            public VerticalAlignment VerticalTextAlignment
            {
                get { return m_VerticalTextAlignment; }
                set { m_VerticalTextAlignment = value; OnPropertyChanged(nameof(VerticalTextAlignment)); }
            }

            /// <summary>
            /// The star width of the cell's column, kept on the first row's cells when the styles
            /// are saved.
            /// </summary>
            public double ColumnWidthForCerial
            {
                get { return m_ColumnWidthForCerial; }
                set { m_ColumnWidthForCerial = value; }
            }

            private static string ColorToString(SolidColorBrush brush)
            {
                return (brush ?? Brushes.Transparent).Color.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            private static SolidColorBrush BrushFromString(string text, SolidColorBrush fallback)
            {
                if (string.IsNullOrEmpty(text))
                    return fallback;
                SolidColorBrush brush = new SolidColorBrush((Color)ColorConverter.ConvertFromString(text));
                brush.Freeze();
                return brush;
            }

            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
