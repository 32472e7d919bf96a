// Replacement for Framework.UI.Converters' InvertedBoolConverter, written from its callers: BooleanInverterConverter under the name 021 gives it.
namespace Framework.UI.Converters
{
    /// <summary>Binds a flag inverted (021's DDRInfo: a paused clip is not playing).</summary>
    public class InvertedBoolConverter : BooleanInverterConverter
    {
    }
}
