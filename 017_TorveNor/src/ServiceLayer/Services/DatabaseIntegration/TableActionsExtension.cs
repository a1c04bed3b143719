/*
 * A folder extension records one object id for table actions. It is marked for ORM storage,
 * data-contract transfer, configuration writing and export, and it reports that users cannot set
 * it.
 */
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
namespace TorveNor.ServiceLayer.Services.DatabaseIntegration
{
    [ORMEntity("table_actions_fld_ext")]
    [DataContract]
    [ExtensionForType(typeof(Folder.Folder))]
    [Writable]
    [Exportable]
    public class TableActionsExtension : AbstractEntityExtensionData
    {
        /// <summary>
        /// Stored through ORMField and the writable store, and exposed unchanged through ObjectId.
        /// </summary>
        [WritableValue]
        [ORMField]
        private string objectId;
        [DataMember]
        [WritableValue]
        public string ObjectId
        {
            get { return this.objectId; }
            set { this.objectId = value; }
        }
        /// <summary>
        /// Always false, so the extension is not offered for user editing.
        /// </summary>
        public override bool IsUserSettable
        {
            get
            {
                return false;
            }
        }
    }
}
