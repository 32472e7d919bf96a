using System;
using System.Linq;
using Components.UI.Switcher;
using Xunit;

namespace Program.Tests.ComponentsUISwitcher
{
    // ProcessSourceChanges gives each M/E stripe the rows whose name starts with the stripe's name
    // ("V1_Dsk1" for v1), and 022's surfaces build shortcut names from it ("v1_dsk1_take"); both
    // enums give several names to one value, so the names that ToString picks must be the layer's.
    public class StripeNamesTests
    {
        [Fact]
        public void StripesAndLayerRowsNameTheirLayer()
        {
            Assert.Equal("main", Stripe.MainKeyer.ToString());
            Assert.Equal("previz", Stripe.PVW.ToString());
            Assert.Equal("v1, main", (Stripe.DSK1ME1 | Stripe.Bkgd).ToString());
            for (int me = 1; me <= 8; me++)
            {
                Assert.Equal($"v{me}", ((Stripe)(1L << (me - 1))).ToString());
                for (int key = 1; key <= 4; key++)
                    Assert.Equal($"V{me}_Dsk{key}", Enum.Parse<eAllSwitcherSources>($"me{me}Key{key}").ToString());
            }
        }
    }
}
