// Replacement for Web.NDI.Common's endpoint contract, written from its callers.
using System.Collections.Generic;
using Web.NDI.Common.Data;

namespace Web.NDI.Common.API
{
    /// <summary>
    /// What the web host calls on an endpoint, whatever its subject.
    /// </summary>
    public interface IServiceEndpoint
    {
        ServiceResponse Get();

        ServiceResponse Post(IReadOnlyDictionary<string, string> parameters);
    }
}
