using System;

namespace Components.UI.DDR.Models
{
    /// <summary>
    /// One recorded camera angle of a clip, as listed in the clip's "WELLEDEX_RecordedAngles"
    /// stream or ".Angles" file: a title and the angle's media file.
    /// </summary>
    public class Angle
    {
        public Angle(string title, string path)
        {
            Title = title;
            Path = path;
        }

        public string Title { get; private set; }

        public string Path { get; private set; }
    }
}
