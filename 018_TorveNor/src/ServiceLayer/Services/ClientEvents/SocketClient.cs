using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    /// <summary>
    /// Represents a unique client socket in the TorveNor.
    /// </summary>
    public abstract class SocketClient
    {
        static Log log = new Log("ClientEvents");

        /// <summary>
        /// Delay before the timer flushes queued packets.
        /// </summary>
        const int idleTimeInMilliseconds = 200;

        protected int connected;
        protected Socket socket;

        Timer messageSenderTimer;

        /// <summary>
        /// A FIFO queue of messages to send to the remote side.
        /// </summary>
        protected readonly Queue<DataPacket> sendQueue = new Queue<DataPacket>();

        /// <summary>
        /// A FIFO queue of received messages.
        /// </summary>
        protected readonly Queue<DataPacket> receiveQueue = new Queue<DataPacket>();

        /// <summary>
        /// Bytes of a frame that was cut short by the previous received buffer.
        /// </summary>
        byte[] pendingBytes;

        /// <summary>
        /// The timer starts disarmed. Send arms it with a one-shot due time.
        /// </summary>
        public SocketClient() =>
            messageSenderTimer = new Timer(SendMessages);

        /// <summary>
        /// Connects to te remote host.
        /// </summary>
        /// <param name="host">The remote host name to connect to.</param>
        /// <param name="port">The remote port to connect to.</param>
        /// <param name="map">The messages that this socket can use in this session.</param>
        public abstract void Connect(string host, int port, MessageHandlerMap map);

        /// <summary>
        /// Disconnects the socket connection.
        /// </summary>
        public void Disconnect()
        {
            // Reads the flag without a lock, so two racing calls can both get past this check.
            if (connected == 0)
                return;

            // Cleared first so that IsConnected reports false before teardown starts.
            Interlocked.Exchange(ref connected, 0);
            if (messageSenderTimer != null)
            {
                messageSenderTimer.Dispose();
                messageSenderTimer = null;
            }

            try
            {
                // Shutdown and Close are tried separately so that a failure in the first still
                // lets the socket close. Only SocketException is caught.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException exc)
            {
                log.Error(exc, "Error disconnecting socket.");
            }

            try
            {
                socket.Close();
            }
            catch (SocketException exc)
            {
                log.Error(exc, "Error closing socket.");
            }

            RaiseDisconnectedEvent();
        }

        /// <summary>
        /// Sends a single, structured packet of data to the remote host.
        /// </summary>
        public abstract void FlushSendBuffer();

        /// <summary>
        /// Returns the handler for the messageType, or <code>null</code>.
        /// </summary>
        /// <param name="messageType">The message type for which to return the handler.</param>
        /// <returns>The handler for the message, or <code>null</code> if the message 
        /// type cannot be handled by this socket.</returns>
        protected abstract MessageHandlerDelegate GetMessageHandler (MessageTypes messageType);

        /// <summary>
        /// You can call this function to process an array of bytes, and convert
        /// it to a queue of DataPackets. If it is not exact, remainders will
        /// be kept internally.
        /// </summary>
        /// <param name="buffer"></param>
        public virtual void ProcessReceivedBytes(byte[] buffer)
        {
            // Parses as many whole frames as the buffer holds, enqueues them, and then dispatches
            // them.
            if (buffer == null || buffer.Length == 0)
                return;
            
            lock (receiveQueue)
            {
                if (pendingBytes != null)
                {
                    byte[] combined = new byte[pendingBytes.Length + buffer.Length];
                    System.Buffer.BlockCopy(pendingBytes, 0, combined, 0, pendingBytes.Length);
                    System.Buffer.BlockCopy(buffer, 0, combined, pendingBytes.Length, buffer.Length);
                    buffer = combined;
                    pendingBytes = null;
                }
                DataPacket packet = null;
                using (MemoryStream streamBytes = new MemoryStream(buffer))
                {
                    using (BinaryReader streamReader = new BinaryReader(streamBytes))
                    {
                        // Use a BinaryReader to properly order the bytes.
                        while (streamBytes.Position < streamBytes.Length)
                        {
                            try
                            {
                                long frameStart = streamBytes.Position;
                                Int16 messageType = streamReader.ReadInt16();
                                // A zero type marks padding, such as the zero tail left by
                                // GetBuffer, so parsing stops.
                                if (messageType == 0)
                                {
                                    // We have reached the end of the stream.
                                    // The remainder is assumed to be empty buffer space.
                                    break;
                                }
                                MessageTypes pt = (MessageTypes) messageType;
                                int length = streamReader.ReadInt32();
                                // A frame truncated by this buffer is kept here for the next
                                // call.
                                if (length > streamBytes.Length - streamBytes.Position)
                                {
                                    // The declared length runs past the received data.
                                    pendingBytes = new byte[(int)(streamBytes.Length - frameStart)];
                                    Array.Copy(buffer, (int)frameStart, pendingBytes, 0, pendingBytes.Length);
                                    packet = null;
                                    break;
                                }
                                packet = new DataPacket(pt, length);
                                // Zero-length frames keep the zero-sized buffer allocated by the
                                // constructor.
                                if (length > 0)
                                {
                                    packet.Buffer = streamReader.ReadBytes(length);
                                }
                            }
                            catch
                            {
                                // A read error drops the frame. The loop then carries on from
                                // wherever the stream position was left.
                                packet = null;
                            }

                            if (packet != null)
                            {
                                receiveQueue.Enqueue(packet);
                            }
                        }
                    }
                }
            }

            ProcessInput();
        }
	    
        /// <summary>
        /// This function can be used to trigger the handling of any messages 
        /// that are waiting in the receiveQueue.
        /// </summary>
        public virtual void ProcessInput()
        {
            // Reads Count outside the lock as a cheap early exit. Packets queued after this check
            // wait for the next call.
            if (receiveQueue.Count == 0)
                return;

            lock (receiveQueue)
            {
                log.Debug(string.Format("Socket {0} received {1} message{2}{3}",
                                        UniqueID, receiveQueue.Count, receiveQueue.Count > 1 ? "s":string.Empty,
                                        FormatRemoteEndpointAddress(" from {0}")));
                while (receiveQueue.Count > 0)
                {
                    DataPacket packet = receiveQueue.Dequeue();

                    try
                    {
                        // Types with no handler are discarded silently. A handler that throws is
                        // logged without stopping the packets after it.
                        MessageHandlerDelegate messageHandler = GetMessageHandler(packet.MessageType);
                        if (messageHandler != null)
                            messageHandler(this, packet);
                    }
                    catch (Exception exc)
                    {
                        log.Error(exc);
                    }
                }
            }
        }

        /// <summary>
        /// Queues a DataPacket for sending out on this connection.
        /// </summary>
        /// <param name="packet"></param>
        public virtual void Send(DataPacket packet)
        {
            // Queues the packet and chooses between flushing now and arming the delayed flush.
            lock (sendQueue)
            {
                sendQueue.Enqueue(packet);

                // Start the send timer if we're not already sending a packet.
                bool flushed = false;
                // A backlog above 10 packets is flushed at once instead of waiting for the timer.
                if (sendQueue.Count > 10)
                {
                    StopSendTimer();
                    flushed = true;
                }
                else
                {
                    if (!IsSendAsyncInProgress())
                    {
                        // Each Send re-arms the timer, so a steady stream of Sends keeps pushing
                        // the timed flush back by 200 ms.
                        flushed = StartSendTimer();
                        // False only when the timer is gone after Disconnect or Change threw.
                        // Nothing is flushed in that case.
                        if (!flushed)
                        {
                            log.Debug(string.Format("Socket {0} {1} is already sending a message. Waiting another {2} ms before trying again.",
                                                    UniqueID, FormatRemoteEndpointAddress("connected to {0}"), idleTimeInMilliseconds));
                        }
                    }
                }

                if (flushed)
                {
                    FlushSendBuffer();
                }
            }
        }

        /// <summary>
        /// Internal function.
        /// </summary>
        protected void RaiseConnectedEvent()
        {
            log.Debug("Socket {0} connected.", UniqueID);
            if (Connected != null)
            {
                Connected(this, null);
            }
        }

        /// <summary>
        /// Internal function.
        /// </summary>
        protected void RaiseDisconnectedEvent()
        {
            log.Debug("Socket {0} disconnected.", UniqueID);
            if (Disconnected != null)
            {
                Disconnected(this, null);
            }
        }

        void SendMessages(object state) =>
            FlushSendBuffer();

        /// <summary>
        /// Internal function.
        /// </summary>
        protected bool StartSendTimer()
        {
            // Arms a single shot. Passing Timeout.Infinite as the period stops it from repeating.
            bool started = false;
            try
            {
                if (messageSenderTimer != null)
                {
                    messageSenderTimer.Change(idleTimeInMilliseconds, Timeout.Infinite);
                    started = true;
                }
            }
            catch
            {
                started = false;
            }
            return started;
        }

        /// <summary>
        /// Internal function.
        /// </summary>
        protected void StopSendTimer()
        {
            try
            {
                if (messageSenderTimer != null)
                    messageSenderTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Internal function.
        /// </summary>
        protected bool IsSendAsyncInProgress() => false;

        public event EventHandler Disconnected;
        public event EventHandler Connected;

        public Guid UniqueID { set; get; }

        public string InstanceName { set; get; }

        public DateTime LastHeartbeatOn { set; get; }

        public bool IsConnected => connected == 1;

        /// <summary>
        /// Throws if the socket has not been assigned yet.
        /// </summary>
        protected string FormatRemoteEndpointAddress(string format) =>
            string.Format(format ?? "{0}", 
                          socket.RemoteEndPoint != null ? socket.RemoteEndPoint.ToString():string.Empty);
    }
}
