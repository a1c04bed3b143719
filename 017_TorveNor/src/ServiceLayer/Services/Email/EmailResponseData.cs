/*
 * Holds the settings a user edits for an email response scheduled job: the job name, mail
 * protocol, server, credentials, port and SSL flag. Each setter stores its field and then raises a
 * change notification through OnPropertyChanged, which is inherited from the AbstractJobData base.
 * The attributes put JobName in the "Name" category and the server fields in "Email Server
 * Information", with the numeric argument giving display order. Setting MailType also rewrites
 * Port, so a custom port has to be assigned after the protocol.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.Events;
using TorveNor.ServiceLayer.Services.ScheduledJob.Jobs;

namespace TorveNor.ServiceLayer.Services.Email
{
    [CategoryClassification(-100, new string[] {
                            "Name"
    })]
    [ValidationRules]
    public class EmailResponseData : AbstractJobData
    {
        #region [Writable Data]

        [WritableValue] private MailType mailType;
        [WritableValue] private string mailServerName;
        [WritableValue] private string userid;
        [WritableValue] private string password;
        // Starts at 110, the same value the MailType setter picks for Pop3; changing Ssl never
        // alters it.
        [WritableValue] private int port = 110;
        [WritableValue] private bool overridePort;
        [WritableValue] private bool ssl;
        [WritableValue] private string jobName;

        #endregion

        public EmailResponseData() {}

        // Stores the given provider in the inherited Provider member; the parameterless
        // constructor leaves that member alone.
        public EmailResponseData(CompositeContextProvider provider)
        {
            this.Provider = provider;
        }

        // JobName, MailServerName and UserId carry RequiredProperty messages; Password, Port and
        // the two flags do not.
        [PropertyClassification(0, "Scheduled Job Name", new string[] {
                            "Name"
                        })]
        [RequiredProperty("Scheduled Job Name is Required Field")]
        public string JobName
        {
            get { return jobName; }
            set
            {
                jobName = value;
                OnPropertyChanged("JobName");
            }
        }

        [PropertyClassification(new[] {"Email Server Information"}, "Mail Type", 0)]
        public MailType MailType
        {
            get { return mailType; }
            set
            {
                mailType = value;
                // Any earlier Port value is overwritten. Pop3 gives 110 and every other MailType
                // gives 143, so switching to Imap after entering 995 leaves 143. Port raises its
                // own notification before this setter raises one for MailType.
                Port = mailType == MailType.Pop3 ? 110 : 143;
                OnPropertyChanged(nameof(MailType));
            }
        }

        [PropertyClassification(new[] {"Email Server Information"}, "Mail Server Name", 1)]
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

        [PropertyClassification(new[] {"Email Server Information"}, "User Id", 2)]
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

        // The value is kept as an ordinary string field; only the PasswordText attribute sets it
        // apart from the other text properties.
        [PropertyClassification(new[] {"Email Server Information"}, "Password", 3)]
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

        [PropertyClassification(new[] {"Email Server Information"}, "Port", 4)]
        public int Port
        {
            get { return port; }
            set
            {
                port = value;
                OnPropertyChanged(nameof(Port));
            }
        }

        [PropertyClassification(new[] {"Email Server Information"}, "Override Port", 5)]
        public bool OverridePort
        {
            get { return overridePort; }
            set
            {
                overridePort = value;
                OnPropertyChanged(nameof(OverridePort));
            }
        }

        [PropertyClassification(new[] {"Email Server Information"}, "SSL", 6)]
        public bool Ssl
        {
            get { return ssl; }
            set
            {
                ssl = value;
                OnPropertyChanged(nameof(Ssl));
            }
        }

        // Shows the user id; string.Format renders a null UserId as an empty string.
        public override string ToString()
        {
            return string.Format("{0}", UserId);
        }
    }
}
