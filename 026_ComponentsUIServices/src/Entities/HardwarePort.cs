/*
 * Named hardware port whose title is fixed at construction and whose Tag carries any caller data.
 */
using Components.UI.Services.Interfaces.Entities;

namespace Components.UI.Services.Entities
{
    public class HardwarePort : IHardwarePort
    {
        public HardwarePort(string title) {
            this.Title = title;
        }
        public string Title { get; private set; }

        public object Tag { get; set; }
    }
}
