// Stand-in for FrameWork.Communication4.CLR's non-blocking shared state: the engine's frame controller is not here.
using Google.ProtocolBuffers;

namespace FrameWork.Communication4.CLR
{
    /// <summary>
    /// A shared state whose publishing does not wait on the engine; within this process it works as
    /// <see cref="StateData{T}"/>.
    /// </summary>
    public class StateDataNonblocking<T> : StateData<T> where T : IBuilderLite
    {
        public StateDataNonblocking(string name, IBuilderLite data)
            : base(name, data)
        {
        }
    }
}
