/*
 * Holds one routing cell's tri-state enabled flag together with its X and Y position and source
 * name, and raises IsEnabledChanged only when an assignment actually changes the value.
 */
using System;

namespace NdiToDante
{
    public class Mapping : IMapping
    {
        public event EventHandler IsEnabledChanged;
        private bool? _IsEnabled = false;
        public int X { get; set; }
        public int Y { get; set; }
        public string NdiSource { get; set; }
        public bool? IsEnabled
        {
            get { return _IsEnabled; }
            set
            {
                if(_IsEnabled != value)
                {
                    _IsEnabled = value;
                    if(IsEnabledChanged != null)
                        IsEnabledChanged.Invoke(this, EventArgs.Empty);
                }
            }
        }
        public Mapping(int x, int y, string ndiSource)
        {
            X = x;
            Y = y;
            NdiSource = ndiSource;
        }
    }
}
