/*
 * Fetches the action list for one calendar item off the UI thread and publishes it as context menu
 * items. LoadAsync restarts itself through SilverDispatcher.StartThread when called on the UI
 * thread, then queries the action service. The result goes to SilverDispatcher.Send, whose
 * callback raises ItemsLoaded or ErrorLoadingItems. A failure in the query reaches listeners
 * through ErrorLoadingItems rather than as an exception from LoadAsync.
 */
using System;
using System.Windows;
using TorveNor.SL;
using TorveNor.Design.Report.Calendar;
using NorbeTix.UI.Actions;

namespace NorbeTix.UI.Controls.CalendarViews
{
    /// <summary>
    /// Loads the actions for the calendar item, using the CalendarItem's EntityActions[0].
    /// </summary>
    public class CalendatItemActionsLoader : IContextMenuItemsLoader
    {
        private TorveNor.Design.Report.Calendar.CalendarItem calendarItem;
        private string folderId;

        public CalendatItemActionsLoader(TorveNor.Design.Report.Calendar.CalendarItem calendarItem, string folderId)
        {
            this.calendarItem = calendarItem;
            this.folderId = folderId;
        }

        public void LoadAsync()
        {
            // This check lets one method serve both threads: the UI-thread call only starts the
            // worker and returns.
            if (SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartThread(LoadAsync);
                return;
            }

            try
            {
                TorveNor.ServiceLayer.Actions.ActionHeader[] actions = null;
                // Only Silverlight actions for the first EntityActions entry are requested. A null item
                // or empty EntityActions leaves actions null.
                if (this.calendarItem != null && this.calendarItem.EntityActions != null && this.calendarItem.EntityActions.Length > 0)
                    actions = SilverServices.CommonActionService.GetActionHeadersForAnyEntity(
                        SilverServices.Context,
                        new TorveNor.ServiceLayer.Actions.EntityActionType[] { TorveNor.ServiceLayer.Actions.EntityActionType.Silverlight },
                        this.calendarItem.EntityActions[0].EntityTypeName,
                        this.calendarItem.EntityActions[0].EntityID);
                
                SilverDispatcher.Send(x =>
                {
                    // The menu is built only when the service returned at least one action; the
                    // actions array arrives here as x, and the EntityActions[0] values identify
                    // the item.
                    ContextMenuItem[] actionMenuItems = actions == null || actions.Length == 0 ? null :
                        ContextMenuItemsBuilder.BuildActions(
                        x,
                        this.calendarItem.EntityActions[0].EntityTypeName,
                        this.calendarItem.EntityActions[0].EntityID,
                        this.folderId,
                        false, 
                        true,
                        true);

                    // An empty or missing result still yields a single disabled "no actions"
                    // entry, so ItemsLoaded here never receives an empty array.
                    if (actionMenuItems == null || actionMenuItems.Length == 0)
                        actionMenuItems = new ContextMenuItem[] { new ContextMenuItem("no actions") { Disabled = true } };

                    if (this.ItemsLoaded != null)
                        this.ItemsLoaded(this, actionMenuItems);
                }, actions);
            }
            catch (Exception e)
            {
                SilverDispatcher.Send(x =>
                {
                    if (ErrorLoadingItems != null)
                        ErrorLoadingItems(this, x);
                }, e);
            }
        }

        public event Action<IContextMenuItemsLoader, Exception> ErrorLoadingItems;
        public event Action<IContextMenuItemsLoader, ContextMenuItem[]> ItemsLoaded;
    }
}
