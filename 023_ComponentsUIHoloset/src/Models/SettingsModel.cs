namespace Components.UI.Holoset.Models
{
    /// <summary>
    /// A camera preset: the horizontal and vertical fields of view, in degrees.
    /// </summary>
    public class SettingsModel
    {
        public double XFov { get; set; }

        public double YFov { get; set; }
    }
}
