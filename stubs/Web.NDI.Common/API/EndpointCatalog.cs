// Replacement for Web.NDI.Common's endpoint discovery, written from its callers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.DependencyInjection;

namespace Web.NDI.Common.API
{
    /// <summary>
    /// Finds the endpoint classes of an assembly by their [Get]/[Post] routes and builds one for a
    /// call, its constructor's arguments taken from the service's container.
    /// </summary>
    public static class EndpointCatalog
    {
        public static IReadOnlyList<(string Method, string Route, Type Type)> Find(Assembly assembly)
        {
            var endpoints = new List<(string, string, Type)>();
            foreach (var type in assembly.GetTypes().Where(x => !x.IsAbstract && typeof(IServiceEndpoint).IsAssignableFrom(x)))
            {
                endpoints.AddRange(type.GetCustomAttributes<GetAttribute>().Select(x => ("GET", x.Route, type)));
                endpoints.AddRange(type.GetCustomAttributes<PostAttribute>().Select(x => ("POST", x.Route, type)));
            }
            return endpoints;
        }

        public static IServiceEndpoint Create(IServiceProvider services, Type type)
        {
            return (IServiceEndpoint)ActivatorUtilities.CreateInstance(services, type);
        }
    }
}
