using System.Collections.Generic;
using System.Linq;
using Components.UI.Services.Entities;
using Components.UI.Services.Interfaces.Entities;
using Components.UI.Services.Interfaces.Services;
using Components.UI.Services.Interfaces.Services.InputService;
using Components.UI.Services.Services;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // Hosts register services by contract and the parts resolve them, or leave a notifier when the
    // host has not registered the service yet.
    public class ServiceResolverTests
    {
        [Fact]
        public void WhatIsRegisteredUnderAContractIsWhatIsResolved()
        {
            var inputs = new SourceCategory("Inputs") { Sources = new ISource[0], Categories = new ISourceCategory[0] };
            var connections = new ConnectionsService(new ISource[0], new[] { inputs }, new IHardwarePort[0], null);

            ServiceResolver.Register<IConnectionsService>(connections);

            Assert.Same(connections, ServiceResolver.ResolveService<IConnectionsService>());
            Assert.Same(inputs, ServiceResolver.ResolveService<IConnectionsService>().SourceCategories.Single());
            Assert.Null(ServiceResolver.ResolveService<ITranscodingService>());
        }

        [Fact]
        public void NotifierGetsTheServiceWhenItIsRegisteredOrAtOnce()
        {
            var early = new List<ILutSourceService>();
            ServiceResolver.AddServiceNotifier<ILutSourceService>(early.Add);

            var service = new LutSourceService();
            ServiceResolver.Register<ILutSourceService>(service);
            Assert.Same(service, early.Last());

            var late = new List<ILutSourceService>();
            ServiceResolver.AddServiceNotifier<ILutSourceService>(late.Add);
            Assert.Equal(new ILutSourceService[] { service }, late);
        }
    }
}
