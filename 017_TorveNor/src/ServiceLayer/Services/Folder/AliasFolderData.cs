using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// Stored on an alias folder: the folder it stands for, and whether the alias shows a name of
    /// its own instead of the target's.
    /// </summary>
    [ORMEntity]
    [DataContract]
    [Writable]
    [ExtensionForType(typeof(Folder))]
    public class AliasFolderData : AbstractEntityExtensionData
    {
        [ORMField(typeof(KeyFieldConverter)), WritableValue]
        private string targetFolderId;

        [ORMField, WritableValue]
        private bool overrideFolderName;

        public override bool IsUserSettable => false;

        [DataMember]
        [PropertyHidden]
        public string TargetFolderId
        {
            get { return targetFolderId; }
            set { targetFolderId = value; }
        }

        [DataMember]
        [PropertyHidden]
        public bool OverrideFolderName
        {
            get { return overrideFolderName; }
            set { overrideFolderName = value; }
        }
    }
}
