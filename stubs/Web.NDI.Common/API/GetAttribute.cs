// Replacement for Web.NDI.Common's web API attributes, written from their callers.
using System;

namespace Web.NDI.Common.API
{
    /// <summary>
    /// Serves the endpoint class on GET at its route: the reply is the subject's selected value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class GetAttribute : Attribute
    {
        public GetAttribute(string route)
        {
            Route = route;
        }

        public string Route { get; }
    }
}
