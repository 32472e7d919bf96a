/*
 * Carries one preset change from LiveSetModel to listeners: the scale, already capped to the
 * LiveSet maximum, the pan offset, a tracking flag, and whether the change came from an editor.
 */
using System;
using System.Windows;

namespace Components.UI.LiveSetControls
{
    public class LiveSetPresetChangedEventArgs : EventArgs
    {
        public LiveSetPresetChangedEventArgs(double newScale, Point newOffset, bool isTracking, bool editor)
        {
            NewScale = newScale;
            NewOffset = newOffset;
            IsTracking = isTracking;
            FromEditor = editor;
        }

        public double NewScale { get; private set; }
        public Point NewOffset { get; private set; }
        public bool IsTracking { get; private set; }
        public bool FromEditor { get; private set; }
    }
}
