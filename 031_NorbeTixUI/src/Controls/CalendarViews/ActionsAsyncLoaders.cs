/*
 * Fills a context menu with the actions available for one entity. LoadAsync moves itself off the
 * UI thread, calls the AsyncLoader delegate with the entity type name and id, and turns the
 * returned headers into menu items inside a callback passed to SilverDispatcher.Send. Results go
 * out through ItemsLoaded and failures through ErrorLoadingItems. Both events are raised directly
 * on the UI thread and otherwise routed through SilverDispatcher.Send. The derived empty loader
 * skips the delegate and reports a single disabled "no actions" item.
 */
using System;
using TorveNor.SL;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Actions;
using System.Windows.Browser;

namespace NorbeTix.UI.Controls.CalendarViews
{
    public class EntityMenuItemsActionsLoader : IContextMenuItemsLoader
    {
        /// <summary>
        /// Invoked with (EntityTypeName, EntityId) on a worker thread. If it is null, the call
        /// throws a NullReferenceException, which the catch below reports through
        /// ErrorLoadingItems.
        /// </summary>
        public EntityActionsAsyncLoader AsyncLoader;
 
        #region IContextMenuItemsLoader

        public string EntityId { get; set; }
        public string EntityTypeName { get; set; }
        public string FolderId { get; set; }

        public virtual void LoadAsync()
        {
            // The delegate call blocks, so a call from the UI thread restarts this method on a new
            // thread and returns at once. On that thread IsOnUIThread is false, so the second pass
            // does the loading.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(this.LoadAsync);
                return;
            }

            try
            {
                ActionHeader[] actions = this.AsyncLoader(this.EntityTypeName, this.EntityId);

                // The headers are handed over as the Send argument x. Building the items and
                // raising ItemsLoaded both happen inside this callback.
                SilverDispatcher.Send((ActionHeader[] x) =>
                {
                    ContextMenuItem[] items = (actions == null || actions.Length == 0)
                        ? null
                        : ContextMenuItemsBuilder.BuildActions(
                            x,
                            this.EntityTypeName,
                            this.EntityId,
                            this.FolderId,
                            false,
                            true,
                            true
                            );

                    // A null, empty or unbuildable result still gives the menu one disabled "no
                    // actions" entry, so ItemsLoaded never carries an empty array.
                    if (items == null || items.Length == 0)
                        items = new ContextMenuItem[] {new ContextMenuItem("no actions") { Disabled = true } };

                    this.OnItemsLoaded(items);
                }, actions);
            }
            catch (System.Exception ex) 
            {
                this.OnErrorLoadingItems(ex);
            }
        }

        public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
        public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;

        #endregion IContextMenuItemsLoader

        #region OnItemsLoaded

        /// <summary>
        /// Raises ItemsLoaded synchronously when already on the UI thread; from any other thread,
        /// the same raise is passed to SilverDispatcher.Send.
        /// </summary>
        protected void OnItemsLoaded(ContextMenuItem[] items)
        {
            Action<ContextMenuItem[]> sendOrPostCallback = null;

            if (SilverDispatcher.IsOnUIThread)
            {
                if (this.ItemsLoaded != null)
                    this.ItemsLoaded(this, items);
            }
            else
            {
                if (sendOrPostCallback == null)
                {
                    sendOrPostCallback = (ContextMenuItem[] x) =>
                        {
                            if (this.ItemsLoaded != null)
                                this.ItemsLoaded(this, x);
                        };
                }
                
                SilverDispatcher.Send(sendOrPostCallback, items);
            }
        }

        /// <summary>
        /// Mirrors OnItemsLoaded for ErrorLoadingItems, so errors take the same thread route as
        /// results.
        /// </summary>
        protected void OnErrorLoadingItems(Exception ex)
        {
            Action<Exception> sendOrPostCallback = null;

            if (SilverDispatcher.IsOnUIThread)
            {
                if (this.ErrorLoadingItems != null)
                    this.ErrorLoadingItems(this, ex);
            }
            else
            {
                if (sendOrPostCallback == null)
                {
                    sendOrPostCallback = (Exception x) =>
                    {
                        if (this.ErrorLoadingItems != null)
                            this.ErrorLoadingItems(this, x);
                    };
                }

                SilverDispatcher.Send(sendOrPostCallback, ex);
            }
        }

        #endregion OnItemsLoaded
    }

    public class EmptyMenuItemsActionsLoader : EntityMenuItemsActionsLoader
    {
        /// <summary>
        /// Overrides the threaded load completely: AsyncLoader is never called, and the disabled
        /// placeholder goes straight through OnItemsLoaded.
        /// </summary>
        public override void LoadAsync()
        {
            this.OnItemsLoaded(new ContextMenuItem[] { new ContextMenuItem("no actions") { Disabled = true } });
        }
    }
}
