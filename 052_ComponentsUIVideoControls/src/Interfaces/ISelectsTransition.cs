using System;
using System.Windows;

namespace Components.UI.VideoControls.Interfaces
{
    /// <summary>
    /// A control that lets the user pick a transition effect (by name and file path) and its
    /// direction.
    /// </summary>
    public interface ISelectsTransition
    {
        string TransitionName { get; set; }

        string TransitionPath { get; set; }

        eTransitionTypes TransitionType { get; set; }

        event EventHandler<TransitionDirectionChangedEventArgs> TransitionDirectionChanged;

        DependencyProperty GetTransitionNameProperty();

        DependencyProperty GetTransitionPathProperty();

        void ToggleReverse();

        void TogglePingPong();
    }
}
