using System.ComponentModel;
using System.Windows;

namespace Components.UI.LiveSetControls
{
    /// <summary>
    /// One preset of a live set as the preset lists show it: a view (offset and scale) and its
    /// title. A new item is at offset 0,0 and scale 0.
    /// </summary>
    public class LiveSetItem : INotifyPropertyChanged
    {
        private Point _offset;
        private double _scale;
        private string _title;

        public event PropertyChangedEventHandler PropertyChanged;

        public Point Offset
        {
            get => _offset;
            set
            {
                _offset = value;
                OnPropertyChanged(nameof(Offset));
            }
        }

        public double Scale
        {
            get => _scale;
            set
            {
                _scale = value;
                OnPropertyChanged(nameof(Scale));
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                _title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Stores a new view in the preset.
        /// </summary>
        public void SetOffsetScale(Point offset, double scale)
        {
            Offset = offset;
            Scale = scale;
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
