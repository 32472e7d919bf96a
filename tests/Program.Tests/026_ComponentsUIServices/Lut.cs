using System;
using System.ComponentModel;
using Components.UI.Services.Interfaces.Services.InputService;

namespace Program.Tests.ComponentsUIServices
{
    // A source's LUT: a change of its Id is announced, as the LUT models announce theirs.
    internal sealed class Lut : ILut
    {
        private Guid m_id;

        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id
        {
            get => m_id;
            set { m_id = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Id))); }
        }

        public string Name { get; set; }
        public string IdStr { get; set; }
        public string FilePath { get; set; }

        public void RaiseNameChanged() => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Name)));
    }
}
