using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.ToolboxFilter
{
    [DataContract]
    [KnownType(typeof(ToolboxHelp))]
    [ORMEntity(DoNotIndex = true)]
    public class ToolboxHelp : BaseORMEntity
    {
        [DataMember]
        [ORMPrimaryKeyField]
        public string ToolboxHelpId { get; set; }

        [DataMember]
        [ORMField(typeof(TextFieldConverter))]
        public string HelpText { get; set; }

        [DataMember]
        [ORMField]
        public bool IsEdited { get; set; } = false;

        [DataMember]
        [ORMField]
        public string Url { get; set; }

        [DataMember]
        [ORMField]
        public bool WaitingOnData { get; internal set; } = false;
    }
    
    [ORMEntity(DoNotIndex = true)]
    public class ToolboxHelpEdition : BaseORMEntity
    {
        //THIS CLASS IS NOT EXPOSED POR DATACONTRACT-JSON, PAY ATTENTION TO THIS WHEN YOU LOAD HELP/WRITE IT OUT.
        //THERE ARE OTHER FIELDS YOU CAN ADD IF WE NEED TO INCLUDE ANYTHING MORE IN THE EDITIONS LOADED/WRITTEN
        //BUT ADDING AN ATTRIBUT DOESN'T MAKE THEM SERIALIZED SO DON'T BOTHER MARKING THEM AS DATAMEMBER/ETC.
        [ORMPrimaryKeyField]
        public string ToolboxHelpEditionId { get; set; }
        [ORMField]
        public DateTime InstalledOn { get; set; }

        [ORMField]
        public string Version { get; set; }
    }
}
