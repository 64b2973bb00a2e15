using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalvaNo.Helpers
{
    /// <summary>
    /// A list group: the items under one Key.
    /// </summary>
    public class Grouping<K, T> : ObservableCollection<T>
    {
        public K Key { get; }

        public Grouping(K key, IEnumerable<T> items)
        {
            Key = key;
            foreach (var item in items)
                Items.Add(item);
        }
    }
}
