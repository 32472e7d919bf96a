using System;

using Components.UI.Config;

namespace Components.UI.Ext
{
    /// <summary>
    /// Manager for one instance of playing a media item
    /// Player is in stop mode when onAir is false and in play mode when onAir is true.
    /// State transitions are generated when onAir value changes.
    /// </summary>
    public abstract class ItemPlayer
    {
        protected int m_id;
        /// <summary>
        /// Ids start at 1 and are handed out in construction order. The static counter is not
        /// synchronised.
        /// </summary>
        private static int ms_id = 1;

        /// <summary>
        /// Return duration of currently playing item
        /// </summary>
        /// <returns>Duration of current item</returns>
        public abstract double GetDuration();

        // The item starts off cued at the in point
        public abstract double GetInPoint();

        // Factory class method
        public static ItemPlayer ClassFactory(ClipModel a_clip) { return new ClipPlayer(a_clip); }
        public static ItemPlayer ClassFactory(ClipModel a_clip, int input_no) { return new ClipPlayer(a_clip, input_no); }

        public ItemPlayer() { m_id = ms_id++; }

        public int ID { get { return m_id; } }

        /// <summary>
        /// The base class serialises to an empty string. Subclasses override it to describe their
        /// item.
        /// </summary>
        public virtual String ToXMLString() { return "";}
    }
}
