using System.Collections.Generic;
using System.Windows;
using Components.UI.Ext;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// The NDI source that one output's DSK keys when its source is the network inputs
    /// (NetInputConfigPanel). The sources are those of the output's overlay input: the controller
    /// that MainController makes for it (ExtDDRInputVideoSourceControllerList, at the engine's
    /// input "#PHY_DSK01" + the output's index), which routes the chosen source to the engine and
    /// keeps it in the session.
    ///
    /// The source menu shows the controller's sources and binds its choice to SelectedSource; the
    /// choice is applied only when the user makes it (NetInputSelectedByUser), so refreshing the
    /// menu never re-routes the input.
    /// </summary>
    public class NetInputViewModel : ObservableObject
    {
        private ExternalInputSourceController m_Controller;
        private object m_SelectedSource;

        public NetInputViewModel(int outputIndex)
        {
            OutputIndex = outputIndex;
            RefreshBindingsToModel();
        }

        /// <summary>
        /// The output (0 for A, 1 for B) whose DSK this is.
        /// </summary>
        public int OutputIndex { get; }

        /// <summary>
        /// The controller of the output's overlay input; null until MainController has made its
        /// controllers (RefreshBindingsToModel looks again).
        /// </summary>
        public ExternalInputSourceController Controller
        {
            get { return m_Controller; }
            private set
            {
                if (ReferenceEquals(m_Controller, value))
                    return;
                m_Controller = value;
                OnPropertyChanged("Controller");
            }
        }

        /// <summary>
        /// The source that the menu shows as chosen.
        /// </summary>
        public object SelectedSource
        {
            get { return m_SelectedSource; }
            set
            {
                if (ReferenceEquals(m_SelectedSource, value))
                    return;
                m_SelectedSource = value;
                OnPropertyChanged("SelectedSource");
            }
        }

        /// <summary>
        /// The user chose SelectedSource in the menu: the output's overlay input takes it.
        /// </summary>
        public void NetInputSelectedByUser()
        {
            ExternalInputSourceController controller = Controller ?? FindController();
            Controller = controller;
            if (controller != null && m_SelectedSource != null)
            {
                controller.CurrentExternalSource = m_SelectedSource;
            }
        }

        /// <summary>
        /// Reads the model again: the controller (made once MainController has set up its inputs)
        /// and the source it has, which the menu then shows.
        /// </summary>
        public void RefreshBindingsToModel()
        {
            Controller = FindController();
            SelectedSource = m_Controller != null ? m_Controller.CurrentExternalSource : null;
        }

        private ExternalInputSourceController FindController()
        {
            MainController main = (Application.Current as App)?.Controller;
            List<ExternalInputSourceController> controllers = main?.ExtDDRInputVideoSourceControllerList;
            if (controllers == null || OutputIndex < 0 || OutputIndex >= controllers.Count)
                return null;
            return controllers[OutputIndex];
        }
    }
}
