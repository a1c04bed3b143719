using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.Email
{
    /// <summary>
    /// Base for the POP3 and IMAP steps: the server, port, security and login come in as inputs
    /// and are read back with GetConnectionData.
    /// </summary>
    [Writable]
    public abstract class BaseMailStep : BaseFlowAwareStep, ISyncStep, IDataConsumer, IDefaultInputMappingStep
    {
        protected const string SERVER_INPUT_NAME = "Server";
        protected const string PORT_INPUT_NAME = "Port";
        protected const string SECURED_INPUT_NAME = "Use SSL";
        protected const string USERNAME_INPUT_NAME = "Username";
        protected const string PASSWORD_INPUT_NAME = "Password";

        public abstract ResultData Run(StepStartData data);

        public virtual DataDescription[] InputData
        {
            get
            {
                return new DataDescription[]
                {
                    new DataDescription(FrameworkType.Text, SERVER_INPUT_NAME),
                    new DataDescription(FrameworkType.Int, PORT_INPUT_NAME),
                    new DataDescription(FrameworkType.Boolean, SECURED_INPUT_NAME),
                    new DataDescription(FrameworkType.Text, USERNAME_INPUT_NAME),
                    new DataDescription(FrameworkType.Text, PASSWORD_INPUT_NAME) { EditorAttribute = new PasswordTextAttribute() }
                };
            }
        }

        /// <summary>
        /// A new step starts unsecured; the subclasses add the standard port of their protocol.
        /// </summary>
        public virtual IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
                {
                    new ConstantInputMapping() { InputDataName = SECURED_INPUT_NAME, Value = false }
                };
            }
        }

        /// <summary>
        /// A missing port input makes the int cast throw; a missing security flag means unsecured.
        /// </summary>
        protected ConnectionData GetConnectionData(StepStartData data)
        {
            return new ConnectionData
            {
                Server = data[SERVER_INPUT_NAME] as string,
                Port = (int)data[PORT_INPUT_NAME],
                Secured = data[SECURED_INPUT_NAME] as bool? ?? false,
                Username = data[USERNAME_INPUT_NAME] as string,
                Password = data[PASSWORD_INPUT_NAME] as string
            };
        }
    }
}
