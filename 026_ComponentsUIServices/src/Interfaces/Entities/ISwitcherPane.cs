using System;
using System.ComponentModel;
namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISwitcherPane : INotifyPropertyChanged
    {
        /// <summary>
        /// Transition state is read-only here; changes go through SetRowA, SetRowB and DoAutoPlay.
        /// </summary>
        bool MixMode { get; }
        string[] TransitionPresets { get; }
        int SelectedTransitionIndex { get; }
        void SetAutoPlayTransition(int transitionIndex);
        void SetRowA(string sourceForPreview);
        void SetRowB(string sourceForPreview);
        /// <summary>
        /// The empty string and null defaults allow calling with no arguments; done is optional.
        /// </summary>
        void DoAutoPlay(string sourceForPreview = "", bool cut = false, Action done = null);
        double TBarPosition { get; }
        double TBarSpeed { get; }
        bool BackgroundTransitionIsTaking { get; }
        double BackgroundTransitionSpeed { get; }
        
        /// <summary>Exposed from WipeRowVM</summary>
        int ColumnIndexOnProgramRow { get; }
        /// <summary>Exposed from WipeRowVM</summary>
        int ColumnIndexOnPreviewRow { get; }

        /// <summary>
        /// The SwitcherPaneColumnIndex is a switcher-definition (not system topology)
        /// identifier for this switcher's.
        /// </summary>
        int SwitcherPaneColumnIndex { get; }

        /// <summary>
        /// Observers follow the main T-bar through the watcher methods below.
        /// </summary>
        public bool IsMainTBarMoving { get; }
        public bool IsMainTBarAtTop { get; }

        /// <summary>
        /// Every watcher that is added should be removed again with RemoveMainTBarStatusWatcher, or
        /// the pane keeps a reference to it.
        /// </summary>
        public void AddMainTBarStatusWatcher(PropertyChangedEventHandler watcher);
        public void RemoveMainTBarStatusWatcher(PropertyChangedEventHandler watcher);

        /// <summary>
        /// Notifies when the switcher pane modifies its source for row A.
        /// </summary>
        event EventHandler<SourceChangeArgs> SourceAChanged;
        /// <summary>
        /// Notifies when the switcher pane modifies its source for row B.
        /// </summary>
        event EventHandler<SourceChangeArgs> SourceBChanged;
    }
}
