using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Support
{
    /// <summary>
    /// Settings of the support chat shown in the portal: whether it is off, the chat service it
    /// talks to and the address support mail goes to.
    /// </summary>
    [DataContract]
    [ORMEntity("support_chat_settings")]
    public class SupportChatSettings : AbstractModuleSettings
    {
        /// <summary>
        /// The module that holds the support chat; it is listed with the core modules, not with
        /// the modules a user exports.
        /// </summary>
        public const string DEFAULT_MODULE_NAME = "Decisions.SupportChat";

        [ORMField]
        private bool disableSupportChat;

        [ORMField]
        private string chatServiceURL;

        [ORMField]
        private string supportEmailAdress;

        [DataMember]
        [PropertyClassification(new string[] { "Support Chat" }, "Disable Support Chat", 0)]
        public bool DisableSupportChat
        {
            get { return disableSupportChat; }
            set { disableSupportChat = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Support Chat" }, "Chat Service URL", 1)]
        public string ChatServiceURL
        {
            get { return chatServiceURL; }
            set { chatServiceURL = value; }
        }

        [DataMember]
        [PropertyClassification(new string[] { "Support Chat" }, "Support Email Address", 2)]
        public string SupportEmailAdress
        {
            get { return supportEmailAdress; }
            set { supportEmailAdress = value; }
        }

        public override void BeforeSave()
        {
            EntityName = "Support Chat Settings";

            base.BeforeSave();
        }
    }
}
