/*
 * Models a wizard that deep-copies a designer project folder, together with the rules that check
 * its settings. CopyContextProvider builds one composite editor. It holds one DeepCopyEditData
 * page for the name, target and exclusions, plus one DeepCopyTypeDef page for each type defined in
 * the source folder. When editing completes, DoDeepCopy reads those same page objects back from
 * the sender. It turns them into a rename map and a list of excluded entity IDs and passes them to
 * FlowUtilitiesCore.DeepCopyDesignerProject. It then announces the new folder and navigates the
 * current session to it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using System.Windows;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Properties.Attributes;
using TorveNor;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;

namespace CustomSteps
{
    /// <summary>
    /// Settings object shown on the "Project Copy Setup" page; the PropertyClassification numbers
    /// set display order and the BooleanPropertyHidden attributes tie each field's visibility to
    /// CopyToRoot, AllowExclude or SelectItems.
    /// </summary>
    [ValidationRules]
    class DeepCopyEditData
    {
       /// <summary>
       /// Source folder ID; it is fixed at construction and is also the folder whose entity headers
       /// feed the exclusion list.
       /// </summary>
       private string fromFolderId;
       private string folderId;
       private readonly bool _allowExclude;
       private string newName;
       private string[] excludeItems;
       private bool copyToRoot;
       private EntityHeaderData[] allECache; // this is just a cache of all the entity headers that we need to be excluded or included.
       /// <summary>
       /// newParentId is stored as the initial FolderId; exclusion is only offered when
       /// allowExclude is true.
       /// </summary>
       public DeepCopyEditData(string fromFolderId, string newParentId, bool allowExclude = false)
        {
            this.fromFolderId = fromFolderId;
            this.folderId = newParentId;
            this._allowExclude = allowExclude;
            
        }
       private bool selectItems;
  
        [PropertyHidden]
        public string FromFolderId
        {
            get
            {
                return this.fromFolderId;
            }
        }

        [PropertyClassification(2, "Copy To Root", new string[] { "Setup" })]
        public bool CopyToRoot
        {
            get { return copyToRoot; }
            set { copyToRoot = value; }
        }

        [BooleanPropertyHidden("CopyToRoot", true)]
        [PropertyClassification(3, "New Parent Folder", new string[] {"Setup"})]
        [FolderPickerEditor]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public string FolderId
        {
            // Returns null whenever CopyToRoot is set, but keeps the stored folderId, so clearing
            // CopyToRoot brings the earlier choice back.
            get
            {
                if(CopyToRoot)
                    return null;
                
                return folderId;
            }
            set
            {
                folderId = value;
            }
        }

        [PropertyClassification(1, "New Name", new string [] {"Setup"})]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule]
        public string NewName
        {
            get { return newName; }
            set { newName = value; }
        }

        [PropertyHidden]
    private EntityHeaderData[] AllEntities
        {
            // Loads the source folder's entity headers once, keeps only those whose
            // IncludeInDeepCopy is true, and caches them for this object's lifetime, so later
            // changes to the folder are not seen.
            get
            {
                if (allECache != null)
                    return allECache;

                EntityHeaderData[] ret = new DynamicORM().Fetch(typeof(EntityHeaderData), new WhereCondition[] { new FieldWhereCondition("entity_folder_id",
                                                              QueryMatchType.Equals, fromFolderId) }, false, false, false) as EntityHeaderData[];

                allECache = ret.Where(e => e.IncludeInDeepCopy()).ToArray();

                return allECache;
            }
        }

        [PropertyHidden]
        public string[] AllEntitiesNames
        {
            get
            {
                // Supplies the choices for the ExcludeItems checkbox list, in the same order as
                // the cached headers.
                return AllEntities.Select(AllEntities => AllEntities.EntityName).ToArray();
            }
        }

        [PropertyHidden]
       public bool AllowExclude
        {
            get
            {
                return _allowExclude;
            }
        }

        [BooleanPropertyHidden("AllowExclude", false)]
        [PropertyClassification(4, "Select Entities To Exclude", new string[] { "Setup" })]
        public bool SelectItems
        {
            get { return selectItems; }
            set { selectItems = value; }
        }

        /// <summary>
        /// Maps the checked entity names back to IDs. If SelectItems is off, it returns an empty
        /// array even when ExcludeItems still holds names. Each name takes the ID of the first
        /// header with that name, and names with no match are dropped. For example, checked names
        /// {"A","Z"} against headers A(id 7) and B(id 9) give {"7"}.
        /// </summary>
        public string[] GetExcludedIds()
        {
            if (!SelectItems)
                return new string[0];

            EntityHeaderData[] ret = AllEntities;

            List<string> toRet = new List<string>();

            if (ExcludeItems != null)
                foreach (string item in ExcludeItems)
                {
                    EntityHeaderData selected = ret.FirstOrDefault(ane => ane.EntityName == item);
                    if (selected != null)
                        toRet.Add(selected.Id);
                }

            return toRet.ToArray();
        }
        [CheckboxListEditor("AllEntitiesNames")]
        [PropertyClassification(5, "Exclude Items", new string[] {"Setup"})]
        [BooleanPropertyHidden("SelectItems", false)]

        public string[] ExcludeItems
        {
            get
            {
                return excludeItems;
            }
            set
            {
                excludeItems = value;
            }
        }
    }
    /// <summary>
    /// Per-type page that decides whether a copied type keeps its name or is renamed; it also
    /// supplies its own validation issues.
    /// </summary>
    [ValidationRules]
    class DeepCopyTypeDef : IValidationSource
    {
        private string oldName;
        private readonly bool _forceTypeChange;
        private string changeNameTo;
        private bool useExistingType = true;

        /// <summary>
        /// When a type change is forced, UseExistingType starts false. ChangeNameTo starts equal to
        /// oldName, so validation reports "Type name must be different" until the user edits it.
        /// </summary>
        public DeepCopyTypeDef(string oldName, bool forceTypeChange)
        {
            this.oldName = oldName;
            this._forceTypeChange = forceTypeChange;
            if (forceTypeChange) useExistingType = false;
            changeNameTo = oldName;
        }
        [PropertyHidden]
        public bool ForceTypeChange
        {
            get
            {
            return _forceTypeChange;

            }
        }
       
        [ReadonlyEditor]
        [PropertyHidden]
        public string OldName
        {
            get { return oldName; }
            set { oldName = value; }
        }
        [BooleanPropertyHidden("ForceTypeChange", true)]
        [PropertyClassification(1, "Use Existing Type", new string[] {"Setup"})]
        public bool UseExistingType
        {
            get { return useExistingType; }
            set { useExistingType = value; }
        }
        [BooleanPropertyHidden("UseExistingType", true)]
        [PropertyClassification(1, "Change Name To", new string[] { "Setup" })]
        public string ChangeNameTo
        {
            get { return changeNameTo; }
            set { changeNameTo = value; }
        }
        /// <summary>
        /// No checks run while the existing type is kept. Otherwise a blank name gives a single
        /// issue, and a non-blank name is put through every later check, so several issues can
        /// appear together. For example, "NewType" fails only the namespace check because it has no
        /// dot.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if (this.UseExistingType)
                return new ValidationIssue[0];
            List<ValidationIssue> ret = new List<ValidationIssue>();
            if(string.IsNullOrWhiteSpace(this.ChangeNameTo))
                ret.Add(new ValidationIssue(this, "Must be specified", "", BreakLevel.Fatal, "ChangeNameTo"));
            else
            {
                if (this.OldName == changeNameTo)
                    ret.Add(new ValidationIssue(this, "Type name must be different", "",
                        BreakLevel.Fatal, "ChangeNameTo"));
                if(!this.ChangeNameTo.Contains("."))
                    ret.Add(new ValidationIssue(this, "Must have both namespace and typename.  ie:  MyTypes.NewType", "", BreakLevel.Fatal, "ChangeNameTo"));
                if(this.ChangeNameTo.Contains(" "))
                    ret.Add(new ValidationIssue(this, "Type name cannot contain a space", "", BreakLevel.Fatal, "ChangeNameTo"));
                // Dots are removed before the character check so that the namespace separators
                // themselves are not reported as invalid.
                string testReplace = this.changeNameTo.Replace(".", "");
                if (!StringUtils.StripInvalidCharactersFromVariableName(testReplace).Equals(testReplace))
                    ret.Add(new ValidationIssue(this, "Type name has invalid characters in it", "", BreakLevel.Fatal, "ChangeNameTo"));
            }

            return ret.ToArray();

        }
    }
    /// <summary>
    /// Composite editor whose child providers are the page objects that DoDeepCopy later reads
    /// back.
    /// </summary>
    public class CopyContextProvider : CompositeContextProvider
    {
        public CopyContextProvider(Folder folder, string targetFolderId, bool forcePropertyChange, bool allowExclude = false)
        {
            // With no explicit target, the new parent defaults to the source folder's
            // EntityFolderID.
            this.AddProvider("Project Copy Setup", new ReflectionContextProvider(new DeepCopyEditData(folder.FolderID, targetFolderId ?? folder.EntityFolderID, allowExclude)));

            var allTypes = FlowUtilitiesCore.GetAllDefinedTypes(folder.FolderID);

            // One type page is added for each type name returned for the source folder, each
            // titled "Type Setup - " followed by the type name.
            foreach (string type in allTypes)
                this.AddProvider("Type Setup - " + type, new ReflectionContextProvider(new DeepCopyTypeDef(type, forcePropertyChange)));
            
        }

        /// <summary>
        /// Meant to handle edit completion; a cancelled edit, or a sender that is not a composite,
        /// ends without copying.
        /// </summary>
        public void DoDeepCopy(IContextProvider sender, ContextProviderEditCompleteEventArgs args)
        {
            if (args.Result == EditCompleteType.Canceled)
                return;

            CompositeContextProvider providers = sender as CompositeContextProvider;

            if (providers == null)
                return;
            // Relies on the DeepCopyEditData page that the constructor adds; without one, the
            // Target access throws.
            DeepCopyEditData editData = (providers.GetProviders().FirstOrDefault(p => p is ReflectionContextProvider && ((p as ReflectionContextProvider).Target is DeepCopyEditData)) as ReflectionContextProvider).Target as DeepCopyEditData;

            // Holds only the types set to rename with a non-blank new name, keyed by old name, so
            // kept types pass through unchanged.
            Dictionary<string, string> typeNamesChanges = new Dictionary<string, string>();
            foreach(ReflectionContextProvider provider in providers.GetProviders().OfType<ReflectionContextProvider>())
            {
                if (provider.Target is DeepCopyTypeDef)
                {
                    DeepCopyTypeDef def = provider.Target as DeepCopyTypeDef;
                    if (!def.UseExistingType)
                    {
                        if (!String.IsNullOrWhiteSpace(def.ChangeNameTo))
                            typeNamesChanges[def.OldName] = def.ChangeNameTo;
                    }
                }
            }
            // The return value is used as the new folder's ID in both the event and the navigation
            // below.
            String ret = TorveNor.Design.Flow.FlowUtilitiesCore.DeepCopyDesignerProject(editData.FromFolderId, editData.NewName, editData.FolderId, typeNamesChanges, editData.GetExcludedIds());
          
            // The folder-added event goes to the account of the root user context and is flagged
            // as changing the tree structure.
            ClientEventsService.SendEvent(UserContextHolder.GetRootUserContext().GetAccount().AccountID, FolderMessage.FolderChangeEventId, new FolderAddedMessage() { FolderId = ret, ParentFolderId = editData.FromFolderId, TreeStructureImpact = true });
            // and we want to navigate current user to that folder
            NavigateCurrentSession.NavigateToFolder(ret, null);
        }
    }
}
