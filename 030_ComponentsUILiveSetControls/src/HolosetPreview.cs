// Stand-in for the native holoset renderer (the engine's cube-map preview and live-set compiler, not here): it renders and writes nothing.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// Keeps the output states it is given (so thumbnail and preview bitmaps get their sizes),
    /// but loads no cube map (every load gives IntPtr.Zero, the engine's failure), draws nothing
    /// into the bitmaps and compiles no live set.
    /// </summary>
    public class HolosetPreview
    {
        private readonly Dictionary<string, HolosetOutputState> _outputStates = new Dictionary<string, HolosetOutputState>();

        public void AddOutputState(string name, int width, int height)
        {
            _outputStates[name] = new HolosetOutputState(name, width, height);
        }

        /// <summary>
        /// Null when no state of that name was added.
        /// </summary>
        public HolosetOutputState GetOutputState(string name)
        {
            return _outputStates.TryGetValue(name, out HolosetOutputState state) ? state : null;
        }

        public void Update(double scale, Point offset, HolosetOutputState state, WriteableBitmap bitmap, bool async)
        {
        }

        public IntPtr LoadCubeMapImage(IntPtr pixels, int width, int height)
        {
            return IntPtr.Zero;
        }

        public IntPtr LoadCubeMapImage(string imageFile, string alphaImageFile, bool invertAlpha)
        {
            return IntPtr.Zero;
        }

        public System.Drawing.Size CubeMapSize(IntPtr cubeMapState)
        {
            return System.Drawing.Size.Empty;
        }

        public void ReleaseCubeMapState(IntPtr cubeMapState)
        {
        }

        public void SetCubeMapImage(IntPtr cubeMapState, bool async, double xFov, bool perspective, double yFov, int resolution)
        {
        }

        public void SetVideoLayerEnabled(int layer, bool enabled)
        {
        }

        public void SetVideoLayerIsMasked(int layer, bool isMasked)
        {
        }

        public void SetVideoLayerPosition(int layer, double scale, double rotationX, double rotationY, double rotationZ)
        {
        }

        public void SetVideoLayerImage(int layer, IntPtr pixels, int width, int height)
        {
        }

        public void SetPreset(int index, double offsetX, double offsetY, double scale)
        {
        }

        public void Compile(string fileName, double pan, double tilt, double zoom)
        {
        }
    }
}
