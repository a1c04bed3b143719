/*
 * Base for a framed message socket client: derived classes connect, flush the send queue and pick
 * a handler for each message type, while this class turns incoming bytes into DataPacket frames
 * and dispatches them. Each received frame is an Int16 type id, an Int32 length and that many
 * payload bytes. ProcessReceivedBytes queues complete frames under the receiveQueue lock and then
 * calls ProcessInput, which passes each frame to the handler that GetMessageHandler returns. Send
 * puts packets on sendQueue and either flushes at once or arms a one-shot timer that calls
 * FlushSendBuffer after 200 ms. Disconnect stops the timer, shuts down and closes the socket, and
 * raises Disconnected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public abstract class SocketClient
    {
        private static Log log = new Log("ClientEvents");

        protected readonly Queue<DataPacket> sendQueue = new Queue<DataPacket>();
        protected readonly Queue<DataPacket> receiveQueue = new Queue<DataPacket>();

        /// <summary>
        /// Bytes of a frame that was cut short by the previous received buffer.
        /// </summary>
        private byte[] pendingBytes;

        public event EventHandler Disconnected;
        public event EventHandler Connected;

        /// <summary>
        /// Holds 1 while connected and 0 otherwise; IsConnected compares it with 1, and Disconnect
        /// resets it with Interlocked.Exchange.
        /// </summary>
        protected int connected = 0;
        private const int idleTimeInMilliseconds = 200;

        protected Socket socket;
        private Timer messageSenderTimer;

        public Guid UniqueID { get; set; }
        public string InstanceName { get; set; }
        public DateTime LastHeartbeatOn { get; set; }

        public bool IsConnected { get { return connected == 1; } }

        public SocketClient()
        {
            // A timer built with only a callback has no due time, so it stays idle until
            // StartSendTimer arms it.
            this.messageSenderTimer = new Timer(SendMessages);
        }
        public abstract void Connect(string host, int port, MessageHandlerMap map);

        public void Disconnect()
        {
            // A call made after an earlier Disconnect has finished returns here, so it does not
            // touch the socket again or raise Disconnected a second time.
            if (connected == 0)
                return;

            Interlocked.Exchange(ref connected, 0);

            if (messageSenderTimer != null)
            {
                // Disposing the timer and setting the field to null make StartSendTimer and
                // StopSendTimer do nothing from now on.
                this.messageSenderTimer.Dispose();
                this.messageSenderTimer = null;
            }

            try
            {
                // Shutdown and Close each have their own try block, so a SocketException from
                // Shutdown is logged and Close still runs.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (SocketException ex)
            {
                log.Error( ex, "Error disconnecting socket.");
            }

            try
            {
                socket.Close();
            }
            catch (SocketException ex)
            {
                log.Error(ex, "Error closing socket.");
            }

            RaiseDisconnectedEvent();
        }

        public virtual void ProcessReceivedBytes(byte[] buffer)
        {
            // Null or empty input is ignored and does not call ProcessInput.
            if (buffer == null || buffer.Length == 0)
                return;
            
            lock (receiveQueue)
            {
                // Leftover bytes from a frame that was cut short last time go in front of the new
                // buffer, so a frame split across reads is parsed whole. For example, 4 kept bytes
                // and 10 new bytes give a 14-byte buffer that starts at that frame.
                if (pendingBytes != null)
                {
                    byte[] combined = new byte[pendingBytes.Length + buffer.Length];
                    System.Buffer.BlockCopy(pendingBytes, 0, combined, 0, pendingBytes.Length);
                    System.Buffer.BlockCopy(buffer, 0, combined, pendingBytes.Length, buffer.Length);
                    buffer = combined;
                    pendingBytes = null;
                }
                DataPacket receivedMessage = null;
                using (MemoryStream stream = new MemoryStream(buffer))
                {
                    using (BinaryReader reader = new BinaryReader(stream))
                    {
                        while (stream.Position < stream.Length)
                        {
                            try
                            {
                                long frameStart = stream.Position;
                                Int16 id = reader.ReadInt16();
                                // A zero type id stops parsing, and the rest of the buffer is
                                // dropped rather than kept in pendingBytes.
                                if (id == 0)
                                {
                                    break;
                                }

                                MessageTypes messageType = (MessageTypes)id;
                                int length = reader.ReadInt32();
                                // A length beyond the remaining bytes marks a truncated frame, kept
                                // for the next call; a negative length is corrupt and dropped.
                                if (length < 0 || length > stream.Length - stream.Position)
                                {
                                    if (length >= 0)
                                    {
                                        // The copy starts at frameStart, so the type id and length
                                        // are read again with the rest of the frame on the next
                                        // call. For example, in a 20-byte buffer where a frame
                                        // starts at byte 12 and declares length 30, the last 8
                                        // bytes are kept.
                                        pendingBytes = new byte[(int)(stream.Length - frameStart)];
                                        Array.Copy(buffer, (int)frameStart, pendingBytes, 0, pendingBytes.Length);
                                    }
                                    receivedMessage = null;
                                    break;
                                }

                                // The constructor allocates a zero-filled buffer of this length.
                                // For a positive length that buffer is replaced by the bytes read;
                                // a zero-length frame keeps its empty buffer.
                                receivedMessage = new DataPacket(messageType, length);

                                if (length > 0)
                                {
                                    receivedMessage.Buffer = reader.ReadBytes(length);
                                }
                            }
                            catch
                            {
                                // If a read fails, the frame being parsed is discarded rather than
                                // kept in pendingBytes.
                                receivedMessage = null;
                            }

                            if (receivedMessage != null)
                            {
                                receiveQueue.Enqueue(receivedMessage);
                            }
                        }
                    }
                }
            }

            // Dispatch starts after the parsing lock is released, and ProcessInput takes the same
            // lock again, so handlers run while receiveQueue is locked.
            ProcessInput();
        }

        public virtual void ProcessInput()
        {
            // This count check is made without the lock and only saves work; the loop below checks
            // the count again under the lock.
            if (receiveQueue.Count == 0)
                return;

            lock (receiveQueue)
            {
                log.Debug(String.Format("Socket {0} received {1} message{2}{3}",
                    UniqueID,
                    receiveQueue.Count,
                    (receiveQueue.Count != 1) ? "s" : String.Empty,
                    FormatRemoteEndpointAddress(" from {0}"))
                );

                while (receiveQueue.Count > 0)
                {
                    DataPacket message = receiveQueue.Dequeue();

                    try
                    {
                        // A type with no handler is skipped. An exception from a handler is logged
                        // so that the rest of the queue is still dispatched.
                        MessageHandlerDelegate handler = GetMessageHandler(message.MessageType);
                        if (handler != null)
                            handler(this, message);
                    }
                    catch (Exception ex)
                    {
                        log.Error(ex);
                    }
                }
            }
        }

        public virtual void Send(DataPacket packet)
        {
            lock (sendQueue)
            {
                sendQueue.Enqueue(packet);

                // determine whether we need to flush the send buffer.
                // if the queue has more than 10 messages, we need to flush the outgoing messages.
                // if there is not an async operation already in progress with the socket (and there is no
                // need to immediately flush the send buffer due to 10+ messages waiting to be sent), we'll begin 
                // an async operation.

                bool sendNow = false;
                // Eleven or more queued packets cancel any pending timer and flush immediately.
                if (sendQueue.Count > 10)
                {
                    StopSendTimer();
                    sendNow = true;
                }
                else if (!IsSendAsyncInProgress())
                {
                    // sendNow takes the result of StartSendTimer. When the timer is armed, the
                    // buffer is also flushed now, and the timer calls FlushSendBuffer again after
                    // 200 ms. When the timer cannot be armed, nothing is flushed and only a debug
                    // line is written.
                    sendNow = StartSendTimer();
                    if (!sendNow)
                    {
                        log.Debug(String.Format("Socket {0} {1} is already sending a message. Waiting another {2} ms before trying again.",
                            UniqueID, FormatRemoteEndpointAddress("connected to {0}"), idleTimeInMilliseconds)
                        );
                    }
                }

                if (sendNow)
                {
                    // The flush runs inside the sendQueue lock, so no other Send can enqueue until
                    // it returns.
                    FlushSendBuffer();
                }
            }
        }

        public abstract void FlushSendBuffer();

        protected void RaiseConnectedEvent()
        {
            log.Debug("Socket {0} connected.", UniqueID);

            if (Connected != null)
            {
                // Both events are raised with null EventArgs.
                Connected(this, null);
            }
        }

        protected void RaiseDisconnectedEvent()
        {
            log.Debug("Socket {0} disconnected.", UniqueID);

            if (Disconnected != null)
            {
                Disconnected(this, null);
            }
        }

        private void SendMessages(object state)
        {
            // Timer callback, run on a thread-pool thread; it takes no lock before flushing.
            FlushSendBuffer();
        }

        protected bool StartSendTimer()
        {
            bool started = false;

            try
            {
                if (messageSenderTimer != null)
                {
                    // Arms a single firing 200 ms from now with no repeat period. Calling this
                    // again before the timer fires moves the firing back to 200 ms from the new
                    // call.
                    this.messageSenderTimer.Change(idleTimeInMilliseconds, Timeout.Infinite);
                    started = true;
                }
            }
            catch
            {
                // Any exception from Change, for example on a timer that Disconnect has disposed,
                // counts as not started.
                started = false;
            }

            return started;
        }

        protected void StopSendTimer()
        {
            try
            {
                if (messageSenderTimer != null)
                    this.messageSenderTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            catch
            {
            }
        }

        protected bool IsSendAsyncInProgress()
        {
            // Returns false in every case, so Send always takes the branch that arms the timer
            // when 10 or fewer packets are queued.
            return false;
        }

        protected abstract MessageHandlerDelegate GetMessageHandler(MessageTypes messageType);

        protected string FormatRemoteEndpointAddress(string format)
        {
            // A null format falls back to "{0}", and a null RemoteEndPoint is replaced by an empty
            // string.
            return string.Format(format ?? "{0}",
                (socket.RemoteEndPoint != null) ? socket.RemoteEndPoint.ToString() : string.Empty);
        }
    }
}
