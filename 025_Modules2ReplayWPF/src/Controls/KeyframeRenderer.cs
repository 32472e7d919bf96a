/*
 * Image control that draws keyframe markers into a Bgra32 WriteableBitmap, one pixel column at a
 * time. SetKf, ClearKf and ClearAll only build pixel buffers and queue them as KfViewDelta items
 * in changes. The bitmap is written only by the CompositionTarget.Rendering handler, which runs
 * each frame while the control is loaded, flushes the queue and writes each delta under lockObj.
 * The bitmap is created on load or on Resize, and any delta flushed while no bitmap exists is
 * dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Framework.UI;

namespace Modules2.Replay.WPF.Controls
{
    public sealed class KeyframeRenderer : Image
    {
        /// <summary>
        /// Hides the base setter, so code typed as this class can read Stretch but not change it,
        /// and the None set by the constructors stays in place.
        /// </summary>
        public new Stretch Stretch => base.Stretch;
        private WriteableBitmap source;
        private object lockObj = new object();
        private readonly ToiletQueue<KfViewDelta> changes = new ToiletQueue<KfViewDelta>();

        public KeyframeRenderer()
            : base()
        {
            base.Stretch = Stretch.None;
            Loaded += KeyframeRenderer_Loaded;
            HorizontalAlignment = HorizontalAlignment.Left;
            Unloaded += KeyframeRenderer_Unloaded;
        }

        public KeyframeRenderer(int width, int height)
            : base()
        {
            Width = width;
            Height = height;
            base.Stretch = Stretch.None;
            Loaded += KeyframeRenderer_Loaded;
            HorizontalAlignment = HorizontalAlignment.Left;
            Unloaded += KeyframeRenderer_Unloaded;
        }

        private void KeyframeRenderer_Unloaded(object sender, RoutedEventArgs e)
        {
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
        }

        private void KeyframeRenderer_Loaded(object sender, RoutedEventArgs e)
        {
            // Pending changes are drained on every frame while the control is loaded.
            CompositionTarget.Rendering -= CompositionTarget_Rendering;
            // The removal just above keeps a single subscription even if Loaded is raised more
            // than once.
            CompositionTarget.Rendering += CompositionTarget_Rendering;
            try
            {
                if (Width <= 0 || Height <= 0)
                {
                    return;
                }
                lock (lockObj)
                {
                    // At 96 dpi, one bitmap pixel equals one device-independent unit. The lock
                    // keeps this swap from interleaving with the Rendering handler's writes.
                    source = new WriteableBitmap((int)Width, (int)Height, 96, 96, PixelFormats.Bgra32, null);
                    Source = source;
                }
            }
            catch
            { }
        }

        public void Resize(int width, int height)
        {
            Width = width;
            Height = height;

            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            lock (lockObj)
            {
                // The clear is queued with the new size, and on the next frame it is written to
                // the new bitmap.
                this.ClearAll();
                source = new WriteableBitmap((int)Width, (int)Height, 96, 96, PixelFormats.Bgra32, null);
                Source = source;
            }
        }

        /// <summary>
        /// index is the column and lnh sets the marker height. Pixels whose byte offset is above (h
        /// - lnh) * 4 get the colour, so with h 20 and lnh 8, rows 13 to 19 are coloured (seven
        /// pixels) and the rest of the column is made transparent.
        /// </summary>
        public void SetKf(int index, Color color, int lnh)
        {
            var h = (int)Height;
            byte[] buffer = new byte[h * 4];

            for (int i = 0; i < h * 4; i += 4)
            {
                buffer[i] = 0;           // blue
                buffer[i + 1] = 0; // green
                buffer[i + 2] = 0;// red
                buffer[i + 3] = 0;     // alpha
                if (i > (h - lnh) * 4)
                {
                    buffer[i] = color.B;           // blue
                    buffer[i + 1] = color.G; // green
                    buffer[i + 2] = color.R;// red
                    buffer[i + 3] = color.A;     // alpha
                }
            }

            // The rectangle is one pixel wide, so the stride is one pixel of 4 bytes.
            KfViewDelta change = new KfViewDelta(new Int32Rect(index, 0, 1, h), buffer, 4);
            EnqueueChange(change);
        }

        /// <summary>
        /// Overwrites the whole column with transparent pixels, which erases a marker of any
        /// height.
        /// </summary>
        public void ClearKf(int index)
        {
            var h = (int)Height;
            byte[] buffer = new byte[h * 4];

            for (int i = 0; i < h * 4; i += 4)
            {
                buffer[i] = 0;           // blue
                buffer[i + 1] = 0; // green
                buffer[i + 2] = 0;// red
                buffer[i + 3] = 0;     // alpha
            }

            KfViewDelta change = new KfViewDelta(new Int32Rect(index, 0, 1, h), buffer, 4);
            EnqueueChange(change);
        }

        public void ClearAll()
        {
            // Covers the whole bitmap with transparent pixels, using a stride of one full row, w *
            // 4 bytes.
            var w = (int)Width;
            var h = (int)Height;
            byte[] buffer = new byte[w * h * 4];

            for (int i = 0; i < w * h * 4; i += 4)
            {
                buffer[i] = 0;           // blue
                buffer[i + 1] = 0; // green
                buffer[i + 2] = 0;// red
                buffer[i + 3] = 0;     // alpha
            }

            KfViewDelta change = new KfViewDelta(new Int32Rect(0, 0, w, h), buffer, w * 4);
            EnqueueChange(change);
        }

        public void EnqueueChange(KfViewDelta change)
        {
            // Only queues the change, which is written on the next rendering frame while the
            // control is loaded.
            changes.Enqueue(change);
        }

        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            lock (lockObj)
            {
                // A change outside the bitmap is skipped, and the remaining flushed changes are
                // still written.
                foreach (KfViewDelta changesToMake in changes.Flush())
                {
                    if (changesToMake.SrcRect.X >= Width || changesToMake.SrcRect.X < 0)
                    {
                        continue;
                    }
                    if (changesToMake.SrcRect.Height > Height)
                    {
                        continue;
                    }
                    try
                    {
                        // With no bitmap yet, the ?. drops the delta. A failing write is ignored,
                        // so the rest of the flush continues.
                        source?.WritePixels(changesToMake.SrcRect, changesToMake.Data, changesToMake.Stride, 0);
                    }
                    catch
                    { }
                }
            }
        }
    }
}
