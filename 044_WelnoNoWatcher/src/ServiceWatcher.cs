/*
 * Runs a background state machine that keeps the local "Service Host Manager" Windows service
 * alive by holding a loopback TCP connection to it and starting the service when that connection
 * is lost. All state is in static fields shared by the caller and one watcher thread: Start sets
 * the state and launches the thread, WatcherEngine repeatedly runs the handler for the current
 * state and stores the state it returns, and Stop aborts the thread and closes the socket. Wait is
 * Stop followed by a restart in WaitingForService.
 */
using System;
using System.Net.Sockets;
using System.Threading;
using System.ServiceProcess;
using TorveNor;

namespace WelnoNoWatcher
{
	static class ServiceWatcher
	{
		#region vars
		private static readonly Log log = new Log("ServiceWatcher");

		/// <summary>
		/// TryingToConnect leads to CheckingConnection or TryingToStartService; CheckingConnection
		/// repeats until the link fails twice; TryingToStartService and WaitingForService lead back
		/// to TryingToConnect; Stopped ends the thread.
		/// </summary>
		public enum State{Stopped, TryingToConnect, CheckingConnection, TryingToStartService, WaitingForService}

		private static State currentState = State.Stopped;
		private static Thread watcherThread;
		/// <summary>
		/// Assigned by TryConnecting and read by CheckConnection on the watcher thread; closed and
		/// cleared by Stop.
		/// </summary>
		private static TcpClient client;
		private static ServiceController winservice; 
		#endregion

		public static State CurrentState
		{
			get {return currentState;}
		}

		#region methods
		public static void Start()
		{
			Start(State.TryingToConnect);
		}

		private static void Start(State state)
		{
			winservice = new ServiceController("Service Host Manager");
			
			try
			{
				watcherThread = new Thread(new ThreadStart(WatcherEngine));
				watcherThread.IsBackground = true;
				// The state is set before the thread starts so the engine's first pass sees it; a
				// thread that found Stopped would log an error and exit.
				SetState(state);
				watcherThread.Start();
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error starting watcher thread.");
				throw new Exception("error starting watcher thread.", e);
			}
		}

		public static void Stop()
		{
			try
			{
				// Abort raises ThreadAbortException on the watcher thread; every handler rethrows
				// it so it never counts as an ordinary failure.
				if (watcherThread != null)
					watcherThread.Abort();
			}
			catch{}
			
			try
			{
				if (client != null)
					client.Close();
			}
			catch{}

			// Errors from Abort and Close are ignored above, so the fields are always cleared and
			// the state always ends as Stopped.
			watcherThread = null;
			client = null;
			SetState(State.Stopped);
		}

		public static void Wait()
		{
			#region stop tcp connection attempts, since we want to stop service.
			log.LogDebug(null, "stopping watcher engine");
			try
			{
				Stop();
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error stopping watcher engine");
				throw new Exception("error stopping watcher engine", e);
			} 
			#endregion

			#region start watching again to put watcher in 'WaitForService' state
			log.LogDebug(null, "starting watcher engine in 'WaitingForService' state");
			try
			{
				Start(State.WaitingForService);
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error starting watcher engine in 'WaitingForService' state");
				throw new Exception("error starting watcher engine in 'WaitingForService' state", e);
			}  
			#endregion
		}

		private static void SetState(State state)
		{
			// Logs only on a real change, so a handler returning its own state every half second
			// does not flood the log.
			if (currentState != state)
			{
				log.LogDebug(null, "Watcher State : {0}", state);
				currentState = state;
			}
		}

		private static void WatcherEngine()
		{
			// Leaves only through the Stopped case, an abort, or a wrapped exception that escapes
			// and ends the watcher thread.
			while (true)
			{
				switch(currentState)
				{
					case State.CheckingConnection :
						State newState;
						try
						{
							newState = CheckConnection();
						}
						catch(ThreadAbortException)
						{
							log.LogDebug(null, "watcher thread is being aborted.");
							throw;
						}
						catch(Exception e)
						{
							log.LogError(null, e, "error checking connection");
							throw new Exception("error checking connection", e);
						}
						SetState(newState);
						break;
					case State.TryingToConnect :
						try
						{
							newState = TryConnecting();
						}
						catch(ThreadAbortException)
						{
							log.LogDebug(null, "watcher thread is being aborted.");
							throw;
						}
						catch(Exception e)
						{
							log.LogError(null, e, "error trying to connect");
							throw new Exception("error trying to connect", e);
						}
						SetState(newState);
						break;
					case State.TryingToStartService :
						try
						{
							newState = TryStartService();
						}
						catch(ThreadAbortException)
						{
							log.LogDebug(null, "watcher thread is being aborted.");
							throw;
						}
						catch(Exception e)
						{
							log.LogError(null, e, "error trying to start service");
							throw new Exception("error trying to start service", e);
						}
						SetState(newState);
						break;
					case State.Stopped :
						log.LogError(null, "WatcherEngine is not suppose to be running on 'Stopped' state");
						return;
					case State.WaitingForService :
						try
						{
							newState = WaitForService();
						}
						catch(ThreadAbortException)
						{
							log.LogDebug(null, "watcher thread is being aborted.");
							throw;
						}
						catch(Exception e)
						{
							log.LogError(null, e, "error waiting for service to be 'Running'");
							throw new Exception("error waiting for service to be 'Running'", e);
						}
						SetState(newState);
						break;
					default :
						log.LogError(null, "invalid state " + currentState.ToString());
						throw new NotSupportedException("invalid state"+currentState.ToString());
				}
			}
		}

		private static State TryConnecting()
		{
			client = new TcpClient();
			try
			{
				client.Connect(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, WatcherSettings.WatcherSocketPort));
			}
			catch(ThreadAbortException)
			{
				throw;
			}
			catch(Exception e)
			{
				if (log.IsErrorEnabled) log.LogError(null, e, "cannot connect to ZALVOVEX. IP : " + System.Net.IPAddress.Loopback.ToString() + ", Port : " + WatcherSettings.WatcherSocketPort.ToString());
				return State.TryingToStartService;
			}
			return State.CheckingConnection;
		}

		private static State CheckConnection()
		{
			// Probes about every 500 ms by writing one zero byte; one failure is retried after 100
			// ms, and only a second counts as lost, after which the default of 1 second sleeps
			// 1000 ms.
			NetworkStream stream = client.GetStream();
			try
			{
				Thread.Sleep(500);
				stream.WriteByte(0);
			}
			catch(ThreadAbortException)
			{
				throw;
			}
			catch(Exception e)
			{
				log.LogDebug(null, "error in connection with zalvovex. trying again...\r\n error details : {0}", e);
				Thread.Sleep(100);
				try
				{
					stream.WriteByte(0);
				}
				catch(ThreadAbortException)
				{
					throw;
				}
				catch(Exception e1)
				{
					log.LogDebug(null, "error in connection with zalvovex again. will wait {0} seconds and try to start zalvovex service.\r\n error details : {1}", WatcherSettings.WaitAfterConnectionLostInSeconds, e1);
					Thread.Sleep(WatcherSettings.WaitAfterConnectionLostInSeconds*1000);
					return State.TryingToStartService;
				}
			}
			
			return State.CheckingConnection;
		}

		private static State TryStartService()
		{
			// Refresh is needed because ServiceController caches Status; without it the loop would
			// keep reading the first value.
			winservice.Refresh();
			// Only a Stopped service is started; Running goes straight to reconnecting, and a
			// pending status is polled again after 500 ms.
			if (winservice.Status == ServiceControllerStatus.Stopped)
			{
				try
				{
					winservice.Start();
					// new TimeSpan(0, minutes, 0) reads the setting as minutes, so 2 gives two
					// minutes; a timeout retries at once, other errors first wait
					// FailToStartRetryIntervalInSeconds.
					winservice.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, WatcherSettings.Win32ServiceOperationTimeoutInMinutes, 0));
				}
				catch(ThreadAbortException)
				{
					throw;
				}
				catch(System.ServiceProcess.TimeoutException)
				{
					log.LogDebug(null, "timeout waiting for service to be running. Will try again.");
					return State.TryingToStartService;
				}
				catch (Exception e)
				{
					if (log.IsErrorEnabled) log.LogError(null, e, "error trying to start ZALVOVEX Win32Service");
					Thread.Sleep(WatcherSettings.FailToStartRetryIntervalInSeconds*1000);
					return State.TryingToStartService;
				}
				return State.TryingToConnect;
			}

			if (winservice.Status == ServiceControllerStatus.Running)
			{
				return State.TryingToConnect;
			}

			Thread.Sleep(500);
			return State.TryingToStartService;
		}

		private static State WaitForService()
		{
			try
			{
				// Starts nothing and waits up to the operation timeout per pass, so only someone
				// else starts the service; a timeout just repeats the wait.
				winservice.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, WatcherSettings.Win32ServiceOperationTimeoutInMinutes, 0));
			}
			catch(ThreadAbortException)
			{
				throw;
			}
			catch(System.ServiceProcess.TimeoutException)
			{
				log.LogDebug(null, "timeout waiting for service to be running. will keep waiting.");
				return State.WaitingForService;
			}
			catch(Exception e)
			{
				log.LogError(null, e, "error waiting for 'Running' status of service");
				Thread.Sleep(WatcherSettings.FailToStartRetryIntervalInSeconds*1000);
				return State.WaitingForService;
			}
			return State.TryingToConnect;
		}
		#endregion
	}
}
