// The contracts and event arguments of the keyer models (Interfaces.Models).
using System;
using System.Drawing;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.VideoControls;
using Components.UI.Switcher.Interfaces.Entities;

namespace Components.UI.Switcher.Interfaces.Models
{
    /// <summary>The placement of a source or keyer in the picture (position, scale, crop, border, tracking).</summary>
    public interface IPositioning : System.ComponentModel.INotifyPropertyChanged
    {
        event EventHandler<PositioningChangedEventArgs> Changed;

        bool IsPositioningEnabled { get; set; }
        bool IsPositioningStarted { get; set; }
        PointF Position { get; set; }
        Rotation Rotation { get; set; }
        Scale Scale { get; set; }
        Crop Crop { get; set; }
        bool IsCropEnabled { get; set; }
        bool IsBorderEnabled { get; set; }
        int BorderIndex { get; set; }
        string BorderPath { get; }
        BorderPreset[] BorderPresets { get; set; }
        bool IsApplyToCompsEnabled { get; set; }
        bool KeepAspectRatio { get; set; }
        bool IsTrackingEnabled { get; set; }
        int TrackingSource { get; set; }
        bool IsLockedToVirtualSet { get; set; }
        double Parallex { get; set; }
        int ZIndex { get; set; }
        bool IsPositionAndCropEnabled { get; set; }
        void ResetPositionAndCropData();
        System.Collections.ArrayList CopyPositionAndCropData(System.Collections.ArrayList DataList = null);
    }

    /// <summary>A keyer's transition: effect, speed (the effective speed) and direction.</summary>
    public interface ITransition
    {
        event EventHandler<TransitionChangeEventArgs> Changed;

        string EffectPath { get; }
        double Speed { get; }
        bool Reverse { get; set; }
        int SourceIndex { get; set; }
        string AudioPathFwd { get; }
        string AudioPathRev { get; }
        bool IsLoading { get; set; }
    }

    /// <summary>A model with a t-bar (the keyers).</summary>
    public interface ITBarSupport
    {
        ITBar TBar { get; }
    }

    /// <summary>A keyer's t-bar.</summary>
    public interface ITBar
    {
        event EventHandler<TBarEventArgs> TakePushed;
        event EventHandler<TBarEventArgs> AutoTakePushed;

        bool HasTaken { get; set; }
        bool IsTaking { get; set; }
        bool IsReverse { get; set; }
    }

    /// <summary>The source of one input of a virtual input.</summary>
    public interface IInputSource
    {
    }

    /// <summary>A take or auto pushed on a keyer's t-bar.</summary>
    public class TBarEventArgs : EventArgs
    {
        public TBarEventArgs(ITBar tbar, IShortcutProvider view)
        {
            TBar = tbar;
            View = view;
        }

        public ITBar TBar { get; private set; }
        public IShortcutProvider View { get; private set; }
        public bool Rehearsal { get; set; }
        public bool CreatedByDelegate { get; set; }
        public bool? DirectionalValue { get; set; }
        public double? TransitionSpeed { get; set; }
    }

    /// <summary>The delegates whose t-bar was grabbed.</summary>
    public class TbarGrabbedEventArgs : EventArgs
    {
        public TbarGrabbedEventArgs(System.Collections.Generic.List<string> delegates)
        {
            Delegates = delegates;
        }

        public System.Collections.Generic.List<string> Delegates { get; private set; }
    }

    /// <summary>The t-bar was grabbed (true) or let go (false) by hand.</summary>
    public class ManualTbarGrabbedEventArgs : EventArgs
    {
        public ManualTbarGrabbedEventArgs(bool grabbed)
        {
            Grab = grabbed;
        }

        public bool Grab { get; private set; }
    }

    public class TransitionChangeEventArgs : EventArgs
    {
        public TransitionChangeEventArgs(ITransition transition, object model)
        {
            Transition = transition;
            Model = model;
        }

        public ITransition Transition { get; private set; }
        public object Model { get; private set; }
    }

    public class PositioningChangedEventArgs : EventArgs
    {
        public PositioningChangedEventArgs(PositioningChangeType changeType, IPositioning positioning, IShortcutProvider view)
        {
            ChangeType = changeType;
            Positioning = positioning;
            View = view;
        }

        public PositioningChangeType ChangeType { get; private set; }
        public IPositioning Positioning { get; private set; }
        public IShortcutProvider View { get; private set; }
    }

    /// <summary>A t-bar moved from one position to another.</summary>
    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(double oldPosition, double newPosition)
        {
            OldPosition = oldPosition;
            NewPosition = newPosition;
        }

        public double OldPosition { get; private set; }
        public double NewPosition { get; private set; }
    }

    /// <summary>What a positioning change touched; several can change at once.</summary>
    [Flags]
    public enum PositioningChangeType
    {
        None = 0,
        Position = 1 << 0,
        Scale = 1 << 1,
        Rotation = 1 << 2,
        Crop = 1 << 3,
        IsCropEnabled = 1 << 4,
        Border = 1 << 5,
        IsPositioningEnabled = 1 << 6,
        KeepAspectRatio = 1 << 7,
        ApplyToComps = 1 << 8,
        IsTrackingEnabled = 1 << 9,
        TrackingSource = 1 << 10,
        LockedToVirtualSet = 1 << 11,
        Parallex = 1 << 12,
        ZIndex = 1 << 13,
    }
}
