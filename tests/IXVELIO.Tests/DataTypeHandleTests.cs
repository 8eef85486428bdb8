using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXVELIO.DataTypeHandle;
using Xunit;

namespace IXVELIO.Tests
{
    public class DataTypeHandleTests
    {
        [Fact]
        public void MovingUpASelectionAtTheTopKeepsItsOrder()
        {
            var target = new ObservableCollection<string> { "a", "b", "c", "d" };
            var selected = new List<string> { "a", "b", "c" };

            selected.MoveItemsInTargetObservableCollection(target, false);

            Assert.Equal(new[] { "a", "b", "c", "d" }, target);
        }

        [Fact]
        public void NamesEndingInTheirNumberGiveAPattern()
        {
            var data = "shot9".AnalyzeStringPatternFormat("shot10");

            Assert.True(data.isValid);
            Assert.Equal("shot%01d", data.strFormat);
            Assert.Equal(9, data.startNumber);
        }
    }
}
