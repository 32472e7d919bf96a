/*
 * Named LUT with a fixed Guid, an editable id string and an optional file path, raising change
 * notifications.
 */
using System;
using System.ComponentModel;

#nullable enable
namespace Components.UI.Services.Interfaces.Services.InputService
{
    public interface ILut : INotifyPropertyChanged
    {
        Guid Id { get; }
        string Name { get; set; }
        string IdStr { get; set; }
        string? FilePath { get; set; }
    }
}
#nullable disable
