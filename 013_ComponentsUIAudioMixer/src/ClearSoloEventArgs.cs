/*
 * Tells listeners which solo states to clear: all of them, outputs only or inputs only.
 */
namespace Components.UI.AudioMixer
{
    public class ClearSoloEventArgs
    {
        public enum ClearSoloType
        {
            ClearAll,
            ClearOutputOnly,
            ClearInputOnly,
        }

        private ClearSoloType _clearSoloType;
        public ClearSoloType ClearType
        {
            get
            {
                return _clearSoloType;
            }
            set
            {
                _clearSoloType = value;
            }
        }

    }
}
