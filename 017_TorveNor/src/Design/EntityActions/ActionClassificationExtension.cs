/*
 * Stores, per ElementRegistration, how a user-defined action is classified and shown: its name,
 * category, order and display type. It also records which folder permissions a user must hold to
 * see it and in which entity states it is valid. Each setting is a private field persisted through
 * the ORM into "action_classification" and exposed through a matching property. The property
 * editor groups and orders these properties by their PropertyClassification. IsUserSettable is
 * fixed to false.
 */
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.EntityActions
{
    /// <summary>
    /// The ExtensionForType attribute attaches this data to ElementRegistration entities, and the
    /// ORMEntity attribute maps it to the "action_classification" table.
    /// </summary>
    [ExtensionForType(typeof(ElementRegistration))]
    [ORMEntity("action_classification")]
    [DataContract]
    [Writable]
    public class ActionClassificationExtension : AbstractEntityExtensionData, IUserDefinedActionData, IValidInStates
    {
        [WritableValue] // making it writable so it can be left back at default all false values when submitting context
        [ORMField()]
        private string actionName;

        /// <summary>
        /// Starts at -1 rather than 0. A record whose order was never assigned therefore keeps -1,
        /// both when stored and when read back.
        /// </summary>
        [WritableValue]
        [ORMField("action_order")]
        private int order = -1;

        [WritableValue]
        [ORMField()]
        private string categoryName;

        [WritableValue]
        [ORMField()]
        private ActionDisplayType displayType;

        [WritableValue]
        [ORMField()]
        private bool canAdd;

        [WritableValue]
        [ORMField()]
        private bool canDelete;

        [WritableValue]
        [ORMField()]
        private bool canView;

        [WritableValue]
        [ORMField()]
        private bool canEdit;

        [WritableValue]
        [ORMField()]
        private bool canAdministrate;

        [WritableValue]
        [ORMField()]
        private bool canSeeHidden;

        [WritableValue]
        [ORMField()]
        private bool canSeeArchived;

        [WritableValue]
        [ORMField()]
        private bool canViewBrowsePage;

        [WritableValue]
        [ORMField()]
        private bool canOpen;

        [WritableValue]
        [ORMField()]
        private bool canUse;

        [WritableValue]
        [ORMField()]
        private bool isDefaultGridAction;

        [WritableValue]
        [ORMField()]
        private bool showLoadingIndicatorOutsideDialog;

        /// <summary>
        /// The ORMXmlSerializedFieldConverter lets the whole array be stored through one ORM field
        /// instead of one field per state.
        /// </summary>
        [WritableValue]
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private string[] validInStates;

        /// <summary>
        /// A plain pass-through to validInStates. The category and label come from the
        /// classification attribute, and the array is not checked or copied here.
        /// </summary>
        [PropertyClassification(new string[] { "Valid In States" }, "Is Valid Only In Entity State", 1)]
        [DataMember]
        public string[] ValidInStates
        {
            get { return validInStates; }
            set { validInStates = value; }
        }

        #region Required Permissions

        /// <summary>
        /// Each permission property in this region maps a "Required" flag onto the field with the
        /// same base name. The last classification argument sets the editor position, which differs
        /// from declaration order: Use 0, Open 1, View 2, Edit 3, Add 4, Delete 5, Administrate 6,
        /// SeeHidden 7, SeeArchived 8, ViewBrowsePage 9.
        /// </summary>
        [PropertyClassification(new string[] { "Permission For Actions" }, 4)]
        [DataMember]
        public bool CanAddRequired
        {
            get { return canAdd; }
            set { canAdd = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 5)]
        [DataMember]
        public bool CanDeleteRequired
        {
            get { return canDelete; }
            set { canDelete = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 2)]
        [DataMember]
        public bool CanViewRequired
        {
            get { return canView; }
            set { canView = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 3)]
        [DataMember]
        public bool CanEditRequired
        {
            get { return canEdit; }
            set { canEdit = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 6)]
        [DataMember]
        public bool CanAdministrateRequired
        {
            get { return canAdministrate; }
            set { canAdministrate = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 7)]
        [DataMember]
        public bool CanSeeHiddenRequired
        {
            get { return canSeeHidden; }
            set { canSeeHidden = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 8)]
        [DataMember]
        public bool CanSeeArchivedRequired
        {
            get { return canSeeArchived; }
            set { canSeeArchived = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 9)]
        [DataMember]
        public bool CanViewBrowsePageRequired
        {
            get { return canViewBrowsePage; }
            set { canViewBrowsePage = value; }
        }

        /// <summary>
        /// Shown at position 1, just after CanUseRequired, even though it is declared near the end
        /// of the region.
        /// </summary>
        [PropertyClassification(new string[] { "Permission For Actions" }, 1)]
        [DataMember]
        public bool CanOpenRequired
        {
            get { return canOpen; }
            set { canOpen = value; }
        }

        [PropertyClassification(new string[] { "Permission For Actions" }, 0)]
        [DataMember]
        public bool CanUseRequired
        {
            get { return canUse; }
            set { canUse = value; }
        }
        #endregion

        #region General Classification

        /// <summary>
        /// The EmptyStringRule attribute on this property ties an empty-string rule to the action
        /// name, alongside the classification attribute.
        /// </summary>
        [PropertyClassification(new string[] { "Action Classification" }, "Action Name", 0)]
        [DataMember]
        [EmptyStringRule]
        public string ActionName
        {
            get
            {
                // This getter has a side effect. The first read that finds the name null or empty
                // while an entity is attached copies that entity's EntityName into the field, so a
                // later save stores it. If the entity is renamed afterwards, the stored name does
                // not follow.
                if (String.IsNullOrEmpty(actionName) && this.GetEntity() != null)
                {
                    actionName = this.GetEntity().EntityName;
                }
                return actionName;
            }
            set { actionName = value; }
        }

        [PropertyClassification(new string[] { "Action Classification" }, "Category Name", 1)]
        [DataMember]
        public string CategoryName
        {
            get { return categoryName; }
            set { categoryName = value; }
        }

        /// <summary>
        /// Exposes the raw order value, including the -1 it starts with when never set.
        /// </summary>
        [PropertyClassification(new string[] { "Action Classification" }, 2)]
        [DataMember]
        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        [PropertyClassification(new string[] { "Action Classification" }, "Display Type", 3)]
        [DataMember]
        public ActionDisplayType DisplayType
        {
            get { return displayType; }
            set { displayType = value; }
        }

        [PropertyClassification(new string[] { "Action Classification" }, "Is Default Grid Action", 4)]
        [DataMember]
        public bool IsDefaultGridAction
        {
            get { return isDefaultGridAction; }
            set { isDefaultGridAction = value; }
        }
        [PropertyClassification(new string[] { "Action Classification" }, "Show Loading Indicator Outside Dialog", 5)]
        [DataMember]
        public bool ShowLoadingIndicatorOutsideDialog
        {
            get { return showLoadingIndicatorOutsideDialog; }
            set { showLoadingIndicatorOutsideDialog = value; }
        }

        /// <summary>
        /// Overrides the base member to report false for every instance of this extension.
        /// </summary>
        public override bool IsUserSettable
        {
            get { return false; }
        }

        #endregion

    }
}
