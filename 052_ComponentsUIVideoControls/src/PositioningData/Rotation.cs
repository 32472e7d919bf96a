/*
 * Holds a rotation as three angles, X, Y and Z, each a dependency property defaulting to 0, with a
 * per-axis delegate raised on change and an "X,Y,Z" string form for saving and restoring.
 */
using Framework.UI;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Components.UI.VideoControls.PositioningData
{
    public class Rotation : DependencyObject
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register(nameof(X), typeof(double), typeof(Rotation), new UIPropertyMetadata(0D, OnValueChanged));
        public static readonly DependencyProperty YProperty = DependencyProperty.Register(nameof(Y), typeof(double), typeof(Rotation), new UIPropertyMetadata(0D, OnValueChanged));
        public static readonly DependencyProperty ZProperty = DependencyProperty.Register(nameof(Z), typeof(double), typeof(Rotation), new UIPropertyMetadata(0D, OnValueChanged));

        /// <summary>
        /// Plain delegate fields, not events; OnValueChanged calls the one matching the changed
        /// axis with the Rotation as sender.
        /// </summary>
        public EventHandler XChanged;
        public EventHandler YChanged;
        public EventHandler ZChanged;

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

        public double Z
        {
            get => (double)GetValue(ZProperty);
            set => SetValue(ZProperty, value);
        }

        #endregion Attributes

        #region Handlers
        /// <summary>
        /// The changed property is matched by reference against the three registered properties;
        /// WPF only calls this when the value actually changes, so equal assignments raise nothing.
        /// </summary>
        protected static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is Rotation r)
            {
                if (ReferenceEquals(e.Property,XProperty))
                {
                    if (r is {XChanged: not null })
                        r.XChanged(r, EventArgs.Empty);
                }
                else if (ReferenceEquals(e.Property,YProperty))
                {
                    if (r is {YChanged: not null })
                        r.YChanged(r, EventArgs.Empty);
                }
                else if (ReferenceEquals(e.Property, ZProperty) && r is {ZChanged: not null })
                    r.ZChanged(r, EventArgs.Empty);
            }
        }
        #endregion Handlers

        public Rotation()
        {
        }
        /// <summary>
        /// Produces "X,Y,Z" using the invariant culture's number format.
        /// </summary>
        public string GetSerialization()
        {
            return X.ToString(CultureInfo.InvariantCulture) + "," +
                   Y.ToString(CultureInfo.InvariantCulture) + "," +
                   Z.ToString(CultureInfo.InvariantCulture);
        }
        public bool LoadSerialization(string serialization)
        {
            // Example: "0,90,180" sets X 0, Y 90, Z 180. Fewer than three parts or any empty part,
            // such as "0,,180", returns false before anything is assigned; non-empty parts past
            // the third are ignored.
            string[] cons = serialization.Split(',');
            if (cons.Count() < 3)
                return false;
            foreach (string con in cons)
                if (string.IsNullOrEmpty(con))
                    return false;
            // Axes are set X, Y, Z, so their delegates fire in that order and earlier handlers see
            // later axes still at their old values.
            X = FixedConvert.ToDouble(cons[0]);
            Y = FixedConvert.ToDouble(cons[1]);
            Z = FixedConvert.ToDouble(cons[2]);
            return true;
        }
    }
}
