/*
 * A text run whose appearance and script position follow its StateType flags. It builds its styles
 * in its own resources at construction and restyles whenever RunTypes, ParseError or IsInteractive
 * changes. Interactive command runs turn red on a parse error and blue otherwise.
 * GetScriptPosition turns the run's on-screen rectangle into one vertical value that also advances
 * with horizontal position along the line. Commands and DatalinkPairs carry data attached to the
 * run for other code.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using Components.UI.Macros;
using Components.UI.Shortcuts;
using Processing.FuzzyCommands.CLR;

namespace Components.UI.LiveStory
{
    public class StateRun : Run
    {
        public EventHandler StateChanged;
        /// <summary>
        /// Start empty rather than null, so callers can add entries directly.
        /// </summary>
        public List<AutomationCommand> Commands { get; set; } = new List<AutomationCommand>();
        public Dictionary<string, string> DatalinkPairs = new Dictionary<string, string>();

        public double StartTime { get; set; } = double.MaxValue;
        public double EndTime { get; set; } = double.MaxValue;

        private StateType _runTypes;

        private bool _parseError;

        private bool _interactive;

        public StateType RunTypes
        {
            get => _runTypes;
            set
            {
                _runTypes = value;
                SyncStyle();
            }
        }

        public bool ParseError
        {
            get => _parseError;
            set
            {
                _parseError = value;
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

        public StateRun() : base()
        {
            InitCommon();
        }

        public StateRun(string text, bool interactive = false) : base(text)
        {
            // Assigned to the field, not the property, so styling runs once in InitCommon after
            // the styles exist rather than before.
            _interactive = interactive;
            InitCommon();
        }

        /// <summary>
        /// The base constructor places the run at insertionPosition; styling is applied afterwards.
        /// </summary>
        public StateRun(string text, TextPointer insertionPosition, bool interactive = false) : base(text, insertionPosition)
        {
            _interactive = interactive;
            InitCommon();
        }

        private void InitCommon()
        {
            Resources.Add("CommandColor", new SolidColorBrush(Color.FromRgb(0, 173, 238)));

            SolidColorBrush cueTitleColor = new SolidColorBrush(Color.FromRgb(255, 209, 62));
            FontStyle titleFont = FontStyles.Italic;

            SolidColorBrush cueColor = new SolidColorBrush(Color.FromRgb(240, 240, 240));

            Style hiddenStyle = new Style(typeof(StateRun));
            hiddenStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, Brushes.Transparent));
            hiddenStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, Brushes.Transparent));
            hiddenStyle.Setters.Add(new Setter(TextElement.FontSizeProperty, 0.1));
            Resources.Add("HiddenStyle", hiddenStyle);

            Style nameStyle = new Style(typeof(StateRun));
            nameStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, cueColor));
            nameStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, Brushes.Black));
            nameStyle.Setters.Add(new Setter(TextElement.FontStyleProperty, titleFont));
            Resources.Add("CueNameStyle", nameStyle);

            Style infoStyle = new Style(typeof(StateRun));
            infoStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, Brushes.Transparent));
            infoStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, cueTitleColor));
            infoStyle.Setters.Add(new Setter(TextElement.FontStyleProperty, titleFont));
            Resources.Add("InfoStyle", infoStyle);

            Style normalStyle = new Style(typeof(StateRun));
            normalStyle.Setters.Add(new Setter(TextElement.BackgroundProperty, Brushes.Transparent));
            normalStyle.Setters.Add(new Setter(TextElement.ForegroundProperty, Brushes.White));
            Resources.Add("NormalStyle", normalStyle);

            SyncStyle();
        }

        /// <summary>
        /// Returns the vertical position of the run's first character. It is nudged by cue type,
        /// then advanced by part of a line height in proportion to how far across the page the
        /// character ends. Example: Top 100, Height 20, Right 300, pageWidth 600 gives 100 + 20 ×
        /// 0.5 = 110.
        /// </summary>
        public double GetScriptPosition(double pageWidth)
        {
            // A run with no content position yields 0.
            if (ContentStart == null)
                return 0.0f;
            var rect = ContentStart.GetCharacterRect(LogicalDirection.Forward);

            // Bias up & down depending on the cue type
            if (_runTypes.HasFlag(StateType.ShowDescription))
            {
                // Moving Y shifts Top but leaves Height and Right alone, so a description at Top
                // 100 with Height 20 is measured from 110, and then 110 + 20 × fraction.
                rect.Y += rect.Height / 2.0f;
            }
            else if (_runTypes.HasFlag(StateType.ShowTitle))
            {
                // A title is lifted by a third of its height, e.g. Top 90 with Height 20 becomes
                // about 83.3.
                rect.Y -= rect.Height / 3.0f;
            }

            double result = rect.Top;
            // With a page 10 units wide or less, the horizontal term is skipped and Top is
            // returned as it is, which also avoids dividing by a zero or tiny width.
            if (pageWidth > 10.0f)
            {
                double nPoint = rect.Height;
                // For right-to-left text the distance is measured from the right page edge, so the
                // fraction still grows along the reading direction. Right 150 on a 600-wide page
                // gives 0.25 left-to-right and 0.75 right-to-left.
                double nOffset = ((this.FlowDirection == FlowDirection.RightToLeft ? pageWidth - rect.Right : rect.Right) / pageWidth);
                double newoffset = ((double)nPoint) * nOffset;
                result = rect.Top + newoffset;
            }

            return result;
        }

        private void SyncStyle()
        {
            // Clears a red or blue colour set on an earlier pass, so the new style's foreground
            // shows again.
            ClearValue(TextElement.ForegroundProperty);
            // Priority is hidden, then cue name, then info or title, then normal. Hidden runs
            // return before the colour overlay below.
            if (_runTypes.HasFlag(StateType.ShowDescription) || _runTypes.HasFlag(StateType.ShowSegment))
            {
                Style = (Style)Resources["HiddenStyle"];
                return;
            }
            else if (_runTypes.HasFlag(StateType.CueName))
            {
                Style = (Style)Resources["CueNameStyle"];
            }
            else if (_runTypes.HasFlag(StateType.Info) || _runTypes.HasFlag(StateType.ShowTitle))
            {
                Style = (Style)Resources["InfoStyle"];
            }
            else
            {
                Style = (Style)Resources["NormalStyle"];
            }

            // Only interactive command runs get a local foreground, and a parse error takes
            // precedence over the command colour.
            if (_interactive && _runTypes.HasFlag(StateType.Command))
            {
                if (ParseError)
                {
                    Foreground = Brushes.Red;
                }
                else
                {
                    Foreground = (Brush)Resources["CommandColor"];
                }
            }
        }
    }
}
