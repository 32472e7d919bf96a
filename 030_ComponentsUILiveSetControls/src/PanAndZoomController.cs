/*
 * Constrains and converts pan and zoom for an 800 by 450 sample preview. SetLiveSetInfo loads zoom
 * limits, start and end offsets and mode flags from a config, or defaults when it is null, and
 * every other method reads that shared state. CoerceScale clamps zoom, CoerceOffset fixes a pixel
 * offset, and ConvertScale and ConvertOffset map between scale and a 0–1 zoom position and between
 * pixel offsets and a normalized offset. Holosets are left unrestricted. Sets without Live Set 3
 * features follow a path from StartOffset to EndOffset as zoom grows. Other sets are centred below
 * version 5 and otherwise freely panned within bounds.
 */
using Components.UI.LiveSetControls.Entities;
using Components.UI.VideoControls.Interfaces;
using System;
using System.Windows;
using Point = System.Windows.Point;
using OffsetPoint = Components.UI.VideoControls.Interfaces.Point;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// The PanAndZoomController class handles computations needed to constrain pan and zoom when dragging and zooming
    /// the sample preview.
    /// </summary>
    public class PanAndZoomController : IPanAndZoomController
    {
        public const double DefaultMaximumScale = 5.0;
        /// <summary>
        /// The 16/9 factor sets the horizontal reach of ConvertOffset's normalized offsets;
        /// vertically it uses 1.
        /// </summary>
        public const double WidthAspectRatio    = 16.0 / 9.0;
        public const double HeightAspectRatio   = 1.0;
        public const double PreviewWidth        = 800.0;
        public const double PreviewHeight       = 450.0;

        public PanAndZoomController()
          : base()
        {
            // A null config gives version "1.0", zoom from 1 to 5, no offsets and both flags
            // false.
            SetLiveSetInfo(null);
        }

        public string Version { get; set; }
        public double MinimumZoom { get; set; }
        public double MaximumZoom { get; set; }
        public Point? StartOffset { get; set; }
        public Point? EndOffset { get; set; }
        public bool HasLiveSet3Features { get; set; }
        public bool IsHoloset { get; set; }

        /// <summary>
        /// Call this whenever the active set changes, because coercion and conversion read the
        /// limits and flags stored here.
        /// </summary>
        public void SetLiveSetInfo(LiveSetConfig info)
        {
            Version         = info == null ? "1.0" : info.Version;
            MinimumZoom     = info == null || info.UI == null ? 1.0 : info.UI.StartScale;
            MaximumZoom     = info == null ? DefaultMaximumScale : info.Details.Settings.MaxScale;
            StartOffset     = info == null || info.UI == null ? (Point?) null : info.UI.StartOffset;
            EndOffset       = info == null || info.UI == null ? (Point?) null : info.UI.EndOffset;
            HasLiveSet3Features = info != null && info.HasLiveSet3Features;
            IsHoloset       = info != null && info.IsHoloset;
        }

        /// <summary>
        /// The maximum is checked first and the first matching bound wins; returns true only when
        /// scale was changed.
        /// </summary>
        public bool CoerceScale(ref double scale)
        {
            if( scale > MaximumZoom )
            {
                scale = MaximumZoom;
                return true;
            }

            if( scale < MinimumZoom )
            {
                scale = MinimumZoom;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when the offset was clamped or, for pre-5 Live Set 3 sets, recentred; a
        /// Holoset returns false and keeps its offset.
        /// </summary>
        public bool CoerceOffset(double scale, ref double offsetX, ref double offsetY)
        {
            if( IsHoloset )
                return false;

            var offsetChanged = false;

            if( !HasLiveSet3Features )
            {
                var pos = ConvertScale(scale, false);
                var minScale = MinimumZoom;
                var maxScale = MaximumZoom;

                var startOffset = StartOffset ?? new Point();
                var endOffset   = EndOffset ?? startOffset;

                // The path point is StartOffset plus pos times the distance to EndOffset; pos is
                // ConvertScale's 0 at minimum zoom and 1 at maximum zoom.
                var testX = -( ( startOffset.X + pos * ( endOffset.X - startOffset.X ) ) / scale );
                var testY = -( ( startOffset.Y + pos * ( endOffset.Y - startOffset.Y ) ) / scale);

                var coerced = ConvertOffset(new OffsetPoint(testX, testY), scale, true);
                // The incoming offsets are replaced here, but only the clamping below sets the
                // return value.
                offsetX = coerced.X;
                offsetY = coerced.Y;
            }
            else if( !Double.TryParse(Version, out double version) || version < 5.0 ) // Coerce legacy Live Sets; Live Set 3 allows unrestricted pan
            {
                // This centres the zoomed preview; at scale 2 the offset is (-400, -225).
                offsetX = -( scale - 1 ) * PreviewWidth / 2;
                offsetY = -( scale - 1 ) * PreviewHeight / 2;
                return true;
            }

            // Keeps the scaled preview covering the view: offsetX stays within [width −
            // width·scale, 0], so at scale 2 it ranges from -800 to 0.
            var width = PreviewWidth;
            var actualWidth = width * scale;
            if( offsetX > 0 )
            {
                offsetX = 0;
                offsetChanged = true;
            }
            else if( offsetX + actualWidth < width )
            {
                offsetX = width - actualWidth;
                offsetChanged = true;
            }
            var height = PreviewHeight;
            var actualHeight = height * scale;
            if( offsetY > 0 )
            {
                offsetY = 0;
                offsetChanged = true;
            }
            else if( offsetY + actualHeight < height )
            {
                offsetY = height - actualHeight;
                offsetChanged = true;
            }
            return offsetChanged;
        }

        /// <summary>
        /// With zoom limits 1 and 5, compensation is 0.8; forward maps scale 1 to 0 and 5 to 1, and
        /// reverse maps those positions back to scale.
        /// </summary>
        public double ConvertScale(double scale, bool reverse)
        {
            var maxScale = MaximumZoom;
            var minScale = MinimumZoom;
            var compensation = ( maxScale - minScale ) / maxScale;

            if( reverse )
                return minScale / ( 1 - scale * compensation );

            return ( scale - minScale ) / ( scale * compensation );
        }

        public OffsetPoint ConvertOffset(OffsetPoint offset, double scale, bool reverse)
        {
            // For some reason WPF fails to call CoerceOffset when Live Set is a Holoset, so we need this validation
            // here to avoid unnecesary errors
            if( !IsHoloset && scale <= 1 )
                return new OffsetPoint(0, 0);

            try
            {
                if( !HasLiveSet3Features )
                {
                    var pos = ConvertScale(scale, false);
                    var minScale = MinimumZoom;
                    var maxScale = MaximumZoom;
                    var origin = StartOffset ?? new Point();
                    var destination = EndOffset ?? origin;

                    // Forward conversion without Live Set 3 features ignores the given offset and
                    // returns the path point for this scale.
                    if( !reverse )
                        return new OffsetPoint(origin.X + ( destination.X - origin.X ) * pos, origin.Y + ( destination.Y - origin.Y ) * pos);

                    var offsetX = -( ( origin.X + pos * ( destination.X - origin.X ) ) / scale );
                    var offsetY = -( ( origin.Y + pos * ( destination.Y - origin.Y ) ) / scale );
                    offset = new OffsetPoint(offsetX, offsetY);
                }

                var widthCorrection = 0.0;
                var sizeCorrection = 0.0;
                widthCorrection = WidthAspectRatio * ( scale - 1 ) / scale;
                sizeCorrection = ( scale - 1 ) * PreviewWidth / 2;
                // At scale 2, widthCorrection is 8/9 and sizeCorrection 400, so a pixel X of -400
                // (centred) maps to 0, 0 maps to -8/9 and -800 to 8/9; reverse inverts this.
                var x = !reverse ? -( offset.X + sizeCorrection ) * ( widthCorrection / sizeCorrection ) : 
                                   widthCorrection == 0 ? 0 : -( ( offset.X + widthCorrection ) * sizeCorrection / widthCorrection );

                var heightCorrection = 1 * ( scale - 1 ) / scale;
                sizeCorrection = ( scale - 1 ) * PreviewHeight / 2;
                var y = !reverse ? -( offset.Y + sizeCorrection ) * ( heightCorrection / sizeCorrection ) :
                                   heightCorrection == 0 ? 0 : -( ( offset.Y + heightCorrection ) * sizeCorrection / heightCorrection );

                return new OffsetPoint(x, y);
            }
            catch
            {
                // Any exception during conversion yields a zero offset.
                return new OffsetPoint(0, 0);
            }
        }
    }
}
