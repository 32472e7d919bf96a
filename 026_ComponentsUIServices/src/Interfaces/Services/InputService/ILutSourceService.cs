/*
 * Registry of LUT sources and display LUT sources, each mapped to a LUT factory, with an
 * observable stream that reports any source whose LUT changed.
 */
using System;
using System.Collections.Generic;

#nullable enable
namespace Components.UI.Services.Interfaces.Services.InputService
{
    public interface ILutSourceService
    {
        IObservable<ILutSource> AnyLutChanged { get; }

        IReadOnlyDictionary<ILutSource, Func<ILut>> Sources { get; }
        IReadOnlyDictionary<ILutSource, Func<ILut>> DisplaySources { get; }

        void RegisterLutSource(ILutSource source);
        void RegisterDisplayLutSource(ILutSource source);
    }
}
#nullable disable
