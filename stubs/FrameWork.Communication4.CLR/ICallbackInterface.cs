// Stand-in for FrameWork.Communication4.CLR's change callback: the engine's shared state is not here.
namespace FrameWork.Communication4.CLR
{
    /// <summary>What a <see cref="StateData{T}"/> tells when another holder of its name publishes.</summary>
    public interface ICallbackInterface
    {
    }
}
