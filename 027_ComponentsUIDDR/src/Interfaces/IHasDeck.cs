namespace Components.UI.DDR.Interfaces
{
    /// <summary>
    /// A media bin whose transport an ISO monitor deck (010) can drive.
    /// </summary>
    public interface IHasDeck
    {
        void DeckPrevClip();

        void DeckNextClip();

        void DeckStop();

        void DeckPlay();
    }
}
