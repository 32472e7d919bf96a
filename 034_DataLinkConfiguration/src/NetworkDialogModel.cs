/*
 * Dialog models for adding or editing a network entry. They carry name, address, refresh and
 * timeout as nullable strings. Clone copies those four fields and DialogResult into a new instance
 * of the same concrete type, so a cloned add or edit model keeps its subclass. The subclasses add
 * no state and differ only by type, which lets a caller tell an add request from an edit request.
 */
using Framework.UI;

namespace DataLinkConfiguration
{
    public class NetworkDialogModel : DialogModel
    {
        public NetworkDialogModel()
        {
        }

        public string? Name { get; set; }
        public string? Address { get; set; }
        public string? Refresh { get; set; }
        public string? TimeOut { get; set; }

        /// <summary>
        /// Each subclass overrides Clone with its own type. A new subclass without its own override
        /// would clone as a plain NetworkDialogModel and lose its type.
        /// </summary>
        public override object Clone()
        {
            return new NetworkDialogModel
            {
                Name = this.Name,
                Address = this.Address,
                Refresh = this.Refresh,
                TimeOut = this.TimeOut, 
                DialogResult = DialogResult    
            };
        }
    }

    public class AddNetworkDialogModel : NetworkDialogModel
    {
        public AddNetworkDialogModel()
        {
        }

        public override object Clone()
        {
            return new AddNetworkDialogModel
            {
                Name = this.Name,
                Address = this.Address,
                Refresh = this.Refresh,
                TimeOut = this.TimeOut,
                DialogResult = DialogResult
            };
        }
    }

    public class EditNetworkDialogModel : NetworkDialogModel
    {
        public EditNetworkDialogModel()
        {
        }

        public override object Clone()
        {
            return new EditNetworkDialogModel
            {
                Name = this.Name,
                Address = this.Address,
                Refresh = this.Refresh,
                TimeOut = this.TimeOut,
                DialogResult = DialogResult
            };
        }
    }
}
