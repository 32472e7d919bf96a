using System.Xml.Serialization;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using Framework.UI;
using Components.UI.Switcher;
using Components.UI.Styles;
using FrameWork.Communication3.CLR;
using Framework.UI.Video.Switcher.DisplaySettings;
using FrameWork.Versions.Base.CLR;
using FrameWork.Versions.CLR;  

namespace Components.UI.IsoMonitors
{
    /// <summary>
    /// ScopeType distinguishes an ordinary monitor pane from the two scope displays and the scope
    /// preview.
    /// </summary>
    public enum ScopeType { NotScope, Waveform, Vectorscope, ScopePreview }

    /// <summary>
    /// The numeric values are explicit, so None stays 0 and matches default(Output).
    /// </summary>
    public enum Output { None = 0, Output1 = 1, Output2 = 2 }
}
