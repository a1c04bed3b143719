using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Welnotec.Components
{
    /// <summary>
    /// Items of a list control and the selected ones. Each item is a tuple of its key, its
    /// display data and the source object; source objects are matched with the comparer.
    /// </summary>
    public class ListData<T>
    {
        private readonly IEqualityComparer comparer;

        public ListData(IEqualityComparer comparer)
        {
            this.comparer = comparer;
        }

        public List<Tuple<string, T, object>> ItemsSource { get; private set; } = new List<Tuple<string, T, object>>();

        public List<Tuple<string, T, object>> SelectedItems { get; private set; } = new List<Tuple<string, T, object>>();

        /// <summary>
        /// The source objects of all items, in order.
        /// </summary>
        public object[] Items
        {
            get { return ItemsSource.Select(t => t.Item3).ToArray(); }
        }

        /// <summary>
        /// Replaces the items. Selected items whose source object is still in the list stay
        /// selected. Returns true when the source objects differ from the ones before.
        /// </summary>
        public bool SetItems(Tuple<string, T, object>[] items)
        {
            List<Tuple<string, T, object>> newItems = new List<Tuple<string, T, object>>(items ?? new Tuple<string, T, object>[0]);
            bool changed = newItems.Count != ItemsSource.Count
                || newItems.Where((item, index) => !AreEqual(item.Item3, ItemsSource[index].Item3)).Any();

            List<Tuple<string, T, object>> previousSelection = SelectedItems;
            ItemsSource = newItems;
            SelectedItems = newItems.Where(item => previousSelection.Any(selected => AreEqual(selected.Item3, item.Item3))).ToList();
            return changed;
        }

        /// <summary>
        /// Selects the items whose source object matches one of the given objects. Returns true
        /// when the selection changed.
        /// </summary>
        public bool SetSelected(IEnumerable selected)
        {
            object[] objects = (selected ?? new object[0]).Cast<object>().ToArray();
            return Select(ItemsSource.Where(item => objects.Any(o => AreEqual(o, item.Item3))).ToList());
        }

        /// <summary>
        /// Selects the items with the given keys; null selects none.
        /// </summary>
        public void SetSelectedByKey(string[] keys)
        {
            string[] selectedKeys = keys ?? new string[0];
            Select(ItemsSource.Where(item => selectedKeys.Contains(item.Item1)).ToList());
        }

        public void SelectAll()
        {
            Select(new List<Tuple<string, T, object>>(ItemsSource));
        }

        /// <summary>
        /// True when one of the items has the given source object.
        /// </summary>
        public bool ContainsItem(object item)
        {
            return ItemsSource.Any(t => AreEqual(item, t.Item3));
        }

        /// <summary>
        /// The source object of the item with the key, or null.
        /// </summary>
        public object GetObjectById(string id)
        {
            return ItemsSource.FirstOrDefault(t => t.Item1 == id)?.Item3;
        }

        private bool Select(List<Tuple<string, T, object>> items)
        {
            bool changed = items.Count != SelectedItems.Count
                || items.Any(item => !SelectedItems.Any(selected => selected.Item1 == item.Item1));
            SelectedItems = items;
            return changed;
        }

        private bool AreEqual(object x, object y)
        {
            return comparer != null ? comparer.Equals(x, y) : Equals(x, y);
        }
    }
}
