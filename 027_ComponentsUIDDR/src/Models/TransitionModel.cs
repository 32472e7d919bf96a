using System;

namespace Components.UI.DDR.Models
{
    public class TransitionModel : ClipModel
    {
        public TransitionModel(RootViewModel owner, ViewModel parent)
            : base(owner, parent)
        {
        }
    }
}
