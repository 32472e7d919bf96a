/*
 * Wraps a clips model or a playlist model so it can be serialized, and returns whichever one is
 * set as a plain object.
 */
namespace Modules2.Replay.WPF
{
    /// <summary>
    /// Holds either a clips model or a playlist model for serialization.
    /// </summary>

	[System.Serializable]
	class SerializedClipItemHolder
    {
		public PlaylistModel PlaylistModel { get; set; }
        public ClipsModel ClipsModel { get; set; }
        public SerializedClipItemHolder()
        {
			
        }
        public SerializedClipItemHolder(ClipsModel cm = null)
        {
			ClipsModel = cm;
        }

		public SerializedClipItemHolder(PlaylistModel pl = null)
		{
			PlaylistModel = pl;
		}

		/// <summary>
		/// If both models are set, the clips model is returned; with neither set, the result is
		/// null.
		/// </summary>
		public object ModelObject
        {
            get
            {
                if (ClipsModel != null)
                    return ClipsModel;
                else if (PlaylistModel != null)
                    return PlaylistModel;
                else
                    return null;
            }
        }
    }
}
