/*
 * Wraps one native listener event, decoding its uuid, name and value pointers into managed UTF-8
 * strings at construction, so the model outlives the native event buffer.
 */
using Application.TORRALIX.Common;
using Application.TORRALIX.DiscoveryService.PInvoke;
using ReactiveUI.Fody.Helpers;
using System.Runtime.InteropServices;

namespace Application.TORRALIX.DiscoveryService.UI.Models
{
    public class EventModel : ReactiveObjectBase
    {
        public EventModel(NDIlibAdvanced.NDIlib_listener_event ndiEvents)
        {
            Id = Marshal.PtrToStringUTF8(ndiEvents.p_uuid);
            Name = Marshal.PtrToStringUTF8(ndiEvents.p_name);
            Value = Marshal.PtrToStringUTF8(ndiEvents.p_value);
        }

        [Reactive] public string Id { get; set; }
        [Reactive] public string Name { get; set; }
        [Reactive] public string Value { get; set; }
    }
}
