/*
 * Holds a two-dimensional position, X and Y, as dependency properties defaulting to 0, raising
 * XChanged or YChanged when either value changes, and converts it to and from an "X,Y" string.
 */
using Framework.UI;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Components.UI.VideoControls.PositioningData
{
        public class Position : DependencyObject
        {
            public static readonly DependencyProperty XProperty = DependencyProperty.Register(nameof(X), typeof(double), typeof(Position), new UIPropertyMetadata(0D, OnValueChanged));
            public static readonly DependencyProperty YProperty = DependencyProperty.Register(nameof(Y), typeof(double), typeof(Position), new UIPropertyMetadata(0D, OnValueChanged));

        #region Attributes

        public double X
            {
                get => (double)GetValue(XProperty);
                set => SetValue(XProperty, value);
            }

            public double Y
            {
                get => (double)GetValue(YProperty);
                set => SetValue(YProperty, value);
            }
            /// <summary>
            /// Plain delegate fields invoked by OnValueChanged with the Position as sender; a null
            /// field is skipped.
            /// </summary>
            public EventHandler XChanged;
            public EventHandler YChanged;

            #endregion Attributes

            #region Handlers

            /// <summary>
            /// Runs only when a value really changes, so setting X to its current value raises
            /// nothing.
            /// </summary>
            protected static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
            {
                if (o is Position p)
                {
                    if (ReferenceEquals(e.Property, XProperty))
                    {
                        if (p is {XChanged: not null })
                            p.XChanged(p, EventArgs.Empty);
                    } else if (ReferenceEquals(e.Property, YProperty))
                    {
                        if (p is {YChanged: not null })
                            p.YChanged(p, EventArgs.Empty);
                    }
                }
            }

            #endregion Handlers

            public Position()
            {
            }
            /// <summary>
            /// Produces "X,Y" using the invariant culture's number format.
            /// </summary>
            public string GetSerialization()
            {
                return X.ToString(CultureInfo.InvariantCulture) + "," +
                       Y.ToString(CultureInfo.InvariantCulture);
            }
            public bool LoadSerialization(string serialization)
            {
                // Example: "5,-3" sets X 5 then Y -3. Fewer than two parts or any empty part
                // returns false with nothing set; extra non-empty parts are ignored, so "5,-3,9"
                // also succeeds.
                string[] cons = serialization.Split(',');
                if (cons.Count() < 2)
                    return false;
                foreach (string con in cons)
                    if (string.IsNullOrEmpty(con))
                        return false;
                // X is set before Y, so an XChanged handler still sees the old Y.
                X = FixedConvert.ToDouble(cons[0]);
                Y = FixedConvert.ToDouble(cons[1]);
            return true;
            }
        }
}
