using System;
using System.ComponentModel;

namespace Components.UI.Holoset.Models
{
    /// <summary>
    /// One of the holoset's video layers: whether it shows, which source it shows (0 for A, 1 for
    /// B...), whether the background mask and a key apply, and where it sits (rotations in
    /// degrees, scale in percent). Each change of a value raises Changed with what changed:
    /// "Enabled", "Source", "IsMasked", "IsKeyed" or "Position" (rotations and scale); setting a
    /// value it already has raises nothing.
    /// </summary>
    public class VideoLayerModel : INotifyPropertyChanged
    {
        private bool _enabled;
        private int _sourceIndex;
        private bool _isMasked;
        private bool _isKeyed;
        private double _rotationX;
        private double _rotationY;
        private double _rotationZ;
        private double _scale;

        public VideoLayerModel(int layerIndex)
        {
            LayerIndex = layerIndex;
        }

        public event EventHandler<ChangeEventArgs> Changed;

        public event PropertyChangedEventHandler PropertyChanged;

        public int LayerIndex { get; private set; }

        /// <summary>
        /// Set while the layer has never been placed: the editor puts it at the current view when
        /// it is first enabled.
        /// </summary>
        public bool IsFirstSetup { get; set; }

        public bool Enabled
        {
            get => _enabled;
            set => Set(ref _enabled, value, nameof(Enabled), "Enabled");
        }

        public int SourceIndex
        {
            get => _sourceIndex;
            set => Set(ref _sourceIndex, value, nameof(SourceIndex), "Source");
        }

        public bool IsMasked
        {
            get => _isMasked;
            set => Set(ref _isMasked, value, nameof(IsMasked), "IsMasked");
        }

        public bool IsKeyed
        {
            get => _isKeyed;
            set => Set(ref _isKeyed, value, nameof(IsKeyed), "IsKeyed");
        }

        public double RotationX
        {
            get => _rotationX;
            set => Set(ref _rotationX, value, nameof(RotationX), "Position");
        }

        public double RotationY
        {
            get => _rotationY;
            set => Set(ref _rotationY, value, nameof(RotationY), "Position");
        }

        public double RotationZ
        {
            get => _rotationZ;
            set => Set(ref _rotationZ, value, nameof(RotationZ), "Position");
        }

        public double Scale
        {
            get => _scale;
            set => Set(ref _scale, value, nameof(Scale), "Position");
        }

        private void Set<T>(ref T field, T value, string propertyName, string changeType)
        {
            if (Equals(field, value))
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            Changed?.Invoke(this, new ChangeEventArgs(changeType));
        }

        public class ChangeEventArgs : EventArgs
        {
            public ChangeEventArgs(string changeType)
            {
                ChangeType = changeType;
            }

            public string ChangeType { get; private set; }
        }
    }
}
