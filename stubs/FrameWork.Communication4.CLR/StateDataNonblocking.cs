// Stand-in for FrameWork.Communication4.CLR's non-blocking shared state: the engine's frame controller is not here.
using Google.ProtocolBuffers;

namespace FrameWork.Communication4.CLR
{
    /// <summary>
    /// A shared state whose publishing does not wait on the engine; within this process it works as
    /// <see cref="StateData{T}"/>.
    /// </summary>
    public class StateDataNonblocking<T> : StateData<T>, System.IDisposable where T : IBuilderLite
    {
        public StateDataNonblocking(string name, IBuilderLite data)
            : base(name, data)
        {
        }

        /// <summary>
        /// Releases the engine's handle of the state; within this process nothing is held.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
