/*
 * Holds a two-axis scale factor, X and Y defaulting to 1, and a Lock flag defaulting to true, each
 * raising its own delegate on change. It serializes as "X,Y,Lock" and accepts either that or the
 * shorter "X,Y" form.
 */
using Framework.UI;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace Components.UI.VideoControls.PositioningData
{
    public class Scale : DependencyObject
    {
        public static readonly DependencyProperty XProperty = DependencyProperty.Register(nameof(X), typeof(double), typeof(Scale), new UIPropertyMetadata(1D, OnValueChanged));
        public static readonly DependencyProperty YProperty = DependencyProperty.Register(nameof(Y), typeof(double), typeof(Scale), new UIPropertyMetadata(1D, OnValueChanged));
        /// <summary>
        /// Lock shares the same change callback, so toggling it raises LockChanged just as X and Y
        /// raise their delegates.
        /// </summary>
        public static readonly DependencyProperty LockProperty = DependencyProperty.Register(nameof(Lock), typeof(bool), typeof(Scale), new UIPropertyMetadata(true, OnValueChanged));

        public EventHandler XChanged;
        public EventHandler YChanged;
        public EventHandler LockChanged;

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

        public bool Lock
        {
            get => (bool)GetValue(LockProperty);
            set => SetValue(LockProperty, value);
        }

        #endregion

        #region Handlers

        protected static void OnValueChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            if (o is Scale s)
                switch (e.Property)
                {
                    // The empty property pattern matches any non-null property; the when clause
                    // picks the branch by reference.
                    case { } when ReferenceEquals(e.Property, XProperty):
                        {
                            if (s is { XChanged: not null })
                                s.XChanged(s, EventArgs.Empty);
                            break;
                        }
                    case { } when ReferenceEquals(e.Property, YProperty):
                        {
                            if (s is { YChanged: not null })
                                s.YChanged(s, EventArgs.Empty);
                            break;
                        }
                    case { } when ReferenceEquals(e.Property, LockProperty) && s is { LockChanged: not null }:
                        s.LockChanged(s, EventArgs.Empty);
                        break;
                }
        }

        #endregion Handlers

        public Scale()
        {
        }
        public string GetSerialization()
        {
            // Lock is written with bool.ToString, giving True or False, for example
            // "1.5,1.5,True".
            return X.ToString(CultureInfo.InvariantCulture) + "," +
                   Y.ToString(CultureInfo.InvariantCulture) + "," +
             Lock.ToString();
        }
        public bool LoadSerialization(string serialization)
        {
            string[] cons = serialization.Split(',');
            if (cons.Count() < 2)
                return false;
            foreach (string con in cons)
                if (string.IsNullOrEmpty(con))
                    return false;
            // The third part is optional; bool.TryParse writes false on failure, so "2,2,yes" sets
            // Lock to false, while "2,2" leaves Lock as it was.
            if (cons.Count() >= 3)
            {
                bool l = true;
                bool.TryParse(cons[2], out l);
                // Lock is assigned before X and Y, so LockChanged fires first and its handler sees
                // the old scale values.
                Lock = l;
            }
            X = FixedConvert.ToDouble(cons[0]);
            Y = FixedConvert.ToDouble(cons[1]);
            return true;
        }
    }
}
