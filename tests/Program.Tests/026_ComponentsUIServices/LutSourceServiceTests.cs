using System;
using System.Collections.Generic;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Services.Services;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // A source's LUT is watched once it has been read through the service; each change of its Id
    // pushes the source to the subscribers.
    public class LutSourceServiceTests
    {
        private sealed class Source : ILutSource
        {
            public ILut Lut { get; set; }
        }

        private sealed class Observer : IObserver<ILutSource>
        {
            public readonly List<ILutSource> Pushed = new List<ILutSource>();
            public void OnNext(ILutSource value) => Pushed.Add(value);
            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }

        [Fact]
        public void SourceIsPushedEachTimeItsLutIdChanges()
        {
            var service = new LutSourceService();
            var lut = new Lut();
            var source = new Source { Lut = lut };
            var observer = new Observer();
            service.RegisterLutSource(source);
            IDisposable subscription = service.AnyLutChanged.Subscribe(observer);

            lut.Id = Guid.NewGuid();
            Assert.Empty(observer.Pushed);

            Assert.Same(lut, service.Sources[source]());
            lut.Id = Guid.NewGuid();
            lut.RaiseNameChanged();
            service.Sources[source]();
            lut.Id = Guid.NewGuid();
            Assert.Equal(new ILutSource[] { source, source }, observer.Pushed);

            subscription.Dispose();
            lut.Id = Guid.NewGuid();
            Assert.Equal(2, observer.Pushed.Count);
        }

        [Fact]
        public void DisplaySourceIsAlsoASourceButItsReadWatchesNothing()
        {
            var service = new LutSourceService();
            var lut = new Lut();
            var display = new Source { Lut = lut };
            var observer = new Observer();
            service.RegisterDisplayLutSource(display);
            service.AnyLutChanged.Subscribe(observer);

            Assert.Same(lut, service.DisplaySources[display]());
            lut.Id = Guid.NewGuid();
            Assert.Empty(observer.Pushed);

            Assert.Same(lut, service.Sources[display]());
            lut.Id = Guid.NewGuid();
            Assert.Equal(new ILutSource[] { display }, observer.Pushed);
        }
    }
}
