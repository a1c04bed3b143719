/*
 * Settings for the SMP and CMDB connections, stored through the ORM in the symc_smp_settings table
 * and serialized as a data contract. The PropertyClassification attributes group the fields under
 * two headings and set their order in the property editor. GetServerUrl joins the scheme, host and
 * optional port into the base URL, and GetActions offers a single edit action for these settings.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace Symantec.SMP
{
    [ORMEntity("symc_smp_settings")]
    [DataContract]
    public class SMPSettings : AbstractModuleSettings, IInitializable
    {
        [DataMember]
        [ORMField]
        [PropertyClassification(1, "SMP Connection")]
        public string IPOrFQDN { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(2, "SMP Connection")]
        public bool UseHTTPS { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(3, "SMP Connection")]
        public bool UseAlternatePort { get; set; }

        /// <summary>
        /// Its editor visibility depends on the UseAlternatePort value, and GetServerUrl reads it
        /// only when that flag is true.
        /// </summary>
        [DataMember]
        [ORMField]
        [PropertyHiddenByValue("UseAlternatePort", true)]
        [PropertyClassification(4, "SMP Connection")]
        public int AlternatePort { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(5, "SMP Connection")]
        public string UserID { get; set; }

        [DataMember]
        [ORMField]
        [PasswordText()]
        [PropertyClassification(6, "SMP Connection")]
        public string Password { get; set; }

        [DataMember]
        [ORMField]
        [PropertyClassification(7, "CMDB Connection String")]
        public string CMDBConnectionString { get; set; }

        public SMPSettings()
        {
            this.EntityName = "Symantec Management Platform Settings";
        }

        public void Initialize()
        {
            // The returned settings are discarded, so the call is made only for its side effects.
            ModuleSettingsAccessor<SMPSettings>.GetSettings();
        }

        internal string GetServerUrl()
        {
            string connectionSettings = this.IPOrFQDN;
            // With no alternate port, the URL carries no port and the scheme's default port
            // applies.
            if (this.UseAlternatePort)
            {
                connectionSettings = this.IPOrFQDN + ":" + this.AlternatePort.ToString();
            }
            return string.Format("{0}://{1}/altiris", this.UseHTTPS ? "https" : "http", connectionSettings);
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new BaseActionType[]
            {
                new EditEntityAction(typeof(SMPSettings), "Edit SMP Connection Settings", "Allows you to change how you connect to the SMP.")
            };
        }
    }
}
