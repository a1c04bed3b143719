/*
 * Defines a persisted, writable and exportable folder extension that records a type name in the
 * fldbehavior_actions_fld_ext table.
 */
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.DataStructure;

namespace TorveNor.Design.EntityActions {
    [ORMEntity("fldbehavior_actions_fld_ext")]
    [DataContract]
    [ExtensionForType(typeof(Folder))]
    [Writable]
    [Exportable]
    public class FolderBehaviorActionsFolderExtention : AbstractDefinedFolderExtention, IExtensionTypeFolderBehavior {
        /// <summary>
        /// The mapper stores this private field, and TypeName reads and writes it unchanged.
        /// </summary>
        [ORMField]
        private string typeName;

        [DataMember]
        [WritableValue]
        public string TypeName {
            get { return typeName; }
            set { typeName = value; }
        }
        
    }
}
