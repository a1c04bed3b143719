using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{

    /// <summary>
    /// Base for a socket that frames packets as a 2-byte type, a 4-byte length and the payload, and
    /// batches sends through a one-shot timer.
    /// </summary>
    public abstract class SocketClient
    {

        private static Log log = new Log("ClientEvents");

        private const int idleTimeInMilliseconds = 200;

        /// <summary>
        /// 1 while connected and 0 otherwise; kept as an int so it can be swapped with Interlocked.
        /// </summary>
        protected int connected;

        protected Socket socket; // need to create this in derived class

        private Timer messageSenderTimer;

        /// <summary>
        /// Both queues are also used as their own lock objects.
        /// </summary>
        protected readonly Queue<DataPacket> sendQueue = new Queue<DataPacket>();
        protected readonly Queue<DataPacket> receiveQueue = new Queue<DataPacket>();

        /// <summary>
        /// Bytes of a frame that was cut short by the previous received buffer.
        /// </summary>
        private byte[] pendingBytes;

        public event EventHandler Disconnected;

        public event EventHandler Connected;

        // this is a unique id for the socket - each client should have a guid
        public Guid UniqueID { get; set; }
        public string InstanceName { get; set; }



        public DateTime LastHeartbeatOn { get; set; }

        public bool IsConnected => connected == 1;

        public SocketClient()
        {
            // Created with no due time, so it does not fire until StartSendTimer arms it.
            messageSenderTimer = new Timer(SendMessages);
        }

        public abstract void Connect(string host, int port, MessageHandlerMap map);

        public void Disconnect()
        {
            // Returns early when already disconnected, so the Disconnected event is raised once
            // per connection.
            if (connected == 0)
                return;
            Interlocked.Exchange(ref connected, 0);
            
            if (messageSenderTimer != null)
            {
                // The timer is disposed and nulled, so a later Send only queues packets and never
                // arms the timer again.
                messageSenderTimer.Dispose();
                messageSenderTimer = null;
            }
            
            try
            {
                // Shutdown and Close each catch SocketException on their own, so a failed shutdown
                // still closes the socket and raises Disconnected.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException ex)
            {
                log.Debug(ex, "Error disconnecting socket.");
            }
            try
            {
                socket.Close();
            }
            catch (SocketException ex)
            {
                log.Debug(ex, "Error closing socket.");
            }

            RaiseDisconnectedEvent();
        }

        public virtual void ProcessReceivedBytes(byte[] buffer)
        {
            if (buffer == null || buffer.Length == 0)
            {
                return;
            }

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
                using (var readStream = new MemoryStream(buffer))
                {
                    using (var reader = new BinaryReader(readStream))
                    {
                        // One buffer may hold several packets; each pass reads one header and its
                        // payload.
                        while (readStream.Position < readStream.Length)
                        {
                            try
                            {
                                long frameStart = readStream.Position;
                                short messageType = reader.ReadInt16();
                                // A type of zero ends parsing and drops any bytes left in the
                                // buffer.
                                if (messageType == 0)
                                    break;

                                var type = (MessageTypes)messageType;
                                var length = reader.ReadInt32();
                                // A frame truncated by this buffer is kept for the next call.
                                if (length > readStream.Length - readStream.Position)
                                {
                                    pendingBytes = new byte[(int)(readStream.Length - frameStart)];
                                    Array.Copy(buffer, (int)frameStart, pendingBytes, 0, pendingBytes.Length);
                                    packet = null;
                                    break;
                                }
                                packet = new DataPacket(type, length);
                                // A zero or negative length gives a packet with no payload bytes
                                // read.
                                if (length > 0)
                                {
                                    packet.Buffer = reader.ReadBytes(length);
                                }
                            }
                            catch
                            {
                                // A malformed packet is dropped and the loop moves on from
                                // wherever the reader stopped.
                                packet = null;
                                // we got junk bytes - I don't know how this could happen but it's reproducible
                            }

                            if (packet != null)
                            {
                                receiveQueue.Enqueue(packet);
                            }
                        }
                    }
                }
            }

            // Runs after the receive lock is released; ProcessInput takes that lock again.
            ProcessInput();
        }


        /// <summary>
        /// Hands every queued packet to its handler in arrival order; a handler failure is logged
        /// and the remaining packets still run.
        /// </summary>
        public virtual void ProcessInput()
        {
            if (receiveQueue.Count == 0) return;
            lock (receiveQueue)
            {
                log.Debug($"Socket {UniqueID} received {receiveQueue.Count} message{(receiveQueue.Count > 1 ? "s" : string.Empty)}{FormatRemoteEndpointAddress(" from {0}")}");
                while (receiveQueue.Count > 0)
                {
                    DataPacket data = receiveQueue.Dequeue();
                    try
                    {
                        MessageHandlerDelegate handler = GetMessageHandler(data.MessageType);
                        // Message types with no handler are dequeued and dropped.
                        if (handler != null)
                        {
                            handler(this, data);
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Debug(ex, "Error sending wakeup");
                    }
                }
            }
        }


        /// <summary>
        /// Queues a packet and either flushes now or defers the flush by the idle delay so small
        /// sends go out together.
        /// </summary>
        public virtual void Send(DataPacket packet)
        {
            lock (sendQueue)
            {
                sendQueue.Enqueue(packet);
                
                var sendData = false;
                // Past 10 queued packets the flush happens at once on the caller's thread instead
                // of waiting for the timer.
                if (sendQueue.Count > 10)
                {
                    StopSendTimer();
                    sendData = true;
                }
                else
                {
                    // if a SendAsync is in progress, the queue will build up and get processed by
                    // SendAsyncComplete
                    if (!IsSendAsyncInProgress())
                    {
                        // Each call pushes the flush back by the full idle delay, so steady sends
                        // under 11 packets keep postponing it.
                        sendData = StartSendTimer();
                        if (!sendData)
                        {
                            log.Debug($"Socket {UniqueID} {FormatRemoteEndpointAddress("connected to {0}")} is already sending a message. " +
                                $"Waiting another {idleTimeInMilliseconds} ms before trying again.");
                        }
                    }
                }
                if (sendData)
                {
                    // FlushSendBuffer runs while sendQueue is locked, so an implementation that
                    // takes that lock again re-enters on the same thread.
                    FlushSendBuffer();
                }
            }
        }

        /// <summary>
        /// This is expected to send all the pending messages at once.
        /// </summary>
        public abstract void FlushSendBuffer();

        protected abstract MessageHandlerDelegate GetMessageHandler(MessageTypes messageType);

        protected void RaiseConnectedEvent()
        {
            log.Debug("Socket {0} connected.", UniqueID);
            // Handlers get a null EventArgs.
            if(Connected != null) Connected(this, null);
        }

        protected void RaiseDisconnectedEvent()
        {
            log.Debug("Socket {0} disconnected.", UniqueID);
            if(Disconnected != null) Disconnected(this, null);
        }

        /// <summary>Timer has elapsed; send whatever messages haven't been sent (if we can).</summary>
        /// <remarks>The timer is not a recurring timer; it is started by and must be restarted by calls to Send() to ensure timeouts don't accumulate in the timer queue.</remarks>
        private void SendMessages(object state)
        {
            // Runs on a thread-pool thread, with no lock on sendQueue taken here.
            FlushSendBuffer();
        }

        /// <summary>Starts the send timer. Does nothing if a timer is already queued.</summary>
        /// <returns>true if we started the timer; false if something went wrong.</returns>
        protected bool StartSendTimer()
        {
            bool result = false;
            try
            {
                if (messageSenderTimer != null)
                {
                    // Change() will extend the timer if it's already running, or start the timer if not.
                    messageSenderTimer.Change(idleTimeInMilliseconds, Timeout.Infinite);
                    result = true;
                }
            }
            catch
            {
                result = false;
            }

            return result;
        }

        /// <summary>Stops the send timer (if it's running, it's ignored); the timer is not a recurring timer and may be restarted by calling Send().</summary>
        protected void StopSendTimer()
        {
            try
            {
                if(messageSenderTimer != null)
                    messageSenderTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch
            {
            }
        }


        /// <summary>
        /// Always false, so Send always takes the timer path below the 11-packet threshold.
        /// </summary>
        protected bool IsSendAsyncInProgress()
        {
            return false;
        }

        protected string FormatRemoteEndpointAddress(string format)
        {
            // A null format prints the bare endpoint; a missing endpoint prints as an empty
            // string.
            return string.Format(format ?? "{0}", socket.RemoteEndPoint != null ? socket.RemoteEndPoint.ToString() : string.Empty);
        }

    }

}
