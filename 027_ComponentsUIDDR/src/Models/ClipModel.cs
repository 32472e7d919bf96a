using System;

namespace Components.UI.DDR.Models
{
    public class ClipModel : ViewModel
    {
        public ClipModel(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }
    }
}
