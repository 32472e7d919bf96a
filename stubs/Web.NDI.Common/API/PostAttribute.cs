// Replacement for Web.NDI.Common's web API attributes, written from their callers.
using System;

namespace Web.NDI.Common.API
{
    /// <summary>
    /// Serves the endpoint class on POST at its route: the request's parameters are set on the
    /// endpoint's [Parameter] properties and its Invoke writes the reply.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PostAttribute : Attribute
    {
        public PostAttribute(string route)
        {
            Route = route;
        }

        public string Route { get; }
    }
}
