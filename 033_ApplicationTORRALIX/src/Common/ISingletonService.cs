namespace Application.TORRALIX.Common;

/// <summary>
/// A service that NDIApplication registers once for the whole program and creates when the host
/// is built.
/// </summary>
public interface ISingletonService
{
}
