/*
 * Stores, for one entity type, which tags are always shown and which tags are allowed but hidden.
 * The TypeList property builds a sorted map from short type names to full type names. The TypeName
 * setter uses that map to fill FullTypeName, so FullTypeName changes only if TypeList has been
 * read on the same instance first. BeforeSave sets the display name, rejects a second restriction
 * for the same full type name, and registers every listed tag through TaggingService. Both tag
 * lists are stored as one pipe-joined text field and split back into arrays when read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Actions;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Administration;

namespace TorveNor.ServiceLayer.Services.Tagging
{
    [ORMEntity]
    [DataContract]
    [ValidationRules]
    [Exportable]
    [Writable]
    public class TagTypeRestrictions : AbstractFolderEntity, IManualArchiveEntity, IArchivedEntity, ILogicalDeleteEntity
    {
        /// <summary>
        /// The primary key of the type restriction
        /// </summary>
        [ORMPrimaryKeyField]
        [WritableValue]
        private string tagRestrictionId;

        /// <summary>
        /// Name and description are hidden from editors because BeforeSave and the TypeName setter
        /// set EntityName from the type name.
        /// </summary>
        [PropertyHidden]
        public override string EntityName { get { return base.EntityName; } set { base.EntityName = value; } }

        [PropertyHidden]
        public override string EntityDescription { get { return base.EntityDescription; } set { base.EntityDescription = value; } }

        [DataMember]
        [PropertyHidden(false)]
        public string TagRestrictionId
        {
            get { return tagRestrictionId; }
            set { tagRestrictionId = value; }
        }

        [ORMField]
        [WritableValue]
        private string typeName;

        [DataMember]
        [PropertyClassification(0, "Type Name", new string[] { "Tag Restriction Info" })]
        [SelectStringEditor("TypeList", SelectStringEditorType.DropdownList, useAutoSubmit:true)]
        [RequiredProperty("Type Name cannot be empty")]
        public string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                // Each assignment also refreshes FullTypeName from the lookup map and rebuilds
                // EntityName; for example, setting "Foo" gives "Tag Restriction: Foo".
                typeName = value;
                SetTypeFullName(typeName);
                EntityName = "Tag Restriction: " + typeName;
            }
        }

        [ORMField]
        [WritableValue]
        private string fullTypeName;

        [DataMember]
        [PropertyHidden]
        public string FullTypeName
        {
            get
            {
                return fullTypeName;
            }
            set
            {
                fullTypeName = value;
            }
        }

        /// <summary>
        /// Caches the result of ConstructTypesList; it stays null until TypeList is first read.
        /// </summary>
        private string[] typeList;

        // For TypeName property editor
        private SortedDictionary<string, string> typeNames = new SortedDictionary<string, string>();

        [PropertyHidden(true)]
        [ExcludeInDescription]
        public string[] TypeList
        {
            get
            {
                // An empty cached array counts as no cache, so the type scan runs again on each
                // read until it finds at least one type.
                if (typeList == null || typeList.Length == 0)
                {
                    return typeList = ConstructTypesList();
                }
                else
                {
                    return typeList;
                }
            }
        }

        /// <summary>
        /// Scans public ORM entity types first and extension data types second, skipping any short
        /// name already in the map, so when two types share a short name the first one found keeps
        /// the entry.
        /// </summary>
        private string[] ConstructTypesList()
        {
            List<Type> baseORMTypes = new List<Type>(TypeUtilities.FindAllPublicTypes(typeof(BaseORMEntity), true));
            baseORMTypes.ForEach(t =>
            {
                if(t != null && !typeNames.ContainsKey(t.Name))
                {
                    typeNames.Add(t.Name, t.FullName);
                }
            });

            List<Type> typeExtensions = new List<Type>(TypeUtilities.FindAllPublicTypes(typeof(AbstractEntityExtensionData), true));
            typeExtensions.ForEach(t =>
            {
                if (t != null && !typeNames.ContainsKey(t.Name))
                {
                    // An extension type with ExtensionForTypeAttribute is keyed with the extended
                    // type's name in brackets; for example, extension "NotesData" for entity
                    // "Invoice" is keyed "NotesData [Invoice]".
                    if(ExtensionForTypeAttribute.Of(t) != null)
                    {
                        Type extendedEntityType = ExtensionForTypeAttribute.Of(t).EntityType;
                        typeNames.Add(String.Format("{0} [{1}]", t.Name, extendedEntityType.Name), t.FullName);
                    }
                    else
                    {
                        typeNames.Add(t.Name, t.FullName);
                    }
                    
                }
            });

            // The keys come back in the SortedDictionary's order and feed the TypeName dropdown
            // editor.
            return typeNames.Keys.ToArray();
        }

        private void SetTypeFullName(string shortTypeName)
        {
            // this could be because of serialization
            if (shortTypeName == null)
            {
                return;
            }
            // A name not in the map leaves FullTypeName unchanged, and so does every name when
            // TypeList was never read.
            if (typeNames != null && typeNames.ContainsKey(shortTypeName))
            {
                FullTypeName = typeNames[shortTypeName];
            }
        }

        public override string ToString()
        {
            // A null or empty type name is shown as "Undefined".
            if(!String.IsNullOrEmpty(typeName))
            {
                return typeName; 
            }
            else
            {
                return "Undefined";
            }
        }
        /// <summary>
        /// The tags that should Always Be Visible if available
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string visibleTags;

        [PropertyClassification(1, "Visible Tags", new string[] { "Tag Restriction Info" })]
        public string[] VisibleTags
        {
            get
            {
                // Null storage reads as an empty array, so callers never get null; for example, a
                // stored "red|blue" reads back as {"red", "blue"}.
                if (visibleTags != null)
                {
                    return visibleTags.Split('|');
                }
                else
                {
                    return new string[] { };
                }
            }
            set
            {
                // Because the tags are joined with '|', a tag that contains '|' reads back as
                // separate tags.
                visibleTags = value == null ? null : String.Join("|", value);
            }
        }

        /// <summary>
        /// The tags that should be available even though they are not set as "Visible" tags
        /// </summary>
        [ORMField(typeof(TextFieldConverter))]
        [WritableValue]
        private string allowedNotVisibleTags;

        [PropertyClassification(2, "Allowed Tags Not Visible", new string[] { "Tag Restriction Info" })]
        public string[] AllowedNotVisibleTags
        {
            get
            {
                if (allowedNotVisibleTags != null)
                {
                    return allowedNotVisibleTags.Split('|');
                }
                else
                {
                    return new string[] { };
                }
            }
            set
            {
                // Uses the same pipe encoding as VisibleTags.
                allowedNotVisibleTags = value == null ? null : String.Join("|", value);
            }
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // As in TagList, the account comes from the context holder, and portal administrators
            // skip the folder check.
            Account acc = UserContextHolder.GetCurrent().GetAccount();
            bool portaladmin = acc.GetUserRights<PortalAdministratorModuleRight>() != null;

            List<BaseActionType> actions = new List<BaseActionType>();
            // Both the delete action and the edit action depend on CanDelete for the fixed folder;
            // there is no separate edit check.
            if (portaladmin || FolderPermissionHelper.VerifyAccountPermission("4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4", acc, FolderPermission.CanDelete))
            {
                actions.Add(new ConfirmAction("Delete Tag Restriction", "Deletes tag", new InvokeServiceMethod(DeleteTagAction), "Delete Tag Restriction", "Are you sure you want to delete the '" + this.EntityName + "' tag? It will remove the tag from all associated objects.", "Yes", "No"));
                actions.Add(new EditObjectAction(typeof(TagList), "Edit Tag Restriction", "Edits a Tag", null, "Edit Tag Restriction", this, UpdateTag) { OkActionName = "SAVE", CancelActionName = null });
            }
            
            return actions.ToArray();
        }

        private void UpdateTag(AbstractUserContext userContext, object obj)
        {
            TagTypeRestrictions fileObj = (TagTypeRestrictions)obj;
            // Stores the edited object handed back by the edit action, not this instance.
            fileObj.Store();
        }

        private void DeleteTagAction(AbstractUserContext usercontext, string entityid)
        {
            this.Delete();
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            if (string.IsNullOrEmpty(EntityFolderID))
            {
                EntityFolderID = "4F1EBEEE-8FEB-4544-8671-61C0CFFED0C4";
            }

            // EntityName is rebuilt on every save, so a name set anywhere else is overwritten.
            EntityName = "Tag Restriction: " + typeName;

            // Finds the first cached restriction with the same FullTypeName; that match can be
            // this record itself, which the ID comparison below lets through.
            TagTypeRestrictions dupRestriction = EntityCache<TagTypeRestrictions>.GetCache().AllEntities.FirstOrDefault(restiction => this.FullTypeName == restiction.FullTypeName);

            if (dupRestriction != null && dupRestriction?.TagRestrictionId != TagRestrictionId)
            {
                throw new BusinessRuleException("Cannot add duplicate type restriction.  Please edit existing restriction.");
            }

            // Tags are registered only after the duplicate check has passed, so a rejected save
            // registers none; each tag is added under a SystemUserContext, not under the caller's
            // context.
            if (VisibleTags != null)
            {
                foreach(string visibleTag in VisibleTags)
                {
                    TaggingService.Instance.AddTagList(new SystemUserContext(), visibleTag);
                }
            }

            if(AllowedNotVisibleTags != null)
            {
                foreach (string allowedNotVisibleTags in AllowedNotVisibleTags)
                {
                    TaggingService.Instance.AddTagList(new SystemUserContext(), allowedNotVisibleTags);
                }
            }
        }
    }
}
