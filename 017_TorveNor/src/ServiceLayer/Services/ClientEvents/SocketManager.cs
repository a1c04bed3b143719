/*
 * Tracks connected client sockets in a static registry and keeps them alive with periodic
 * heartbeats. AddSocket and RemoveSocket change the dictionary under one lock and then rebuild a
 * snapshot list. The heartbeat callback, GetSockets and SendWakeup read that snapshot without
 * locking. A one-shot timer runs Process 20 seconds after it is armed, and Process sends a
 * heartbeat to each socket in the snapshot and then re-arms the timer. A shutdown flag makes adds,
 * removes and sends return early while TerminateAll disconnects everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Services.Logging;


namespace TorveNor.ServiceLayer.Services.ClientEvents {
    public static class SocketManager {
        private static readonly Log log = new Log("ClientEvents");
        /// <summary>
        /// Keyed by each socket's UniqueID; Dictionary.Add throws on a duplicate id, so adding the
        /// same socket twice fails before the snapshot is rebuilt or a welcome is sent.
        /// </summary>
        private static readonly Dictionary<Guid, SocketClient> sockets = new Dictionary<Guid, SocketClient>();
        /// <summary>
        /// Snapshot of the dictionary's values, replaced whole rather than edited, so lock-free
        /// readers always see a complete list.
        /// </summary>
        private static List<SocketClient> _lstSockets = new List<SocketClient>();
        private static readonly object lockObject = new object();
        /// <summary>
        /// 1 while Process is sending heartbeats, 0 otherwise; SocketsChanged reads it so it does
        /// not re-arm the timer during a run.
        /// </summary>
        private static int isSendingHeartbeat;
        /// <summary>
        /// The callback-only constructor leaves the timer idle until SetTimerOn arms it.
        /// </summary>
        private static Timer heartBeatTimer = new Timer(Process);
        private static volatile bool isProcessThreadShutingDown = false;

        public static void AddSocket(ServerSocket socket) {
            if(isProcessThreadShutingDown) return;
            lock(lockObject) {
                sockets.Add(socket.UniqueID, socket);
                SocketsChanged();
                SendWelcome(socket);
            }
        }

        public static void RemoveSocket(SocketClient socket) {
            if(isProcessThreadShutingDown) return;
            lock(lockObject) {
                // Removing an unknown id does nothing, but the socket is still disconnected and
                // its session still unregistered.
                sockets.Remove(socket.UniqueID);
                try {
                    socket.Disconnect();
                }
                catch { }
                finally {
                    SocketsChanged();
                    // Unregistering runs under a system user context that is disposed after the
                    // call; failures are swallowed so removal always completes.
                    using (DisposableUserContext context = new DisposableUserContext(new SystemUserContext())) {
                        try {
                            ClientEventsService.Instance.UnRegisterSession(context, ((ServerSocket)socket).ClientSessionId);
                        }
                        catch {}
                    }
                }
            }
        }

        private static void SocketsChanged() {
            // Called only under lockObject; copies the values into a new list and swaps the
            // reference in atomically.
            Interlocked.Exchange(ref _lstSockets, new List<SocketClient>(sockets.Values));
            if(_lstSockets.Count > 0) {
                // Re-arming restarts the 20-second wait, so each change to the socket set delays
                // the next heartbeat; it is skipped during a run because the finally in Process
                // re-arms the timer itself.
                if(isSendingHeartbeat == 0)
                    SetTimerOn();
            }
            else
                heartBeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private static void SetTimerOn() {
            // One-shot: fires once after 20000 ms (20 s) with no period, so Process must re-arm it
            // after each run.
            heartBeatTimer.Change(20000, Timeout.Infinite);
        }

        private static void SetTimerOff() {
            heartBeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
        }

        private static void Process(object state) {
            if (isProcessThreadShutingDown) return;
            Interlocked.Exchange(ref isSendingHeartbeat, 1);
            // Stop the timer so no second callback overlaps this run.
            heartBeatTimer.Change(Timeout.Infinite, Timeout.Infinite);
            try {
                List<SocketClient> lstSockets = null;
                // Take a local reference to the current snapshot; later swaps by SocketsChanged do
                // not affect this loop.
                Interlocked.Exchange(ref lstSockets, _lstSockets);
                if(lstSockets != null || lstSockets.Count > 0) {
                    foreach(SocketClient socket in lstSockets) {
                        try {
                            SendHeartbeat(socket);
                        }
                        catch (Exception e) {
                            // Log and continue so that one failing socket does not stop heartbeats
                            // to the rest.
                            log.Error(e);
                        }
                    }
                }
            } finally {
                Interlocked.Exchange(ref isSendingHeartbeat, 0);
                SetTimerOn();
            }
        }

        public static void TerminateAll() {
            try {
                // Set first so that concurrent adds, removes and sends return early during
                // termination.
                isProcessThreadShutingDown = true;
                SetTimerOff();
                lock (lockObject) {
                    foreach (SocketClient client in _lstSockets) {
                        try {
                            client.Disconnect();
                        }
                        catch { }
                    }
                    sockets.Clear();
                }
            } catch {
                
            } finally {
                // Cleared again so the manager accepts sockets and sends packets after
                // termination.
                isProcessThreadShutingDown = false;
            }
        }

        public static void SendWelcome(SocketClient client) {
            if(client == null) return;
            if (isProcessThreadShutingDown) return;
            // The payload is the client's UniqueID; the size argument 16 matches the length of
            // Guid.ToByteArray, just as 0 matches the empty buffers below.
            DataPacket packet = new DataPacket(MessageTypes.Welcome, 16) { Buffer = client.UniqueID.ToByteArray() };
            client.Send(packet);
        }

        public static void SendHeartbeat(SocketClient client) {
            if(client == null) return;
            if (isProcessThreadShutingDown) return;
            DataPacket packet = new DataPacket(MessageTypes.Heartbeat, 0) { Buffer = new byte[0] };
            client.Send(packet);
        }

        public static bool SendWakeup(String clientSessionId) {
            if (isProcessThreadShutingDown) return false;
            List<SocketClient> sockets = ClientEvents.SocketManager.GetSockets();
            if (sockets.Count == 0)
                log.Debug("there are no sockets, clientSessionId = " + clientSessionId);
            // Only the first ServerSocket whose CanSendTo accepts the session gets the signal.
            // Entries that are not ServerSockets, and refusals, are logged and skipped. False
            // means that no socket matched.
            foreach (SocketClient sock in sockets) {
                ServerSocket serverSocket = sock as ServerSocket;
                if (serverSocket != null && serverSocket.CanSendTo(clientSessionId)) {
                    log.Debug("sending wakeup signal to socket {0}, clientSessionId = {1}", serverSocket, clientSessionId);
                    return SocketManager.SendWakeup((SocketClient)serverSocket);
                }
                if (serverSocket == null)
                    log.Debug("socket {0} is not a ServerSocket, clientSessionId = {1}", sock, clientSessionId);
                else
                    log.Debug("socket {0} cannot send to clientSessionId {1}", serverSocket, clientSessionId);
            }
            return false;
        }

        public static bool SendWakeup(SocketClient client) {
            if(client == null) return false;
            if (isProcessThreadShutingDown) return false;
            DataPacket packet = new DataPacket(MessageTypes.Wakeup, 0) { Buffer = new byte[0] };
            client.Send(packet);
            return true;
        }

        public static SocketClient GetSocket(Guid clientId) {
            SocketClient client = null;
            lock(lockObject) {
                // Returns null for an unknown id instead of throwing.
                if(sockets.ContainsKey(clientId))
                    client = sockets[clientId];
            }
            return client;
        }

        public static List<SocketClient> GetSockets() {
            // Returns a copy so callers cannot alter the shared snapshot.
            return _lstSockets.ToList();
        }
    }
}
