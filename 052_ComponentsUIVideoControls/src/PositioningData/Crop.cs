/*
 * Holds a crop rectangle as four edge values, Left, Top, Right and Bottom, each a dependency
 * property defaulting to 0. A shared change callback raises the matching per-edge delegate, and
 * the values can be written as and read from a comma-separated string.
 */
using Framework.UI;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Components.UI.VideoControls.PositioningData
{
    public class Crop : DependencyObject
    {
        public static readonly DependencyProperty LeftProperty = DependencyProperty.Register(nameof(Left), typeof(double), typeof(Crop), new UIPropertyMetadata(0D, OnValueChanged));
        public static readonly DependencyProperty TopProperty = DependencyProperty.Register(nameof(Top), typeof(double), typeof(Crop), new UIPropertyMetadata(0D, OnValueChanged));
        public static readonly DependencyProperty RightProperty = DependencyProperty.Register(nameof(Right), typeof(double), typeof(Crop), new UIPropertyMetadata(0D, OnValueChanged));
        public static readonly DependencyProperty BottomProperty = DependencyProperty.Register(nameof(Bottom), typeof(double), typeof(Crop), new UIPropertyMetadata(0D, OnValueChanged));

        /// <summary>
        /// Plain delegate fields rather than events; OnValueChanged invokes the one for the edge
        /// whose value changed, with the Crop as sender.
        /// </summary>
        public EventHandler LeftChanged;
        public EventHandler TopChanged;
        public EventHandler RightChanged;
        public EventHandler BottomChanged;

        #region Attributes

        public double Left
        {
            get => (double)GetValue(LeftProperty);
            set => SetValue(LeftProperty, value);
        }

        public double Top
        {
            get => (double)GetValue(TopProperty);
            set => SetValue(TopProperty, value);
        }

        public double Right
        {
            get => (double)GetValue(RightProperty);
            set => SetValue(RightProperty, value);
        }

        public double Bottom
        {
            get => (double)GetValue(BottomProperty);
            set => SetValue(BottomProperty, value);
        }

        #endregion

        #region Handlers

        /// <summary>
        /// WPF calls this only when the effective value actually changes, so setting an edge to its
        /// current value raises nothing; a delegate left null is skipped.
        /// </summary>
        protected static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is Crop c)
            {
                if (ReferenceEquals(e.Property, LeftProperty))
                {
                    if (c is { LeftChanged: not null })
                        c.LeftChanged(c, EventArgs.Empty);
                }
                else if (ReferenceEquals(e.Property, TopProperty))
                {
                    if (c is { TopChanged: not null })
                        c.TopChanged(c, EventArgs.Empty);
                }
                else if (ReferenceEquals(e.Property, RightProperty))
                {
                    if (c is { RightChanged: not null })
                        c.RightChanged(c, EventArgs.Empty);
                }
                else if (ReferenceEquals(e.Property, BottomProperty) && c is { BottomChanged: not null })
                    c.BottomChanged(c, EventArgs.Empty);
            }
        }
        #endregion

        public Crop()
        {
        }

        /// <summary>
        /// Produces "Left,Top,Right,Bottom" using the invariant culture, so the output does not
        /// depend on the current culture's decimal separator.
        /// </summary>
        public string GetSerialization()
        {
            return Left.ToString(CultureInfo.InvariantCulture) + "," +
                   Top.ToString(CultureInfo.InvariantCulture) + "," +
                   Right.ToString(CultureInfo.InvariantCulture) + "," +
                   Bottom.ToString(CultureInfo.InvariantCulture);
        }
        public bool LoadSerialization(string serialization)
        {
            // Example: "10,20,30,40" sets Left 10, Top 20, Right 30, Bottom 40. Fewer than four
            // parts, or any empty part including a trailing one as in "10,20,30,40,", returns
            // false before any value is touched; non-empty parts after the fourth are ignored. A
            // null string throws.
            string[] cons = serialization.Split(',');
            if (cons.Count() < 4)
                return false;
            foreach (string con in cons)
                if (string.IsNullOrEmpty(con))
                    return false;
            // Edges are assigned in this order, so each changed delegate fires in turn and a Left
            // handler still sees the old Top, Right and Bottom.
            Left = FixedConvert.ToDouble(cons[0]);
            Top = FixedConvert.ToDouble(cons[1]);
            Right = FixedConvert.ToDouble(cons[2]);
            Bottom = FixedConvert.ToDouble(cons[3]);
            return true;
        }
    }
}
