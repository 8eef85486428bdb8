using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace IrisWebServerConfigManager
{
    /// <summary>
    /// List&lt;T&gt;.AddRange for an ObservableCollection (WebServerSettings fills its port list
    /// with it); one change notification per added item.
    /// </summary>
    public static class CollectionExtensions
    {
        public static void AddRange<T>(this ObservableCollection<T> self, IEnumerable<T> items)
        {
            foreach (T item in items)
            {
                self.Add(item);
            }
        }
    }
}
