/*
 * Adapts an InputLut, a DisplayLut or a StreamOutLutType to the ILut interface. It holds the
 * object as dynamic, forwards Name, FilePath and IdStr to it at run time, and raises its own
 * PropertyChanged for each forwarded set. Id is parsed from IdStr on every read. The using static
 * line brings StreamOutLutType into scope as a nested type of H264.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using static Framework.UI.Video.HardwareCodecs.StreamOut.H264;

namespace Framework.UI.Video.Lut
{
    public sealed class LutWrapper : Components.UI.Services.Interfaces.Services.InputService.ILut, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Guid Id
        {
            get
            {
                // Throws if IdStr is null or is not a GUID string.
                return Guid.Parse(IdStr);
            }
        }

        /// <summary>
        /// Members are bound at run time, so each wrapped type needs settable Name, FilePath and
        /// IdStr members, or access fails with a binder exception.
        /// </summary>
        private readonly dynamic m_lut;

        public string Name
        {
            get
            {
                return m_lut?.Name;
            }
            // The getters tolerate a null wrapped object through ?., but the setters have no such
            // guard.
            set
            {
                m_lut.Name = value;
                NotifyPropertyChanged();
            }
        }

        public string FilePath
        {
            get
            {
                return m_lut?.FilePath;
            }
            set
            {
                m_lut.FilePath = value;
                NotifyPropertyChanged();
            }
        }

        public string IdStr
        {
            get
            {
                return m_lut?.IdStr;
            }
            set
            {
                m_lut.IdStr = value;
                NotifyPropertyChanged();
                // Id is derived from IdStr, so listeners are told that both changed.
                NotifyPropertyChanged("Id");
            }
        }

        public LutWrapper(Framework.UI.Video.InputSettings.InputLut lut)
        {
            this.m_lut = lut;
        }

        public LutWrapper(Framework.UI.Video.Switcher.DisplaySettings.DisplayLut lut)
        {
            this.m_lut = lut;
        }

        public LutWrapper(StreamOutLutType lut)
        {
            this.m_lut = lut;
        }

        private void NotifyPropertyChanged([CallerMemberName] String propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
