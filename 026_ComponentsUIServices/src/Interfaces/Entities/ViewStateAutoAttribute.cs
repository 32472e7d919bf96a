// Written from its callers (040's RowOptionsModel): marks a dependency property whose value belongs to the view's saved state.
using System;

namespace Components.UI.Services.Interfaces.Entities
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ViewStateAutoAttribute : Attribute
    {
    }
}
