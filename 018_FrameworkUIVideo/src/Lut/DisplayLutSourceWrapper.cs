/*
 * Presents every display LUT source from a resolved ILutSourceService as one ILut. Getters report
 * the first source's values, or fixed fallbacks when there is none. Setters push the value to all
 * sources and then raise PropertyChanged. The service is resolved once, in the constructor. The
 * set of sources is rebuilt from the service's DisplaySources factories on every access, so
 * sources added later are seen without any refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Controls;

namespace Framework.UI.Video.Lut
{
    public sealed class DisplayLutSourceWrapper : ILutSource, ILut, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private readonly ILutSourceService m_lutSourceService;
        /// <summary>
        /// Each read invokes every factory in DisplaySources again. With no service the sequence is
        /// empty, so getters return their fallbacks and setters reach no source.
        /// </summary>
        private IEnumerable<ILut> Luts => m_lutSourceService?.DisplaySources.Values.Select(x => x()) ?? System.Array.Empty<ILut>();

        public ILut Lut => this;
        public System.Guid Id => Luts.FirstOrDefault()?.Id ?? System.Guid.Parse("00000000-0000-0000-0000-000000000001");

        public string Name
        {
            get => Luts.FirstOrDefault()?.Name ?? "None";
            set
            {
                Luts.ForEach(x => x.Name = value);
                NotifyPropertyChanged();
            }
        }

        public string IdStr
        {
            get => Luts.FirstOrDefault()?.IdStr ?? "00000000-0000-0000-0000-000000000001";
            set
            {
                Luts.ForEach(x => x.IdStr = value);
                NotifyPropertyChanged();
                // Id is read from the first source's data, so a change to IdStr also raises a
                // notification for Id.
                NotifyPropertyChanged(nameof(Id));
            }
        }

        public string FilePath
        {
            get => Luts.FirstOrDefault()?.FilePath ?? string.Empty;
            set
            {
                Luts.ForEach(x => x.FilePath = value);
                NotifyPropertyChanged();
            }
        }

        public DisplayLutSourceWrapper()
        {
            m_lutSourceService = ServiceResolver.ResolveService<ILutSourceService>();
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
