// Written from its callers: the contracts and event arguments of the keyer models (Interfaces.Models).
using System;

namespace Components.UI.Switcher.Interfaces.Models
{
    public interface IPositioning
    {
    }

    public interface IInputSource
    {
    }

    public interface ITransition
    {
        double Speed { get; }
    }

    public interface ITBar
    {
    }

    public class TBarEventArgs : EventArgs
    {
    }

    public class TbarGrabbedEventArgs : EventArgs
    {
    }

    public class ManualTbarGrabbedEventArgs : EventArgs
    {
    }

    public class TransitionChangeEventArgs : EventArgs
    {
    }

    public class PositioningChangedEventArgs : EventArgs
    {
    }

    public class PositionChangedEventArgs : EventArgs
    {
    }

    public enum PositioningChangeType
    {
    }
}
