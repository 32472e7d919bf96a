// Marks a dependency property whose value belongs to the view's saved state (040's RowOptionsModel).
using System;

namespace Components.UI.Services.Interfaces.Entities
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ViewStateAutoAttribute : Attribute
    {
    }
}
