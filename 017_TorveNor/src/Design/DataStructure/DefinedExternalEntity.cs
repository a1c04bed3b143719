/*
 * Defines a data structure for external entities, which is never stored in the database and whose
 * storage option cannot be changed. Its settings are persisted as ORM fields and serialized as
 * data members, and they control the entity's edit and delete actions and the category names used
 * when adding. Both BeforeSave and the DefaultEditCategoryLabel setter adjust the child data
 * members' classification categories. Members with no category get the default label. When the
 * label changes, members still showing the old label move to the new one.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [Exportable]
    public class DefinedExternalEntity : DefinedDataStructure
    {
        [ORMField]
        [WritableValue]
        private string addCategoryName = null;
        [ORMField]
        [WritableValue]
        private string addSubCategoryName = null;
        [ORMField]
        private bool showEditAction = true;
        [ORMField]
        private bool showDeleteAction = true;
        [ORMField("default_label")]
        private string defaultEditCategoryLabel = "Data";

        public DefinedExternalEntity()
        {
            // The storage option is set first and then locked, so later code and the property
            // editor cannot switch it to database storage.
            this.StorageOption = StorageOption.NotDatabaseStored;
            CanChangeStorageOption = false;
        }

        [PropertyHidden]
        public override System.Type DefaultSuperClass
        {
            get
            {
                return typeof(BaseDefinedExternalPlatformEntity);
            }
        }

        [PropertyHidden]
        public override string TreeName => "External Entities";

        public override string GetEntityShortName()
        {
            return "External Entity";
        }

        [PropertyHidden]
        public override bool EnableBatchLoad
        {
            // Batch loading is always reported as off, and the setter throws away any value
            // assigned to it.
            get => false;
            set {}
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
        /// This override only passes through to the base property. It exists to hide the option
        /// from the editor while keeping it serialized and writable.
        /// </summary>
        [PropertyHidden]
        [DataMember]
        [WritableValue]
        public override StorageOption StorageOption
        {
            get => base.StorageOption;
            set => base.StorageOption = value;
        }

        internal override bool IsExternal()
        {
            return true;
        }

        public override void BeforeSave()
        {
            base.BeforeSave();
            // A null Children collection is treated as empty, so saving with no members does
            // nothing here.
            foreach (var field in this.Children ?? new DefinedDataTypeDataMember[0])
            {
                // A member with a null or empty category list is given the current default label
                // and marked as overriding its display information. For example, with the default
                // "Data", a member that has no categories becomes ["Data"].
                if (field.ClassificationCategories == null || field.ClassificationCategories.Length == 0)
                {
                    field.IsOverrideDisplayInformation = true;
                    field.ClassificationCategories = new[] { DefaultEditCategoryLabel };
                }
            }
        }

        [PropertyClassification("Actions")]
        [DataMember]
        public bool ShowEditAction
        {
            get => showEditAction;
            set => showEditAction = value;
        }

        [PropertyClassification("Actions")]
        [DataMember]
        public bool ShowDeleteAction
        {
            get => showDeleteAction;
            set => showDeleteAction = value;
        }

        [PropertyClassification("Actions")]
        [DataMember]
        public string DefaultEditCategoryLabel
        {
            get => defaultEditCategoryLabel;
            set
            {
                // A null or empty value skips the update of the members, but it is still stored on
                // the last line of this setter.
                if (!string.IsNullOrEmpty(value))
                {
                    // Update all fields that have the default label
                    foreach (var @field in this.Children ?? new DefinedDataTypeDataMember[0])
                    {
                        if (@field.ClassificationCategories == null || @field.ClassificationCategories.Length == 0)
                        {
                            @field.ClassificationCategories = new string[1] { value };
                        }
                        else if (@field.ClassificationCategories[0] == defaultEditCategoryLabel)
                        {
                            // This overwrites the first element of the member's existing array in
                            // place rather than assigning a new array.
                            @field.ClassificationCategories[0] = value;
                        }
                    }
                }
                defaultEditCategoryLabel = value;
            }
        }
    }
}
