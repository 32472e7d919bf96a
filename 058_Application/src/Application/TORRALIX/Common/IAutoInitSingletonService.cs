/*
 * A singleton service contract that adds an Init method for implementers to set themselves up.
 */
using Application.TORRALIX.Common.Caching;
using Application.TORRALIX.Common.Caching.Provider;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Application.TORRALIX.Common
{
    public interface IAutoInitSingletonService : ISingletonService
    {
        void Init();
    }
}
