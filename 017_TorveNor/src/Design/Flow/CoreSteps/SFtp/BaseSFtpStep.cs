/*
 * Builds an SFTP flow step base class that holds connection and login settings, either set on the
 * step itself or read from flow data at run time, and runs one remote operation that a subclass
 * supplies. Run picks each setting from its source, opens a client through SFtpHelper, logs in
 * with a certificate or a password, hands the logged-in client to RunSFtpStep, and closes the
 * connection in a finally block. The designer side is driven by change notifications:
 * GetConfigFromData, UseCertificateForAuthentication and ShowAdvancedOptions decide which
 * properties are shown and which inputs InputData declares. Subclasses supply only StepName, the
 * outcomes and RunSFtpStep.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using Rebex.Net;

namespace TorveNor.Design.Flow.CoreSteps.SFtp
{
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [CategoryClassification(1, "SFTP")]
    [CategoryClassification(5, "Advanced")]
    public abstract class BaseSFtpStep:BaseFlowAwareStep, IValidationSource, ISyncStep, IAddedToFlow, IFlowAwareStep, IDataConsumer, IDefaultInputMappingStep
    {
        /// <summary>
        /// Debug logger under the "FlowStep" category, used by Run to trace each stage of the
        /// connection's life.
        /// </summary>
        private readonly Log log = new Log("FlowStep");
        #region constants
        /// <summary>
        /// Names used as flow data keys in Run and InputData; several also serve as property-change
        /// names, so a rename changes both the expected data name and the notification.
        /// </summary>
        private const string SERVERNAME_KEY = "ServerName"; 
        private const string PORT_KEY = "Port";
        private const string USESSL_KEY = "UseSSL";
        private const string USERNAME_KEY = "UserName";
        private const string PASSWORD_KEY = "Password";
        private const string CERT_KEY = "CertificateData";
        private const string CERT_PASS_KEY = "CertificatePassword";
        private const string ENABLECOMPRESSION_KEY = "EnableCompression";
        #endregion

        #region config data properties and configurations

        [WritableValue] 
        [PropertyClassification(98, "Show Advanced Options", "Advanced")] 
        public bool ShowAdvancedOptions { 
        get { 
                return this.showAdv;
        } 
            set {
                this.showAdv = value;
                // EnableCompression and SSHKeyExchangeAlgorithm are hidden or shown by this flag,
                // so they are notified here to make the designer redraw them.
                this.OnPropertyChanged(ENABLECOMPRESSION_KEY);
                this.OnPropertyChanged("SSHKeyExchangeAlgorithm");
                this.OnPropertyChanged("ShowAdvancedOptions");
            }
        }

        [WritableValue]
        private bool getConfigFromData;
        [PropertyClassification(0, "Get Configuration From Data", "SFTP")]
        public bool GetConfigFromData
        {
            get
            {
                return getConfigFromData;
            }
            set
            {
                getConfigFromData = value;
                OnPropertyChanged("GetConfigFromData");
                // InputData, ShowCertOptions, ShowPasswordOption and
                // UseCertificateForAuthentication are notified because each is derived from, or
                // shown according to, this flag.
                OnPropertyChanged("InputData");
                OnPropertyChanged("ShowCertOptions");
                OnPropertyChanged("ShowPasswordOption");
                OnPropertyChanged("UseCertificateForAuthentication");
            }
        }

        [WritableValue]
        private string serverName;
        [PropertyClassification(0, "Host", "SFTP", "Server")]
        [BooleanPropertyHidden("GetConfigFromData")]
        public string ServerName
        {
            get
            {
                return serverName;
            }
            set
            {
                serverName = value;
                OnPropertyChanged(SERVERNAME_KEY);
            }

        }

        [WritableValue]
        private int port = 22;
        [PropertyClassification(1, "Port", "SFTP", "Server")]
        [BooleanPropertyHidden("GetConfigFromData")]
        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                port = value;
                OnPropertyChanged(PORT_KEY);
            }
        }

        [WritableValue]
        private bool useSSL;
        [PropertyClassification(2, "SSL", "SFTP", "Server")]
        [BooleanPropertyHidden("GetConfigFromData")]
        public bool UseSSL
        {
            get
            {
                return useSSL;
            }
            set
            {
                useSSL = value;
                OnPropertyChanged(USESSL_KEY);
            }
        }

        [WritableValue]
        private bool usePPKCertForLogin;

        [WritableValue]
        private bool showAdv;

        [WritableValue]
        private string username;
        [PropertyClassification(2, "Username", "SFTP", "Server", "Authentication")]
        [BooleanPropertyHidden("GetConfigFromData")]
        public string Username
        {
            get
            {
                return username;
            }

            set
            {
                username = value;
                OnPropertyChanged("Username");
            }
        }

        [WritableValue]
        private string password;
        [PropertyClassification(3, "Password", "SFTP", "Server", "Authentication")]
        [BooleanPropertyHidden("ShowPasswordOption", false)]
        [PasswordText]
        public string Password
        {
            get
            {
                return password;
            }
            set
            {
                password = value;
                OnPropertyChanged(PASSWORD_KEY);
            }
        }

        [PropertyClassification(0, "Use Certificate for Auth", "SFTP", "Server", "Authentication")]
        public bool UseCertificateForAuthentication
        {
            get
            {
                return usePPKCertForLogin;
            }
            set
            {
                usePPKCertForLogin = value;
                // These notifications refresh the derived visibility flags and InputData, which
                // switches between the certificate inputs and the password input.
                OnPropertyChanged("ShowCertOptions");
                OnPropertyChanged("ShowPasswordOption");
                OnPropertyChanged("UseCertificateForAuthentication");
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        private byte[] certFileData;
        [PropertyClassification(4, "Certificate", "SFTP", "Server", "Authentication")]
        [BooleanPropertyHidden("ShowCertOptions", false)]
        public byte[] Certificate
        {
            get
            {
                return certFileData;
            }
            set
            {
                certFileData = value;
                OnPropertyChanged("Certificate");
            }
        }

        [WritableValue]
        private string optionalCertPass;
        [PropertyClassification(5, "Cert Password (Optional)", "SFTP", "Server", "Authentication")]
        [BooleanPropertyHidden("ShowCertOptions", false)]
        [PasswordText]
        public string OptionalCertificatePassword
        {
            get
            {
                return optionalCertPass;
            }
            set
            {
                optionalCertPass = value;
                OnPropertyChanged("OptionalCertificatePassword");
            }

        }

        [PropertyHiddenByValue("ShowAdvancedOptions", true, false)]
        [PropertyClassification(100, "SSH Key Exchange Algorithm", "Advanced")]
        [CheckboxListEditor("AllPossibleKeyExchangeAlgorithms")]
        public string[] SSHKeyExchangeAlgorithm
        {
            get
            {
                // Splits the enum's text form on ", " or ",", so a value written as
                // comma-separated names becomes one array entry per name for the checkbox list.
                return this.algorithmSetting.ToString().Split(new string[] { ", " , "," }, System.StringSplitOptions.RemoveEmptyEntries);
            }

            set
            {
                // A null or empty selection resets to the same default as the field initializer,
                // rather than to an empty set.
                if (value == null || value.Length == 0)
                {
                    this.algorithmSetting = (SshKeyExchangeAlgorithm)1023;
                } else
                {
                    // Each checked name is parsed with Enum.Parse and ORed into the result, so two
                    // checked names give the combination of both values; a name that is not a
                    // member makes Enum.Parse throw.
                    SshKeyExchangeAlgorithm tempSetting = (SshKeyExchangeAlgorithm)System.Enum.Parse(typeof(SshKeyExchangeAlgorithm), value[0]);
                    for(int i = 1; i < value.Length; i++)
                    {
                        tempSetting |= (SshKeyExchangeAlgorithm)System.Enum.Parse(typeof(SshKeyExchangeAlgorithm), value[i]);
                    }
                    this.algorithmSetting = tempSetting;
                }
            }
        }

        [PropertyHidden]
        public string[] AllPossibleKeyExchangeAlgorithms
        {
            get
            {
                // Supplies every member name of the enum as the checkbox list's choices; the
                // setter is empty, so assignments are ignored.
                return System.Enum.GetNames(typeof(SshKeyExchangeAlgorithm));
            }
            set
            {

            }
        }

        [WritableValue]
        private SshKeyExchangeAlgorithm algorithmSetting = (SshKeyExchangeAlgorithm)1023;

        public bool ShowCertOptions
        {
            get
            {
                // Derived flag with an empty setter: when settings come from data, both this and
                // ShowPasswordOption are false; otherwise exactly one of the two is true,
                // depending on UseCertificateForAuthentication.
                return !GetConfigFromData && UseCertificateForAuthentication;
            } set
            {

            }
        }
        public bool ShowPasswordOption
        {
            get
            {
                return !GetConfigFromData && !UseCertificateForAuthentication;
            }
            set
            {

            }
        }


        [WritableValue]
        private bool enableCompression;
        [PropertyHiddenByValue("ShowAdvancedOptions", true, false)]
        [PropertyClassification(99, "Enable Compression", "Advanced")]
        [BooleanPropertyHidden("GetConfigFromData")]
        public bool EnableCompression
        {
            get
            {
                return enableCompression;
            }
            set
            {
                enableCompression = value;
                OnPropertyChanged(ENABLECOMPRESSION_KEY);
            }
        }

        #endregion

        #region IStep interface implementation
        public abstract string StepName { get; }
        /// <summary>
        /// Called by Run only after a successful login, with the open client; Run closes that
        /// client afterward, so implementations should leave it open and return the outcome to
        /// follow.
        /// </summary>
        protected abstract ResultData RunSFtpStep(Rebex.Net.Sftp sftClient, StepStartData data);

         /// <summary>
         /// When GetConfigFromData is set, each setting comes from the data key of the same name;
         /// otherwise it comes from the step's own property. Port is unboxed with a cast, so a
         /// missing or non-int Port entry throws. UseSSL and EnableCompression fall back to false
         /// when the entry is not a bool.
         /// </summary>
         public virtual ResultData Run(StepStartData data)
        {
            string serverName = GetConfigFromData ? data[SERVERNAME_KEY] as string : ServerName;
            int port = GetConfigFromData ? (int)data[PORT_KEY] : Port;
            bool useSSL = GetConfigFromData ? data[USESSL_KEY] as bool? ?? false : UseSSL;
            string username = GetConfigFromData ? data[USERNAME_KEY] as string : Username;
            string password = GetConfigFromData ? data[PASSWORD_KEY] as string : Password;
            bool enableCompression = GetConfigFromData ? data[ENABLECOMPRESSION_KEY] as bool? ?? false : EnableCompression;
            byte[] cert = GetConfigFromData ? data[CERT_KEY] as byte[] : Certificate;
            string certPass = GetConfigFromData ? data[CERT_PASS_KEY] as string : OptionalCertificatePassword;

            this.log.Debug("opening ftp connection");
            // The client is opened before the try block, so a failure here has nothing to close;
            // from the next line on, any exception from login or the subclass still reaches the
            // finally block.
            Rebex.Net.Sftp sftClient = SFtpHelper.OpenConnection(serverName, port, useSSL, enableCompression, showAdv, algorithmSetting);

            try
            {
                // The field is read directly, so with GetConfigFromData on, the stored certificate
                // setting still decides which login is used, and only the credentials themselves
                // come from data.
                if (usePPKCertForLogin)
                {
                    this.log.Debug("logging into ftp server with certificate");
                    SFtpHelper.LoginWithCert(sftClient, username, cert, certPass);
                } else
                {
                    this.log.Debug("logging into ftp server with username and password");
                    SFtpHelper.Login(sftClient, username, password);
                }
                if (enableCompression)
                {
                    this.log.Debug("enabling ZLib compression");
                    // Runs only when the chosen compression setting is true, and sets the client's
                    // transfer type to binary before the subclass transfers anything.
                    sftClient.TransferType = SftpTransferType.Binary;
                }
                //do the actual sFtp step work
                return this.RunSFtpStep(sftClient, data);
            }
            finally
            {
                this.log.Debug("closing ftp connection");
                SFtpHelper.CloseConnection(sftClient);
            }
        }
        #endregion

        #region IAddedToFlow, IFlowAwareStep implementation
        /// <summary>
        /// Empty virtual hooks that subclasses may override to react when the step is placed in, or
        /// removed from, a flow.
        /// </summary>
        public virtual void AddedToFlow()
        {

        }

        public virtual void RemovedFromFlow()
        {

        }
        #endregion IAddedToFlow, IFlowAwareStep implementation

        #region IValidationSource implementation
        /// <summary>
        /// Only a missing host on a step configured in the designer is reported, as a single fatal
        /// issue tied to the ServerName property; with GetConfigFromData on, nothing here is
        /// checked and an empty array is returned.
        /// </summary>
        public virtual ValidationIssue[] GetValidationIssues()
        {
            if (!GetConfigFromData && string.IsNullOrEmpty(ServerName))
            {
                return new ValidationIssue[] { new ValidationIssue(this, "Host Name cannot be null", "Host Name cannot be null", BreakLevel.Fatal, SERVERNAME_KEY) };
            }
            return new ValidationIssue[0];
        }
        #endregion

        #region IDataProducer/IDataConsumer/Input implementation
        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> vars = new List<DataDescription>();
                // With designer-set values, no connection inputs are declared, so the list stays
                // empty and subclasses add only their own inputs.
                if (GetConfigFromData)//if we are getting our values from the InputData the show up as InputData
                {
                    vars.Add(new DataDescription(typeof(string), SERVERNAME_KEY));
                    vars.Add(new DataDescription(typeof(int), PORT_KEY));
                    vars.Add(new DataDescription(typeof(bool), USESSL_KEY, false, false, false));
                    vars.Add(new DataDescription(typeof(string), USERNAME_KEY));
                    vars.Add(new DataDescription(typeof(bool), ENABLECOMPRESSION_KEY, false, false, false));
                    // Declares either the certificate pair or the password, matching the login
                    // branch Run takes: seven inputs with a certificate, six with a password.
                    if (UseCertificateForAuthentication)
                    {
                        vars.Add(new DataDescription(typeof(byte), CERT_KEY, true));
                        vars.Add(new DataDescription(typeof(string), CERT_PASS_KEY, false));
                    } else
                    {
                        vars.Add(new DataDescription(typeof(string), PASSWORD_KEY) { EditorAttribute = new PasswordTextAttribute() });
                    }
                }
                return vars.ToArray();
            }
        }

        /// <summary>
        /// Constants that prefill the Port, UseSSL and EnableCompression inputs with 22, false and
        /// false.
        /// </summary>
        public virtual IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[] {
                    new ConstantInputMapping {
                        InputDataName = PORT_KEY,
                        Value = 22 },
                    new ConstantInputMapping {
                        InputDataName = USESSL_KEY,
                        Value = false },
                    new ConstantInputMapping {
                        InputDataName = ENABLECOMPRESSION_KEY,
                        Value = false },

                };
            }
        }
        #endregion
    }
}
