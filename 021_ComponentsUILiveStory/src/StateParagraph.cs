/*
 * A document paragraph whose appearance follows its StateType flags and an interactive flag. The
 * constructor builds four styles and a command brush in the paragraph's own resources. Every
 * change to StateTypes or IsInteractive re-runs SyncStyle, which picks one style by flag priority,
 * overlays the command colour when interactive, and sets the margin. StartTime and EndTime are
 * carried for callers and play no part in styling.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Components.UI.LiveStory
{
    public class StateParagraph : Paragraph
    {
        private StateType _paraType;

        private bool _interactive;

        /// <summary>
        /// Setting this restyles the paragraph at once, so assigning flags after construction is
        /// enough to change its look.
        /// </summary>
        public StateType StateTypes
        {
            get => _paraType;
            set
            {
                _paraType = value;
                SyncStyle();
            }
        }

        public bool IsInteractive
        {
            get => _interactive;
            set
            {
                _interactive = value;
                SyncStyle();
            }
        }

        public double StartTime { get; set; } = double.MaxValue;
        public double EndTime { get; set; } = double.MaxValue;

        public StateParagraph() : base()
        {
            InitCommon();
        }

        private void InitCommon()
        {
            // Resources belong to each instance, and Resources.Add rejects a key already present.
            // This setup must therefore run once, from the constructor, before SyncStyle looks the
            // styles up by key.
            Resources.Add("ParaCommandColor", new SolidColorBrush(Color.FromRgb(0, 173, 238)));

            SolidColorBrush cueTitleColor = new SolidColorBrush(Color.FromRgb(255, 209, 62));
            FontStyle titleFont = FontStyles.Italic;

            SolidColorBrush cueColor = new SolidColorBrush(Color.FromRgb(240, 240, 240));

            // A hidden paragraph keeps its text in the document but draws it transparent at a 0.1
            // font size with no margin, so it takes almost no space and cannot be seen.
            Style hiddenStyle = new Style(typeof(StateParagraph));
            hiddenStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, Brushes.Transparent));
            hiddenStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, Brushes.Transparent));
            hiddenStyle.Setters.Add(new Setter(TextElement.FontSizeProperty, 0.1));
            hiddenStyle.Setters.Add(new Setter(
                Block.MarginProperty, new Thickness(0)));
            Resources.Add("ParaHiddenStyle", hiddenStyle);

            Style nameStyle = new Style(typeof(StateParagraph));
            nameStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, cueColor));
            nameStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, Brushes.Black));
            nameStyle.Setters.Add(new Setter(TextElement.FontStyleProperty, titleFont));
            nameStyle.Setters.Add(new Setter(
                Block.MarginProperty, new Thickness(0)));
            Resources.Add("ParaCueNameStyle", nameStyle);

            Style infoStyle = new Style(typeof(StateParagraph));
            infoStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, Brushes.Transparent));
            infoStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, cueTitleColor));
            infoStyle.Setters.Add(new Setter(TextElement.FontStyleProperty, titleFont));
            infoStyle.Setters.Add(new Setter(
                Block.MarginProperty, new Thickness(0)));
            Resources.Add("ParaInfoStyle", infoStyle);

            Style normalStyle = new Style(typeof(StateParagraph));
            normalStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, Brushes.Transparent));
            normalStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, Brushes.White));
            normalStyle.Setters.Add(new Setter(
                Block.MarginProperty, new Thickness(0)));
            Resources.Add("ParaNormalStyle", normalStyle);

            // Applies the style for the initial flag values once the resources exist.
            SyncStyle();
        }

        private void SyncStyle()
        {
            // Hidden flags take priority and return early. The margin below then keeps whatever
            // it held before.
            ClearValue(TextElement.ForegroundProperty);
            if (_paraType.HasFlag(StateType.ShowDescription) || _paraType.HasFlag(StateType.ShowSegment))
            {
                Style = (Style)Resources["ParaHiddenStyle"];
                return;
            }
            else if (_paraType.HasFlag(StateType.CueName))
            {
                Style = (Style)Resources["ParaCueNameStyle"];
            }
            else if (_paraType.HasFlag(StateType.Info) || _paraType.HasFlag(StateType.ShowTitle))
            {
                Style = (Style)Resources["ParaInfoStyle"];
            }
            else
            {
                Style = (Style)Resources["ParaNormalStyle"];
            }

            // Set as a local value, which outranks the style's foreground setter; the colour
            // therefore applies over any non-hidden style.
            if (_interactive && _paraType.HasFlag(StateType.Command))
            {
                Foreground = (Brush)Resources["ParaCommandColor"];
            }

            // Cue-name paragraphs get 8 units of space on every side; as a local value this
            // overrides the zero margin their style sets.
            if (this._paraType.HasFlag(StateType.CueName))
            {
                this.Margin = new Thickness(8);
            }
            else
            {
                this.Margin = new Thickness(0);
            }
        }
    }
}
