using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using PrisaDex.SurfaceConfiguration;
using Xunit;

namespace Program.Tests.SurfaceConfiguration
{
    public class MappingTests
    {
        [Fact]
        public void NewIndexMovesTheMappingWithinItsListClampedToRange()
        {
            var mappings = new ObservableCollection<Mapping>();
            foreach (string source in new[] { "input1", "input2", "input3", "input4" })
            {
                mappings.Add(new Mapping { Source = source, Owner = mappings });
            }
            var refreshed = new List<string>();
            mappings[1].PropertyChanged += (sender, e) => refreshed.Add(e.PropertyName);

            mappings[0].NewIndex = 2;
            Assert.Equal(new[] { "input2", "input3", "input1", "input4" }, mappings.Select(m => m.Source));
            Assert.Contains("NewIndex", refreshed);

            mappings[0].NewIndex = 9;
            Assert.Equal(new[] { "input3", "input1", "input4", "input2" }, mappings.Select(m => m.Source));

            mappings[3].NewIndex = -2;
            Assert.Equal(new[] { "input2", "input3", "input1", "input4" }, mappings.Select(m => m.Source));
            Assert.Equal(2, mappings.Single(m => m.Source == "input1").NewIndex);
        }

        [Fact]
        public void RevertStateKeepsTheFirstRealSourceAndBlankState()
        {
            var mapping = new Mapping { Source = "blank" };
            Assert.Equal("", mapping.DefSource);

            mapping.Source = "bfr1";
            mapping.Source = "bfr2";
            Assert.Equal("bfr1", mapping.DefSource);

            // A user file's slot replaces the default only after a reset.
            mapping.ResetDefSource();
            mapping.Source = "bfr3";
            Assert.Equal("bfr3", mapping.DefSource);

            mapping.IsBlank = true;
            mapping.IsBlank = false;
            Assert.True(mapping.OriginalBlankState);
            Assert.False(mapping.IsBlank);
        }
    }
}
