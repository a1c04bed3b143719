/*
 * Polls a POP3 or IMAP mailbox on a schedule and passes each new message to
 * EmailResponseUtility.HandleResponse along with the three configured flow identifiers.
 * RunScheduledItem calls GetEmails, which picks the protocol from MailType. Each protocol path
 * opens a connection and logs in. It then reads up to MaxEmailsNumber messages newer than
 * LastTimeRan into EmailData objects with their attachments, and disconnects in a finally block.
 * Connection, login, folder and disconnect errors are rethrown as LoggedException, while a failure
 * on a single message is only logged. LastTimeRan is the state carried between runs and moves
 * forward only after the fetched messages have been handled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Services.ScheduledJob;
using TorveNor.Utilities;

using Rebex.Mail;
using Rebex.Net;

namespace TorveNor.ServiceLayer.Services.Email
{
    [Writable]
    [ValidationRules]
    [CategoryClassification(0, new string[] {
                            "Email Server Information"
    })]
    [CategoryClassification(1, new string[] {
                            "Email Response Settings"
    })]
    public class EmailResponseJob : IScheduledItem, INotifyPropertyChanged
    {
        private readonly Log log = new Log("EmailResponseJob");

        #region [ Writables ]
        [WritableValue] private MailType mailType;
        [WritableValue] private string mailServerName;
        [WritableValue] private string userid;
        [WritableValue] private string password;
        [WritableValue] private int port = 110;
        [WritableValue] private bool overridePort;
        [WritableValue] private bool ssl;
        [WritableValue] private bool deleteFromServerAfterFetching;
        [WritableValue] private bool fetchOnlyUnreadEmails;
        [WritableValue] private string flowWhenNoId;
        [WritableValue] private string flowWhenIdIsNotMatching;
        [WritableValue] private string flowWhenEmailDoesntMatchUser;
        // This is the cutoff for both fetch paths: a message dated at or before it is skipped. It
        // starts null, and comparing a DateTime with a null DateTime? gives false, so the first
        // run accepts every message.
        [WritableValue] private DateTime? lastTimeRan;
        // Caps how many messages one run adds to its result; it defaults to 50.
        [WritableValue] private int maxEmailsNumber = 50;
        #endregion

        [PropertyClassification(new[] { "Email Server Information" }, "Mail Type", 0)]
        public MailType MailType
        {
            get { return mailType; }
            set
            {
                mailType = value;
                // Port is reset on every protocol change, to 110 for Pop3 and 143 otherwise,
                // replacing any port typed earlier. Ssl never changes it, so an implicit-SSL port
                // must be set by hand after MailType.
                Port = mailType == MailType.Pop3 ? 110 : 143;
                OnPropertyChanged(nameof(MailType));
            }
        }

        [PropertyClassification(new[] { "Email Server Information" }, "Mail Server Name", 1)]
        [RequiredProperty("Mail Server Name is Required Field")]
        public string MailServerName
        {
            get { return mailServerName; }
            set
            {
                mailServerName = value;
                OnPropertyChanged(nameof(MailServerName));
            }
        }

        [PropertyClassification(new[] { "Email Server Information" }, "User Id", 2)]
        [RequiredProperty("User Id is Required Field")]
        public string UserId
        {
            get { return userid; }
            set
            {
                userid = value;
                OnPropertyChanged(nameof(UserId));
            }
        }

        [PropertyClassification(new[] { "Email Server Information" }, "Password", 3)]
        [PasswordText]
        public string Password
        {
            get { return password; }
            set
            {
                password = value;
                OnPropertyChanged(nameof(Password));
            }
        }

        [PropertyClassification(new[] { "Email Server Information" }, "Port", 4)]
        public int Port
        {
            get { return port; }
            set
            {
                port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        [PropertyClassification(5, "Override Port", new string[] { "Email Server Information" })]
        public bool OverridePort
        {
            get { return overridePort; }
            set
            {
                overridePort = value;
                OnPropertyChanged(nameof(OverridePort));
            }
        }

        [PropertyClassification(6, "SSL", new string[] { "Email Server Information" })]
        public bool Ssl
        {
            get { return ssl; }
            set
            {
                ssl = value;
                OnPropertyChanged(nameof(Ssl));
            }
        }

        // Read only by the POP3 path, where it deletes the messages collected in that run; the
        // IMAP path never reads it.
        [PropertyClassification(new[] { "Email Server Information" }, "Delete From Server After Fetching", 7)]
        [PropertyHiddenByValue("MailType", MailType.Pop3, false)]
        public bool DeleteFromServerAfterFetching
        {
            get { return deleteFromServerAfterFetching; }
            set
            {
                deleteFromServerAfterFetching = value;
                OnPropertyChanged(nameof(DeleteFromServerAfterFetching));
            }
        }

        // Read only by the IMAP path, where it replaces the full listing with a search for
        // messages that lack the Seen flag.
        [PropertyClassification(new[] { "Email Server Information" }, "Fetch Only Unread Emails", 8)]
        [PropertyHiddenByValue("MailType", MailType.Imap, false)]
        public bool FetchOnlyUnreadEmails
        {
            get { return fetchOnlyUnreadEmails; }
            set
            {
                fetchOnlyUnreadEmails = value;
                OnPropertyChanged(nameof(FetchOnlyUnreadEmails));
            }
        }

        // Checked after a message is added, so only messages that passed the date filter count
        // toward it. A value of zero or less still lets one message through, because the increment
        // comes before the comparison.
        [PropertyClassification(new[] { "Email Server Information" }, "Max emails number to fetch", 9)]
        public int MaxEmailsNumber
        {
            get { return maxEmailsNumber; }
            set
            {
                maxEmailsNumber = value;
                OnPropertyChanged(nameof(MaxEmailsNumber));
            }
        }

        // Each of the three flow properties holds a flow identifier chosen through the picker
        // editor and is passed unchanged to HandleResponse. Their notifications use the property
        // names, which differ from the backing field names.
        [DataMember]
        [PropertyClassification(2, "Flow for when ID is missing", new string[] { "Email Response Settings" })]
        [ElementRegistrationPickerEditor(new[] { ServiceLayer.Services.ConfigurationStorage.ElementType.Flow }, typeof(EmailResponseFlowBehavior), PickerActions.All)]
        public string FlowWhenIdIsMissing
        {
            get { return flowWhenNoId; }
            set
            {
                flowWhenNoId = value;
                OnPropertyChanged("FlowWhenIdIsMissing");
            }
        }

        [DataMember]
        [PropertyClassification(3, "Flow for when ID is not matching", new string[] { "Email Response Settings" })]
        [ElementRegistrationPickerEditor(new[] { ServiceLayer.Services.ConfigurationStorage.ElementType.Flow }, typeof(EmailResponseFlowBehavior), PickerActions.All)]
        public string FlowWhenIdIsNotMatching
        {
            get { return flowWhenIdIsNotMatching; }
            set
            {
                flowWhenIdIsNotMatching = value;
                OnPropertyChanged("FlowWhenIdIsNotMatching");
            }
        }

        [DataMember]
        [PropertyClassification(4, "Flow for when email address is not a valid user", new string[] { "Email Response Settings" })]
        [ElementRegistrationPickerEditor(new[] { ServiceLayer.Services.ConfigurationStorage.ElementType.Flow }, typeof(EmailResponseFlowBehavior), PickerActions.All)]
        public string FlowIdWhenEmailDoesntMatchUser
        {
            get { return flowWhenEmailDoesntMatchUser; }
            set
            {
                flowWhenEmailDoesntMatchUser = value;
                OnPropertyChanged("FlowIdWhenEmailDoesntMatchUser");
            }
        }

        // Hidden from the editor and assigned by RunScheduledItem; unlike the other setters, it
        // raises no change notification.
        [PropertyHidden]
        [DataMember]
        public DateTime? LastTimeRan {
            get { return lastTimeRan; }
            set { lastTimeRan = value; }
        }

        #region [ IScheduleItem ]
        // Assignment order matters. MailType runs first and resets Port to its protocol default,
        // then the port argument overwrites that default, so the caller's port is kept.
        public EmailResponseJob(MailType mailType, string mailServerName, string userId, string password, bool overridePort, int port, bool ssl)
        {
            MailType = mailType;
            MailServerName = mailServerName;
            UserId = userId;
            Password = password;
            OverridePort = overridePort;
            Port = port;
            Ssl = ssl;
        }

        public EmailResponseJob() { }

        public override string ToString()
        {
            return ("Email Response Job");
        }

        // The run's timestamp is taken before any mail is read, so a message that arrives while
        // this run is working is dated after the new cutoff and is picked up next time. An
        // exception from GetEmails itself, such as a failed connection or login, leaves the loop
        // unentered and LastTimeRan unchanged, so the next run covers the same window again.
        public void RunScheduledItem()
        {
            log.Debug($"running EmailResponsJob at {DateUtilities.Now()}");
            var newLastTimeRun = DateTime.UtcNow;

            foreach (var email in GetEmails())
            {
                // A failure on one message is logged with its sender and subject and does not stop
                // the remaining messages or the cutoff update. That message is then dated before
                // the new cutoff and is not fetched again.
                try
                {
                    EmailResponseUtility.HandleResponse(email, FlowWhenIdIsMissing, FlowWhenIdIsNotMatching, FlowIdWhenEmailDoesntMatchUser);
                }
                catch (Exception ex)
                {
                    log.Warn(ex, $"Email Response Job [{UserId}] failed to handle email from '{email.From}' with subject: {email.Subject}");
                }
            }

            LastTimeRan = newLastTimeRun;
        }

        public string ShortTypeName {
            get {
                return "Email Response Job";
            }
        }

        public bool IsHidden { get { return false; }  }

        // Dispatches on MailType to the POP3 or IMAP reader; a MailType that is neither yields
        // null rather than an empty array.
        public EmailData[] GetEmails()
        {
            if (this.MailType == MailType.Pop3)
            {
                return GetEmailDataFromPop3();
            }
            else if (this.MailType == MailType.Imap)
            {
                return GetEmailDataFromImap();
            }
            return null;
        }

        #endregion

        #region [ Utils ]

        // Walks the POP3 message list in server order and downloads each full message, because the
        // date used for the cutoff is read from the parsed message. Sequence numbers of accepted
        // messages are recorded. Only those are deleted when DeleteFromServerAfterFetching is set,
        // not messages skipped by date or left beyond the cap.
        private EmailData[] GetEmailDataFromPop3()
        {
            var emails = new List<EmailData>();

            log.Debug("opening pop3 connection");
            using (var pop3Client = OpenPop3Connection())
            {
                try
                {
                    log.Debug("logging into pop3 server");
                    LoginPop3(pop3Client);

                    if (pop3Client != null)
                    {
                        var count = 0;
                        var fetchedSequenceNumbers = new List<int>();
                        foreach (Pop3MessageInfo messageInfo in pop3Client.GetMessageList(Pop3ListFields.UniqueId))
                        {
                            log.Debug("getting info of email with sequence number '{0}'", messageInfo.SequenceNumber);
                            var mailMessage = pop3Client.GetMailMessage(messageInfo.SequenceNumber);

                            log.Debug("parsing email info into EmailData");
                            // For example, with LastTimeRan at 10:00 UTC, a message dated 09:59 or
                            // exactly 10:00 is skipped and one dated 10:01 is kept.
                            if (mailMessage.Date.UniversalTime <= this.LastTimeRan)
                                { continue; }

                            // For a message without a From address, GetAddresses returns an empty
                            // array and From is left null.
                            var email = new EmailData()
                            {
                                Bcc = GetAddresses(mailMessage.Bcc),
                                Cc = GetAddresses(mailMessage.CC),
                                From = GetAddresses(mailMessage.From).FirstOrDefault(),
                                HtmlText = mailMessage.BodyHtml,
                                Subject = mailMessage.Subject,
                                Text = mailMessage.BodyText,
                                To = GetAddresses(mailMessage.To)
                            };
                            List<FileData> fileDatas = new List<FileData>();
                            foreach (var attachment in mailMessage.Attachments)
                            {
                                var fileData = new FileData();
                                fileData.FileName = attachment.FileName;
                                // Each attachment stream is closed in a finally block, even when
                                // reading it fails, before the next attachment is opened.
                                var attachmentStream = attachment.GetContentStream();
                                try
                                {
                                    fileData.Contents = ReadAttachmentStream(attachmentStream);
                                }
                                finally
                                {
                                    attachmentStream.Close();
                                }

                                fileDatas.Add(fileData);
                            }
                            email.Attachments = fileDatas.ToArray();

                            emails.Add(email);
                            fetchedSequenceNumbers.Add(messageInfo.SequenceNumber);
                            count++;
                            if (count >= maxEmailsNumber)
                            {
                                break;
                            }
                        }

                        // Deletion runs on the same session after the loop, so an exception while
                        // reading any message skips deletion for the whole batch.
                        if (DeleteFromServerAfterFetching)
                        {
                            foreach (var sequenceNumber in fetchedSequenceNumbers)
                            {
                                pop3Client.Delete(sequenceNumber);
                            }
                        }
                    }
                }
                finally
                {
                    // The disconnect runs whether login, listing or deletion succeeded or failed,
                    // and the using block then disposes the client.
                    log.Debug("closing pop3 connection");
                    ClosePop3Connection(pop3Client);
                }
            }

            return emails.ToArray();
        }

        // Lists messages by envelope only, so the received date can be checked before the full
        // message is downloaded by its unique id. The listing holds either every message in Inbox
        // or, when FetchOnlyUnreadEmails is set, only messages lacking the Seen flag.
        private EmailData[] GetEmailDataFromImap()
        {
            var emails = new List<EmailData>();

            log.Debug("opening imap connection");
            using (var imapClient = OpenImapConnection())
            {
                try
                {
                    log.Debug("logging into imap server");
                    LoginImap(imapClient);

                    log.Debug("selecting imap folder");
                    SelectFolder(imapClient);

                    if (imapClient != null)
                    {
                        ImapMessageCollection messages = null;
                        if (FetchOnlyUnreadEmails)
                        {
                            messages = imapClient.Search(ImapListFields.Envelope, ImapSearchParameter.HasFlagsNoneOf(ImapMessageFlags.Seen));
                        }
                        else
                        {
                            messages = imapClient.GetMessageList(ImapListFields.Envelope);
                        }

                        if (messages != null)
                        {
                            var count = 0;
                            foreach (ImapMessageInfo messageInfo in messages)
                            {
                                // A message with no received date skips the cutoff check and is
                                // downloaded as long as the cap has not been reached.
                                if (messageInfo.ReceivedDate != null)
                                {
                                    if (messageInfo.ReceivedDate.UniversalTime <= this.LastTimeRan)
                                        { continue; }
                                }

                                log.Debug("getting info of email with sequence number '{0}'", messageInfo.SequenceNumber);
                                var mailMessage = imapClient.GetMailMessage(messageInfo.UniqueId);

                                log.Debug("parsing email info into EmailData");
                                var email = new EmailData()
                                {
                                    Bcc = GetAddresses(mailMessage.Bcc),
                                    Cc = GetAddresses(mailMessage.CC),
                                    From = GetAddresses(mailMessage.From).FirstOrDefault(),
                                    HtmlText = mailMessage.BodyHtml,
                                    Subject = mailMessage.Subject,
                                    Text = mailMessage.BodyText,
                                    To = GetAddresses(mailMessage.To)
                                };
                                List<FileData> fileDatas = new List<FileData>();
                                foreach (var attachment in mailMessage.Attachments)
                                {
                                    var fileData = new FileData();
                                    fileData.FileName = attachment.FileName;
                                    var attachmentStream = attachment.GetContentStream();
                                    try
                                    {
                                        fileData.Contents = ReadAttachmentStream(attachmentStream);
                                    }
                                    finally
                                    {
                                        attachmentStream.Close();
                                    }


                                    fileDatas.Add(fileData);
                                }

                                email.Attachments = fileDatas.ToArray();

                                emails.Add(email);
                                count++;
                                // Unlike the POP3 path, no sequence numbers are recorded and
                                // nothing is deleted; the loop only stops at the cap.
                                if (count >= maxEmailsNumber)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    log.Debug("closing imap connection");
                    CloseImapConnection(imapClient);
                }
            }

            return emails.ToArray();
        }

        // Sizes the buffer from stream.Length, so the stream must report a length, and keeps
        // calling Read because one call may return fewer bytes than asked. For example, a
        // 10,000-byte attachment returned in chunks of 4,096, 4,096 and 1,808 fills indexes 0
        // through 9,999.
        private byte[] ReadAttachmentStream(System.IO.Stream stream)
        {
            var data = new byte[stream.Length];
            var index = 0;
            while (index < data.Length)
            {
                var byteRead = stream.Read(data, index, data.Length - index);
                index += byteRead;
            }
            return data;
        }

        // Keeps only the Address value of each entry; an empty collection yields an empty array.
        private string[] GetAddresses(Rebex.Mime.Headers.MailAddressCollection collection)
        {
            return (from Rebex.Mime.Headers.MailAddress address in collection
                    select address.Address).ToArray();
        }

        private Pop3 OpenPop3Connection()
        {
            // The cast works because OpenConnection creates a Pop3 client for MailType.Pop3.
            return (Pop3)OpenConnection(MailType.Pop3);
        }

        private Imap OpenImapConnection()
        {
            return (Imap)OpenConnection(MailType.Imap);
        }

        // Creates the client and connects to MailServerName on Port. With Ssl set, it uses
        // implicit SSL, where TLS starts as soon as the socket opens; otherwise it makes a plain
        // connection. Connect failures are wrapped in LoggedException naming the server and port,
        // and a mail type that is neither protocol returns null.
        private NetworkSession OpenConnection(MailType mailType)
        {
            if (mailType == MailType.Pop3)
            {
                var pop3Client = new Pop3();

                log.Debug("connection to pop3 server '{0}' by port '{1}'.", MailServerName ?? "", Port);
                try
                {
                    if (Ssl)
                    {
                        pop3Client.Connect(MailServerName, Port, SslMode.Implicit);
                    }
                    else
                    {
                        pop3Client.Connect(MailServerName, Port);
                    }
                }
                catch (Exception ex)
                {
                    throw new LoggedException($"Error connecting to pop3 server '{MailServerName ?? ""}' by port '{Port}'.", ex);
                }

                return pop3Client;
            }
            else if (mailType == MailType.Imap)
            {
                var imapClient = new Imap();
                log.Debug("connection to imap server '{0}' by port '{1}'.", MailServerName ?? "", Port);

                try
                {
                    if (Ssl)
                    {
                        imapClient.Connect(MailServerName, Port, SslMode.Implicit);
                    }
                    else
                    {
                        imapClient.Connect(MailServerName, Port);
                    }
                }
                catch (Exception ex)
                {
                    throw new LoggedException($"Error connecting to imap server '{MailServerName ?? ""}' by port '{Port}'.", ex);
                }

                return imapClient;
            }
            return null;
        }

        // Throws before any login attempt when no client exists, and wraps a login failure in a
        // message that names the user id but not the password.
        private void LoginImap(Imap imapClient)
        {
            if (imapClient == null)
            {
                throw new LoggedException("no imap connection has been opened");
            }

            try
            {
                log.Debug("logging as '{0}'", UserId);
                imapClient.Login(UserId, Password);
            }
            catch (Exception ex)
            {
                throw new LoggedException($"error logging into imap server as user '{UserId ?? ""}'", ex);
            }
        }

        private void LoginPop3(Pop3 pop3Client)
        {
            if (pop3Client == null)
            {
                throw new LoggedException("no pop3 connection has been opened");
            }

            try
            {
                log.Debug("logging as '{0}'", UserId);
                pop3Client.Login(UserId, Password);
            }
            catch (Exception ex)
            {
                throw new LoggedException($"error logging into pop3 server as user '{UserId ?? ""}'", ex);
            }
        }

        // Only the folder named Inbox is read; a selection error aborts the fetch, while the
        // caller's finally block still disconnects.
        private void SelectFolder(Imap imapClient)
        {
            log.Debug("selecting 'Inbox' folder");
            try
            {
                imapClient.SelectFolder("Inbox");
            }
            catch (Exception ex)
            {
                throw new LoggedException("error selecting 'Inbox' folder", ex);
            }
        }

        // Throws when handed null; otherwise it disconnects and rethrows any disconnect error as
        // LoggedException, and the caller's using block disposes the client afterward.
        private void CloseImapConnection(Imap imapClient)
        {
            if (imapClient == null)
            {
                throw new LoggedException("no imap connection has been opened");
            }

            log.Debug("disconnecting from imap server");
            try
            {
                imapClient.Disconnect();
                imapClient = null;
            }
            catch (Exception ex)
            {
                imapClient = null;
                throw new LoggedException("error disconnecting from imap server", ex);
            }
        }

        // Mirrors CloseImapConnection for POP3. It is called from the finally block, so an error
        // here surfaces from GetEmailDataFromPop3 after the fetch work.
        private void ClosePop3Connection(Pop3 pop3Client)
        {
            if (pop3Client == null)
            {
                throw new LoggedException("no pop3 connection has been opened");
            }

            log.Debug("disconnecting from pop3 server");
            try
            {
                pop3Client.Disconnect();
                pop3Client = null;
            }
            catch (Exception ex)
            {
                pop3Client = null;
                throw new LoggedException("error disconnecting from pop3 server", ex);
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        // Raises PropertyChanged with the given name only when a handler is attached; each
        // editable setter calls it after storing its value.
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}
