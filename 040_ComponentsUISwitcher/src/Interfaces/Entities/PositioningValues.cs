// The values of a placement (PositioningHandler, the row options and the session's <position> element).
using System;
using System.Globalization;
using System.Linq;

namespace Components.UI.Switcher.Interfaces.Entities
{
    /// <summary>
    /// A scale factor on each axis (1 is the source's own size). A value: default(Scale) is 0 by 0,
    /// so callers start from new Scale { Horizontoal = 1, Vertical = 1 }.
    /// </summary>
    public struct Scale : IEquatable<Scale>
    {
        public double Horizontoal { get; set; }

        public double Vertical { get; set; }

        public bool Equals(Scale other) => Horizontoal.Equals(other.Horizontoal) && Vertical.Equals(other.Vertical);

        public override bool Equals(object obj) => obj is Scale other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Horizontoal, Vertical);

        public static bool operator ==(Scale a, Scale b) => a.Equals(b);

        public static bool operator !=(Scale a, Scale b) => !a.Equals(b);

        public override string ToString() => $"{Horizontoal},{Vertical}";

        /// <summary>"Horizontoal,Vertical" in the invariant culture.</summary>
        public string GetSerialization() => PositioningSerialization.Join(Horizontoal, Vertical);

        public static bool TryParse(string serialization, out Scale value)
        {
            value = default(Scale);
            if (!PositioningSerialization.TrySplit(serialization, 2, out double[] v))
                return false;
            value = new Scale { Horizontoal = v[0], Vertical = v[1] };
            return true;
        }
    }

    /// <summary>A rotation about each axis, in degrees; default(Rotation) is none.</summary>
    public struct Rotation : IEquatable<Rotation>
    {
        public double X { get; set; }

        public double Y { get; set; }

        public double Z { get; set; }

        public bool Equals(Rotation other) => X.Equals(other.X) && Y.Equals(other.Y) && Z.Equals(other.Z);

        public override bool Equals(object obj) => obj is Rotation other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(X, Y, Z);

        public static bool operator ==(Rotation a, Rotation b) => a.Equals(b);

        public static bool operator !=(Rotation a, Rotation b) => !a.Equals(b);

        public override string ToString() => $"{X},{Y},{Z}";

        /// <summary>"X,Y,Z" in the invariant culture.</summary>
        public string GetSerialization() => PositioningSerialization.Join(X, Y, Z);

        public static bool TryParse(string serialization, out Rotation value)
        {
            value = default(Rotation);
            if (!PositioningSerialization.TrySplit(serialization, 3, out double[] v))
                return false;
            value = new Rotation { X = v[0], Y = v[1], Z = v[2] };
            return true;
        }
    }

    /// <summary>
    /// The crop of each edge, in percent of the picture, and the softness of the cropped edge;
    /// default(Crop) crops nothing.
    /// </summary>
    public struct Crop : IEquatable<Crop>
    {
        public double Left { get; set; }

        public double Top { get; set; }

        public double Right { get; set; }

        public double Bottom { get; set; }

        public double Feather { get; set; }

        public bool Equals(Crop other) =>
            Left.Equals(other.Left) && Top.Equals(other.Top) && Right.Equals(other.Right) && Bottom.Equals(other.Bottom) && Feather.Equals(other.Feather);

        public override bool Equals(object obj) => obj is Crop other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Left, Top, Right, Bottom, Feather);

        public static bool operator ==(Crop a, Crop b) => a.Equals(b);

        public static bool operator !=(Crop a, Crop b) => !a.Equals(b);

        public override string ToString() => $"{Left},{Top},{Right},{Bottom},{Feather}";

        /// <summary>"Left,Top,Right,Bottom,Feather" in the invariant culture.</summary>
        public string GetSerialization() => PositioningSerialization.Join(Left, Top, Right, Bottom, Feather);

        /// <summary>Reads four or five values (an older crop has no feather, which is then 0).</summary>
        public static bool TryParse(string serialization, out Crop value)
        {
            value = default(Crop);
            if (!PositioningSerialization.TrySplit(serialization, 4, out double[] v))
                return false;
            value = new Crop { Left = v[0], Top = v[1], Right = v[2], Bottom = v[3], Feather = v.Length > 4 ? v[4] : 0 };
            return true;
        }
    }

    /// <summary>The comma-separated form of the placement values.</summary>
    internal static class PositioningSerialization
    {
        public static string Join(params double[] values) =>
            string.Join(",", values.Select(v => v.ToString("R", CultureInfo.InvariantCulture)));

        /// <summary>At least <paramref name="count"/> numbers, each in the invariant culture; false otherwise.</summary>
        public static bool TrySplit(string serialization, int count, out double[] values)
        {
            values = null;
            if (string.IsNullOrEmpty(serialization))
                return false;
            string[] fields = serialization.Split(',');
            if (fields.Length < count)
                return false;
            var parsed = new double[fields.Length];
            for (int i = 0; i < fields.Length; i++)
            {
                if (!double.TryParse(fields[i], NumberStyles.Float, CultureInfo.InvariantCulture, out parsed[i]))
                    return false;
            }
            values = parsed;
            return true;
        }
    }
}
