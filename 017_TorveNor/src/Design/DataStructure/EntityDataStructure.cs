using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// A user-defined platform entity: stored in the database and derived from AbstractEntity.
    /// </summary>
    [DataContract]
    [Writable]
    [Exportable]
    [ORMEntity]
    public class EntityDataStructure : DefinedDataStructure
    {
        [WritableValue]
        [ORMField]
        private bool showDescriptionOnAdd;
        [WritableValue]
        [ORMField]
        private bool overrideCreateActionName = false;
        [WritableValue]
        [ORMField]
        private string createActionName = null;
        [WritableValue]
        [ORMField]
        private string addCategoryName = null;
        [WritableValue]
        [ORMField]
        private string addSubCategoryName = null;

        public EntityDataStructure()
        {
            StorageOption = StorageOption.DatabaseStored;
        }

        [PropertyHidden]
        public override Type DefaultSuperClass => typeof(AbstractEntity);

        /// <summary>
        /// When set, the add form of an entity of this type asks for its description.
        /// </summary>
        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Show Description On Add", 5)]
        public bool ShowDescriptionOnAdd
        {
            get => showDescriptionOnAdd;
            set => showDescriptionOnAdd = value;
        }


        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Override Create Action Name", 2)]
        public bool OverrideCreateActionName
        {
            get => overrideCreateActionName;
            set => overrideCreateActionName = value;
        }

        [DataMember]
        [PropertyClassification(new string[] { "Actions" }, "Create Action Name", 3)]
        public string CreateActionName
        {
            get => createActionName;
            set => createActionName = value;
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

        /// <summary>
        /// The same flag as EditAction, under the name the folder actions read.
        /// </summary>
        [PropertyHidden]
        public bool ShowEditAction
        {
            get => EditAction;
            set => EditAction = value;
        }

        /// <summary>
        /// The same flag as DeleteAction, under the name the folder actions read.
        /// </summary>
        [PropertyHidden]
        public bool ShowDeleteAction
        {
            get => DeleteAction;
            set => DeleteAction = value;
        }
    }
}
