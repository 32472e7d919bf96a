// Replacement for Web.NDI.Common's web API attributes, written from their callers.
using System;

namespace Web.NDI.Common.API
{
    /// <summary>
    /// Binds a request parameter, by its name, to the endpoint property it marks. A required
    /// parameter missing from a POST request fails the request before Invoke runs.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ParameterAttribute : Attribute
    {
        public ParameterAttribute(string name, bool required, string example, string description)
        {
            Name = name;
            Required = required;
            Example = example;
            Description = description;
        }

        public string Name { get; }
        public bool Required { get; }
        public string Example { get; }
        public string Description { get; }
    }
}
