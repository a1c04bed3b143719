using System;
using System.Threading;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using NorbeTix.UI.LocalServices;
using TorveNor.Utilities.Messaging;
using TorveNor.SL;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Linq;

namespace NorbeTix.UI.Core
{
	/// <summary>
	/// Static hub that owns the client's event session: it keeps the map of event id to local bus
	/// name, tracks whether the server session is registered, and runs polling, heartbeat and
	/// wakeup handling that all end in DoWork.
	/// </summary>
	public sealed class ClientEventsHandler
	{
		#region fields
		private static Log log = new Log(typeof(ClientEventsHandler));
		private static Timer pollingTimer;
		private static readonly TimeSpan POLLING_INTERVAL = TimeSpan.FromSeconds(20);
		private static bool pollingEnabled = false;
		private static Dictionary<string, string> eventRegister = new Dictionary<string, string>();
		/// <summary>
		/// Locks taken on registerLock and on eventRegister itself (as in UnregisterClientSession)
		/// are the same monitor, because a Dictionary's SyncRoot is the dictionary.
		/// </summary>
		private static object registerLock = ((System.Collections.ICollection)eventRegister).SyncRoot;
		private static object lockObject = new object();
		/// <summary>
		/// One id per application run; Initialize and every service call reuse it, so
		/// re-initializing does not start a new server session.
		/// </summary>
		private static string clientEventsSessionID = Guid.NewGuid().ToString();
		// NOTE: Never change connected unless you are holding a lock on lockObject.
		private static bool connected = false;
		// NOTE: Only Interlocked can access this. It acts like a semaphore if more than 1 event can be handled.
		private static int accessCount = 0;

		static DateTime lastPollingTime;
		static DateTime lastWakeup;
		static DateTime lastHeartbeat;
		// test semaphore in case we get teh same event several times. Only 2 should be handled.
		// when we get a wackup, this should be reset to zero.
		static int eventsHandledByHeartbeatCounter = 0;
		static ClientEventsLogCollector logCollector;

		#endregion

		/// <summary>
		/// Initializes the client events handler.
		/// </summary>
		/// <exception cref="System.Exception">SilverServices.Context is null</exception>
		public static void Initialize()
		{
			if (SilverServices.Context == null)
				throw new Exception("SilverServices.Context is null");

			// The id is stored on the context before registering so that later service calls carry
			// the same session id.
			SilverServices.Context.ClientEventSessionId = ClientEventSessionId;

			// Dispose of the timer if it exists to stop polling. 
			if (pollingTimer != null)
			{
				// The old timer is stopped before disposal so it cannot fire into DoWork while the
				// new one is created.
				pollingTimer.Change(-1, -1);
				pollingTimer.Dispose();
				pollingTimer = null;
			}

			// The new timer has no due time yet; it only fires once StartPolling or DoWork arms
			// it, and polling starts disabled.
			pollingTimer = new Timer(OnPollingTimerTick);
			pollingEnabled = false;

			RegisterClientSession();
		}

		/// <summary>
		/// Registers the client session.
		/// </summary>
		public static void RegisterClientSession()
		{
			try
			{
				SilverServices.ClientEventsService.RegisterSession(SilverServices.Context, ClientEventSessionId);
				// connected becomes true only after the server accepted the session; every guarded
				// call returns early until then.
				connected = true;
			}
			catch (InvalidOperationException ex)
			{
				// this can happen when the client is not logged in currently
				// log it, but return
				log.LogException(null, ex);
				return;
			}
		}

		/// <summary>
		/// Unregisters this client session.
		/// </summary>
		public static void UnregisterClientSession()
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				// Service calls block, so work started on the UI thread is moved to a background
				// thread and the UI call returns at once.
				SilverDispatcher.StartThread(new Action(UnregisterClientSession));
				return;
			}

			// If we're not connected just return and don't do anything. 
			lock (lockObject)
			{
				if (!connected)
					return;
			}

			lock (eventRegister)
			{
				eventRegister.Clear();
				SilverServices.ClientEventsService.UnRegisterSession(SilverServices.Context, clientEventsSessionID);
			}
		}

		/// <summary>
		/// Registers for an event. Once the event is seen on the server, a notification will be sent on the notificationBusName received.
		/// </summary>
		/// <param name="eventId">The event id.</param>
		/// <param name="localBusName">The notification bus name. A notification will be bus on this bus when the event is detected.</param>
		public static void Register(string eventId, string localBusName)
		{
			if (eventId == null || localBusName == null)
				return;

			if (SilverDispatcher.IsOnUIThread)
			{
				// Both arguments are handed to the new thread so the retried call sees the same
				// values.
				SilverDispatcher.StartThread((id, bus) => ClientEventsHandler.Register(id, bus), eventId, localBusName);
				return;
			}

			if (!IsApplicationContextValid())
				return;

			lock (registerLock)
			{
				// A repeated eventId replaces the bus name, so each event notifies exactly one
				// bus.
				if (!eventRegister.ContainsKey(eventId))
					eventRegister.Add(eventId, localBusName);
				else
					eventRegister[eventId] = localBusName;

				// if we have been initialized once, register for this event individually. Otherwise, it will happen in the next "RegisterAllPendingEvents" call.
				if (SilverUtils.SilverApplication.PortalInitializationCompleted)
				{
					lock (lockObject)
					{
						// Returning here leaves the entry in the local map, so it is sent in the
						// event list on the next GetEventsForSession or PingWithFolders call.
						if (!connected)
						{
							return;
						}
					}

					// Re-entering registerLock on the same thread is allowed because Monitor locks
					// are reentrant.
					lock (registerLock)
					{
						SilverServices.ClientEventsService.RegisterForEvent(SilverServices.Context, ClientEventSessionId, eventId);
						GetNow();
					}
				}
			}
		}

		/// <summary>
		/// After the portal is initialized, there may be events which have not been registered for yet. This method takes care of the remaining registrations.
		/// </summary>
		public static void RegisterAllPendingEvents()
		{
			// Once the flag is set, Register sends each event individually, so this bulk pass runs
			// at most once per portal start.
			if (SilverUtils.SilverApplication.PortalInitializationCompleted)
				return; // we already did this once. Should only be called once. I'll make sure that registration happens on individual events until portal is initialized.
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(RegisterAllPendingEvents);
				return;
			}

			lock (lockObject)
			{
				if (!connected)
				{
					return;
				}
			}
			// here we should register for all events that were added between initialization and registration. 
			// I am leaving the above if statement in, because it should really not be possible at the moment.
			lock (registerLock)
			{
				// The flag is set only after the bulk registration call returns; if it throws, the
				// next call tries again.
				SilverServices.ClientEventsService.RegisterForEvents(SilverServices.Context, ClientEventSessionId, GetEventsForClient());
				SilverUtils.SilverApplication.PortalInitializationCompleted = true;
				GetNow();
			}
		}

		/// <summary>
		/// Unregisters for an event.
		/// </summary>
		/// <param name="eventId">The event id.</param>
		public static void UnRegister(string eventId)
		{
			if (eventId == null)
				return;

			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(UnRegister, eventId);
				return;
			}

			lock (lockObject)
			{
				if (!connected)
					return;
			}

			if (!IsApplicationContextValid())
				return;

			// The server is told to unregister only when the id was known locally, so unknown or
			// repeated ids cost no server call.
			bool wasRemoved = false;
			lock (registerLock)
			{
				if (eventRegister.ContainsKey(eventId))
				{
					wasRemoved = true;
					eventRegister.Remove(eventId);
				}
			}
			if (wasRemoved)
			{
				SilverServices.ClientEventsService.UnRegisterForEvent(SilverServices.Context, ClientEventSessionId, eventId);
			}
		}

		/// <summary>
		/// Starts the polling mode. The client will ask the server for events every 20 seconds.
		/// </summary>
		public static void StartPolling()
		{
			lock (lockObject)
			{
				if (!pollingEnabled)
				{
					pollingEnabled = true;
					log.LogDebug(null, "Polling mode enabled.");
					// start a polling timer. When the polling timer fires, we will run DoWork() and then start another timer. This way there is no overlap.
					pollingTimer.Change((int)POLLING_INTERVAL.TotalMilliseconds, Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// Stops polling mode. The client will no longer check for events. 
		/// Note that this does not mean that the checking will definitely stop. It could be running right now. Make sure to use this method after checking that there really are no events.
		/// </summary>
		public static void StopPolling()
		{
			lock (lockObject)
			{
				// The timer is stopped even when polling was already off, since DoWork may have
				// re-armed it.
				pollingTimer.Change(Timeout.Infinite, Timeout.Infinite);
				if (pollingEnabled)
				{
					pollingEnabled = false;
					log.LogDebug(null, "Polling mode disabled.");
				}
			}
		}

		/// <summary>
		/// Checks local events and the events the server knows about. 
		/// Returns true if events need to be run. False if there are no events to be run.
		/// </summary>
		/// <remarks>This method does not stop the heartbeat thread or start the wakup thread, it only checks if it should be done.</remarks>
		/// <returns>True if events need to be run. False otherwise.</returns>
		public static bool ClientHasEvents()
		{
			var folder = NorbeTix.UI.LocalServices.LocalServicesHelper.NavigationService.GetVisibleFolders();
			return SilverServices.ClientEventsService.PingWithFolders(SilverServices.Context, ClientEventSessionId, folder, GetEventsForClient());
		}

		public static void Ping()
		{
			SilverServices.ClientEventsService.Ping(SilverServices.Context, ClientEventSessionId);
		}

		/// <summary>
		/// Handles an incoming client event from the Heartbeat URL.
		/// </summary>
		/// <param name="communicationEvent">The communication event.</param>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public static void HandleCommunicationEvent(CommunicationEvent communicationEvent)
		{
			// this method should be locked so that it is not used by two threads when two events are received. 

			// if portal is not initialized, don't handle any events.
			if (!SilverUtils.SilverApplication.PortalInitializationCompleted)
				return;

			// if we are not connected, there is nothing to handle.
			if (!connected)
				return;

			if (communicationEvent == CommunicationEvent.Heartbeat)
			{
				log.LogDebug(null, "Handling Heartbeat communication event");
				lastHeartbeat = DateTime.UtcNow;
				// check if there are any events
				// Since this is randomized, we need to enable a few fixes for the case when we get the same events several times.
				if (ClientHasEvents())
				{
					GetNow();
					// Counts heartbeats that found pending events, capped at 2; only a
					// wakeup-collector finish resets it to 0.
					if (eventsHandledByHeartbeatCounter < 2)
						Interlocked.Increment(ref eventsHandledByHeartbeatCounter);

					// A second heartbeat with events means wakeups are not arriving, so
					// diagnostics start here.
					if (eventsHandledByHeartbeatCounter == 2)
					{
						// we're getting events from a heartbeat more than once. There may be a problem with dispatching in the server's side.
						int secondsSinceLastWakeup = (int)(DateTime.UtcNow - lastWakeup).TotalSeconds;

						// Holds 5 minutes, that is 300000 ms, despite the name.
						int minuteInMilliseconds = Convert.ToInt32(TimeSpan.FromMinutes(5).TotalMilliseconds);
						if (logCollector == null)
						{
							logCollector = new ClientEventsLogCollector();
							log.LogError(null, "Events received after handling Heartbeat twice. Client logs will be collected for 5 minutes if they are not already enabled.");
							// collect logs for 5 minutes, after which eventsHandledByHeartbeatCounter will be set to zero, so that we can retry the logging.
							logCollector.Start(minuteInMilliseconds, () => {
								// After 5 minutes the counter returns to 0, so two more faulty
								// heartbeats can start a new collection.
								Interlocked.Exchange(ref eventsHandledByHeartbeatCounter, 0);
								log.LogError(null, "Done collecting events related to client events.");
							});
						}

						// Server diagnostics are skipped while polling is on, since polling
						// already delivers events without wakeups.
						if (!pollingEnabled)
						{
							// get server logs for client events.
							if (secondsSinceLastWakeup > 60)
							{
								log.LogError(null, "More than 60s since last wakeup call and events are available. Turning server diagnostics on.");
								TorveNor.ServiceLayer.Services.ClientEvents.ServerSocketManager.GetServer().TurnOnDiagnosticMode();
							}
						}
					}
				}
			}
			else if (communicationEvent == CommunicationEvent.Wakeup)
			{
				log.LogDebug(null, "Handling Wakup communication event");
				lastWakeup = DateTime.UtcNow; // reset last wakeup time
				if (logCollector != null)
				{
					// A wakeup shows delivery works, so any running log collection ends early and
					// its callback resets the counter.
					logCollector.Stop();
					logCollector = null;
				}
				GetNow();
			}
		}

		/// <summary>
		/// Adds the folder subscription.
		/// </summary>
		/// <param name="folderId">The folder id.</param>
		public static void AddFolderRegistration(string folderId)
		{
			Register(folderId, KnownNotificationBuses.FolderNotificationBus);
		}

		/// <summary>
		/// Remove the folder subscription.
		/// </summary>
		/// <param name="folderId">The folder id.</param>
		public static void RemoveFolderRegistration(string folderId)
		{
			lock (registerLock)
			{
				if (eventRegister.ContainsKey(folderId))
				{
					eventRegister.Remove(folderId);
				}
			}

			SilverServices.ClientEventsService.RemoveFolderRegistration(SilverServices.Context, ClientEventSessionId, folderId);
		}

		#region testing
		public static void Echo()
		{
			SilverServices.ClientEventsService.Echo();
		}
		#endregion

		#region properties
		public static bool IsPoolingEnabled
		{
			get
			{
				lock (lockObject)
				{
					return pollingEnabled;
				}
			}
		}

		public static bool IsInFaultState
		{
			get
			{
				// True once two heartbeats in a row found events, until the counter is reset.
				return eventsHandledByHeartbeatCounter > 1;
			}
		}

		/// <summary>
		/// Gets immediately checks if there are any events and handles them.
		/// </summary>
		public static void GetNow()
		{
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(GetNow);
				return;
			}

			lock (lockObject)
			{
				// if we aren't connected, we can't get the events, so just return if that is the case
				if (!connected)
					return;
			}

			DoWork(null);
		}


		/// <summary>
		/// Gets the client event session id.
		/// </summary>
		/// <value>
		/// The client event session id.
		/// </value>
		public static string ClientEventSessionId
		{
			get { return clientEventsSessionID; }
		}

		public static int SecondsSinceLastPoll
		{
			get
			{
				// Before the first tick lastPollingTime is DateTime.MinValue, giving a very large
				// value.
				return (int)(DateTime.UtcNow - lastPollingTime).TotalSeconds;
			}
		}
		#endregion

		#region private members


		/// <summary>
		/// Called when the polling timer fires to gets the events from the server. This timer is always enabled, and can be paused by disabling Polling mode.
		/// </summary>
		/// <param name="state">ignored. the timer object requires this parameter</param>
		private static void OnPollingTimerTick(object state)
		{
			lastPollingTime = DateTime.UtcNow;
			
			DoWork(state);
		}

		private static void DoWork(object state)
		{
			// this is all contained in a background thread
			// first remove the timer event handler
			if (!IsApplicationContextValid())
				return;

			// At this point we may be re-enabling polling, so stop
			// the timer here and re-enable it at the end. This way 
			// the timer doesn't fire while we're DoWorking.
			pollingTimer.Change(Timeout.Infinite, Timeout.Infinite);

			try
			{
				HandleEvents();
			}
			finally
			{
				// restart the timer only if polling is enabled
				lock (lockObject)
				{
					if (pollingEnabled)
						pollingTimer.Change((int)POLLING_INTERVAL.TotalMilliseconds, Timeout.Infinite);
				}
			}
		}

		/// <summary>
		/// Sends notifications for events.
		/// </summary>
		/// <param name="events">The events.</param>
		private static void SendNotificationsForEvents(DataPair[] events)
		{
			if (events == null || events.Length < 1)
				return;

			foreach (DataPair dataPair in events)
			{
				// Reads eventRegister under registerLock; an event with no registered bus is
				// logged and dropped.
				string busName = null;
				lock (registerLock)
				{
					if (eventRegister.ContainsKey(dataPair.Name))
						busName = eventRegister[dataPair.Name];
				}
				if (busName != null)
				{
					log.LogDebug(null, "Sending notification {0} on bus id {1}", dataPair.OutputValue, dataPair.Name);
					NotificationBusRepository.Send(busName, dataPair.OutputValue);
				}
				else
				{
					log.LogDebug(null, "No bus registered for event {0}.", dataPair.Name);
				}
			}
		}

		/// <summary>
		/// Handles the events or gets the new events from teh server.
		/// </summary>
		/// <exception cref="System.Exception"></exception>
		private static void HandleEvents()
		{
			// if we're currently handling events in a background thread
			// we don't want to handle them here too. We'll let the background
			// thread handle the new event
			if (SilverDispatcher.IsOnUIThread)
			{
				SilverDispatcher.StartThread(HandleEvents);
				return;
			}

			lock (lockObject)
			{
				// Only one thread fetches at a time; a concurrent caller returns instead of
				// waiting, relying on the running fetch to pick up new events.
				if (accessCount > 0)
				{
					log.LogDebug(null, "Handle Events exiting, access count = {0}", accessCount);
					return;
				}
				else
					Interlocked.Exchange(ref accessCount, 1);
			}
			try
			{
				log.LogDebug(null, "Getting events for session {0}", clientEventsSessionID);

				DataPair[] events = SilverServices.ClientEventsService.GetEventsForSession(SilverServices.Context, ClientEventSessionId, GetEventsForClient()); 

				// GetEventsForSession must not return null here, as Length is read before
				// SendNotificationsForEvents checks for null.
				log.LogDebug(null, "{0} event(s) received.", events.Length > 0 ? events.Length.ToString() : "No");

				// send any bus messages
				SendNotificationsForEvents(events);
				SilverUtils.IsZALVOVEXAvailable = true;
			}
			// if a exception is thrown by calling ClientEvent.GetEventsForSession, let it be handled by main thread
			catch (Exception ex)
			{
				// Rethrowing through the dispatcher moves the failure onto the UI thread, where
				// the application's error handling sees it.
				SilverDispatcher.Send(() => { throw ex; });
			}
			finally
			{
				// relinquish ownership of the event handling code
				// Makes sure we always reset the access flag on exception
				lock (lockObject)
				{
					// Reset in finally so an exception never leaves event handling locked out for
					// good.
					Interlocked.Exchange(ref accessCount, 0);
				}
			}
		}

		/// <summary>
		/// Checks whether the application is still running.
		/// Stops polling if the portal is shutting down.
		/// </summary>
		private static bool IsApplicationContextValid()
		{
			// If the application is shutting down, stop the polling timer and don't don't do any more work
			if (SilverUtils.IsApplicationShutingDown)
			{
				StopPolling();
				return false;
			}
			return true;
		}
		#endregion

		public static string[] GetEventsForClient()
		{
			string[] list = null;
			lock (registerLock)
			{
				// Returns a copy so callers can iterate while other threads change the register;
				// empty register gives an empty array.
				list = eventRegister.Keys.ToArray();
			}
			return list;
		}
	}

	/// <summary>
	/// This class is not thread safe. It can only be used on one thread (It will be used on the client events handler thread).
	/// </summary>
	class ClientEventsLogCollector
	{
		readonly string logCategoryName = typeof(ClientEventsHandler).Name;
		bool logLevelEnabledByCollector;
		bool logCategoryEnabledByCollector;
		bool isCollecting = false;
		Timer collectorTimer;
		Action callback;

		public void Start(int dueTime, Action callbackWhenCompleted)
		{
			if (isCollecting)
				return;

			// Note the flag is set from the current debug setting and, when true, Info level is
			// enabled and later disabled again.
			logLevelEnabledByCollector = Log.GetDebugEnabled();
			// The category is enabled, and later disabled, only if it was not already on, leaving
			// an existing setting untouched.
			logCategoryEnabledByCollector = !Log.GetEnabledLoggingCategories().Contains(logCategoryName);
			if (logCategoryEnabledByCollector)
			{
				Log.EnableLoggingCategory(logCategoryName);
			}
			if (logLevelEnabledByCollector)
			{
				Log.EnableLogLevel(LogSeverity.Info);
			}
			callback = callbackWhenCompleted;

			if (collectorTimer == null)
				collectorTimer = new System.Threading.Timer((item) => this.Stop());
			collectorTimer.Change(dueTime, Timeout.Infinite);
			// Set last so a repeated Start returns early only after the timer is armed.
			isCollecting = true;
		}

		public void Stop()
		{
			if (!isCollecting)
				return;

			collectorTimer.Change(Timeout.Infinite, Timeout.Infinite);
			collectorTimer.Dispose();
			collectorTimer = null;
			if (logLevelEnabledByCollector)
			{
				Log.DisableLogLevel(LogSeverity.Info);
			}
			if (logCategoryEnabledByCollector)
			{
				Log.DisableLoggingCategory(logCategoryName);
			}
			try
			{
				if (callback != null)
					callback();
			}
			finally
			{
				// Cleared in finally so a throwing callback still lets the collector be started
				// again.
				isCollecting = false;
			}
		}
	}
}
