/*
 * Lets observers hear when a registered ILut's Id changes. AddLutPair ties each ILutSource to an
 * ILut and hooks the lut's PropertyChanged, and when Id changes the paired source is pushed to
 * every subscribed observer through OnNext. Subscribe wraps each observer in a LutObserver keyed
 * by a new Guid, and disposing that handle removes it from the shared dictionary, so later changes
 * no longer reach it.
 */
using System;
using System.Collections.Concurrent;
using Components.UI.Controls;
using Components.UI.Services.Interfaces.Services.InputService;

namespace Components.UI.Services.Entities
{

    sealed internal class LutObservable : IObservable<ILutSource>
    {
        readonly ConcurrentDictionary<ILutSource, ILut> m_luts = new ConcurrentDictionary<ILutSource, ILut>();
        readonly ConcurrentDictionary<Guid, LutObserver> m_observers = new ConcurrentDictionary<Guid, LutObserver>();

        public void AddLutPair(ILutSource source, ILut lut) {
            // A source already present keeps its first ILut, and the new lut gets no handler.
            if(!this.m_luts.TryAdd(source, lut)){
                return;
            }

            lut.PropertyChanged += (s, e) => {
                if (e.PropertyName != nameof(lut.Id)) {
                    return;
                }

                this.m_observers.ForEach(x => x.Value.Observer.OnNext(source));
            };
        }

        public IDisposable Subscribe(IObserver<ILutSource> observer) {
            var tmp = new LutObserver(observer, id =>
            {
                LutObserver t;
                this.m_observers.TryRemove(id, out t);
            });
            this.m_observers.TryAdd(tmp.Id, tmp);
            return tmp;
        }
    }

    sealed internal class LutObserver : IDisposable
    {
        private readonly Action<Guid> m_onDispose;
        public readonly Guid Id;
        public readonly IObserver<ILutSource> Observer;

        public LutObserver(IObserver<ILutSource> observer, Action<Guid> onDispose)
        {
            this.m_onDispose = onDispose;

            this.Id = Guid.NewGuid();
            this.Observer = observer;
        }

        public void Dispose()
        {
            this.m_onDispose(this.Id);
        }
    }
}
