/*
 * Marks a singleton service that also exposes a parameterless Init step.
 */
namespace Application.TORRALIX.Common;

public interface IAutoInitSingletonService : ISingletonService
{
	void Init();
}
