/*
 * Attribute whose string value EnumItem.ToString shows as an enum member's display text.
 */
using System.Windows;

namespace Application.WorkspaceDesigner
{
    public class DisplayName : StringAttribute 
    {
        public DisplayName(string value) : base(value) 
        {}       
    }
}
