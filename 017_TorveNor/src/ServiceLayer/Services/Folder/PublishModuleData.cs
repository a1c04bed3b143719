/*
 * Holds the inputs for publishing a module: user ID, password, server address, instance name and
 * whether to confirm installation. The module name and entity ID come from the constructor and are
 * hidden from the property editor. The editable properties share one "Publish Setup" group,
 * ordered 0 to 4.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;

namespace TorveNor.ServiceLayer.Services.Folder
{
    internal class PublishModuleData
    {
        [PropertyHidden]
        public string moduleName;
        [PropertyHidden]
        public string entityId;
        private string userid;
        private string password;
        private string serverAddress;
        /// <summary>
        /// Installation confirmation is on unless the user turns it off.
        /// </summary>
        private bool confirmInstallation = true;
        /// <summary>
        /// The instance name defaults to the friendly name of the current application domain, and
        /// the user can change it.
        /// </summary>
        private string instanceName = System.AppDomain.CurrentDomain.FriendlyName;

        public PublishModuleData(string moduleName, string entityId)
        {
            this.moduleName = moduleName;
            this.entityId = entityId;
        }

        /// <summary>
        /// EmptyStringRule is applied to the four string properties but not to ConfirmInstallation.
        /// </summary>
        [EmptyStringRule]
        [PropertyClassification(new[] { "Publish Setup" }, 0)]
        public string Userid
        {
            get { return userid; }
            set { userid = value; }
        }

        [PasswordText]
        [EmptyStringRule]
        [PropertyClassification(new[] { "Publish Setup" }, 1)]
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        [PropertyClassification(new[] { "Publish Setup" }, 2)]
        public bool ConfirmInstallation
        {
            get { return confirmInstallation; }
            set { confirmInstallation = value; }
        }

        [EmptyStringRule]
        [PropertyClassification(new[] { "Publish Setup" }, 3)]
        public string ServerAddress
        {
            get { return serverAddress; }
            set { serverAddress = value; }
        }

        [EmptyStringRule]
        [PropertyClassification(new[] { "Publish Setup" }, 4)]
        public string InstanceName
        {
            get { return instanceName; }
            set { instanceName = value; }
        }
    }
}
