/*
 * TCP endpoint built on SocketClient. It either takes over an accepted socket or connects out to
 * an IP address and port. Receiving runs in a continuous loop on a single reusable
 * SocketAsyncEventArgs, and each chunk of bytes goes to the base class's ProcessReceivedBytes.
 * Sending drains the shared sendQueue into one blob and writes it, with at most one send in
 * flight, guarded by the sendAsyncInProgress flag. Built-in handlers record the instance name and,
 * from the Ack message, the client session id that CanSendTo compares against.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class ServerSocket : SocketClient
    {
        private readonly SocketAsyncEventArgs receiveSocketAsyncEventArgs = new SocketAsyncEventArgs();
        /// <summary>
        /// Each read delivers at most 256 bytes, so a larger packet arrives across several
        /// ProcessReceive calls.
        /// </summary>
        private readonly byte[] receiveBuffer = new byte[256];

        /// <summary>
        /// sendBuffer is the blob currently being written, and sendOffset counts how many of its
        /// bytes have been sent.
        /// </summary>
        private byte[] sendBuffer;
        private int sendOffset;
        /// <summary>
        /// 0 means idle and 1 means a send is in flight. It is changed only through Interlocked.
        /// </summary>
        private int sendAsyncInProgress;
        
        private MessageHandlerMap registeredHandlers;
        private static Log log = new Log("ClientEvents");
        private string clientSessionId;

        public ServerSocket()
        {
            this.receiveSocketAsyncEventArgs.SetBuffer(this.receiveBuffer,0,this.receiveBuffer.Length);
            this.receiveSocketAsyncEventArgs.Completed += OnReceiveCompleted;
            this.receiveSocketAsyncEventArgs.UserToken = null;
        }

        /// <summary>
        /// The Ack and InstanceName handlers are registered before InitializeSocket starts
        /// receiving, so the first packets to arrive already have a handler.
        /// </summary>
        public ServerSocket(Socket socket, Guid id)
        : this()
        {
            AddMessageHandler(MessageTypes.Ack, OnAck);
            AddMessageHandler(MessageTypes.InstanceName, OnInstanceName);
            UniqueID = id;
            InitializeSocket(socket);
        }

        private void OnInstanceName(SocketClient socketClient, DataPacket packet)
        {
            // Decoded as UTF-8, whereas OnAck decodes its payload as UTF-16.
            socketClient.InstanceName = Encoding.UTF8.GetString(packet.Buffer);
        }

        public string ClientSessionId { get { return clientSessionId; } }

        /// <summary>
        /// The map passed in replaces any handler map set up earlier through AddMessageHandler.
        /// </summary>
        public override void Connect(string host, int port, MessageHandlerMap registeredHandlers)
        {
            // Remember the input handlers
            this.registeredHandlers = registeredHandlers;

            UniqueID = Guid.NewGuid();
            Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);

            // Let connect take place asynchronously so we don't block this thread while doing so
            socket.Blocking = false;
            // IPAddress.Parse accepts only a literal IP address, and a host name makes it throw
            // FormatException. Connection completes in OnSocketConnect.
            socket.BeginConnect(new IPEndPoint(IPAddress.Parse(host), port), OnSocketConnect, socket);
        }

        public override void FlushSendBuffer()
        {
            if (!IsConnected)
            {
                return;
            }
            // Sets the flag to 1 only if it was 0. If another send holds it, this call returns and
            // the queued packets wait for a later flush.
            if (Interlocked.CompareExchange(ref sendAsyncInProgress, 1, 0) == 1)
            {
                return;
            }
            if (sendQueue.Count == 0)
            {
                Interlocked.Exchange(ref sendAsyncInProgress, 0);
                return;
            }

            // We could have a high load where the rate of messages going from us are faster than the rate which they are transferred
            // so we can pack a bunch of them up in one blob since they are already queued
            StopSendTimer();
            // Only the first packet of each MessageType in the queue is kept, and later ones of
            // the same type are dequeued and dropped. For example, a queue of A1, B1, A2 sends A1
            // and B1.
            lock (sendQueue)
            {
                sendBuffer = new byte[0];
                Dictionary<MessageTypes, DataPacket> messagesForUpdate = new Dictionary<MessageTypes, DataPacket>();
                using (MemoryStream ms = new MemoryStream())
                using (BinaryWriter writer = new BinaryWriter(ms))
                {
                    while (sendQueue.Count > 0)
                    {
                        DataPacket dataPacket = sendQueue.Dequeue();
                        if (!messagesForUpdate.ContainsKey(dataPacket.MessageType))
                        {
                            messagesForUpdate.Add(dataPacket.MessageType, dataPacket);
                        }
                    }


                    log.Debug(string.Format("Sending {0} message{1}{2}", messagesForUpdate.Count,
                        (messagesForUpdate.Count != 1) ? "s" : string.Empty,
                        FormatRemoteEndpointAddress(" to {0}")));
                    // Packets are written in Dictionary enumeration order, which is not guaranteed
                    // to match queue order.
                    foreach (DataPacket dataPacket in messagesForUpdate.Values)
                    {
                        // Each packet is framed as a type, a length and a payload, and the frames
                        // are concatenated with no separator.
                        writer.Write(DataPacket.GetDataPacketBytes(dataPacket));
                    }

                    sendBuffer = ms.ToArray();
                }
            }

            // An empty buffer clears the in-progress flag and returns here.
            if (sendBuffer.Length == 0)
            {
                Interlocked.Exchange(ref sendAsyncInProgress, 0);
                //No need to continue
                return;
            }
            // Send to server
            try
            {
                // sendOffset must be reset before the send, because OnSocketSendCompleted adds to
                // it and compares the total with sendBuffer.Length.
                sendOffset = 0;
                this.socket.BeginSend(sendBuffer, 0, sendBuffer.Length, SocketFlags.None, OnSocketSendCompleted, null);
            }
            catch (Exception ex)
            {
                log.Error(ex);
                Disconnect();
            }
        }

        /// <summary>
        /// Marks the socket as connected before receiving starts. ReceiveAsync returns false when
        /// it completes synchronously, and then Completed does not fire, so the result is processed
        /// inline.
        /// </summary>
        private void InitializeSocket(Socket socket)
        {
            Interlocked.Exchange(ref connected, 1);

            this.socket = socket;
            if (!this.socket.ReceiveAsync(this.receiveSocketAsyncEventArgs))
            {
                ProcessReceive(this.receiveSocketAsyncEventArgs);
            }

        }

        /// <summary>
        /// Returns null for message types that have no registered handler.
        /// </summary>
        protected override MessageHandlerDelegate GetMessageHandler(MessageTypes messageType)
        {
            return registeredHandlers[messageType];
        }

        internal void AddMessageHandler(MessageTypes messageType, MessageHandlerDelegate handler)
        {
            if (registeredHandlers == null)
                registeredHandlers = new MessageHandlerMap();
            registeredHandlers.Add(messageType, handler);
        }

        /// <summary>
        /// String.Compare treats two nulls as equal, so a socket that has not yet received an Ack
        /// matches a null session id.
        /// </summary>
        public bool CanSendTo(string clientSessionId)
        {
            return (String.Compare(this.clientSessionId, clientSessionId) == 0);
        }

        #region Callbacks
        /// <summary>
        /// Failures in EndConnect are logged and not rethrown. The connected event is raised only
        /// if InitializeSocket has assigned the socket and it reports as connected.
        /// </summary>
        private void OnSocketConnect(IAsyncResult r)
        {
            try
            {
                Socket s = r.AsyncState as Socket;
                s.EndConnect(r);
                
                InitializeSocket(s);

            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            if (socket != null && socket.Connected)
            {
                RaiseConnectedEvent();
            }
        }

        private void OnReceiveCompleted(object sender, SocketAsyncEventArgs e)
        {
            ProcessReceive(e);
        }

        /// <summary>
        /// A read of zero bytes means the remote side closed the connection, so the socket is
        /// disconnected. Any exception while handling the bytes also ends in Disconnect.
        /// </summary>
        private void ProcessReceive(SocketAsyncEventArgs e)
        {
            try
            {
                if (e.BytesTransferred > 0)
                {
                    // Passes only the bytes received in this read.
                    byte[] received = new byte[e.BytesTransferred];
                    Buffer.BlockCopy(e.Buffer, e.Offset, received, 0, e.BytesTransferred);
                    ProcessReceivedBytes(received);

                    // The receive is re-armed straight away. A synchronous completion is handled
                    // by calling this method again.
                    if (!socket.ReceiveAsync(e))
                        ProcessReceive(e);
                } else
                {
                    Disconnect();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex);
                Disconnect();
            }
        }

        /// <summary>
        /// Partial sends continue from sendOffset. For example, if 600 of 1000 bytes are sent, the
        /// next send covers the remaining 400 from offset 600. The in-progress flag is cleared only
        /// once the whole buffer has gone, so FlushSendBuffer calls made in between return early.
        /// </summary>
        private void OnSocketSendCompleted(IAsyncResult r)
        {
            try
            {
                int bytesSent = this.socket.EndSend(r);
                this.sendOffset += bytesSent;
                //Check if all of the data has been sent.
                if (this.sendOffset == this.sendBuffer.Length)
                {
                    this.sendBuffer = null;
                    Interlocked.Exchange(ref sendAsyncInProgress, 0);
                }
                else
                {
                    //There is still more data to be sent.
                    this.socket.BeginSend(this.sendBuffer, this.sendOffset, this.sendBuffer.Length - this.sendOffset, SocketFlags.None, OnSocketSendCompleted, null);
                }

            }
            catch (Exception ex)
            {
                log.Error(ex);
                Disconnect();
            }
        }
        #endregion

        private bool IsSendAsyncInProgress()
        {
            return sendAsyncInProgress == 1;
        }

        /// <summary>
        /// Decoded as UTF-16 (Encoding.Unicode), so the sender must encode the session id the same
        /// way.
        /// </summary>
        private void OnAck(SocketClient socket, DataPacket packet)
        {
            clientSessionId = Encoding.Unicode.GetString(packet.Buffer);
        }
    }
}
