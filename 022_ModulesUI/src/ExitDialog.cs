/*
 * A dialog model whose Clone returns a new ExitDialog carrying over only DialogTitle.
 */
using Framework.UI;
using System;

namespace Modules.UI
{
    class ExitDialog : DialogModel
    {
        public override Object Clone()
        {
            ExitDialog ed = new ExitDialog()
            {
                DialogTitle = this.DialogTitle
            };

            return ed;
        }

        public string DialogTitle { get; set; }
    }
}
