/*
 * Registers LUT sources, mapping each to a function that reads its current LUT. It keeps a general
 * registry and a display-only one, and exposes an observable of LUT changes.
 */
using Components.UI.Services.Entities;
using Components.UI.Services.Interfaces.Services.InputService;

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Components.UI.Services.Services;

public class LutSourceService : ILutSourceService
{
    public IObservable<ILutSource> AnyLutChanged => m_observable;

    public IReadOnlyDictionary<ILutSource, Func<ILut>> Sources => m_sources;
    public IReadOnlyDictionary<ILutSource, Func<ILut>> DisplaySources => m_displaySources;

    private readonly LutObservable m_observable = new LutObservable();
    private readonly ConcurrentDictionary<ILutSource, Func<ILut>> m_sources = new ConcurrentDictionary<ILutSource, Func<ILut>>();
    private readonly ConcurrentDictionary<ILutSource, Func<ILut>> m_displaySources = new ConcurrentDictionary<ILutSource, Func<ILut>>();

    public void RegisterLutSource(ILutSource source)
    {
        // Registering the same source twice keeps the first entry. The getter reads source.Lut
        // each time it is called, and only then passes a non-null value to the observable.
        m_sources.TryAdd(source, () =>
        {
            var currentValue = source.Lut;

            if (currentValue is not null)
            {
                m_observable.AddLutPair(source, currentValue);
            }

            return currentValue;
        });
    }

    public void RegisterDisplayLutSource(ILutSource source)
    {
        RegisterLutSource(source);

        // Display sources are also in the general registry, but their display getter reads the LUT
        // without notifying the observable.
        m_displaySources.TryAdd(source, () => source.Lut);
    }
}
