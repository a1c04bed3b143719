/*
 * Describes a folder-backed entity type at design time and adds a way to reach that entity's
 * extension folder. The constructor picks the code-generation template, and the properties expose
 * a default superclass, a tree name and two flags. GetActions takes the base actions and then
 * looks up the extension record for this type's full name. If that record is missing, it creates
 * one through the folder service and fetches it again. It then appends a navigate action that
 * points at the record's EntityId.
 */
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    [Design.Properties.CategoryClassification(0, new string[1] { "Definition" })]
    [ORMEntity]
    [Design.Properties.CategoryClassification(3, new string[1] { "Actions" })]
    [Design.Properties.CategoryClassification(4, new string[1] { "Steps" })]
    [Design.Properties.CategoryClassification(5, new string[1] { "Service" })]
    [Design.ConfigurationStorage.Attributes.Writable]
    [ServiceLayer.Utilities.Exportable]
    public class FolderEntityDataStructure : EntityDataStructure
    {
        // Stored through the ORM and the configuration writer, and reached only through
        // NeverIndex.
        [ORMField]
        [Design.ConfigurationStorage.Attributes.WritableValue]
        private bool neverIndex = false;

        public FolderEntityDataStructure() : base()
        {
            // Assigned after base() runs, so this template replaces any template the base
            // constructor set.
            this.TemplateForType = "TorveNor.Utilities.CodeGeneration.Templates.AbstractDefinedEntityDataStructure.vm";
        }

        [Design.Properties.PropertyHidden]
        public override Type DefaultSuperClass
        {
            get { return typeof(AbstractDefinedFolderEntity); }
        }

        [Design.Properties.PropertyHidden]
        public override string TreeName
        {
            get { return "Entities"; }
        }

        public override string GetEntityShortName()
        {
            return "Entity Data Structure";
        }

        [Design.Properties.PropertyHidden]
        [Design.Properties.PropertyClassification(new string[] { "Service" }, "Generate Entity Service",0)]
        [DataMember]
        public bool GenerateEntityService
        {
            // Has no storage of its own and reads and writes the inherited
            // GenerateEntityServiceFor.
            get { return this.GenerateEntityServiceFor; }
            set { this.GenerateEntityServiceFor = value; }
        }

        [Design.Properties.PropertyClassification(new string[] { "Advanced" }, "Do Not Index", 101)]
        [Design.Properties.PropertyHiddenByValue("IsAddMode", false, true)]
        public bool NeverIndex
        {
            get { return neverIndex; }
            set { this.neverIndex = value; }
        }

        public override ServiceLayer.Actions.BaseActionType[] GetActions(ServiceLayer.Utilities.AbstractUserContext userContext, ServiceLayer.Actions.EntityActionType[] types)
        {
            // Copies the base actions into a list so the folder action is added after them.
            List<ServiceLayer.Actions.BaseActionType> result = new List<ServiceLayer.Actions.BaseActionType>(base.GetActions(userContext, types));

            ORM<EntityActions.EntityActionsFolderExtention> orm = new ORM<EntityActions.EntityActionsFolderExtention>();

            // Matches on type_name equal to DataTypeFullName and takes the first result, or null
            // if there is none.
            EntityActions.EntityActionsFolderExtention folderExtension = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("type_name", QueryMatchType.Equals, this.DataTypeFullName) }, false, false).FirstOrDefault();

            if (folderExtension == null)
            {
                EntityActions.EntityActionsFolderExtention extension = new Design.EntityActions.EntityActionsFolderExtention();
                extension.TypeName = this.DataTypeFullName;
                // Creates the folder under "SYSTEM/ENTITIES", but the result of Create is not
                // used.
                EntityActions.EntityActionsFolderService.Instance.Create(userContext,
                    this.DataTypeFullName,
                    "",
                    "SYSTEM/ENTITIES",
                    extension);

                // Repeats the same query so the stored record, with its EntityId, is the one used.
                folderExtension = orm.Fetch(new WhereCondition[] { new FieldWhereCondition("type_name", QueryMatchType.Equals, this.DataTypeFullName) }, false, false).FirstOrDefault();
            }
            // If the record is still not found, only the base actions are returned.
            if (folderExtension != null)
                result.Add(new ServiceLayer.Actions.Common.NavigateToFolderAction("Go to Extension Folder", "Goto Extension Folder", null, folderExtension.EntityId));

            return result.ToArray();
        }
    }
}
