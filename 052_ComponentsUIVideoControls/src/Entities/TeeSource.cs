/*
 * Pairs a tee source type with its index. Both values remain settable after construction.
 */
namespace Components.UI.VideoControls.Entities
{
    public class TeeSource
    {
        public TeeSource(TeeSourceType type, int index)
        {
            Type = type;
            Index = index;
        }

        public TeeSourceType Type { get; set; }

        public int Index { get; set; }
    }
}
