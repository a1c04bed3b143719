/*
 * Keeps one set of yes/no folder permissions as plain boolean fields, each described twice. The
 * private field carries the ORMField column name and the WritableValue mark, and the public
 * property over it carries DataMember so the DataContract serializer includes it. Every property
 * reads and writes its own field directly, so the value seen through the property is always the
 * value held in the mapped field. No member looks at another, so any mix of flags is kept exactly
 * as set. The class is abstract and gets its folder-entity members from AbstractFolderEntity.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.Folder
{
    /// <summary>
    /// The permissions that one account or group holds on the folder the right is stored in
    /// (EntityFolderID). FolderPermissionHelper reads and sets them as FolderPermission flags.
    /// Every folder can hold permissions, so a right is saved whatever the folder's behavior allows.
    /// </summary>
    [DataContract]
    [Writable]
    public abstract class AbstractFolderAccessRight : AbstractFolderEntity, ISystemFolderEntity
    {
        /// <summary>
        /// Ten named flags come first, then twenty numbered custom slots. Every field is a bool and
        /// starts false, so a newly built right grants nothing until a flag is set. The ORMField
        /// string, not the C# field name, is the column name, so renaming the field keeps the
        /// mapping while changing the string changes the column.
        /// </summary>
        [WritableValue, ORMField("can_view")]
        private bool canView;

        [WritableValue, ORMField("can_edit")]
        private bool canEdit;

        [WritableValue, ORMField("can_add")]
        private bool canAdd;

        [WritableValue, ORMField("can_delete")]
        private bool canDelete;

        [WritableValue, ORMField("can_administrate")]
        private bool canAdministrate;

        [WritableValue, ORMField("can_see_hidden")]
        private bool canSeeHidden;

        [WritableValue, ORMField("can_see_archived")]
        private bool canSeeArchived;

        [WritableValue, ORMField("can_view_browse_page")]
        private bool canViewBrowsePage;

        /// <summary>
        /// CanOpen and CanUse are kept apart from CanView, and nothing here derives one from
        /// another.
        /// </summary>
        [WritableValue, ORMField("can_open")]
        private bool canOpen;

        [WritableValue, ORMField("can_use")]
        private bool canUse;

        /// <summary>
        /// The custom slots have no meaning in this class. Each is only stored and serialized under
        /// its number, and field, column and property numbers match one to one from 1 to 20.
        /// </summary>
        [WritableValue, ORMField("custom_permission_1")]
        private bool customPermission1;

        [WritableValue, ORMField("custom_permission_2")]
        private bool customPermission2;

        [WritableValue, ORMField("custom_permission_3")]
        private bool customPermission3;

        [WritableValue, ORMField("custom_permission_4")]
        private bool customPermission4;

        [WritableValue, ORMField("custom_permission_5")]
        private bool customPermission5;

        [WritableValue, ORMField("custom_permission_6")]
        private bool customPermission6;

        [WritableValue, ORMField("custom_permission_7")]
        private bool customPermission7;

        [WritableValue, ORMField("custom_permission_8")]
        private bool customPermission8;

        [WritableValue, ORMField("custom_permission_9")]
        private bool customPermission9;

        [WritableValue, ORMField("custom_permission_10")]
        private bool customPermission10;

        [WritableValue, ORMField("custom_permission_11")]
        private bool customPermission11;

        [WritableValue, ORMField("custom_permission_12")]
        private bool customPermission12;

        [WritableValue, ORMField("custom_permission_13")]
        private bool customPermission13;

        [WritableValue, ORMField("custom_permission_14")]
        private bool customPermission14;

        [WritableValue, ORMField("custom_permission_15")]
        private bool customPermission15;

        [WritableValue, ORMField("custom_permission_16")]
        private bool customPermission16;

        [WritableValue, ORMField("custom_permission_17")]
        private bool customPermission17;

        [WritableValue, ORMField("custom_permission_18")]
        private bool customPermission18;

        [WritableValue, ORMField("custom_permission_19")]
        private bool customPermission19;

        /// <summary>
        /// The field list and the property list are kept in step by hand. A new slot needs both a
        /// field with its own ORMField column and a DataMember property over it.
        /// </summary>
        [WritableValue, ORMField("custom_permission_20")]
        private bool customPermission20;

        /// <summary>
        /// The setters do no validation and raise no change notice. For example, setting CanEdit to
        /// true while CanView stays false is stored exactly that way, so any rule that one right
        /// implies another lies outside this class.
        /// </summary>
        [DataMember]
        public bool CanView
        {
            get { return canView; }
            // The setter writes the same field that carries the ORMField mapping, so no copy can
            // drift between the serialized and mapped values.
            set { canView = value; }
        }

        [DataMember]
        public bool CanEdit
        {
            get { return canEdit; }
            set { canEdit = value; }
        }

        [DataMember]
        public bool CanAdd
        {
            get { return canAdd; }
            set { canAdd = value; }
        }

        [DataMember]
        public bool CanDelete
        {
            get { return canDelete; }
            set { canDelete = value; }
        }

        /// <summary>
        /// CanAdministrate is just another flag here. Setting it turns on no other flag, so a right
        /// with CanAdministrate true and CanView false keeps CanView false.
        /// </summary>
        [DataMember]
        public bool CanAdministrate
        {
            get { return canAdministrate; }
            set { canAdministrate = value; }
        }

        [DataMember]
        public bool CanSeeHidden
        {
            get { return canSeeHidden; }
            set { canSeeHidden = value; }
        }

        [DataMember]
        public bool CanSeeArchived
        {
            get { return canSeeArchived; }
            set { canSeeArchived = value; }
        }

        [DataMember]
        public bool CanViewBrowsePage
        {
            get { return canViewBrowsePage; }
            set { canViewBrowsePage = value; }
        }

        [DataMember]
        public bool CanOpen
        {
            get { return canOpen; }
            set { canOpen = value; }
        }

        [DataMember]
        public bool CanUse
        {
            get { return canUse; }
            set { canUse = value; }
        }

        /// <summary>
        /// DataMember without a Name uses the property name. The serialized names are therefore
        /// CustomPermission1 to CustomPermission20, which differ from the snake_case column names
        /// on the fields.
        /// </summary>
        [DataMember]
        public bool CustomPermission1
        {
            get { return customPermission1; }
            set { customPermission1 = value; }
        }

        [DataMember]
        public bool CustomPermission2
        {
            get { return customPermission2; }
            set { customPermission2 = value; }
        }

        [DataMember]
        public bool CustomPermission3
        {
            get { return customPermission3; }
            set { customPermission3 = value; }
        }

        [DataMember]
        public bool CustomPermission4
        {
            get { return customPermission4; }
            set { customPermission4 = value; }
        }

        [DataMember]
        public bool CustomPermission5
        {
            get { return customPermission5; }
            set { customPermission5 = value; }
        }

        [DataMember]
        public bool CustomPermission6
        {
            get { return customPermission6; }
            set { customPermission6 = value; }
        }

        [DataMember]
        public bool CustomPermission7
        {
            get { return customPermission7; }
            set { customPermission7 = value; }
        }

        [DataMember]
        public bool CustomPermission8
        {
            get { return customPermission8; }
            set { customPermission8 = value; }
        }

        [DataMember]
        public bool CustomPermission9
        {
            get { return customPermission9; }
            set { customPermission9 = value; }
        }

        [DataMember]
        public bool CustomPermission10
        {
            get { return customPermission10; }
            set { customPermission10 = value; }
        }

        [DataMember]
        public bool CustomPermission11
        {
            get { return customPermission11; }
            set { customPermission11 = value; }
        }

        [DataMember]
        public bool CustomPermission12
        {
            get { return customPermission12; }
            set { customPermission12 = value; }
        }

        [DataMember]
        public bool CustomPermission13
        {
            get { return customPermission13; }
            set { customPermission13 = value; }
        }

        [DataMember]
        public bool CustomPermission14
        {
            get { return customPermission14; }
            set { customPermission14 = value; }
        }

        [DataMember]
        public bool CustomPermission15
        {
            get { return customPermission15; }
            set { customPermission15 = value; }
        }

        [DataMember]
        public bool CustomPermission16
        {
            get { return customPermission16; }
            set { customPermission16 = value; }
        }

        [DataMember]
        public bool CustomPermission17
        {
            get { return customPermission17; }
            set { customPermission17 = value; }
        }

        [DataMember]
        public bool CustomPermission18
        {
            get { return customPermission18; }
            set { customPermission18 = value; }
        }

        [DataMember]
        public bool CustomPermission19
        {
            get { return customPermission19; }
            set { customPermission19 = value; }
        }

        /// <summary>
        /// CustomPermission20 is the last slot in both the serialized contract and the mapped
        /// columns, so there is no place for a twenty-first custom permission.
        /// </summary>
        [DataMember]
        public bool CustomPermission20
        {
            get { return customPermission20; }
            // As with every other flag, the value passes straight into the field with no check or
            // side effect.
            set { customPermission20 = value; }
        }
    }
}
