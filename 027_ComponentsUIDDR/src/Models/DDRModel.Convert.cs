using System;
using System.Linq;

namespace Components.UI.DDR.Models
{
    public partial class DDRModel
    {
        /// <summary>
        /// The path as the playlist takes it: a title (.cgxml, .cgxml2) is copied into the preset's
        /// folder first; any other file is taken as it is.
        /// </summary>
        internal ConvertStruct[] ConvertPath(PresetModel preset, string path, Action showDialog)
        {
            if (string.IsNullOrEmpty(path))
                return new ConvertStruct[0];

            return new[] { new ConvertStruct { Path = preset == null ? path : CopyTitleToSession(preset, path, showDialog) } };
        }
    }
}
