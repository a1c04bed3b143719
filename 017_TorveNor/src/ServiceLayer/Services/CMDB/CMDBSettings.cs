/*
 * Stores the CMDB module settings, which here hold one hidden agent identity creation password,
 * and raises property-change notifications. The constructor gives each new instance a default
 * name. Initialize loads the settings through ModuleSettingsAccessor and saves them again only
 * when this instance's name is null or empty. No administration actions are offered for the
 * entity.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Utilities;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.CMDB
{
    [ORMEntity("CMDB_settings", OldName = "module_settings_cmdbsettings")]
    [DataContract]
    public class CMDBSettings : AbstractModuleSettings, INotifyPropertyChanged, IInitializable
    {
        /// <summary>
        /// The default name is set here, so an instance built without loading already passes the
        /// name check in Initialize.
        /// </summary>
        public CMDBSettings()
        {
            base.EntityName = "CMDB Settings";
        }

        /// <summary>
        /// The password is serialized as a data member and kept in the agent_id_creation_password
        /// column, but it is hidden from property views.
        /// </summary>
        [DataMember]
        [ORMField("agent_id_creation_password", OldNameWasDefault = true)]
        [PropertyHidden]
        [PropertyClassification(1, "Agent Settings", new string[] { })]
        public string AgentIdentityCreationPassword { get; set; }


        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            // The event field is null while no handler is subscribed, so it is checked before it
            // is invoked.
            if( PropertyChanged != null )
            {
                PropertyChanged( this, new PropertyChangedEventArgs( name ) );
            }
        }

        public void Initialize()
        {
            ModuleSettingsAccessor<CMDBSettings>.GetSettings();
            // A non-empty name leaves the stored settings untouched. Only a null or zero-length
            // name causes a write.
            if(this.EntityName == null || EntityName.Length == 0 )
            {
                EntityName = "CMDB Settings";
                ModuleSettingsAccessor<CMDBSettings>.SaveSettings();
            }
        }

        /// <summary>
        /// A list of actions that will appear next to this entity in your administration area.
        /// </summary>
        public override BaseActionType[] GetActions( AbstractUserContext userContext, EntityActionType[] types)
        {
            // An empty array means no actions are shown next to this entity.
            return new BaseActionType[] { };
        }
    }
}
