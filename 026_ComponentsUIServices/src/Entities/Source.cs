/*
 * ISource whose title, category and usage flags are fixed by the constructor, while Tag and the
 * contents of Params can change.
 */
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Constants;
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Entities
{
    public class Source : ISource
    {
        public Source(string title, ISourceCategory category, SourceUsage usage)
        {
            this.Title = title;
            this.SourceCategory = category;
            this.SourceUsage = usage;
            // Params starts empty rather than null, so SourceHelper can call ContainsKey on it
            // directly.
            this.Params  = new Dictionary<string, object>();
        }

        public string Title { get; private set; }

        public ISourceCategory SourceCategory { get; private set; }

        public SourceUsage SourceUsage { get; private set; }

        public object Tag { get; set; }

        public IDictionary<string, object> Params { get; private set; }
    }
}
