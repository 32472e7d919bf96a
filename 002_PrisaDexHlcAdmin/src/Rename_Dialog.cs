/*
 * Dialog model carrying a single editable Name, which starts empty and is copied by Clone.
 */
using System.Windows;
using System.Windows.Threading;
using FrameWork.Win32Utilities;
using Framework.UI;
using Framework.UI.Localization;

namespace PrisaDex.HlcAdmin
{
    public sealed class Rename_Dialog : DialogModel
    {
        #region Properties
        public string Name { get; set; }

        #endregion

        #region Construction

        public Rename_Dialog()
        {
            Name = string.Empty;
        }

        /// <summary>
        /// Returns a new instance that carries only Name, so edits made to the copy leave this one
        /// unchanged.
        /// </summary>
        public override object Clone()
        {
            return new Rename_Dialog { Name = this.Name };
        }

        #endregion
    }
}
