// Replacement for Web.NDI.Common's web host routing, written from its callers.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Web.NDI.Common.Data;

namespace Web.NDI.Common.API
{
    /// <summary>
    /// Serves each endpoint of an assembly at "/" + its route: an endpoint is built for each call,
    /// a POST takes its parameters from the query string and the form, and the reply is JSON.
    /// </summary>
    public static class ServiceEndpointRouting
    {
        private static readonly JsonSerializerOptions s_jsonOptions = new(JsonSerializerDefaults.Web)
        {
            Converters = { new JsonStringEnumConverter() }
        };

        public static IEndpointRouteBuilder MapServiceEndpoints(this IEndpointRouteBuilder routes, Assembly assembly)
        {
            foreach (var (method, route, type) in EndpointCatalog.Find(assembly))
            {
                routes.MapMethods("/" + route, [method], context => RespondAsync(context, type, method == "POST"));
            }
            return routes;
        }

        private static async Task RespondAsync(HttpContext context, System.Type type, bool post)
        {
            var endpoint = EndpointCatalog.Create(context.RequestServices, type);
            ServiceResponse serviceResponse;
            if (post)
            {
                var parameters = context.Request.Query.ToDictionary(x => x.Key, x => x.Value.ToString());
                if (context.Request.HasFormContentType)
                {
                    foreach (var field in await context.Request.ReadFormAsync())
                    {
                        parameters[field.Key] = field.Value.ToString();
                    }
                }
                context.RequestServices.GetService<ILoggerFactory>()?.CreateLogger(type)
                    .LogInformation("POST {Route} {Parameters}", context.Request.Path,
                        endpoint is { } && IsHidden(endpoint) ? "(hidden)" : string.Join(", ", parameters.Select(x => x.Key + "=" + x.Value)));
                serviceResponse = endpoint.Post(parameters);
            }
            else
            {
                serviceResponse = endpoint.Get();
            }
            context.Response.StatusCode = serviceResponse.Error == null ? StatusCodes.Status200OK : StatusCodes.Status400BadRequest;
            await context.Response.WriteAsJsonAsync(serviceResponse, s_jsonOptions);
        }

        private static bool IsHidden(IServiceEndpoint endpoint)
        {
            return endpoint.GetType().GetProperty("HideValue")?.GetValue(endpoint) is true;
        }
    }
}
