using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// The Move up / Move down of the option pages' lists: every given item moves one place, up or
    /// down, keeping the order among them; an item already at the edge, or stopped by the item
    /// before it that could not move, stays where it is.
    /// </summary>
    public static class ObservableCollectionShiftExtensions
    {
        public static void Shift<T>(this ObservableCollection<T> self, IEnumerable<T> items, bool isMoveDown)
        {
            List<int> indexes = items.Select(item => self.IndexOf(item)).Where(index => index >= 0).Distinct().OrderBy(index => index).ToList();
            if (isMoveDown)
            {
                int blocked = self.Count;
                for (int i = indexes.Count - 1; i >= 0; i--)
                {
                    int index = indexes[i];
                    if (index + 1 >= blocked) { blocked = index; continue; }
                    self.Move(index, index + 1);
                }
            }
            else
            {
                int blocked = -1;
                foreach (int index in indexes)
                {
                    if (index - 1 <= blocked) { blocked = index; continue; }
                    self.Move(index, index - 1);
                }
            }
        }
    }
}
