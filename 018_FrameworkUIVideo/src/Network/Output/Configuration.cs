/*
 * Root view model for output configuration, typed on the generated configuration Builder, exposing
 * one Outputs collection whose setter notifies only when a different collection instance is
 * assigned; the field starts null, so Outputs is null until set.
 */
using System.Collections.ObjectModel;
using System.Resources;
using Framework.UI.Video.Network;
using FrameWork.Data.Network;
using FrameWork.Data.Network.Output;
using FrameWork.Debug.CLR;
using FrameWork.TimeCode.CLR;

namespace Framework.UI.Video.Network.Output
{
    public class Configuration : RootViewModel<FrameWork.Data.Network.Output.configuration.Builder>
    {
        #region Fields

        ObservableCollection<Output> _Outputs;

        #endregion

        public Configuration(string fcName) : base(fcName) { }

        #region Properties

        [VmBinding("OutputsList")]
        public ObservableCollection<Output> Outputs
        {
            get { return _Outputs; }
            set
            {
                if (value == _Outputs)
                    return;

                _Outputs = value;
                NotifyPropertyChanged("Outputs");
            }
        }

        #endregion
    }
}
