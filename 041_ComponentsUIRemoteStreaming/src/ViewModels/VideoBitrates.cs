/*
 * Read-only list of 24 shared video Bitrate options from 768 to 67522 kbps, in ascending order.
 * Each option is shown through Bitrate.DisplayName, for example "1024 kbps".
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Components.UI.RemoteStreaming.ViewModels
{
    public sealed class VideoBitrates : ReadOnlyCollection<Bitrate>
    {
        /// <summary>
        /// These fields are public static and not readonly, and their instances are shared by every
        /// collection built here. Changing a Value shows in all collections, while reassigning a
        /// field after construction leaves existing collections holding the old object.
        /// </summary>
        public static Bitrate _768 = new Bitrate(768);
        public static Bitrate _1024 = new Bitrate(1024);
        public static Bitrate _1224 = new Bitrate(1224);
        public static Bitrate _1383 = new Bitrate(1383);
        public static Bitrate _2160 = new Bitrate(2160);
        public static Bitrate _2590 = new Bitrate(2590);
        public static Bitrate _3310 = new Bitrate(3310);
        public static Bitrate _3594 = new Bitrate(3594);
        public static Bitrate _3968 = new Bitrate(3968);
        public static Bitrate _4510 = new Bitrate(4510);
        public static Bitrate _6594 = new Bitrate(6594);
        public static Bitrate _7904 = new Bitrate(7904);
        public static Bitrate _8400 = new Bitrate(8400);
        public static Bitrate _9640 = new Bitrate(9640);
        public static Bitrate _10240 = new Bitrate(10240);
        public static Bitrate _15360 = new Bitrate(15360);
        public static Bitrate _20480 = new Bitrate(20480);
        public static Bitrate _22118 = new Bitrate(22118);
        public static Bitrate _26521 = new Bitrate(26521);
        public static Bitrate _33894 = new Bitrate(33894);
        public static Bitrate _40632 = new Bitrate(40632);
        public static Bitrate _44113 = new Bitrate(44113);
        public static Bitrate _51200 = new Bitrate(51200);
        public static Bitrate _67522 = new Bitrate(67522);

        /// <summary>
        /// The list order here is the display order; a new bitrate needs both a static field and an
        /// entry in this list.
        /// </summary>
        public VideoBitrates()
            : base(new List<Bitrate> { _768, _1024, _1224, _1383, _2160, _2590, _3310, _3594, _3968, _4510, _6594, _7904, _8400, _9640, _10240, _15360, _20480, _22118, _26521, _33894, _40632, _44113, _51200, _67522})
        {
        }
    }
}
