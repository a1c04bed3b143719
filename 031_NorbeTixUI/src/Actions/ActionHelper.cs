/*
 * Runs UI actions by turning an action header into its full action definition off the UI thread,
 * finding the handler class by its full type name, creating it by reflection and executing it on
 * the UI thread. ExecuteCommand and ExecuteMultipleCommand each have a header overload and a
 * BaseActionType overload. When called on the UI thread, the header overload restarts itself on a
 * background thread, looks up the definition through the folder service, then sends the call to
 * the BaseActionType overload on the UI thread. That overload checks the handler type, can take a
 * lease first and start a timer that breaks it later, and wires the handler's completion and
 * resize events to shared static callbacks. LoadActionHeaders and HandleActions fetch the headers
 * for an entity, filter them, and either run the single action or show a context menu.
 */
using NorbeTix.UI.Actions.Interfaces;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Core;
using NorbeTix.UI.Dialogs;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.SL;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using TorveNor;
using NorbeTix.UI.LocalServices;
using TorveNor.Utilities.Messaging;
using NorbeTix.UI.Providers;
using NorbeTix.UI.Controls.Layers;

namespace NorbeTix.UI.Actions
{
    public static class ActionHelper
    {
        /// <summary>
        /// Name of the notification bus that OnHandlerExecutionCompleted sends each finished
        /// handler's message to.
        /// </summary>
        public const string ACTIONS_NOTIFICATION_BUS = "ActionsNotificationBus";
        /// <summary>
        /// Event id under which OnHandlerExecutionCompleted broadcasts the finished handler's
        /// message through the client events service.
        /// </summary>
        public const string ACTIONS_EVENT_ID = "ActionsEventId";

		/// <summary>
		/// A header that is already a BaseActionType goes straight to the executing overload. Any
		/// other header needs a service lookup, which this method keeps off the UI thread. If the
		/// lookup returns null, nothing runs and no error is shown.
		/// </summary>
		public static void ExecuteCommand(ActionHeader action, AbstractUserContext user, string entityClassName, string entityID, string folderID )
		{
			if (action is BaseActionType)
			{
				ExecuteCommand((BaseActionType)action, user, entityClassName, entityID, folderID);
				return;
			}

			// On the UI thread the method calls itself again on a background thread, so the next
			// call takes the else branch.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(() =>
				{
					ExecuteCommand(action, user, entityClassName, entityID, folderID);
				});

			}
			else
			{
				BaseActionType baseActionType = SilverServices.FolderService.GetActionByUniqueName(user, action.ActionUniqueName);
				// The navigation type chosen on the header, for example by
				// ExecuteDefaultEntityActionHeader, is copied onto the looked-up action so it is
				// not lost.
				if (action is NavigateActionHeader)
					((NavigateToFolderAction)baseActionType).NavigationType = (TorveNor.ServiceLayer.Actions.Common.NavigateType)((NavigateActionHeader)action).NavigationType;
				if (baseActionType != null)
				{
					// Send returns the executing overload to the UI thread, where the handler and
					// its popups are created.
					SilverDispatcher.Send(() =>
					{
						ExecuteCommand(baseActionType, user, entityClassName, entityID, folderID);
					});
				}
			}
		}

		/// <summary>
		/// Follows the same thread hop as the single-entity header overload but has no
		/// BaseActionType shortcut, so it always performs the lookup.
		/// </summary>
		public static void ExecuteMultipleCommand(ActionHeader action, AbstractUserContext user, EntityActionInfo []entities, string folderID)
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartSafeThread(() =>
				{
					ExecuteMultipleCommand(action, user, entities, folderID);
				});

			}
			else
			{
				BaseActionType baseActionType = SilverServices.FolderService.GetActionByUniqueName(user, action.ActionUniqueName);
				if (baseActionType != null)
				{
					SilverDispatcher.Send(() =>
					{
						ExecuteMultipleCommand(baseActionType, user, entities, folderID);
					});
				}
			}
		}

		/// <summary>
		/// Checks run in order and each failure shows a closable error popup and returns: missing
		/// action or handler descriptor, then unknown type name, then a type that is not an
		/// IActionHandler.
		/// </summary>
		public static void ExecuteCommand(BaseActionType action, AbstractUserContext user, string entityClassName, string entityID, string folderID )
		{
			string leasedBy = "";
			TimeSpan leaseTime;
			Type actionType;

			if (action == null || action.SilverLightActionHandler == null)
			{
				SilverErrorPopup error = new SilverErrorPopup();
				error.HasCloseButton = true;
				error.Title = "Error";
				error.Description = "Action is null or SilverLightActionHandler is not defined";
				error.Show();
				return;
			}

			// ClassName must be a full type name. A null result means no loaded type matched.
			actionType = TypeUtilities.FindTypeByFullName(action.SilverLightActionHandler.ClassName);
            if (actionType == null)
            {
                SilverErrorPopup error = new SilverErrorPopup();
                error.HasCloseButton = true;
                error.Title = "Error";
                error.Description = string.Format("Type '{1}' for action '{0}' not found!", ((ActionHeader)action).Name, action.SilverLightActionHandler.ClassName);
                error.Show();
                return;

            }
            // Without this check, the cast after Activator.CreateInstance would throw.
            if (!typeof(IActionHandler).IsAssignableFrom(actionType))
			{
				SilverErrorPopup error = new SilverErrorPopup();
				error.HasCloseButton = true;
				error.Title = "Error";
				error.Description = string.Format("SL action class '{0}' is not IActionHandler", actionType);
				error.Show();
                return;
			}

			// With a lease check, the method returns at once and the handler runs later on the UI
			// thread, and only if the lease was obtained.
			if (action.RequiresLeaseCheck)
			{
                SilverDispatcher.StartSafeThread(() =>
                {
                    // TryLease returns null or empty when the lease is granted. Otherwise it
                    // returns the holder's name, which goes into the message dialog.
                    leasedBy = SilverServices.CommonActionService.TryLease(user, action.ActionUniqueName);

                    if (String.IsNullOrEmpty(leasedBy))
                    {
                        // The lease time limit is read here on the background thread, so the
                        // UI-thread part below makes no service call.
                        leaseTime = SilverServices.AssignmentService.GetAssignmentSettings(SilverServices.Context).LeaseTimeLimit;

                        SilverDispatcher.SafeSend(() =>
                        {
                            IActionHandler handler = (IActionHandler)Activator.CreateInstance(actionType);
                            handler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entityClassName, entityID, folderID);
                            handler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
                            handler.ExecutionCompleted += new Action<IActionHandler>(OnHandlerExecutionCompleted);
                            handler.Execute(user, action, entityID, entityClassName, folderID);

                            // Each leased execution gets its own timer with the lease limit as its
                            // interval. In this file, the only thing that stops the timer is its
                            // own tick, so the lease is broken when that interval ends.
                            LeaseActionTimer timer = new LeaseActionTimer();
                            timer.Interval = leaseTime;
                            timer.ActionUniqueName = action.ActionUniqueName;
                            timer.Tick += new EventHandler(OnBreakLeaseTimerTick);
                            timer.Start();
                        });
                    }
                    else
                    {
                        SilverDispatcher.SafeSend(() =>
                        {
                            MessageDialog.Show(String.Format("This action is leased by {0}", leasedBy));
                        });
                    }
                });

                return;
			}

			// Without a lease the handler is created and run on the calling thread. Calls from the
			// header overload arrive here on the UI thread.
			IActionHandler localHandler = (IActionHandler)Activator.CreateInstance(actionType);
            localHandler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entityClassName, entityID, folderID);
            localHandler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
			localHandler.ExecutionCompleted += new Action<IActionHandler>(OnHandlerExecutionCompleted);
			// Both invoke fields must be set to redirect the action. For example, InvokeEntityId
			// "42" with an empty InvokeEntityType still runs against the caller's entityID and
			// entityClassName.
			if (String.IsNullOrEmpty(action.InvokeEntityId) || String.IsNullOrEmpty(action.InvokeEntityType))
			{
				localHandler.Execute( user, action, entityID, entityClassName, folderID);
			}
			else
			{
				localHandler.Execute(user, action, action.InvokeEntityId, action.InvokeEntityType, folderID);
			}
		}

		/// <summary>
		/// Stops the timer and unsubscribes, so each lease is broken only once. BreakLease runs on
		/// a background thread with the global context, not the user that took the lease.
		/// </summary>
		static void OnBreakLeaseTimerTick(object sender, EventArgs e)
		{
			LeaseActionTimer breakTimer = (LeaseActionTimer)sender;
			breakTimer.Stop();
			breakTimer.Tick -= OnBreakLeaseTimerTick;

			SilverDispatcher.StartSafeThread(() =>
			{
				SilverServices.CommonActionService.BreakLease(SilverServices.Context, breakTimer.ActionUniqueName);
			});
		}

        /// <summary>
        /// An unknown class name gives false instead of an error.
        /// </summary>
        public static bool IsMultipleActionSupported(string className)
        {
            Type actionType = TypeUtilities.FindTypeByFullName(className);
            return actionType != null && typeof(IMultipleActionHandler).IsAssignableFrom(actionType);
        }

		/// <summary>
		/// A null or empty entities array returns silently, before any validation or popup.
		/// </summary>
		public static void ExecuteMultipleCommand(BaseActionType action, AbstractUserContext user, EntityActionInfo[] entities, string folderID)
		{
			string leasedBy = "";
			TimeSpan leaseTime;
			Type actionType;

			if(entities == null || entities.Length == 0)
                return;

			if (action == null || action.SilverLightActionHandler == null)
			{
				SilverErrorPopup error = new SilverErrorPopup();
				error.HasCloseButton = true;
				error.Title = "Error";
				error.Description = "Action is null or SilverLightActionHandler is not defined";
				error.Show();
				return;
			}

			// Uses the same type resolution as the single-entity overload, but the type must
			// implement IMultipleActionHandler.
			actionType = TypeUtilities.FindTypeByFullName(action.SilverLightActionHandler.ClassName);
            if (actionType == null)
            {
                SilverErrorPopup error = new SilverErrorPopup();
                error.HasCloseButton = true;
                error.Title = "Error";
                error.Description = string.Format("Type '{1}' for action '{0}' not found!", ((ActionHeader)action).Name, action.SilverLightActionHandler.ClassName);
                error.Show();
                return;
            }
            if (!typeof(IMultipleActionHandler).IsAssignableFrom(actionType))
			{
				SilverErrorPopup error = new SilverErrorPopup();
				error.HasCloseButton = true;
				error.Title = "Error";
				error.Description = string.Format("SL action class '{0}' is not IActionHandler", actionType);
				error.Show();
                return;
			}

			if (action.RequiresLeaseCheck)
			{
				SilverDispatcher.StartSafeThread(() =>
				{
					leasedBy = SilverServices.CommonActionService.TryLease(user, action.ActionUniqueName);

					if (String.IsNullOrEmpty(leasedBy))
					{
						// The lease limit is read on the background thread before moving to the UI
						// thread, the same as in the single-entity lease path.
						leaseTime = SilverServices.AssignmentService.GetAssignmentSettings(SilverServices.Context).LeaseTimeLimit;

						SilverDispatcher.SafeSend(() =>
						{
							IMultipleActionHandler handler = (IMultipleActionHandler)Activator.CreateInstance(actionType);
							handler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entities, folderID);
							handler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
							handler.ExecutionCompleted += new Action<IActionHandler>(OnHandlerExecutionCompleted);
							handler.Execute(user, action, entities, folderID);

							LeaseActionTimer timer = new LeaseActionTimer();
							timer.Interval = leaseTime;
							timer.ActionUniqueName = action.ActionUniqueName;
							timer.Tick += new EventHandler(OnBreakLeaseTimerTick);
							timer.Start();
						});
					}
					else
					{
						SilverDispatcher.SafeSend(() =>
						{
							MessageDialog.Show(String.Format("This action is leased by {0}", leasedBy));
						});
					}
				});

				return;
			}

			// Unlike the single-entity overload, the non-leased path here creates and runs the
			// handler through SafeInvoke instead of on the calling thread.
			SilverDispatcher.SafeInvoke(() =>
			{
				IMultipleActionHandler localHandler = (IMultipleActionHandler)Activator.CreateInstance(actionType);
				localHandler.NotificationMessage = ActionMessageUtils.BuildActionMessage(action, user, entities, folderID);
				localHandler.LayoutResized += new ActionLayoutResizeEvent(OnHandlerLayoutResized);
				localHandler.ExecutionCompleted += new Action<IActionHandler>(OnHandlerExecutionCompleted);

				localHandler.Execute(user, action, entities, folderID);
			});
		}

		/// <summary>
		/// Shared completion callback. It publishes the handler's message on the local bus,
		/// broadcasts it to the client events service under the current session id, and tells a
		/// hosting window that the dialog closed.
		/// </summary>
		private static void OnHandlerExecutionCompleted(IActionHandler obj)
		{
			NotificationBusRepository.GetBus(ACTIONS_NOTIFICATION_BUS).Send(obj.NotificationMessage);

			// The broadcast is a service call, so on the UI thread it moves to a background
			// thread. Off the UI thread it runs directly.
			if (SilverDispatcher.IsOnUIThread)
			{
                SilverDispatcher.StartSafeThread(() =>
                {SilverServices.ClientEventsService.BroadcastEvent(SilverServices.Context, ClientEventsHandler.ClientEventSessionId, ACTIONS_EVENT_ID, obj.NotificationMessage);});
			}
			else
			{
				SilverServices.ClientEventsService.BroadcastEvent(SilverServices.Context, ClientEventsHandler.ClientEventSessionId, ACTIONS_EVENT_ID, obj.NotificationMessage);
			}

            if (WinHostHelper.IsAppHostedFromWinHost)
            {
                WinHostHelper.NotifyBrowserDialogClose();
            }
		}

		/// <summary>
		/// Resize sizes are passed on only when the app runs inside the hosting window. Otherwise
		/// they are ignored.
		/// </summary>
		private static void OnHandlerLayoutResized(IActionHandler handler, int width, int height)
		{
			if (WinHostHelper.IsAppHostedFromWinHost)
			{
				WinHostHelper.NotifyBrowserDialogResize(width, height);
			}
		}


        /// <summary>
        /// Fetches every header for the entity, applies the optional filters, and removes
        /// duplicates by unique name.
        /// </summary>
        public static ActionHeader[] LoadActionHeaders( string entityId, string entityTypeName
        , bool filterActions
        , string[] categoriesToUse
        , bool filterActionsByName
        , string[] actionsToUse)
		{
			List<ActionHeader> actionHeaders = new List<ActionHeader>();
			ICommonActionService commonActionService = SilverServices.CommonActionService;
			AbstractUserContext Context = SilverServices.Context;
			// The action-type argument is an array of one default EntityActionType element.
			ActionHeader[] actions = commonActionService.GetActionHeadersForAnyEntity(Context, new EntityActionType[1], entityTypeName, entityId);
			bool filter;
			// Each filter is switched off when its list is null or empty. For example,
			// filterActions true with categoriesToUse null keeps every action.
			filterActions = filterActions && !ArrayUtilities.IsEmpty(categoriesToUse);
			filterActionsByName = filterActionsByName && !ArrayUtilities.IsEmpty(actionsToUse);

			// A null service result is treated as no actions, so an empty array is returned.
			actions = actions ?? new ActionHeader[] { };
			for (int i = 0; i < actions.Length; i++)
			{
				ActionHeader action = actions[i];
				filter = true;
				if (filterActions)
				{
					filter = categoriesToUse.Contains(action.ActionUniqueName);
				}
				// When both filters are on, the name filter runs second and its result replaces
				// the category result.
				if (filterActionsByName)
				{
					filter = actionsToUse.Contains(action.ActionUniqueName);
				}
				// Only the first header with a given unique name is kept. If "Open" appears twice,
				// the second copy is dropped.
				if (filter)
					if (null == actionHeaders.FirstOrDefault(item => item.ActionUniqueName == action.ActionUniqueName))
						actionHeaders.Add(action);
			}

			return actionHeaders.ToArray();

		}

		/// <summary>
		/// Decides how a navigate header opens before running it. Headers of any other kind are
		/// executed unchanged.
		/// </summary>
		public static void ExecuteDefaultEntityActionHeader(string entityId, string entityTypeName, string folderId, ActionHeader defaultActionHeader, FrameworkElement host, FrameworkElement stickTo, NavigateBehavior navigateBehavior)
		{
			bool executeAction = true;
			if (defaultActionHeader is NavigateActionHeader)
			{
                var nah = (NavigateActionHeader)defaultActionHeader;
                // Layer mode shows the target page in an ActionLayer tied to host and stickTo,
                // then returns without executing the action.
                if (navigateBehavior == NavigateBehavior.Layer)
				{
                    executeAction = false;
                    ActionLayer layer = new ActionLayer(host, stickTo);
                    LocalServicesHelper.NavigationService.ShowPageInLayer(layer, nah.FolderId, nah.PageName, nah.PageParameters);
                    return;

				}
                else if (navigateBehavior == NavigateBehavior.Portal)
                {
                    nah.NavigationType = TorveNor.ServiceLayer.Actions.NavigateType.Portal;
                }
                else if (navigateBehavior == NavigateBehavior.Window)
                {
                    nah.NavigationType = TorveNor.ServiceLayer.Actions.NavigateType.NewWindow;
                }
                else if (navigateBehavior == NavigateBehavior.Default)
                {
                    if(LocalServicesHelper.SilverApplication != null && !LocalServicesHelper.SilverApplication.RunInPortal)
                    {
                        nah.NavigationType = TorveNor.ServiceLayer.Actions.NavigateType.NewWindow;
                    }
                    else if (host.GetProvidedStuff<SilverWindowContent>() != null)
                    {
                        nah.NavigationType = TorveNor.ServiceLayer.Actions.NavigateType.NewWindow;
                    }
                }

			}

			if (executeAction)
			{
				// Only exceptions thrown before the work moves to another thread reach this catch
				// and its popup.
				try
				{
					ActionHelper.ExecuteCommand(defaultActionHeader, SilverServices.Context, entityTypeName, entityId, folderId);
				}
				catch (Exception exp)
				{
					SilverErrorPopup.ShowExeption(exp);
				}
			}
		}

		/// <summary>
		/// Loads the entity's actions on a background thread, then works on the UI thread. No
		/// actions does nothing, exactly one action runs directly, and two or more open a context
		/// menu.
		/// </summary>
		public static void HandleActions(string entityId, string entityClassName, string folderId, GlobalPoint stickTo)
		{
			SilverDispatcher.StartSafeThread(() =>
				{
					// Called with both filters off, so every distinct action header for the entity
					// is considered.
					ActionHeader[] actions = LoadActionHeaders(entityId, entityClassName, false, null, false, null);
					if (ArrayUtilities.IsEmpty(actions)) return;

					ActionHeader defaultAction = null;
					if (actions.Length == 1)
						defaultAction = actions[0];


					SilverDispatcher.Send(() =>
						{
							if (defaultAction != null)
							{
                                ActionHelper.ExecuteCommand(defaultAction, SilverServices.Context, entityClassName, entityId, folderId);
							}
							else
							{
								// The menu is anchored at stickTo, opens with a left connector,
								// and closes and hides itself automatically.
								ContextMenuItem[] menu = ContextMenuItemsBuilder.BuildActions(actions, entityClassName, entityId, folderId, false, true, false);
								ContextMenuView context = new ContextMenuView(menu);
                                context.StickTo = stickTo;
								context.HasLeftConnector = true;
								context.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
								context.VerticalAlignment = System.Windows.VerticalAlignment.Center;
								context.AutoCloseMenu = true;
								context.AutoHideMenu = true;
								context.Show();
							}
						});
				});
		}
    }
}
