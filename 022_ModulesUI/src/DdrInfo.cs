using System.Windows;
using Components.UI.DDR;

namespace Modules.UI
{
    public class DdrInfo
    {
        DDR _Value;

        public DDR Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
            }
        }
    }
}
