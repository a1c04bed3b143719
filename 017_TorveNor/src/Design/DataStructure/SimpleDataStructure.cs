/*
 * Describes a database-stored structure whose generated type derives from BaseORMEntity, listed
 * under Database Structures in the designer tree. It adds three settings in the Actions group,
 * each a private field persisted by the ORM: whether actions are enabled, and the category and
 * sub-category names for them.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A structure stored in its own database table, derived from BaseORMEntity.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class SimpleDataStructure : DefinedDataStructure
    {
        /// <summary>
        /// False on a new structure; the two names below are null until set.
        /// </summary>
        [WritableValue]
        [ORMField]
        private bool enableActions;

        [WritableValue]
        [ORMField]
        private string addCategoryName;

        [WritableValue]
        [ORMField]
        private string addSubCategoryName;

        public SimpleDataStructure()
        {
            // Also runs before the constructor of LeasedDataStructure, which sets the same option
            // again.
            StorageOption = StorageOption.DatabaseStored;
        }

        /// <summary>
        /// An override that LeasedDataStructure overrides in turn to swap in its own base class.
        /// </summary>
        [PropertyHidden]
        public override Type DefaultSuperClass => typeof(BaseORMEntity);

        [PropertyHidden]
        public override string TreeName => "Database Structures";

        /// <summary>
        /// When set, the type's create flows are offered as add actions in folders.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Enable Actions", 2)]
        public bool EnableActions
        {
            get => enableActions;
            set => enableActions = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Category Name", 4)]
        public string AddCategoryName
        {
            get => addCategoryName;
            set => addCategoryName = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Add Sub Category Name", 6)]
        public string AddSubCategoryName
        {
            get => addSubCategoryName;
            set => addSubCategoryName = value;
        }
    }
}
