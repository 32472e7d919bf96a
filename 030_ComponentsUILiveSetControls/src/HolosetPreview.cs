// Stand-in for the native holoset renderer (the engine's cube-map preview and live-set compiler, not here): it renders, reads and writes no image.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Imaging;
using Components.UI.Config;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// Keeps the output states it is given (so thumbnail and preview bitmaps get their sizes) and
    /// the size of each picture handed to it as pixels, under a handle of its own; it reads no
    /// image file (such a load gives IntPtr.Zero, the engine's failure), draws nothing into the
    /// bitmaps and compiles no live set (Compile reports the failure).
    /// </summary>
    public class HolosetPreview
    {
        private readonly Dictionary<string, HolosetOutputState> _outputStates = new Dictionary<string, HolosetOutputState>();
        private readonly Dictionary<IntPtr, System.Drawing.Size> _cubeMaps = new Dictionary<IntPtr, System.Drawing.Size>();
        private int _lastCubeMap;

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
            lock (_cubeMaps)
            {
                IntPtr cubeMapState = new IntPtr(++_lastCubeMap);
                _cubeMaps[cubeMapState] = new System.Drawing.Size(width, height);
                return cubeMapState;
            }
        }

        public IntPtr LoadCubeMapImage(string imageFile, string alphaImageFile, bool invertAlpha)
        {
            return IntPtr.Zero;
        }

        /// <summary>
        /// The size of the picture the state was loaded from; empty for an unknown state.
        /// </summary>
        public System.Drawing.Size CubeMapSize(IntPtr cubeMapState)
        {
            lock (_cubeMaps)
            {
                return _cubeMaps.TryGetValue(cubeMapState, out System.Drawing.Size size) ? size : System.Drawing.Size.Empty;
            }
        }

        public void ReleaseCubeMapState(IntPtr cubeMapState)
        {
            lock (_cubeMaps)
            {
                _cubeMaps.Remove(cubeMapState);
            }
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

        /// <summary>
        /// No live set is compiled: the failure goes to the operator's notifications and no file
        /// is written.
        /// </summary>
        public void Compile(string fileName, double pan, double tilt, double zoom)
        {
            NotificationSystem.Instance.AddMessage("The live set " + fileName + " could not be compiled: no holoset compiler.", PriorityLevel.Critical_Message, false, false);
        }
    }
}
