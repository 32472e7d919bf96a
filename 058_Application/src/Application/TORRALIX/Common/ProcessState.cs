namespace Application.TORRALIX.Common
{
    

    /// <summary>
    /// Defines different states for a 
    /// process
    /// </summary>
    public enum ProcessState
    {
        /// <summary>
        /// Lifecycle states of a managed process.
        /// </summary>
        Ready,
        Running,
        Exited,
        Faulted,
        Terminating
    }
}
