/*
 * Abstract base for flow steps that work on a POP3 mailbox through the Rebex Pop3 client. Run
 * drives a fixed sequence: open a connection from the step's connection data, log in, hand the
 * client to the subclass's RunPop3Step, then disconnect in a finally block whether or not the step
 * succeeded. Failures while connecting, logging in, disconnecting or listing messages are
 * rewrapped as LoggedException, with the server, port, SSL flag or user name in the message.
 * Subclasses supply RunPop3Step and StepName, and they can use GetSequenceNumber to locate a
 * message.
 */
using System;
using System.Collections.Generic;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.Email;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.StepImplementations;
using Rebex.Net;

namespace TorveNor.Design.Flow.CoreSteps.EMail.Pop3
{
    [ShapeImageAndColorProvider(null, "flow step images|email.svg")]
    [Writable()]
    [ValidationRules()]
    public abstract class BasePop3Step: BaseMailStep, IDefaultInputMappingStep
    {
        private readonly Log log = new Log("FlowStep");

        #region Public API

        /// <summary>
        /// Starts from the base class's default inputs, or from none if it returns null, and
        /// appends a constant 110, the standard unencrypted POP3 port, for the port input so a step
        /// works without mapping it.
        /// </summary>
        public override IInputMapping[] DefaultInputs
        {
            get
            {
                List<IInputMapping> mappings = new List<IInputMapping>(base.DefaultInputs ?? new IInputMapping[0])
                {
                    new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping()
                    {
                        InputDataName = PORT_INPUT_NAME,
                        Value = 110
                    }
                };

                return mappings.ToArray();
            }
        }

        /// <summary>
        /// Called by Run with a client that is already connected and logged in; the client is
        /// disconnected after this returns or throws, so it must not be kept.
        /// </summary>
        protected abstract ResultData RunPop3Step(Rebex.Net.Pop3 client, StepStartData data);

        public abstract String StepName { get; }

        public override ResultData Run(StepStartData data)
        {
            this.log.Debug("opening pop3 connection");
            using (Rebex.Net.Pop3 client = this.OpenConnection(data))
            {
                try
                {
                    this.log.Debug("logging into pop3 server");
                    this.Login(client, data);

                    return this.RunPop3Step(client, data);
                }
                finally
                {
                    this.log.Debug("closing pop3 connection");
                    this.CloseConnection(client);
                }
            }
        }

        /// <summary>
        /// Secured connection data selects implicit SSL, where TLS starts as soon as the socket
        /// opens, rather than a plain connection. The connection data is fetched here and fetched
        /// again in Login.
        /// </summary>
        private Rebex.Net.Pop3 OpenConnection(StepStartData data)
        {
            ConnectionData connectionData = this.GetConnectionData(data);
            Rebex.Net.Pop3 client = new Rebex.Net.Pop3();
            
            this.log.Debug("connection to pop3 server '{0}' by port '{1}'. SSL = {2}", connectionData.Server ?? "", connectionData.Port, connectionData.Secured);

            try
            {
                if (connectionData.Secured)
                    client.Connect(connectionData.Server, connectionData.Port, SslMode.Implicit);
                else
                    client.Connect(connectionData.Server, connectionData.Port);
            }
            catch(Exception e)
            {
                throw new LoggedException(
                    string.Format("Error connecting to pop3 server '{0}' by port '{1}'. SSL = {2}", 
                                  connectionData.Server ?? "", 
                                  connectionData.Port, 
                                  connectionData.Secured),
                    e);
            }

            return client;
        }

        private void Login(Rebex.Net.Pop3 client, StepStartData data)
        {
            if (client == null)
                throw new LoggedException("no pop3 connection has been opened");

            ConnectionData connectionData = this.GetConnectionData(data);

            try
            {
                this.log.Debug("logging as '{0}'", connectionData.Username);
                client.Login(connectionData.Username, connectionData.Password);
            }
            catch (Exception e)
            {
                throw new LoggedException(
                    string.Format("error logging into pop3 server as user '{0}'", connectionData.Username ?? ""), 
                    e);
            }                
        }

        /// <summary>
        /// Disconnects and wraps any failure, after which the using block in Run still disposes the
        /// client.
        /// </summary>
        private void CloseConnection(Rebex.Net.Pop3 client)
        {
            if (client == null)
                throw new LoggedException("no pop3 connection has been opened");

            this.log.Debug("disconnecting from pop3 server");
            try
            {
                client.Disconnect();
            }
            catch (Exception e)
            {
                throw new LoggedException("error disconnecting from pop3 server", e);
            }
            finally
            {
                client = null;
            }
        }

        /// <summary>
        /// Lists every message with its sequence number and unique id, then looks up the id,
        /// returning null when no message carries it. POP3 sequence numbers belong to the session,
        /// so the result only means something on this same client connection.
        /// </summary>
        protected int? GetSequenceNumber(Rebex.Net.Pop3 client, String uniqueId)
        {
            Pop3MessageCollection messageList;
            try
            {
                messageList = client.GetMessageList(Pop3ListFields.SequenceNumber | Pop3ListFields.UniqueId);
            }
            catch (Exception e)
            {
                throw new LoggedException("error getting message list", e);
            }

            Pop3MessageInfo messageInfo = messageList.Find(uniqueId);
            return (messageInfo == null) ? (int?)null : messageInfo.SequenceNumber;
        }

        /// <summary>
        /// Empty hooks that subclasses may override to react to the step being placed in or taken
        /// out of a flow.
        /// </summary>
        public virtual void AddedToFlow()
        {
        }

        public virtual void RemovedFromFlow()
        {
        }

        #endregion

    }
}
