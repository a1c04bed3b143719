/*
 * Stores named flow constants as folder entities and serves them to flows by name or dotted path.
 * Each constant keeps its value in one string field, and the typed properties parse that string on
 * every read. The static members build the list of enabled constants from the entity cache: a
 * once-per-process purge of duplicates, then a name-based merge with the array last given to
 * SetExtraConstants. Grouping that list by list name yields the data descriptions and the roots
 * passed to Flow.SetConstantRoots. Saves enforce a default folder and unique names, and on a
 * started control instance, saves and deletes push constants to all started instances.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.validation.Rules;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.PeerCache;

namespace TorveNor.Design.Flow.SystemConstants
{
    [ORMEntity]
    [Exportable]
    [Writable]
    public class FlowConstant : AbstractFolderEntity, IValidationSource
    {
        public const string FlowConstantsDefintionId = "TorveNor.Design.Flow.FlowSystemConstants";

        static readonly Log log = new Log(typeof(FlowConstant));

        [WritableValue]
        [ORMPrimaryKeyField]
        private string flowConstantId = null;

        [WritableValue]
        [ORMField(typeof(TextFieldConverter))]
        private string constantValue = null;

        [WritableValue]
        [ORMField]
        private ConstantTypeEnum constantType;

        [WritableValue]
        [ORMField]
        private bool maskValue = false;

        [WritableValue]
        [ORMField]
        private string constantListName = null;

        [WritableValue]
        [ORMField]
        private string constantListCategoryName = null;

        /// <summary>
        /// Shared by every instance. It is set to true before the purge in GetAllConstants runs, so
        /// the purge happens at most once until ForceDuplicatesCheck clears it.
        /// </summary>
        private static bool checkedDuplicates = false;

        /// <summary>
        /// Constants supplied through SetExtraConstants, merged by name into every GetAllConstants
        /// result while this is non-null.
        /// </summary>
        private static FlowConstant[] extra;

        [PropertyClassification(new string[] { "Configuration" }, "Flow Constant Name", 0)]
        [EmptyStringRule]
        public override string EntityName { get => base.EntityName; set => base.EntityName = value; }

        [PropertyClassification(new string[] { "Configuration" }, "Flow Constant Description", 1)]
        [LongTextPropertyEditor]
        public override string EntityDescription { get => base.EntityDescription; set => base.EntityDescription = value; }

        [PropertyHidden]
        public string FlowConstantId { get => this.flowConstantId; set => this.flowConstantId = value; }

        [PropertyClassification(new string[] { "Value" }, "Flow Constant Type", 2)]
        public ConstantTypeEnum ConstantType
        {
            get
            {
                // A masked constant always reports maskedString, whatever the stored constantType
                // field holds.
                if (this.maskValue) return ConstantTypeEnum.maskedString;
                return this.constantType;
            }

            set
            {
                // While the mask flag is on, only maskedString is accepted, so a password constant
                // cannot be turned into a visible type.
                if (this.maskValue && value != ConstantTypeEnum.maskedString)
                    throw new BusinessRuleException("You cannot change the type of a masked/password text constant");
                this.constantType = value;
            }
        }

        [PropertyHidden]
        public bool MaskValue
        {
            get => this.maskValue;
            set
            {
                // The flag is assigned before the type so that the guard in the ConstantType
                // setter sees the new flag value.
                this.maskValue = value;
                this.ConstantType = ConstantTypeEnum.maskedString;
            }
        }


        [PropertyClassification(new string[] { "Value" }, "Bool Value", 3)]
        [PropertyHiddenByValue("ConstantType", ConstantTypeEnum.boolValue)]
        [ExcludeInDescription]
        public bool BoolConstant
        {
            get
            {
                // This reads the raw constantType field, not ConstantType, and any other type
                // reads as false. Empty text is false, and text that Boolean.Parse rejects (for
                // example "yes") logs a warning and also yields false.
                if (this.constantType != ConstantTypeEnum.boolValue) return false;
                try
                {
                    return !String.IsNullOrEmpty(this.constantValue) && Boolean.Parse(this.constantValue);
                }
                catch
                {
                    new Log("Flow Engine").Warn("System Constants: could not parse " + this.EntityName + " - " + this.constantValue + " as bool");
                    return false;
                }
            }
            set { this.constantValue = value.ToString(); }
        }

        [PropertyClassification(new string[] { "Value" }, "Int Value", 3)]
        [PropertyHiddenByValue("ConstantType", ConstantTypeEnum.intValue)]
        [ExcludeInDescription]
        public int IntConstant
        {
            get
            {
                // Any other type gives 0. Empty text gives -1, and unparsable text such as "1.5"
                // makes int.Parse throw, which is logged and also gives -1, so -1 cannot be told
                // apart from a stored "-1".
                if (this.constantType != ConstantTypeEnum.intValue) return default;
                try
                {
                    return String.IsNullOrEmpty(this.constantValue) ? -1 : int.Parse(constantValue);
                }
                catch
                {
                    new Log("Flow Engine").Warn("System Constants: could not parse " + this.EntityName + " - " + this.constantValue + " as int");
                    return -1;
                }
            }
            set { this.constantValue = value.ToString(); }
        }

        [PropertyClassification(new string[] { "Value" }, "Decimal Value", 3)]
        [PropertyHiddenByValue("ConstantType", ConstantTypeEnum.decimalValue)]
        [ExcludeInDescription]
        public decimal DecimalConstant
        {
            get
            {
                // Any other type gives 0 and empty text gives -1. decimal.Parse and the setter's
                // ToString both use the current culture, so "1.5" written under one culture may
                // fail to parse under another and fall back to -1.
                if (this.constantType != ConstantTypeEnum.decimalValue) return default;
                try
                {
                    return String.IsNullOrEmpty(this.constantValue) ? decimal.MinusOne : decimal.Parse(this.constantValue);
                }
                catch
                {
                    new Log("Flow Engine").Warn("System Constants: could not parse " + this.EntityName + " - " + this.constantValue + " as decimal");
                    return decimal.MinusOne;
                }
            }
            set { this.constantValue = value.ToString(); }
        }

        [PropertyClassification(new string[] { "Value" }, "String Value", 3)]
        [PropertyHiddenByValue("ConstantType", ConstantTypeEnum.stringValue)]
        [ExcludeInDescription]
        public string StringConstant
        {
            // StringConstant, MaskedStringConstant and RichStringConstant all read and write the
            // same constantValue field; they differ only in their attributes.
            get => this.constantValue;
            set { this.constantValue = value; }
        }

        [PropertyClassification(new string[] { "Value" }, "String Value", 3)]
        [PropertyHiddenByValue("ConstantType", ConstantTypeEnum.maskedString)]
        [PasswordText]
        [ExcludeInDescription]
        public string MaskedStringConstant
        {
            get => this.constantValue;
            set { this.constantValue = value; }
        }

        [PropertyClassification(new string[] { "Value" }, "Rich String Value", 3)]
        [PropertyHiddenByValue("ConstantType", ConstantTypeEnum.richStringValue)]
        [RichTextInputEditor]
        [ExcludeInDescription]
        public string RichStringConstant
        {
            get => this.constantValue;
            set { this.constantValue = value; }
        }

        [PropertyClassification(new string[] { "Location" }, "List Name", 0)]
        public string ConstantListName { get {
                // Null or empty list names read as "System Constants", so grouping and paths
                // always see a list name.
                if (String.IsNullOrEmpty(constantListName)) return "System Constants";
                return this.constantListName;
            } set => this.constantListName = value; }

        [PropertyClassification(new string[] { "Location" }, "List Category Name", 1)]
        public string ConstantListCategoryName { get => this.constantListCategoryName; set => this.constantListCategoryName = value; }

        [WritableValue]
        [ORMField]
        private bool isEnabled = true;

        [PropertyHidden]
        public bool IsEnabled { get => this.isEnabled; set => this.isEnabled = value; }

        /// <summary>
        /// Only bool, int and decimal map to their own CLR types; plain, masked and rich text all
        /// report string.
        /// </summary>
        public Type GetConstantType()
        {
            if (this.ConstantType == ConstantTypeEnum.boolValue)
                return typeof(bool);
            if (this.ConstantType == ConstantTypeEnum.intValue)
                return typeof(int);
            if (this.ConstantType == ConstantTypeEnum.decimalValue)
                return typeof(decimal);
            return typeof(string);
        }

        /// <summary>
        /// Returns the boxed parsed value, so the fallbacks above (false, 0, -1) can come out here.
        /// Text types return the raw field, which may be null.
        /// </summary>
        public object GetConstantValue()
        {
            if (this.ConstantType == ConstantTypeEnum.boolValue)
                return this.BoolConstant;
            if (this.ConstantType == ConstantTypeEnum.intValue)
                return this.IntConstant;
            if (this.ConstantType == ConstantTypeEnum.decimalValue)
                return this.DecimalConstant;
            return this.constantValue;
        }

        [PropertyHidden]
        public bool IsUnset
        {
            get
            {
                // True for both null and empty text, for every constant type.
                return String.IsNullOrEmpty(this.constantValue);
            }
        }

        public string GetPath()
        {
            // Empty parts are dropped before joining. For example, list "System Constants", no
            // category and name "Timeout" give "System Constants.Timeout"; with category "Mail"
            // the path is "System Constants.Mail.Timeout".
            IEnumerable<string> enumerable = new string[] { ConstantListName, ConstantListCategoryName, EntityName }.Where((item) => !String.IsNullOrEmpty(item));
            return String.Join(".", enumerable);
        }

		public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
		{
            // Offers a single edit action whatever types are requested; its OK callback is
            // UpdateFlowConstant, and the cancel name is null.
            return new List<BaseActionType>()
            {
                new EditObjectAction(typeof(FlowConstant), "Edit", "", null, "Edit Flow Constant", () => this, UpdateFlowConstant)
                {
                    OkActionName = "SAVE CONSTANT",
                    CancelActionName = null
                }
            }.ToArray();
		}

        public void UpdateFlowConstant(AbstractUserContext userContext, object flowConstant) {
			// Persists the object handed back by the edit action, not necessarily this instance.
			// The cast fails for anything that is not an IORMEntity.
			DynamicORM orm = new DynamicORM();
            orm.Store((IORMEntity)flowConstant);
		}

		public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            // A value is required only for constants in the flow management constants folder;
            // constants in other folders may stay empty.
            if (EntityFolderID == Constants.FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID && this.IsUnset)
                issues.Add(new ValidationIssue("Constant value must be set on flow constant"));

            // The duplicate issue is Fatal and tied to the EntityName property.
            if (this.IsDuplicateNameInFolder())
                issues.Add(
                    new ValidationIssue(this, "A flow constant with the name " + this.EntityName + " already exists in the folder", null, BreakLevel.Fatal, "EntityName"));

            return issues.ToArray();
        }

        public override string GetEntityShortName()
        {
            // Constants outside the flow management constants folder are labelled "Constant Data".
            if (EntityFolderID != Constants.FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID)
                return "Constant Data";
            return base.GetEntityShortName();
        }

        public override void BeforeSave()
        {
            base.BeforeSave();

            // The default folder must be assigned before the duplicate check, because that check
            // looks up the folder by EntityFolderID. Throwing here aborts the save.
            if (string.IsNullOrEmpty(this.EntityFolderID))
                this.EntityFolderID = Constants.FLOW_MANAGEMENT_CONSTANTS_FOLDER_ID;

            if (this.IsDuplicateNameInFolder())
                throw new BusinessRuleException("A flow constant with the name " + EntityName + " already exists in the folder");
        }
		private bool IsDuplicateNameInFolder()
        {
			Folder folder = this.GetFolder();
			// The name comparison is exact and case-sensitive. Excluding the same FlowConstantId
			// lets a constant be re-saved under its own name.
			return folder.GetEntitiesOfType<FlowConstant>().Any((c) => c.EntityName == this.EntityName && c.FlowConstantId != this.FlowConstantId);
		}

        public static DataDescription[] GetConstantDefinition(bool forFlow)
        {
            // A null result is treated as empty. One description is built per distinct list name;
            // for example, constants in lists "System Constants" and "Mail" yield two descriptions
            // and the roots ["System Constants", "Mail"].
            var groupedConstants = (GetAllConstants() ?? Array.Empty<FlowConstant>()).GroupBy(c => c.ConstantListName);
            var cds = new List<DataDescription>();
            List<string> rootNames = new List<string>();
            foreach (var cg in groupedConstants)
            {
                if (String.IsNullOrEmpty(cg.Key))
                {
                    DataDescription dataDescription = new DataDescription(typeof(ConstantData), "System Constants");
                    dataDescription.NestedVariableName = dataDescription.Name;
                    cds.Add(dataDescription);
                    rootNames.Add(dataDescription.Name);
                }
                else
                {
                    cds.Add(new DataDescription(typeof(ConstantData), cg.Key) { NestedVariableName = cg.Key });
                    rootNames.Add(cg.Key);
                }
            }
            // Every call replaces the flow's constant roots as a side effect, so callers of
            // GetConstantsObject trigger it too.
            Flow.SetConstantRoots(rootNames.ToArray());
            return cds.ToArray();
        }

        public static void ResetConstants(bool notifyCluster = false)
        {
            // Clears the FlowConstant cache and the cache of each public type marked with
            // LookupListAttribute, then sets the lookup list check time to the earliest possible
            // DateTime.
            EntityCacheHelper.ClearCaches(typeof(FlowConstant));

            foreach (Type lookupListType in TypeUtilities.FindAllPublicTypeWithAttribute(typeof(LookupListAttribute)))
            {
                EntityCacheHelper.ClearCaches(lookupListType);
            }

            LookupListFlowBehavior.nextCheckTime = DateTime.MinValue;

            // Other servers are told to reset only when requested, through a ResetConstantsEvent.
            if (notifyCluster)
            {
                NotifyClusterHelper.AddServerEventToList(new ResetConstantsEvent());
            }
        }

        public static Tuple<string, ConstantData>[] GetConstantsObject(bool forFlow)
        {
            // Each description name becomes both the tuple key and the categoryName of a fresh
            // ConstantData.
            return FlowConstant.GetConstantDefinition(forFlow).Select(cd => new Tuple<string, ConstantData>(cd.Name, new ConstantData() { categoryName = cd.Name })).ToArray();
        }

        public static void ForceDuplicatesCheck()
        {
            FlowConstant.checkedDuplicates = false;
        }

        public static FlowConstant[] GetAllConstants()
        {
            // The query is deferred, so it is evaluated afresh by the purge's GroupBy and again by
            // ToArray below, after any deletions.
            IEnumerable<FlowConstant> constants = EntityCache<FlowConstant>.GetCache().AllEntities.Where((c) => c != null && c.IsEnabled);
            FlowConstant[] constantsArray;

            if (!checkedDuplicates)
            {
                checkedDuplicates = true;
                // The duplicate purge runs once per process, until ForceDuplicatesCheck clears the
                // flag. The key is name, category and list name together. The first constant in each
                // group is kept and the rest are deleted.
                var duplicateGroups = constants.GroupBy(x => new { x.EntityName, x.ConstantListCategoryName, x.ConstantListName }).Where(g => g.Count() > 1).ToList();

                foreach (var group in duplicateGroups)
                {
                    // The first constant met in each group is kept and every later one is deleted.
                    // Which one is first depends on the cache's enumeration order.
                    bool remove = false;
                    foreach (var constant in group)
                    {
                        if (!remove)
                        {
                            remove = true;
                            continue;
                        }

                        constant.Delete();
                    }
                }
            }

            constantsArray = constants.ToArray();
            if (extra is not null)
            {
                var constantsList = new List<FlowConstant>(constantsArray);
                foreach (var extraConst in extra)
                {
                    // Extra constants match global ones by EntityName alone, not by full path. On
                    // a hosted instance the extra constant replaces the global one; otherwise the
                    // global one stays and the extra one is dropped with a warning.
                    var found = constantsList.FirstOrDefault(e => e.EntityName == extraConst.EntityName);
                    if (found is null)
                        constantsList.Add(extraConst);
                    else if (InstanceService.CurrentInstanceIsHosted())
                    {
                        log.Warn($"Global and extra constants have a constant with the same name {extraConst.EntityName}. The extra one will be used.");
                        constantsList.Remove(found);
                        constantsList.Add(extraConst);
                    }
                    else
                        log.Warn($"Global and extra constants have a constant with the same name {extraConst.EntityName}. The global one will be used.");
                }
                return constantsList.ToArray();
            }
            return constantsArray;
        }

        public static FlowConstant GetByName(string name)
        {
            FlowConstant[] flowConstants = GetAllConstants();
            if (flowConstants is null) return null;
            // The match is by name across all lists and categories, so when a name appears in two
            // lists, the first one in the merged order is returned.
            return flowConstants.FirstOrDefault(c => Object.Equals(c.EntityName, name));
        }

        public static FlowConstant GetConstant(string path)
        {
            // Returns null when no constant has exactly this dotted path; see GetPath for how
            // paths are formed.
            return GetAllConstants().FirstOrDefault(item => item.GetPath() == path);
        }
         

        public static bool HasPasswordConstant(string path)
        {
            var constant = GetConstant(path);
            // An unknown path reports false rather than throwing.
            return constant is not null ? constant.ConstantType == ConstantTypeEnum.maskedString : false;
        }

        public static void SetExtraConstants(FlowConstant[] extraConstants)
        {
            // The stored reference is replaced only when ArrayUtilities reports that the arrays
            // differ.
            if (!ArrayUtilities.AreArraysEqual(extraConstants, extra, true))
                extra = extraConstants;
        }

        public override void AfterSave()
        {
            base.AfterSave();
            // Only a control instance whose settings exist and whose status is Started pushes
            // constants to all started instances after a save.
            if (InstanceService.CurrentInstanceIsControl() && InstanceSettings != null && InstanceSettings.Status == InstanceStatus.Started)
            {
                InstanceSettingsDistributor.UpdateConstantsOnAllStartedInstances();
            }
        }

        public override void AfterDelete()
        {
            base.AfterDelete();
            // The same push as AfterSave, so deletions also reach the started instances.
            if (InstanceService.CurrentInstanceIsControl() && InstanceSettings != null && InstanceSettings.Status == InstanceStatus.Started)
            {
                InstanceSettingsDistributor.UpdateConstantsOnAllStartedInstances();
            }
        }
    }
}
