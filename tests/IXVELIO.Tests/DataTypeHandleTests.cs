using System.Collections.Generic;
using System.Collections.ObjectModel;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object.PropertyPathHelper;
using Xunit;

namespace IXVELIO.Tests
{
    public class DataTypeHandleTests
    {
        public class Item { public string Name { get; set; } }
        public class Inner { public List<Item> Items { get; set; } }
        public class Root { public Inner Child { get; set; } }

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

        [Fact]
        public void PropertyPathOfAListItemKeepsItsAncestors()
        {
            var item = new Item { Name = "b" };
            var root = new Root { Child = new Inner { Items = new List<Item> { new Item { Name = "a" }, item } } };

            string path = ObjectPropertyPathHelper.GetPropertyPath(typeof(Item).GetProperty("Name"), item, root);

            Assert.Equal("Child.Items[1].Name", path);
        }
    }
}
