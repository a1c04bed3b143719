/*
 * Base class for IMAP flow steps. Run opens a Rebex IMAP connection from the step's connection
 * data, logs in, and hands the live client to the subclass's RunImapStep. It disconnects in a
 * finally block. Connect, login and disconnect failures are wrapped in LoggedException, with the
 * server, port or user in the message. GetSequenceNumber lets subclasses turn a unique id into a
 * sequence number within a folder, and it leaves that folder selected on the client.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.Email;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Flow.Interface;
using Rebex.Net;
using Rebex.Mail;
using System;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.EMail.Imap
{
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|email.svg")]
    public abstract class BaseImapStep : BaseMailStep, IAddedToFlow
    {
        private readonly Log log = new Log("FlowStep");

        /// <summary>
        /// Called only after connect and login succeed. The client is disconnected and disposed as
        /// soon as this returns or throws, so implementations must not keep a reference to it.
        /// </summary>
        protected abstract ResultData RunImapStep(Rebex.Net.Imap imapClient, StepStartData data);

        public abstract string StepName { get; }
        /// <summary>
        /// Adds a constant port of 143 to the base defaults. A null base list is treated as empty.
        /// </summary>
        public override IInputMapping[] DefaultInputs =>
            (base.DefaultInputs ?? new IInputMapping[0])
                .With(new TorveNor.Design.Flow.Mapping.InputImpl.ConstantInputMapping() { InputDataName = PORT_INPUT_NAME, Value = 143 })
                .ToArray();

        /// <summary>
        /// Disconnect runs in finally, so it happens on both success and failure. If disconnecting
        /// throws, that exception takes the place of any exception from the step body, and the
        /// using block then disposes the client.
        /// </summary>
        public override ResultData Run(StepStartData data)
        {
            log.Debug("opening imap connection");
            using (var imapClient = OpenConnection(data))
            {
                try
                {
                    log.Debug("logging into imap server");
                    Login(imapClient, data);

                    return RunImapStep(imapClient, data);
                }
                finally
                {
                    log.Debug("closing imap connection");
                    CloseConnection(imapClient);
                }
            }
        }

        private Rebex.Net.Imap OpenConnection(StepStartData data)
        {

            var connectionData = GetConnectionData(data);
            var imapClient = new Rebex.Net.Imap();
            log.Debug("connection to imap server '{0}' by port '{1}'. SSL = {2}", connectionData.Server ?? "", connectionData.Port, connectionData.Secured);
            try
            {
                // Secured uses implicit TLS, where the handshake starts as soon as the socket
                // opens; otherwise a plain connect is made.
                if (connectionData.Secured)
                {
                    imapClient.Connect(connectionData.Server, connectionData.Port, SslMode.Implicit);
                }
                else
                {
                    imapClient.Connect(connectionData.Server, connectionData.Port);
                }
            }
            catch (Exception ex)
            {
                throw new LoggedException($"Error connecting to imap server '{connectionData.Server ?? ""}' by port '{connectionData.Port}'. SSL = {connectionData.Secured}", ex);
            }

            return imapClient;
        }

        private void Login(Rebex.Net.Imap imapClient, StepStartData data)
        {
            if (imapClient == null)
            {
                throw new LoggedException("no imap connection has been opened");
            }

            // Connection data is read again from the start data rather than passed in from
            // OpenConnection.
            var connectionData = GetConnectionData(data);
            try
            {
                log.Debug("logging as '{0}'", connectionData.Username);
                imapClient.Login(connectionData.Username, connectionData.Password);
            }
            catch (Exception ex)
            {
                throw new LoggedException($"error logging into imap server as user '{connectionData.Username ?? ""}'", ex);
            }
        }

        private void CloseConnection(Rebex.Net.Imap imapClient)
        {
            if (imapClient == null)
            {
                throw new LoggedException("no imap connection has been opened");
            }

            log.Debug("disconnecting from imap server");
            try
            {
                imapClient.Disconnect();
            }
            catch (Exception ex)
            {
                throw new LoggedException($"error disconnecting from imap server", ex);
            }
        }

        /// <summary>
        /// Selects the folder, or Inbox when it is null or empty, then lists messages with only
        /// sequence number and unique id and looks up the id. Returns null when no listed message
        /// has that id. The folder stays selected, so a following fetch by sequence number works on
        /// it. Any failure, including a bad folder name, comes out as LoggedException.
        /// </summary>
        protected int? GetSequenceNumber(Rebex.Net.Imap imapClient, string uniqueId, string folder)
        {
            try
            {
                if (!string.IsNullOrEmpty(folder))
                {
                    imapClient.SelectFolder(folder);
                }
                else
                {
                    imapClient.SelectFolder("Inbox");
                }

                return imapClient
                    .GetMessageList(ImapListFields.SequenceNumber | ImapListFields.UniqueId)
                    .Find(uniqueId)
                    ?.SequenceNumber;
            }
            catch (Exception ex)
            {
                throw new LoggedException("error getting message list", ex);
            }
        }

        /// <summary>
        /// Empty IAddedToFlow hooks for subclasses to override.
        /// </summary>
        public virtual void AddedToFlow() { }
        public virtual void RemovedFromFlow() { }
    }
}
