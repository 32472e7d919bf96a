namespace NDI
{
    /// <summary>
    /// An element inside a send host that asks it for a new frame; the host hands itself in.
    /// </summary>
    public interface ISendChild
    {
        void SetHost(ISendHost host);
    }
}
