/*
 * Holds the bitmap text of the two stripes of one surface, each stored under the stripe name given
 * to the constructor. SetStripeBitmap stores text for a named stripe and reports whether it
 * changed, and GetStripeBitmap returns the text of the stripe that SelectedStripe names.
 * Disconnecting empties both bitmaps, and so does Reset while connected. Names are checked against
 * the first stripe before the second, so a name used for both only ever reaches the first.
 */
using Components.UI.Controls;
using Components.UI.Styles;
using Components.UI.Switcher.Entities;
using System.Collections.Generic;
using System.Text;

namespace Modules.UI
{
    public class GeminiSurface
    {
        public readonly string SurfaceName;

        /// <summary>
        /// The StringBuilder of each pair is emptied and refilled in place and is never replaced.
        /// </summary>
        Pair<string, StringBuilder> _stripeBitmap1st = null;
        Pair<string, StringBuilder> _stripeBitmap2nd = null;
        public string BitmapId { get; set; }
        public int StripeIndex { get; set; }
        public string SelectedStripe { get; set; }
        bool _connected = false;
        public bool Connected
        {
            get { return _connected; }
            // Setting false empties both bitmaps; setting true keeps whatever is stored.
            set
            {
                _connected = value;
                if (!_connected)
                {
                    _stripeBitmap1st.Second.Length = 0;
                    _stripeBitmap2nd.Second.Length = 0;
                }
            }
        }
        public GeminiSurface(string SurfName, string strip1st, string strip2nd)
        {
            SurfaceName = SurfName;
            _stripeBitmap1st = new Pair<string, StringBuilder>(strip1st, new StringBuilder());
            _stripeBitmap2nd = new Pair<string, StringBuilder>(strip2nd, new StringBuilder());
        }

        public string GetStripeBitmap()
        {
            var strip = SelectedStripe;
            if (_stripeBitmap1st.First.FastEquals(strip))
                return _stripeBitmap1st.Second.ToString();
            else if (_stripeBitmap2nd.First.FastEquals(strip))
                return _stripeBitmap2nd.Second.ToString();
            // A SelectedStripe matching neither stripe name yields an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Returns false only when the stripe's stored text already equals bitmap. A name matching
        /// neither stripe stores nothing but still returns true.
        /// </summary>
        public bool SetStripeBitmap(string strip, string bitmap)
        {
            if (_stripeBitmap1st.First.FastEquals(strip))
            {
                if (BitmapEquals(strip, bitmap))
                    return false;
                _stripeBitmap1st.Second.Length = 0;
                _stripeBitmap1st.Second.Append(bitmap);
            }
            else if (_stripeBitmap2nd.First.FastEquals(strip))
            {
                if (BitmapEquals(strip, bitmap))
                    return false;
                _stripeBitmap2nd.Second.Length = 0;
                _stripeBitmap2nd.Second.Append(bitmap);
            }
            return true;
        }

        public bool BitmapEquals(string strip, string bitmap)
        {
            if (_stripeBitmap1st.First.FastEquals(strip))
                return (_stripeBitmap1st.Second.ToString().FastEquals(bitmap));
            else if (_stripeBitmap2nd.First.FastEquals(strip))
                return (_stripeBitmap2nd.Second.ToString().FastEquals(bitmap));
            return false;
        }

        public List<string> GetStripes()
        {
            return new List<string> { _stripeBitmap1st.First, _stripeBitmap2nd.First };
        }

        public GeminiSurface CloneMe()
        {
            // MemberwiseClone copies shallowly, so the clone shares these StringBuilders, and a
            // later set or clear on either object shows in both.
            return (GeminiSurface)MemberwiseClone();
        }

        public void Reset()
        {
            if (_connected)
            {
                _stripeBitmap1st.Second.Length = 0;
                _stripeBitmap2nd.Second.Length = 0;
            }
        }
    }
}
