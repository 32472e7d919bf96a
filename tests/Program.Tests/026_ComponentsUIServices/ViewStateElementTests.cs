using System.Globalization;
using System.Xml.Linq;
using Components.UI.Services.Entities;
using Components.UI.Services.Services;
using Xunit;

namespace Program.Tests.ComponentsUIServices
{
    // A view-state node over XML: children on demand, values and attributes, and the service's
    // dirty flag.
    public class ViewStateElementTests
    {
        [Fact]
        public void ValueSetIsReadBackAndMarksTheStateDirty()
        {
            var service = new ViewStateService();
            var root = new ViewStateElement(service, new XElement("views"));

            Assert.Null(root.GetChild("switcher", false));
            var switcher = root.GetChild("switcher", true);
            Assert.Same(switcher, root.GetChild("switcher", false));
            Assert.True(service.IsDirty);
            Assert.False(service.IsLocked);

            service.IsDirty = false;
            switcher.SetValue(12.5);
            switcher.SetAttribute("mode", "dsk");
            Assert.True(service.IsDirty);
            Assert.Equal(12.5, switcher.GetValue<double>());
            Assert.Equal("dsk", switcher["mode"]);
        }

        [Fact]
        public void NumberIsReadBackUnderACommaDecimalCulture()
        {
            var root = new ViewStateElement(new ViewStateService(), new XElement("views"));
            CultureInfo saved = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                root.SetValue(12.5);
                Assert.Equal(12.5, root.GetValue<double>());
            }
            finally
            {
                CultureInfo.CurrentCulture = saved;
            }
        }

        [Fact]
        public void SecondXmlValueReplacesTheFirst()
        {
            var root = new ViewStateElement(new ViewStateService(), new XElement("views"));
            root.SetValue(new XElement("layout", "old"));
            root.SetValue(new XElement("layout", "new"));
            Assert.Equal("new", root.GetValue<XElement>().Value);
        }
    }
}
