using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using System.Runtime.Serialization;
namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// This Folder Extension holds to the reference to the Type which the EntityActions are being placed on
    /// </summary>
    [Writable]
    [ExtensionForType(typeof(Folder))]
    [ORMEntity("flow_exec_ext_actions_fld_ext")]
    [DataContract]
    [Exportable]
    public class FlowExecutionExtensionActionsFolderExtention : AbstractDefinedFolderExtention, IExtensionTypeFolderBehavior
    {
        /// <summary>
        /// Stores the full name of the entity type. Behaviors use it to resolve the type that this
        /// folder's flows and rules work on.
        /// </summary>
        [ORMField]
        private String typeName;
        [WritableValue]
        [DataMember]
        public String TypeName
        {
            get { return typeName; }
            set { typeName = value; }
        }
    }
}
