namespace NDI
{
    /// <summary>
    /// The element that sends its content out as NDI video; its children call NeedRender when what
    /// they show has changed.
    /// </summary>
    public interface ISendHost
    {
        void NeedRender();
    }
}
