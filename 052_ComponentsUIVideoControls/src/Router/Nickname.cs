namespace Components.UI.VideoControls
{
    /// <summary>
    /// The names the router setup file gives one router input (its "input" element).
    /// </summary>
    public class Nickname
    {
        public string routerName;
        public int inputNum;
        public string switcherLongName;
        public string switcherShortName;
        public string menuName;
        public string audioLongName;
    }
}
