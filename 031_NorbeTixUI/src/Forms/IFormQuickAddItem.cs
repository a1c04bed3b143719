/*
 * A quick-add tree node with a label and sub-items; LoadAsyncItems pairs with the ItemsLoaded and
 * ErrorLoadingItems events for items fetched later.
 */
using System;

namespace NorbeTix.UI.Forms
{
    public interface IFormQuickAddItem
    {
        string Label { get; }

        bool HasAsyncItems { get; }
        IFormQuickAddItem[] SubItems { get; }

        void LoadAsyncItems();

        event Action<IFormQuickAddItem> ItemsLoaded;
        event Action<IFormQuickAddItem, Exception> ErrorLoadingItems;
    }
}
