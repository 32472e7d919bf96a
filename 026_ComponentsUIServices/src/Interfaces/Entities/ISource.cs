/*
 * A titled source with its category, its usage and a dictionary of named parameters.
 */
using System.Collections.Generic;

namespace Components.UI.Services.Interfaces.Entities
{
    public interface ISource
    {
        string Title { get; }
        ISourceCategory SourceCategory { get; }
        Constants.SourceUsage SourceUsage { get; }
        IDictionary<string, object> Params { get; }
    }
}
