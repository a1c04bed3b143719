/*
 * Gives FTP steps a shared connection life cycle. Run picks each connection setting either from
 * the step's properties or, when GetConfigFromData is on, from the start data under the constant
 * keys. It then connects and logs in with Rebex and hands the open client to the subclass's
 * RunFtpStep, disconnecting and disposing it afterwards even on failure. The same flag switches
 * InputData between no inputs and the five connection inputs and turns off the host check in
 * validation, while DefaultInputs prefills the port and security inputs.
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Rebex.Net;

namespace TorveNor.Design.Flow.CoreSteps.Ftp
{
    /// <summary>
    /// Base for FTP steps: works out the connection settings from the step's own properties or
    /// from flow data, connects and logs in, runs the subclass work, and always closes the connection.
    /// </summary>
    [Writable]
    [ValidationRules]
    [ShapeImageAndColorProvider(null, "flow step images|file.svg")]
    [CategoryClassification(1, "FTP")]
    public abstract class BaseFtpStep : BaseFlowAwareStep, IValidationSource, ISyncStep, IAddedToFlow, IFlowAwareStep, IDataConsumer, IDefaultInputMappingStep
    {
        /// <summary>
        /// Shared by all FTP steps under the FlowStep log name.
        /// </summary>
        protected readonly Log log = new Log("FlowStep");
        #region constants
        /// <summary>
        /// These keys name the start data values read in data mode and the inputs declared for
        /// them; most setters also pass them as the changed property name.
        /// </summary>
        private const string SERVERNAME_KEY = "ServerName";
        private const string PORT_KEY = "Port";
        private const string SECURITY_KEY = "SecurityType";
        private const string USERNAME_KEY = "UserName";
        private const string PASSWORD_KEY = "Password";
        #endregion

        #region config data properties and configurations

        [WritableValue]
        private bool getConfigFromData;
        [PropertyClassification(0, "Get Configuration From Data", "FTP")]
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
                // InputData is announced too, because switching modes adds or removes the five
                // connection inputs.
                OnPropertyChanged("InputData");
            }
        }

        [WritableValue]
        private string serverName;
        [PropertyClassification(0, "Host", "FTP", "Server")]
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
        private int port = 21;
        [PropertyClassification(1, "Port", "FTP", "Server")]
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
        private SSLSecruityType securityType = SSLSecruityType.Unsecure;
        [PropertyClassification(2, "Security", "FTP", "Server")]
        [BooleanPropertyHidden("GetConfigFromData")]
        public SSLSecruityType SecurityType
        {
            get
            {
                return securityType;
            }
            set
            {
                securityType = value;
                OnPropertyChanged(SECURITY_KEY);
            }
        }

        [WritableValue]
        private string username;
        [PropertyClassification(3, "Username", "FTP", "Server", "Authentication")]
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
        [PropertyClassification(4, "Password", "FTP", "Server", "Authentication")]
        [BooleanPropertyHidden("GetConfigFromData")]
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

        #endregion

        #region IStep interface implementation
        public abstract string StepName { get; }
        /// <summary>
        /// Receives a client that is connected and logged in; the client is closed and disposed as
        /// soon as this returns, so it must not be kept or used afterwards.
        /// </summary>
        protected abstract ResultData RunFtpStep(Rebex.Net.Ftp ftpClient, StepStartData data);

        /// <summary>
        /// In data mode every setting comes from the flow data by its key; a missing Port value
        /// makes the int cast throw, and a missing security type means an unsecured connection.
        /// </summary>
        public virtual ResultData Run(StepStartData data)
        {
            // In data mode a value of the wrong type makes the as-casts yield null for the host,
            // user and password.
            string serverName = GetConfigFromData ? data[SERVERNAME_KEY] as string : ServerName;
            int port = GetConfigFromData ? (int)data[PORT_KEY] : Port;
            // A security value that is absent or not an SSLSecruityType falls back to Unsecure.
            SSLSecruityType securityType = GetConfigFromData ? data[SECURITY_KEY] as SSLSecruityType? ?? SSLSecruityType.Unsecure : SecurityType;
            string username = GetConfigFromData ? data[USERNAME_KEY] as string : Username;
            string password = GetConfigFromData ? data[PASSWORD_KEY] as string : Password;

            this.log.Debug("opening ftp connection");
            // Created before the try, so the finally block can always close it.
            Rebex.Net.Ftp ftpClient = new Rebex.Net.Ftp();
            try
            {
                // A failed connect or login throws out of Run, and the finally block still
                // disposes the client.
                ftpClient.Connect(serverName, port, GetSslMode(securityType));
                this.log.Debug("logging into ftp server with username and password");
                ftpClient.Login(username, password);
                //do the actual Ftp step work
                return this.RunFtpStep(ftpClient, data);
            }
            finally
            {
                this.log.Debug("closing ftp connection");
                // Disconnect is only called on a live connection, since the connect may have
                // failed before one existed.
                if (ftpClient.IsConnected)
                    ftpClient.Disconnect();
                ftpClient.Dispose();
            }
        }

        private static SslMode GetSslMode(SSLSecruityType securityType)
        {
            // Only Implicit and Explicit select TLS; every other value, Unsecure included, gives
            // SslMode.None.
            switch (securityType)
            {
                case SSLSecruityType.Implicit:
                    return SslMode.Implicit;
                case SSLSecruityType.Explicit:
                    return SslMode.Explicit;
                default:
                    return SslMode.None;
            }
        }
        #endregion

        #region IAddedToFlow, IFlowAwareStep implementation
        /// <summary>
        /// Empty hooks that subclasses may override.
        /// </summary>
        public virtual void AddedToFlow()
        {

        }

        public virtual void RemovedFromFlow()
        {

        }
        #endregion IAddedToFlow, IFlowAwareStep implementation

        #region IValidationSource implementation
        public virtual ValidationIssue[] GetValidationIssues()
        {
            // In data mode the host is only known at run time, so an empty host is not flagged
            // here.
            if (!GetConfigFromData && string.IsNullOrEmpty(ServerName))
            {
                // The issue is raised against the ServerName property.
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
                // In property mode the step declares no inputs of its own.
                if (GetConfigFromData)
                {
                    vars.Add(new DataDescription(typeof(string), SERVERNAME_KEY));
                    vars.Add(new DataDescription(typeof(int), PORT_KEY));
                    vars.Add(new DataDescription(typeof(SSLSecruityType), SECURITY_KEY, false, false, false));
                    vars.Add(new DataDescription(typeof(string), USERNAME_KEY));
                    // The password input gets the same password editor as the Password property.
                    vars.Add(new DataDescription(typeof(string), PASSWORD_KEY) { EditorAttribute = new PasswordTextAttribute() });
                }
                return vars.ToArray();
            }
        }

        /// <summary>
        /// Default constants give port 21 and an unsecured connection when the step is added.
        /// </summary>
        public virtual IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[] {
                    new ConstantInputMapping {
                        InputDataName = PORT_KEY,
                        Value = 21 },
                    new ConstantInputMapping {
                        InputDataName = SECURITY_KEY,
                        Value = SSLSecruityType.Unsecure },
                };
            }
        }
        #endregion
    }
}
