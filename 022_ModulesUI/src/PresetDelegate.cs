/*
 * Links a CG preset dock to a WPF element that holds a list of components. When a component raises
 * PropertyChanged, ComponentPropertyChanged saves the current state into the dock's selected
 * preset by calling SaveToPreset, unless a load is in progress.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using Components.UI.VideoControls.PresetDock;

namespace Modules.UI
{
    /// <summary>
    /// Delegate to make CG preset Dock work
    /// </summary>
    public partial class PresetDelegate : FrameworkElement, I_TabWithPresets
    {

        #region private fields

        private PresetDock m_Dock;
        /// <summary>
        /// When true, ComponentPropertyChanged returns without saving, so property changes made
        /// while a preset is being loaded are not written back into it.
        /// </summary>
        private bool m_isLoading = false;

        public ArrayList Components
        {
            get { return m_Components ; }
            set { m_Components = value; }
        }

        private ArrayList m_Components = new ArrayList();

        public PresetDock Dock
        {
            get { return m_Dock; }
            set { m_Dock = value; }
        }

        #endregion

        #region PresetDock.I_TabWithPresets Members

        #region atributy
        static PresetDelegate ()
		{
			// Makes WPF look up a theme style keyed by PresetDelegate rather than
			// FrameworkElement's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(PresetDelegate),new FrameworkPropertyMetadata(typeof(PresetDelegate)));
        }
        #endregion atributy

        #endregion

        #region I_TabWithPresets Members

        public void GenerateThumbnailForPreset(Preset pli)
        {
      
        }

        public string[] AcceptableTags
        {
            get { return null; }
        }

        public bool IsPresetXml
        {
            get { return true; }
        }

        #endregion

        #region I_TabToPreset implements PresetDock.I_TabWithPresets


        public void ComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (m_isLoading)
                return;

            // Dock must be assigned before any component event arrives, since the target preset is
            // read from it.
            SaveToPreset(this.Dock.SelectedPreset);
        }

        #endregion
    }
}
