using System;
using System.Collections.ObjectModel;

namespace Modules2.Replay.WPF
{
    /// <summary>
    /// A clip's names, one for each input angle (the clip's tag on that camera).
    /// </summary>
    [Serializable]
    public class ClipAliasCollection : ObservableCollection<string>
    {
    }
}
